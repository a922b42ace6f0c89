/*
 * Runs a request/response client over an H.Pipes string connection. Each public call serializes a
 * request object to JSON and writes it to the pipe. Every call except Loop then waits for the next
 * incoming message and reads it as a boolean result. The connection must be supplied through
 * Initialize first, because every access before that throws. A shared flag allows only one awaited
 * call at a time. Failures are reported through the ExceptionOccurred event and also fault the
 * returned task. A reply is matched to its request only by arrival order, never by an identifier.
 */
using H.Formatters;
using H.IpcGenerators;
using H.Pipes;
using PelneZaContracts.DataType;
using System;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PelneZaHelper
{
    /// <summary>
    /// Each request method pairs one outgoing message with the first MessageReceived event raised
    /// after its handler is attached. Nothing in the reply is checked against the request. The
    /// pairing holds only while a single call is pending, which isWaitingForServerResponse
    /// enforces.
    /// </summary>
    public class PelneZaClient : PelneZaContracts.IPelneZaContract
    {
        #region Event handlers

        /// <summary>
        /// Exception occurred on write.
        /// </summary>
        public event EventHandler<Exception>? ExceptionOccurred;

        /// <summary>
        /// Raises the ExceptionOccurred event.
        /// </summary>
        private void OnExceptionOccurred(Exception exception)
        {
            // The null-conditional invoke makes raising with no subscribers a no-op. The sender is
            // this client, so one handler can tell apart several clients.
            ExceptionOccurred?.Invoke(this, exception);
        }

        #endregion
        #region Properties

        /// <summary>
        /// Set to true before a request handler is attached and cleared on both the success and
        /// failure paths. While it is true, ThrowIfWaitingForServer rejects every public call,
        /// including Loop.
        /// </summary>
        private bool isWaitingForServerResponse = false;

        /// <summary>
        /// Stays null until Initialize runs. It is read only through Connection, so using the
        /// client too early gives a clear InvalidOperationException instead of a
        /// NullReferenceException.
        /// </summary>
        private IPipeConnection<string> _connection;
        /// <summary>
        /// H.Pipe pipe connection.
        /// </summary>
        private IPipeConnection<string> Connection
        {
            // In the request methods this property is first read inside their try blocks. An
            // uninitialized client therefore also raises ExceptionOccurred and clears the waiting
            // flag before the returned task faults.
            get => _connection ?? throw new InvalidOperationException("You need to call Initialize() first.");
        }

        /// <summary>
        /// The callers are async methods, so this exception does not escape synchronously; it
        /// faults the task they return. It is thrown before their try blocks, so it raises no
        /// ExceptionOccurred and leaves alone the flag owned by the call that is still pending.
        /// </summary>
        private void ThrowIfWaitingForServer()
        {
            if (isWaitingForServerResponse)
            {
                throw new InvalidOperationException("Cannot perform this operation while waiting for server response.");
            }
        }

        #endregion

        /// <summary>
        /// Sets the pipe connection used by the client.
        /// </summary>
        /// <param name="connection">H.Pipe pipe connection.</param>
        public void Initialize(IPipeConnection<string> connection)
        {
            // Rejects null at once instead of failing on the first request. Calling it again
            // replaces the connection that later reads of Connection return.
            _connection = connection ?? throw new ArgumentNullException(nameof(connection));
        }

        #region Methods

        /// <summary>
        /// Implementation of PingClientMethod.
        /// </summary>
        public async Task<bool> Ping()
        {
            // A call made while another request is pending faults here. For example, starting
            // GetNightLightStatus and then calling Ping without awaiting the first makes Ping's
            // task fault with InvalidOperationException.
            ThrowIfWaitingForServer();

            // Bridges the event-driven pipe to an awaitable result: the message handler completes
            // this source, and the method body awaits its Task. It is created without options, so
            // the awaiting code may continue synchronously on the thread that calls SetResult.
            var tcs = new TaskCompletionSource<bool>(); 
            // Set before the handler is attached and the request is written, so a second call that
            // starts during the write is already rejected.
            isWaitingForServerResponse = true;
            try
            {
                // Declared as null first so the lambda can refer to its own delegate and
                // unsubscribe itself from MessageReceived.
                EventHandler<H.Pipes.Args.ConnectionMessageEventArgs<string>>? handler = null;
                handler = (sender, e) =>
                {
                    try
                    {
                        // A null message throws inside the event callback. The catch below
                        // passes it on to the task.
                        var message = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");

                        // Stays false when the reply does not report a Boolean result or its typed
                        // form deserializes to null. Such replies read as false rather than as an
                        // error.
                        var defaultMessage = false;
                        // The first pass reads only the untyped envelope, so ResultType can be
                        // checked before a generic type is chosen. Invalid JSON throws
                        // JsonException here and is handled by the catch below.
                        var returnMethodResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                        // An exact, case-sensitive match: a ResultType of "boolean" or a missing
                        // one yields false. A message holding the JSON literal null gives a null
                        // envelope, and the null-conditional turns that into false as well.
                        if (returnMethodResult?.ResultType == "Boolean")
                        {
                            // A second pass over the same string, now with the generic type, so
                            // Result is bound as a bool. Checking ResultType first keeps a Result
                            // of some other JSON type from being bound as bool.
                            var typedResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                            if (typedResult is not null)
                            {
                                defaultMessage = typedResult.Result;
                            }
                        }

                        // Unsubscribing before completing the task means later messages, including
                        // replies meant for the next call, no longer reach this handler.
                        Connection.MessageReceived -= handler;
                        // If the task were already completed, SetResult would throw. Control would
                        // then move to the catch, where TrySetException leaves the first outcome
                        // in place.
                        tcs.SetResult(defaultMessage);
                    }
                    catch (Exception ex)
                    {
                        // Unsubscribes on the error path too, so a failed parse does not leave the
                        // handler attached for a later message.
                        Connection.MessageReceived -= handler;
                        // Unlike SetException, TrySetException does not throw when the task is
                        // already completed, so this catch cannot itself fail for that reason.
                        tcs.TrySetException(ex);
                    }

                };
                // Attached before the request is written, so a reply that arrives while WriteAsync
                // is still running is not missed.
                Connection.MessageReceived += handler;

                // PingClientMethod carries no arguments. WriteAsync serializes it with its
                // concrete type, so the message on the wire is that object's JSON.
                await WriteAsync(new PingClientMethod()).ConfigureAwait(false);
                // Waits for the handler to complete the task, and a handler exception resurfaces
                // here and goes to the outer catch. There is no timeout, so this await lasts until
                // some message arrives on the connection.
                var result = await tcs.Task;
                // Cleared only after a reply has been parsed, so a new call can start once this
                // task has completed.
                isWaitingForServerResponse = false;
                return result;
            }
            catch (Exception e)
            {
                // Reached for a missing connection, a failed write or a failed reply parse.
                // Clearing the flag lets the next call proceed.
                isWaitingForServerResponse = false;
                // Subscribers learn of the failure before the awaiting caller does.
                OnExceptionOccurred(e);
                // Awaiting a faulted task rethrows e, so the caller sees the same exception that
                // was passed to ExceptionOccurred.
                return await Task.FromException<bool>(e);
            }
        }

        /// <summary>
        /// Sends a request without waiting for a reply: no handler is attached and the waiting flag
        /// is never set, so Loop does not block later calls. Errors are reported only through
        /// ExceptionOccurred. The returned task completes normally even when the write fails or no
        /// connection has been set.
        /// </summary>
        public async Task Loop()
        {
            // Rejects Loop while another call is awaiting its reply, even though Loop itself never
            // waits.
            ThrowIfWaitingForServer();
            try
            {
                // No handler listens here, so any message that arrives afterwards is read by
                // whichever request handler is attached at that time.
                await WriteAsync(new LoopClientMethod()).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // The exception is swallowed after this call. Callers that need to know about a
                // failed Loop must subscribe to ExceptionOccurred.
                OnExceptionOccurred(e);
            }
        }

        /// <summary>
        /// Implementation of VerifyServiceClientMethod.
        /// </summary>
        /// <param name="timestamp">Parameter of VerifyServiceClientMethod.</param>
        /// <param name="token">Parameter of VerifyServiceClientMethod.</param>
        public async Task<bool> VerifyService(string timestamp, string token)
        {
            // Every bool-returning method below follows the same order as Ping: guard, set the
            // flag, attach the handler, write, await, clear the flag.
            ThrowIfWaitingForServer();

            // One completion source is made per call. The handler closure captures this instance,
            // so a reply completes only this call's task.
            var tcs = new TaskCompletionSource<bool>();
            isWaitingForServerResponse = true;
            try
            {
                EventHandler<H.Pipes.Args.ConnectionMessageEventArgs<string>>? handler = null;
                handler = (sender, e) =>
                {
                    try
                    {
                        // A null Message throws here, as it does in Ping, and faults this call's
                        // task through the catch below.
                        var message = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");

                        var defaultMessage = false;
                        var returnMethodResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                        // Only a reply that reports Boolean is read for its value; any other
                        // ResultType makes VerifyService return false.
                        if (returnMethodResult?.ResultType == "Boolean")
                        {
                            var typedResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                            if (typedResult is not null)
                            {
                                defaultMessage = typedResult.Result;
                            }
                        }

                        Connection.MessageReceived -= handler;
                        tcs.SetResult(defaultMessage);
                    }
                    catch (Exception ex)
                    {
                        Connection.MessageReceived -= handler;
                        tcs.TrySetException(ex);
                    }

                };
                // H.Pipes raises MessageReceived for each message read from the connection. This
                // handler takes the first one that arrives after it is attached.
                Connection.MessageReceived += handler;

                // timestamp and token go straight to the request constructor without checks in
                // this method. An exception from building or writing the request is caught below.
                await WriteAsync(new VerifyServiceClientMethod(timestamp, token)).ConfigureAwait(false);
                // The result is the boolean the next message reports. For example, a reply with
                // ResultType "Boolean" and Result false returns false, just as a reply of another
                // type does.
                var result = await tcs.Task;
                isWaitingForServerResponse = false;
                return result;
            }
            catch (Exception e)
            {
                // Also reached when the reply could not be parsed, because the handler passes its
                // exception into tcs.
                isWaitingForServerResponse = false;
                OnExceptionOccurred(e);
                return await Task.FromException<bool>(e);
            }
        }

        /// <summary>
        /// Implementation of SetHDRStatusClientMethod.
        /// </summary>
        /// <param name="deviceName">Parameter of SetHDRStatusClientMethod.</param>
        /// <param name="isEnable">Parameter of SetHDRStatusClientMethod.</param>
        /// <param name="product">Parameter of SetHDRStatusClientMethod.</param>
        public async Task<bool> SetHDRStatus(string deviceName, bool? isEnable, ProductLine? product)
        {
            // Fails while another request is pending, for example while a VerifyService call is
            // still awaiting its reply.
            ThrowIfWaitingForServer();

            var tcs = new TaskCompletionSource<bool>();
            isWaitingForServerResponse = true;
            try
            {
                EventHandler<H.Pipes.Args.ConnectionMessageEventArgs<string>>? handler = null;
                handler = (sender, e) =>
                {
                    try
                    {
                        var message = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");

                        var defaultMessage = false;
                        // Deserializing the envelope first means a reply whose Result has another
                        // type is never bound as ReturnMethodResultRequest<bool>.
                        var returnMethodResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                        if (returnMethodResult?.ResultType == "Boolean")
                        {
                            var typedResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                            if (typedResult is not null)
                            {
                                defaultMessage = typedResult.Result;
                            }
                        }

                        Connection.MessageReceived -= handler;
                        tcs.SetResult(defaultMessage);
                    }
                    catch (Exception ex)
                    {
                        Connection.MessageReceived -= handler;
                        tcs.TrySetException(ex);
                    }

                };
                Connection.MessageReceived += handler;

                // isEnable and product are nullable and forwarded as they are, so a null value
                // reaches the request constructor unchanged.
                await WriteAsync(new SetHDRStatusClientMethod(deviceName, isEnable, product)).ConfigureAwait(false);
                var result = await tcs.Task;
                // Cleared only on this success path or in the catch, so the flag cannot stay set
                // after this method's try block completes.
                isWaitingForServerResponse = false;
                return result;

            }
            catch (Exception e)
            {
                // Clearing the flag before raising the event lets an ExceptionOccurred subscriber
                // start a new request from inside its handler.
                isWaitingForServerResponse = false;
                OnExceptionOccurred(e);
                return await Task.FromException<bool>(e);
            }
        }

        /// <summary>
        /// Implementation of SetColorFilterStatusClientMethod.
        /// </summary>
        /// <param name="sid">Parameter of SetColorFilterStatusClientMethod.</param>
        /// <param name="isEnable">Parameter of SetColorFilterStatusClientMethod.</param>
        public async Task<bool> SetColorFilterStatus(string sid, bool? isEnable)
        {
            ThrowIfWaitingForServer();

            // A fresh source per call; a completed source from an earlier call is never reused.
            var tcs = new TaskCompletionSource<bool>();
            isWaitingForServerResponse = true;
            try
            {
                EventHandler<H.Pipes.Args.ConnectionMessageEventArgs<string>>? handler = null;
                handler = (sender, e) =>
                {
                    try
                    {
                        var message = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");

                        var defaultMessage = false;
                        // The same envelope check as above; a reply without a Boolean ResultType
                        // makes SetColorFilterStatus return false.
                        var returnMethodResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                        if (returnMethodResult?.ResultType == "Boolean")
                        {
                            var typedResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                            if (typedResult is not null)
                            {
                                defaultMessage = typedResult.Result;
                            }
                        }

                        Connection.MessageReceived -= handler;
                        tcs.SetResult(defaultMessage);
                    }
                    catch (Exception ex)
                    {
                        Connection.MessageReceived -= handler;
                        tcs.TrySetException(ex);
                    }

                };
                Connection.MessageReceived += handler;
                // sid and the nullable isEnable are placed in the request unchanged, and a null
                // isEnable is passed on as null.
                await WriteAsync(new SetColorFilterStatusClientMethod(sid, isEnable)).ConfigureAwait(false);
                // Awaited only after the write has finished, so a write failure skips this line
                // and goes straight to the catch.
                var result = await tcs.Task;
                isWaitingForServerResponse = false;
                return result;
            }
            catch (Exception e)
            {
                isWaitingForServerResponse = false;
                OnExceptionOccurred(e);
                return await Task.FromException<bool>(e);
            }
        }

        /// <summary>
        /// Implementation of GetColorFilterStatusClientMethod.
        /// </summary>
        /// <param name="sid">Parameter of GetColorFilterStatusClientMethod.</param>
        public async Task<bool> GetColorFilterStatus(string sid)
        {
            // Read-style requests are serialized by the same flag as the setters, so a get cannot
            // overlap a pending set.
            ThrowIfWaitingForServer();

            var tcs = new TaskCompletionSource<bool>();
            isWaitingForServerResponse = true;
            try
            {
                EventHandler<H.Pipes.Args.ConnectionMessageEventArgs<string>>? handler = null;
                handler = (sender, e) =>
                {
                    try
                    {
                        var message = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");

                        var defaultMessage = false;
                        var returnMethodResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                        if (returnMethodResult?.ResultType == "Boolean")
                        {
                            var typedResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                            if (typedResult is not null)
                            {
                                defaultMessage = typedResult.Result;
                            }
                        }

                        Connection.MessageReceived -= handler;
                        tcs.SetResult(defaultMessage);
                    }
                    catch (Exception ex)
                    {
                        Connection.MessageReceived -= handler;
                        tcs.TrySetException(ex);
                    }

                };
                Connection.MessageReceived += handler;
                // Only sid is sent. For example, a reply with ResultType "Boolean" and Result true
                // makes this return true.
                await WriteAsync(new GetColorFilterStatusClientMethod(sid)).ConfigureAwait(false);
                var result = await tcs.Task;
                isWaitingForServerResponse = false;
                return result;
            }
            catch (Exception e)
            {
                isWaitingForServerResponse = false;
                OnExceptionOccurred(e);
                // The caller's await rethrows this exception after ExceptionOccurred has already
                // reported it.
                return await Task.FromException<bool>(e);
            }
        }

        /// <summary>
        /// Implementation of SetNightLightStatusClientMethod.
        /// </summary>
        /// <param name="sid">Parameter of SetNightLightStatusClientMethod.</param>
        /// <param name="isEnable">Parameter of SetNightLightStatusClientMethod.</param>
        public async Task<bool> SetNightLightStatus(string sid, bool? isEnable)
        {
            // Fails on the returned task, not synchronously, when a call is already pending.
            ThrowIfWaitingForServer();

            var tcs = new TaskCompletionSource<bool>();
            isWaitingForServerResponse = true;
            try
            {
                EventHandler<H.Pipes.Args.ConnectionMessageEventArgs<string>>? handler = null;
                handler = (sender, e) =>
                {
                    try
                    {
                        var message = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");

                        var defaultMessage = false;
                        var returnMethodResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                        if (returnMethodResult?.ResultType == "Boolean")
                        {
                            var typedResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                            if (typedResult is not null)
                            {
                                defaultMessage = typedResult.Result;
                            }
                        }

                        Connection.MessageReceived -= handler;
                        tcs.SetResult(defaultMessage);
                    }
                    catch (Exception ex)
                    {
                        Connection.MessageReceived -= handler;
                        tcs.TrySetException(ex);
                    }

                };
                Connection.MessageReceived += handler;
                // sid and the nullable isEnable are forwarded unchanged in the request object.
                await WriteAsync(new SetNightLightStatusClientMethod(sid, isEnable)).ConfigureAwait(false);
                var result = await tcs.Task;
                isWaitingForServerResponse = false;
                return result;
            }
            catch (Exception e)
            {
                isWaitingForServerResponse = false;
                OnExceptionOccurred(e);
                return await Task.FromException<bool>(e);
            }
        }

        /// <summary>
        /// Implementation of GetNightLightStatusClientMethod.
        /// </summary>
        /// <param name="sid">Parameter of GetNightLightStatusClientMethod.</param>
        public async Task<bool> GetNightLightStatus(string sid)
        {
            // Guard against overlapping calls; the flag set by another pending call is left
            // untouched here.
            ThrowIfWaitingForServer();

            var tcs = new TaskCompletionSource<bool>();
            isWaitingForServerResponse = true;
            try
            {
                EventHandler<H.Pipes.Args.ConnectionMessageEventArgs<string>>? handler = null;
                handler = (sender, e) =>
                {
                    try
                    {
                        var message = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");

                        var defaultMessage = false;
                        var returnMethodResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                        if (returnMethodResult?.ResultType == "Boolean")
                        {
                            var typedResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                            if (typedResult is not null)
                            {
                                defaultMessage = typedResult.Result;
                            }
                        }

                        Connection.MessageReceived -= handler;
                        tcs.SetResult(defaultMessage);
                    }
                    catch (Exception ex)
                    {
                        Connection.MessageReceived -= handler;
                        tcs.TrySetException(ex);
                    }

                };
                Connection.MessageReceived += handler;
                // Sends only sid. The boolean result comes from the next message on the
                // connection.
                await WriteAsync(new GetNightLightStatusClientMethod(sid)).ConfigureAwait(false);
                // Blocks this call until a message arrives or the handler faults the task.
                var result = await tcs.Task;
                isWaitingForServerResponse = false;
                return result;
            }
            catch (Exception e)
            {
                isWaitingForServerResponse = false;
                OnExceptionOccurred(e);
                return await Task.FromException<bool>(e);
            }
        }

        /// <summary>
        /// Implementation of InstallIccProfileClientMethod.
        /// </summary>
        /// <param name="deviceName">Parameter of InstallIccProfileClientMethod.</param>
        /// <param name="profilePath">Parameter of InstallIccProfileClientMethod.</param>
        /// <param name="product">Parameter of InstallIccProfileClientMethod.</param>
        public async Task<bool> InstallIccProfile(string deviceName, string profilePath, ProductLine? product)
        {
            // An overlapping call faults here before any handler is attached.
            ThrowIfWaitingForServer();

            var tcs = new TaskCompletionSource<bool>();
            isWaitingForServerResponse = true;
            try
            {
                EventHandler<H.Pipes.Args.ConnectionMessageEventArgs<string>>? handler = null;
                handler = (sender, e) =>
                {
                    try
                    {
                        var message = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");

                        var defaultMessage = false;
                        var returnMethodResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                        if (returnMethodResult?.ResultType == "Boolean")
                        {
                            var typedResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                            if (typedResult is not null)
                            {
                                defaultMessage = typedResult.Result;
                            }
                        }

                        Connection.MessageReceived -= handler;
                        tcs.SetResult(defaultMessage);
                    }
                    catch (Exception ex)
                    {
                        Connection.MessageReceived -= handler;
                        tcs.TrySetException(ex);
                    }

                };
                Connection.MessageReceived += handler;
                // profilePath is sent as a string. This method neither reads nor checks the file.
                await WriteAsync(new InstallIccProfileClientMethod(deviceName, profilePath, product)).ConfigureAwait(false);
                var result = await tcs.Task;
                isWaitingForServerResponse = false;
                return result;
            }
            catch (Exception e)
            {
                isWaitingForServerResponse = false;
                OnExceptionOccurred(e);
                return await Task.FromException<bool>(e);
            }
        }

        /// <summary>
        /// Implementation of RemoveIccProfileClientMethod.
        /// </summary>
        /// <param name="deviceName">Parameter of RemoveIccProfileClientMethod.</param>
        /// <param name="profile">Parameter of RemoveIccProfileClientMethod.</param>
        /// <param name="product">Parameter of RemoveIccProfileClientMethod.</param>
        public async Task<bool> RemoveIccProfile(string deviceName, string profile, ProductLine? product)
        {
            // Guard against an overlapping call, as in the other request methods.
            ThrowIfWaitingForServer();

            var tcs = new TaskCompletionSource<bool>();
            isWaitingForServerResponse = true;
            try
            {
                EventHandler<H.Pipes.Args.ConnectionMessageEventArgs<string>>? handler = null;
                handler = (sender, e) =>
                {
                    try
                    {
                        var message = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");

                        var defaultMessage = false;
                        var returnMethodResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                        if (returnMethodResult?.ResultType == "Boolean")
                        {
                            var typedResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                            if (typedResult is not null)
                            {
                                defaultMessage = typedResult.Result;
                            }
                        }

                        Connection.MessageReceived -= handler;
                        tcs.SetResult(defaultMessage);
                    }
                    catch (Exception ex)
                    {
                        Connection.MessageReceived -= handler;
                        tcs.TrySetException(ex);
                    }

                };
                Connection.MessageReceived += handler;
                // deviceName, profile and the nullable product are sent as given in the request.
                await WriteAsync(new RemoveIccProfileClientMethod(deviceName, profile, product)).ConfigureAwait(false);
                var result = await tcs.Task;
                isWaitingForServerResponse = false;
                return result;
            }
            catch (Exception e)
            {
                isWaitingForServerResponse = false;
                OnExceptionOccurred(e);
                return await Task.FromException<bool>(e);
            }
        }

        /// <summary>
        /// Implementation of EnableDeviceProfileClientMethod.
        /// </summary>
        /// <param name="devicePath">Parameter of EnableDeviceProfileClientMethod.</param>
        /// <param name="isEnabled">Parameter of EnableDeviceProfileClientMethod.</param>
        public async Task<bool> EnableDeviceProfile(string devicePath, bool? isEnabled)
        {
            // Rejected while any other request is awaiting its reply.
            ThrowIfWaitingForServer();

            var tcs = new TaskCompletionSource<bool>();
            isWaitingForServerResponse = true;
            try
            {
                EventHandler<H.Pipes.Args.ConnectionMessageEventArgs<string>>? handler = null;
                handler = (sender, e) =>
                {
                    try
                    {
                        var message = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");

                        var defaultMessage = false;
                        var returnMethodResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                        if (returnMethodResult?.ResultType == "Boolean")
                        {
                            var typedResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                            if (typedResult is not null)
                            {
                                defaultMessage = typedResult.Result;
                            }
                        }

                        Connection.MessageReceived -= handler;
                        tcs.SetResult(defaultMessage);
                    }
                    catch (Exception ex)
                    {
                        Connection.MessageReceived -= handler;
                        tcs.TrySetException(ex);
                    }

                };
                Connection.MessageReceived += handler;
                // devicePath and the nullable isEnabled are forwarded unchanged, and a null
                // isEnabled stays null.
                await WriteAsync(new EnableDeviceProfileClientMethod(devicePath, isEnabled)).ConfigureAwait(false);
                var result = await tcs.Task;
                isWaitingForServerResponse = false;
                return result;
            }
            catch (Exception e)
            {
                isWaitingForServerResponse = false;
                OnExceptionOccurred(e);
                return await Task.FromException<bool>(e);
            }
        }

        /// <summary>
        /// Implementation of GetCalibrationManagementStateClientMethod.
        /// </summary>
        public async Task<bool> GetCalibrationManagementState()
        {
            // Same guard; this call takes no arguments but still holds the single-pending-call
            // slot.
            ThrowIfWaitingForServer();

            var tcs = new TaskCompletionSource<bool>();
            isWaitingForServerResponse = true;
            try
            {
                EventHandler<H.Pipes.Args.ConnectionMessageEventArgs<string>>? handler = null;
                handler = (sender, e) =>
                {
                    try
                    {
                        var message = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");

                        var defaultMessage = false;
                        var returnMethodResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                        if (returnMethodResult?.ResultType == "Boolean")
                        {
                            var typedResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                            if (typedResult is not null)
                            {
                                defaultMessage = typedResult.Result;
                            }
                        }

                        Connection.MessageReceived -= handler;
                        tcs.SetResult(defaultMessage);
                    }
                    catch (Exception ex)
                    {
                        Connection.MessageReceived -= handler;
                        tcs.TrySetException(ex);
                    }

                };
                Connection.MessageReceived += handler;
                // The request carries no arguments. The returned state is the boolean read from
                // the next reply.
                await WriteAsync(new GetCalibrationManagementStateClientMethod()).ConfigureAwait(false);
                var result = await tcs.Task;
                isWaitingForServerResponse = false;
                return result;
            }
            catch (Exception e)
            {
                isWaitingForServerResponse = false;
                OnExceptionOccurred(e);
                return await Task.FromException<bool>(e);
            }
        }

        /// <summary>
        /// Implementation of SetCalibrationManagementStateClientMethod.
        /// </summary>
        /// <param name="isEnabled">Parameter of SetCalibrationManagementStateClientMethod.</param>
        /// <param name="product">Parameter of SetCalibrationManagementStateClientMethod.</param>
        public async Task<bool> SetCalibrationManagementState(bool? isEnabled, ProductLine? product)
        {
            // Guarded like every bool-returning method.
            ThrowIfWaitingForServer();

            var tcs = new TaskCompletionSource<bool>();
            isWaitingForServerResponse = true;
            try
            {
                EventHandler<H.Pipes.Args.ConnectionMessageEventArgs<string>>? handler = null;
                handler = (sender, e) =>
                {
                    try
                    {
                        var message = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");

                        var defaultMessage = false;
                        var returnMethodResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                        if (returnMethodResult?.ResultType == "Boolean")
                        {
                            var typedResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                            if (typedResult is not null)
                            {
                                defaultMessage = typedResult.Result;
                            }
                        }

                        Connection.MessageReceived -= handler;
                        tcs.SetResult(defaultMessage);
                    }
                    catch (Exception ex)
                    {
                        Connection.MessageReceived -= handler;
                        tcs.TrySetException(ex);
                    }

                };
                Connection.MessageReceived += handler;
                // isEnabled and product are both nullable and go into the request as given.
                await WriteAsync(new SetCalibrationManagementStateClientMethod(isEnabled, product)).ConfigureAwait(false);
                var result = await tcs.Task;
                isWaitingForServerResponse = false;
                return result;
            }
            catch (Exception e)
            {
                isWaitingForServerResponse = false;
                OnExceptionOccurred(e);
                return await Task.FromException<bool>(e);
            }
        }

        /// <summary>
        /// Implementation of UpsertAppointmentClientMethod.
        /// </summary>
        /// <param name="appointmentScheduleData">Parameter of UpsertAppointmentClientMethod.</param>
        /// <param name="lastTriggerDate">Parameter of UpsertAppointmentClientMethod.</param>
        /// <param name="product">Parameter of UpsertAppointmentClientMethod.</param>
        public async Task<bool> UpsertAppointment(AppointmentScheduleData appointmentScheduleData, DateTimeOffset? lastTriggerDate, ProductLine? product)
        {
            // Guard against an overlapping call.
            ThrowIfWaitingForServer();

            var tcs = new TaskCompletionSource<bool>();
            isWaitingForServerResponse = true;
            try
            {
                EventHandler<H.Pipes.Args.ConnectionMessageEventArgs<string>>? handler = null;
                handler = (sender, e) =>
                {
                    try
                    {
                        var message = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");

                        var defaultMessage = false;
                        var returnMethodResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                        if (returnMethodResult?.ResultType == "Boolean")
                        {
                            var typedResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                            if (typedResult is not null)
                            {
                                defaultMessage = typedResult.Result;
                            }
                        }

                        Connection.MessageReceived -= handler;
                        tcs.SetResult(defaultMessage);
                    }
                    catch (Exception ex)
                    {
                        Connection.MessageReceived -= handler;
                        tcs.TrySetException(ex);
                    }

                };
                Connection.MessageReceived += handler;
                // The appointmentScheduleData object and the optional lastTriggerDate are placed
                // in the request and serialized with it by WriteAsync.
                await WriteAsync(new UpsertAppointmentClientMethod(appointmentScheduleData, lastTriggerDate, product)).ConfigureAwait(false);
                // Returns true only if the next message reports Boolean with Result true.
                var result = await tcs.Task;
                isWaitingForServerResponse = false;
                return result;
            }
            catch (Exception e)
            {
                isWaitingForServerResponse = false;
                OnExceptionOccurred(e);
                return await Task.FromException<bool>(e);
            }
        }

        /// <summary>
        /// Implementation of RemoveAppointmentClientMethod.
        /// </summary>
        /// <param name="appointmentID">Parameter of RemoveAppointmentClientMethod.</param>
        /// <param name="product">Parameter of RemoveAppointmentClientMethod.</param>
        public async Task<bool> RemoveAppointment(string appointmentID, ProductLine? product)
        {
            // Rejected while another request is pending.
            ThrowIfWaitingForServer();

            var tcs = new TaskCompletionSource<bool>();
            isWaitingForServerResponse = true;
            try
            {
                EventHandler<H.Pipes.Args.ConnectionMessageEventArgs<string>>? handler = null;
                handler = (sender, e) =>
                {
                    try
                    {
                        var message = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");

                        var defaultMessage = false;
                        var returnMethodResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                        if (returnMethodResult?.ResultType == "Boolean")
                        {
                            var typedResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                            if (typedResult is not null)
                            {
                                defaultMessage = typedResult.Result;
                            }
                        }

                        Connection.MessageReceived -= handler;
                        tcs.SetResult(defaultMessage);
                    }
                    catch (Exception ex)
                    {
                        Connection.MessageReceived -= handler;
                        tcs.TrySetException(ex);
                    }

                };
                Connection.MessageReceived += handler;
                // appointmentID and the nullable product are sent as given. The result is read
                // from the next reply like the others.
                await WriteAsync(new RemoveAppointmentClientMethod(appointmentID, product)).ConfigureAwait(false);
                var result = await tcs.Task;
                isWaitingForServerResponse = false;
                return result;
            }
            catch (Exception e)
            {
                isWaitingForServerResponse = false;
                OnExceptionOccurred(e);
                return await Task.FromException<bool>(e);
            }
        }

        /// <summary>
        /// Implementation of RestartAppWithAdminClientMethod.
        /// </summary>
        /// <param name="product">Parameter of RestartAppWithAdminClientMethod.</param>
        public async Task<bool> RestartAppWithAdmin(ProductLine? product)
        {
            // Guard against an overlapping call.
            ThrowIfWaitingForServer();

            var tcs = new TaskCompletionSource<bool>();
            isWaitingForServerResponse = true;
            try
            {
                EventHandler<H.Pipes.Args.ConnectionMessageEventArgs<string>>? handler = null;
                handler = (sender, e) =>
                {
                    try
                    {
                        var message = e.Message ?? throw new ArgumentException("Message property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");

                        var defaultMessage = false;
                        var returnMethodResult = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                        if (returnMethodResult?.ResultType == "Boolean")
                        {
                            var typedResult = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                            if (typedResult is not null)
                            {
                                defaultMessage = typedResult.Result;
                            }
                        }

                        Connection.MessageReceived -= handler;
                        tcs.SetResult(defaultMessage);
                    }
                    catch (Exception ex)
                    {
                        Connection.MessageReceived -= handler;
                        tcs.TrySetException(ex);
                    }

                };
                Connection.MessageReceived += handler;
                // Only the nullable product is sent. The boolean result comes from the first
                // message that reaches the handler.
                await WriteAsync(new RestartAppWithAdminClientMethod(product)).ConfigureAwait(false);
                var result = await tcs.Task;
                isWaitingForServerResponse = false;
                return result;
            }
            catch (Exception e)
            {
                // Cleared before the failure is reported, so a later call is not rejected because
                // of this one.
                isWaitingForServerResponse = false;
                OnExceptionOccurred(e);
                return await Task.FromException<bool>(e);
            }
        }

        #endregion

        #region Tools

        /// <summary>
        /// Serializes with System.Text.Json using T, which callers infer as the concrete request
        /// type. The JSON therefore holds that type's own public properties, not only those of
        /// RpcRequest. The constraint only limits what can be sent.
        /// </summary>
        private async Task WriteAsync<T>(T method, CancellationToken cancellationToken = default) where T : RpcRequest
        {
            // Uses the default JsonSerializer options, so property names keep their declared
            // casing unless the request types set attributes of their own.
            var s = JsonSerializer.Serialize(method);
            // Writes through Connection, so an uninitialized client throws
            // InvalidOperationException here. No caller in this class passes a token, so every
            // write uses the default token.
            await Connection.WriteAsync(s, cancellationToken).ConfigureAwait(false);
        }

        #endregion
    }
}
