/*
 * Turns calls on the contract into JSON requests sent over a string pipe connection, and turns
 * each JSON reply into a boolean result. Initialize must supply the connection before any call, or
 * the Connection property throws. Each awaited request checks and sets a shared busy flag,
 * attaches a one-shot handler to MessageReceived, writes the request through WriteAsync, then
 * awaits a TaskCompletionSource that the handler completes from the next message received. A reply
 * counts as true only when its ResultType is "Boolean" and its typed Result is true. On failure
 * the flag is cleared, ExceptionOccurred is raised and the exception goes on to the caller. Loop
 * is the only call that sends without waiting for a reply.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using H.Pipes.Args;
using System.Text.Json;
using H.Pipes;
using H.IpcGenerators;
using PelneZaContracts;
using PelneZaContracts.DataType;
using PelneZaHelper;

namespace PelneZa;

/// <summary>
/// Holds one connection and one busy flag, so a single instance runs at most one awaited request at
/// a time; a second call made while one is pending throws instead of queuing.
/// </summary>
public class PelneZaChecker : IPelneZaContract
{
    /// <summary>
    /// Stays null until Initialize runs; read only through Connection so an uninitialized use fails
    /// with a clear message.
    /// </summary>
    private IPipeConnection<string>? _connection;
    /// <summary>
    /// Every write, subscribe and unsubscribe goes through this property, so calling any request
    /// method before Initialize throws InvalidOperationException inside that method's try block,
    /// which clears the busy flag and raises ExceptionOccurred.
    /// </summary>
    private IPipeConnection<string> Connection => _connection ?? throw new InvalidOperationException($"You need to call {nameof(Initialize)}() first.");

    /// <summary>
    /// Raised with each exception caught by a request method; the awaited methods also fault their
    /// returned task with it, while Loop only reports it here.
    /// </summary>
    public event EventHandler<Exception>? ExceptionOccurred;
    /// <summary>
    /// The null-conditional call makes raising the event a no-op when nothing is subscribed.
    /// </summary>
    private void OnExceptionOccurred(Exception exception) => ExceptionOccurred?.Invoke(this, exception);

    /// <summary>
    /// Shared by all awaited request methods: set just before subscribing to replies and cleared
    /// once the reply task finishes or fails. For example, starting GetNightLightStatus while Ping
    /// still awaits its reply makes GetNightLightStatus throw at its first line.
    /// </summary>
    private bool isWaitingForServerResponse = false;
    /// <summary>
    /// Runs before any state changes, so a rejected call leaves the flag, the subscriptions and the
    /// pending request untouched.
    /// </summary>
    private void ThrowIfWaitingForServer()
    {
        if (isWaitingForServerResponse)
        {
            throw new InvalidOperationException("Cannot perform this operation while waiting for server response.");
        }
    }


    /// <summary>
    /// A null connection throws ArgumentNullException and leaves the field as it was; a later call
    /// replaces the connection used by all following requests.
    /// </summary>
    public void Initialize(IPipeConnection<string> connection)
    {
        _connection = connection ?? throw new ArgumentNullException(nameof(connection));
    }

    /// <summary>
    /// Sends a ping request and returns the boolean the server sends back; this is the template
    /// that every other awaited method repeats with its own request type.
    /// </summary>
    public async Task<bool> Ping()
    {
        ThrowIfWaitingForServer();
        // Bridges the event-based reply to an awaitable result; only this call's local handler
        // completes it.
        var tcs = new TaskCompletionSource<bool>();
        // Set outside the try so that a call rejected by the guard above never reaches the catch
        // that clears the flag owned by the pending call.
        isWaitingForServerResponse = true;
        try
        {
            // The handler is attached before the request is written so a reply that arrives before
            // the write's continuation runs is still seen.
            Connection.MessageReceived += OnMessageReceived;
            // ConfigureAwait(false) lets the rest of the method continue without returning to the
            // caller's synchronization context.
            await WriteAsync(new PingClientMethod()).ConfigureAwait(false);
            // Waits until the handler sees a message; there is no timeout, so this resolves only
            // when some message arrives or the handler records an exception.
            var value = await tcs.Task;
            // Cleared only after a result is in hand, so the busy window covers both the write and
            // the wait.
            isWaitingForServerResponse = false;
            return value;
        }
        catch (Exception ex)
        {
            isWaitingForServerResponse = false;
            OnExceptionOccurred(ex);
            // Awaiting an already faulted task rethrows the same exception, so the caller sees the
            // original error after ExceptionOccurred has run.
            return await Task.FromException<bool>(ex);
        }
        // A local function, so each call gets its own handler bound to its own tcs; removing it
        // with -= matches this exact delegate and leaves other subscribers alone.
        void OnMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            try
            {
                // A message with no payload throws, and the catch below passes that exception on
                // to this call's task.
                var message = e.Message ?? throw new ArgumentException($"{nameof(e.Message)} property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                // False is the fallback for any reply that is not a Boolean result, including a
                // JSON "null" body.
                var result = default(bool);
                // The first, untyped pass only reads ResultType so the message can be checked
                // before being bound to the typed shape; malformed JSON throws here and faults the
                // call through the catch below.
                var resultRequest1 = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                if (resultRequest1?.ResultType == "Boolean")
                {
                    // Second pass over the same text reads Result as bool; e.g. a message with
                    // ResultType "Boolean" and Result true gives true, while ResultType "String"
                    // skips this and keeps false.
                    var resultRequest2 = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                    if (resultRequest2 != null)
                    {
                        result = resultRequest2.Result;
                    }
                }

                // Detached before completing the task so a later message cannot run this handler
                // again and call SetResult a second time.
                Connection.MessageReceived -= OnMessageReceived;
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                // Detaching on the failure path too keeps a bad message from leaving the handler
                // attached to the connection.
                Connection.MessageReceived -= OnMessageReceived;
                // TrySetException does not throw, so the pipe's event dispatch never sees an
                // exception from this handler; the awaiting method rethrows it instead.
                tcs.TrySetException(ex);
            }
        }
    }
    /// <summary>
    /// Sends a loop request and returns once the write finishes; it attaches no reply handler and
    /// never sets the busy flag.
    /// </summary>
    public async Task Loop()
    {
        // Still refuses to write while an awaited request is pending, so its message cannot be
        // sent in the middle of another call's exchange.
        ThrowIfWaitingForServer();
        try
        {
            await WriteAsync(new LoopClientMethod()).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // The exception is reported but not rethrown, so the returned task completes normally
            // even when the write fails.
            OnExceptionOccurred(ex);
        }
    }
    /// <summary>
    /// Forwards timestamp and token unchanged, nulls included, in a VerifyServiceClientMethod and
    /// returns the server's boolean verdict.
    /// </summary>
    public async Task<bool> VerifyService(string? timestamp, string? token)
    {
        ThrowIfWaitingForServer();
        // A fresh completion source per call, so a verdict can never be carried over from an
        // earlier request.
        var tcs = new TaskCompletionSource<bool>();
        isWaitingForServerResponse = true;
        try
        {
            // From here on the call follows the same subscribe, write and await sequence as Ping.
            Connection.MessageReceived += OnMessageReceived;
            await WriteAsync(new VerifyServiceClientMethod(timestamp, token)).ConfigureAwait(false);
            var value = await tcs.Task;
            isWaitingForServerResponse = false;
            return value;
        }
        catch (Exception ex)
        {
            isWaitingForServerResponse = false;
            OnExceptionOccurred(ex);
            // Faults the returned task with the caught exception, after the flag reset and the
            // event, as Ping does.
            return await Task.FromException<bool>(ex);
        }
        void OnMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            try
            {
                var message = e.Message ?? throw new ArgumentException($"{nameof(e.Message)} property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                var result = default(bool);
                // The verdict is true only for a "Boolean" reply whose Result is true; any other
                // reply shape reads as a failed verification.
                var resultRequest1 = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                if (resultRequest1?.ResultType == "Boolean")
                {
                    var resultRequest2 = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                    if (resultRequest2 != null)
                    {
                        result = resultRequest2.Result;
                    }
                }

                // Unsubscribing first makes this handler fire once, even when the server sends
                // several messages.
                Connection.MessageReceived -= OnMessageReceived;
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                Connection.MessageReceived -= OnMessageReceived;
                tcs.TrySetException(ex);
            }
        }
    }
    /// <summary>
    /// Sends the device name, the nullable enable flag and the product line in one request; no
    /// argument is checked here, so a null isEnable reaches the server as is.
    /// </summary>
    public async Task<bool> SetHDRStatus(string deviceName, bool? isEnable, ProductLine? product)
    {
        ThrowIfWaitingForServer();
        var tcs = new TaskCompletionSource<bool>();
        // Marks the instance busy until the server's reply to this HDR request has been read.
        isWaitingForServerResponse = true;
        try
        {
            Connection.MessageReceived += OnMessageReceived;
            // The request object is serialized as JSON text by WriteAsync before going onto the
            // pipe.
            await WriteAsync(new SetHDRStatusClientMethod(deviceName, isEnable, product)).ConfigureAwait(false);
            var value = await tcs.Task;
            isWaitingForServerResponse = false;
            return value;
        }
        catch (Exception ex)
        {
            isWaitingForServerResponse = false;
            OnExceptionOccurred(ex);
            return await Task.FromException<bool>(ex);
        }
        void OnMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            try
            {
                var message = e.Message ?? throw new ArgumentException($"{nameof(e.Message)} property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                var result = default(bool);
                // A reply of any type other than "Boolean" ends as false, the same value as an
                // explicit false from the server.
                var resultRequest1 = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                if (resultRequest1?.ResultType == "Boolean")
                {
                    var resultRequest2 = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                    if (resultRequest2 != null)
                    {
                        result = resultRequest2.Result;
                    }
                }

                Connection.MessageReceived -= OnMessageReceived;
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                Connection.MessageReceived -= OnMessageReceived;
                tcs.TrySetException(ex);
            }
        }
    }
    /// <summary>
    /// Sends the sid and the nullable enable flag and returns the server's boolean answer.
    /// </summary>
    public async Task<bool> SetColorFilterStatus(string sid, bool? isEnable)
    {
        ThrowIfWaitingForServer();
        var tcs = new TaskCompletionSource<bool>();
        isWaitingForServerResponse = true;
        try
        {
            Connection.MessageReceived += OnMessageReceived;
            // The write happens inside the try, so a broken pipe is reported through
            // ExceptionOccurred and the returned task.
            await WriteAsync(new SetColorFilterStatusClientMethod(sid, isEnable)).ConfigureAwait(false);
            var value = await tcs.Task;
            isWaitingForServerResponse = false;
            return value;
        }
        catch (Exception ex)
        {
            isWaitingForServerResponse = false;
            OnExceptionOccurred(ex);
            return await Task.FromException<bool>(ex);
        }
        void OnMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            try
            {
                var message = e.Message ?? throw new ArgumentException($"{nameof(e.Message)} property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                var result = default(bool);
                // Only the envelope's ResultType decides whether the typed Result is read at all.
                var resultRequest1 = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                if (resultRequest1?.ResultType == "Boolean")
                {
                    var resultRequest2 = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                    if (resultRequest2 != null)
                    {
                        result = resultRequest2.Result;
                    }
                }

                Connection.MessageReceived -= OnMessageReceived;
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                Connection.MessageReceived -= OnMessageReceived;
                tcs.TrySetException(ex);
            }
        }
    }
    /// <summary>
    /// The boolean returned is the status as the server reports it; a non-Boolean reply also yields
    /// false, so false alone cannot tell "off" from an unexpected reply.
    /// </summary>
    public async Task<bool> GetColorFilterStatus(string sid)
    {
        ThrowIfWaitingForServer();
        var tcs = new TaskCompletionSource<bool>();
        isWaitingForServerResponse = true;
        try
        {
            Connection.MessageReceived += OnMessageReceived;
            // Only the sid is sent; the request carries no enable flag.
            await WriteAsync(new GetColorFilterStatusClientMethod(sid)).ConfigureAwait(false);
            var value = await tcs.Task;
            isWaitingForServerResponse = false;
            return value;
        }
        catch (Exception ex)
        {
            isWaitingForServerResponse = false;
            OnExceptionOccurred(ex);
            return await Task.FromException<bool>(ex);
        }
        void OnMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            try
            {
                var message = e.Message ?? throw new ArgumentException($"{nameof(e.Message)} property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                var result = default(bool);
                var resultRequest1 = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                // A JSON reply of null deserializes to null here, so the check fails and the
                // status reads as false.
                if (resultRequest1?.ResultType == "Boolean")
                {
                    var resultRequest2 = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                    if (resultRequest2 != null)
                    {
                        result = resultRequest2.Result;
                    }
                }

                Connection.MessageReceived -= OnMessageReceived;
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                Connection.MessageReceived -= OnMessageReceived;
                tcs.TrySetException(ex);
            }
        }
    }
    /// <summary>
    /// Same shape as SetColorFilterStatus, but the sid and nullable flag go out in a
    /// SetNightLightStatusClientMethod.
    /// </summary>
    public async Task<bool> SetNightLightStatus(string sid, bool? isEnable)
    {
        ThrowIfWaitingForServer();
        var tcs = new TaskCompletionSource<bool>();
        isWaitingForServerResponse = true;
        try
        {
            // Attached before the write so an immediate reply still reaches this call's handler.
            Connection.MessageReceived += OnMessageReceived;
            await WriteAsync(new SetNightLightStatusClientMethod(sid, isEnable)).ConfigureAwait(false);
            var value = await tcs.Task;
            isWaitingForServerResponse = false;
            return value;
        }
        catch (Exception ex)
        {
            isWaitingForServerResponse = false;
            OnExceptionOccurred(ex);
            return await Task.FromException<bool>(ex);
        }
        void OnMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            try
            {
                var message = e.Message ?? throw new ArgumentException($"{nameof(e.Message)} property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                var result = default(bool);
                var resultRequest1 = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                if (resultRequest1?.ResultType == "Boolean")
                {
                    // Reached only for "Boolean" replies; a null from this second pass keeps the
                    // default false.
                    var resultRequest2 = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                    if (resultRequest2 != null)
                    {
                        result = resultRequest2.Result;
                    }
                }

                Connection.MessageReceived -= OnMessageReceived;
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                Connection.MessageReceived -= OnMessageReceived;
                tcs.TrySetException(ex);
            }
        }
    }
    /// <summary>
    /// Asks the server for the night light status for the given sid and returns its boolean reply.
    /// </summary>
    public async Task<bool> GetNightLightStatus(string sid)
    {
        ThrowIfWaitingForServer();
        var tcs = new TaskCompletionSource<bool>();
        isWaitingForServerResponse = true;
        try
        {
            Connection.MessageReceived += OnMessageReceived;
            await WriteAsync(new GetNightLightStatusClientMethod(sid)).ConfigureAwait(false);
            var value = await tcs.Task;
            isWaitingForServerResponse = false;
            return value;
        }
        catch (Exception ex)
        {
            // Reset before raising the event, so a handler of ExceptionOccurred may start a new
            // request right away.
            isWaitingForServerResponse = false;
            OnExceptionOccurred(ex);
            return await Task.FromException<bool>(ex);
        }
        void OnMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            try
            {
                var message = e.Message ?? throw new ArgumentException($"{nameof(e.Message)} property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                var result = default(bool);
                // Parse errors here go to the catch below and fault this call instead of escaping
                // into the pipe's event dispatch.
                var resultRequest1 = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                if (resultRequest1?.ResultType == "Boolean")
                {
                    var resultRequest2 = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                    if (resultRequest2 != null)
                    {
                        result = resultRequest2.Result;
                    }
                }

                Connection.MessageReceived -= OnMessageReceived;
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                Connection.MessageReceived -= OnMessageReceived;
                tcs.TrySetException(ex);
            }
        }
    }
    /// <summary>
    /// Sends the device name, the profile path and the product line; the path is passed as given
    /// with no check that the file exists on this side.
    /// </summary>
    public async Task<bool> InstallIccProfile(string deviceName, string profilePath, ProductLine? product)
    {
        ThrowIfWaitingForServer();
        var tcs = new TaskCompletionSource<bool>();
        isWaitingForServerResponse = true;
        try
        {
            Connection.MessageReceived += OnMessageReceived;
            // The busy flag set above keeps any other request from being written until this
            // install reply is read.
            await WriteAsync(new InstallIccProfileClientMethod(deviceName, profilePath, product)).ConfigureAwait(false);
            var value = await tcs.Task;
            isWaitingForServerResponse = false;
            return value;
        }
        catch (Exception ex)
        {
            isWaitingForServerResponse = false;
            OnExceptionOccurred(ex);
            return await Task.FromException<bool>(ex);
        }
        void OnMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            try
            {
                var message = e.Message ?? throw new ArgumentException($"{nameof(e.Message)} property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                var result = default(bool);
                // True only when the server answers with a Boolean result of true.
                var resultRequest1 = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                if (resultRequest1?.ResultType == "Boolean")
                {
                    var resultRequest2 = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                    if (resultRequest2 != null)
                    {
                        result = resultRequest2.Result;
                    }
                }

                Connection.MessageReceived -= OnMessageReceived;
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                Connection.MessageReceived -= OnMessageReceived;
                tcs.TrySetException(ex);
            }
        }
    }
    /// <summary>
    /// Sends the device name, the profile value and the product line in a
    /// RemoveIccProfileClientMethod and returns the server's boolean reply.
    /// </summary>
    public async Task<bool> RemoveIccProfile(string deviceName, string profile, ProductLine? product)
    {
        ThrowIfWaitingForServer();
        var tcs = new TaskCompletionSource<bool>();
        isWaitingForServerResponse = true;
        try
        {
            Connection.MessageReceived += OnMessageReceived;
            await WriteAsync(new RemoveIccProfileClientMethod(deviceName, profile, product)).ConfigureAwait(false);
            var value = await tcs.Task;
            isWaitingForServerResponse = false;
            return value;
        }
        catch (Exception ex)
        {
            isWaitingForServerResponse = false;
            OnExceptionOccurred(ex);
            // Rethrows the caught exception through the returned task after ExceptionOccurred has
            // seen it.
            return await Task.FromException<bool>(ex);
        }
        void OnMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            try
            {
                var message = e.Message ?? throw new ArgumentException($"{nameof(e.Message)} property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                var result = default(bool);
                var resultRequest1 = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                if (resultRequest1?.ResultType == "Boolean")
                {
                    var resultRequest2 = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                    if (resultRequest2 != null)
                    {
                        result = resultRequest2.Result;
                    }
                }

                // Removing the handler before SetResult keeps a reply to a later request from
                // reaching this call's completed tcs.
                Connection.MessageReceived -= OnMessageReceived;
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                Connection.MessageReceived -= OnMessageReceived;
                tcs.TrySetException(ex);
            }
        }
    }
    /// <summary>
    /// Sends the device path and nullable enable flag and returns the server's boolean reply.
    /// </summary>
    public async Task<bool> EnableDeviceProfile(string devicePath, bool? isEnabled)
    {
        ThrowIfWaitingForServer();
        var tcs = new TaskCompletionSource<bool>();
        isWaitingForServerResponse = true;
        try
        {
            Connection.MessageReceived += OnMessageReceived;
            // A write failure is caught below, where the flag is cleared before the exception is
            // passed on.
            await WriteAsync(new EnableDeviceProfileClientMethod(devicePath, isEnabled)).ConfigureAwait(false);
            var value = await tcs.Task;
            isWaitingForServerResponse = false;
            return value;
        }
        catch (Exception ex)
        {
            isWaitingForServerResponse = false;
            OnExceptionOccurred(ex);
            return await Task.FromException<bool>(ex);
        }
        void OnMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            try
            {
                var message = e.Message ?? throw new ArgumentException($"{nameof(e.Message)} property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                var result = default(bool);
                var resultRequest1 = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                // A reply whose ResultType is anything but "Boolean" leaves the result at its
                // false default.
                if (resultRequest1?.ResultType == "Boolean")
                {
                    var resultRequest2 = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                    if (resultRequest2 != null)
                    {
                        result = resultRequest2.Result;
                    }
                }

                Connection.MessageReceived -= OnMessageReceived;
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                Connection.MessageReceived -= OnMessageReceived;
                tcs.TrySetException(ex);
            }
        }
    }
    /// <summary>
    /// Takes no arguments; the state comes back as the server's boolean reply.
    /// </summary>
    public async Task<bool> GetCalibrationManagementState()
    {
        ThrowIfWaitingForServer();
        var tcs = new TaskCompletionSource<bool>();
        isWaitingForServerResponse = true;
        try
        {
            Connection.MessageReceived += OnMessageReceived;
            // The request object has no fields to fill, so only its type is serialized and sent.
            await WriteAsync(new GetCalibrationManagementStateClientMethod()).ConfigureAwait(false);
            var value = await tcs.Task;
            isWaitingForServerResponse = false;
            return value;
        }
        catch (Exception ex)
        {
            isWaitingForServerResponse = false;
            OnExceptionOccurred(ex);
            return await Task.FromException<bool>(ex);
        }
        void OnMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            try
            {
                var message = e.Message ?? throw new ArgumentException($"{nameof(e.Message)} property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                var result = default(bool);
                var resultRequest1 = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                // An empty or absent ResultType fails this check, so the state reads as false.
                if (resultRequest1?.ResultType == "Boolean")
                {
                    var resultRequest2 = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                    if (resultRequest2 != null)
                    {
                        result = resultRequest2.Result;
                    }
                }

                Connection.MessageReceived -= OnMessageReceived;
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                Connection.MessageReceived -= OnMessageReceived;
                tcs.TrySetException(ex);
            }
        }
    }
    /// <summary>
    /// Sends the nullable enable flag and product line and returns whether the server reported
    /// success.
    /// </summary>
    public async Task<bool> SetCalibrationManagementState(bool? isEnabled, ProductLine? product)
    {
        ThrowIfWaitingForServer();
        var tcs = new TaskCompletionSource<bool>();
        isWaitingForServerResponse = true;
        try
        {
            Connection.MessageReceived += OnMessageReceived;
            await WriteAsync(new SetCalibrationManagementStateClientMethod(isEnabled, product)).ConfigureAwait(false);
            // Suspends until the handler completes tcs; the flag stays set for the whole wait.
            var value = await tcs.Task;
            isWaitingForServerResponse = false;
            return value;
        }
        catch (Exception ex)
        {
            isWaitingForServerResponse = false;
            OnExceptionOccurred(ex);
            return await Task.FromException<bool>(ex);
        }
        void OnMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            try
            {
                var message = e.Message ?? throw new ArgumentException($"{nameof(e.Message)} property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                var result = default(bool);
                var resultRequest1 = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                // The typed pass runs only after this check, so a reply of another type is never
                // bound to a bool.
                if (resultRequest1?.ResultType == "Boolean")
                {
                    var resultRequest2 = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                    if (resultRequest2 != null)
                    {
                        result = resultRequest2.Result;
                    }
                }

                Connection.MessageReceived -= OnMessageReceived;
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                Connection.MessageReceived -= OnMessageReceived;
                tcs.TrySetException(ex);
            }
        }
    }
    /// <summary>
    /// Sends the schedule data, the nullable last trigger time and the product line together; nulls
    /// are forwarded unchanged.
    /// </summary>
    public async Task<bool> UpsertAppointment(AppointmentScheduleData? appointmentScheduleData, DateTimeOffset? lastTriggerDate, ProductLine? product)
    {
        ThrowIfWaitingForServer();
        var tcs = new TaskCompletionSource<bool>();
        isWaitingForServerResponse = true;
        try
        {
            Connection.MessageReceived += OnMessageReceived;
            // All three arguments travel in a single request, so the server receives them as one
            // message.
            await WriteAsync(new UpsertAppointmentClientMethod(appointmentScheduleData, lastTriggerDate, product)).ConfigureAwait(false);
            var value = await tcs.Task;
            isWaitingForServerResponse = false;
            return value;
        }
        catch (Exception ex)
        {
            isWaitingForServerResponse = false;
            OnExceptionOccurred(ex);
            return await Task.FromException<bool>(ex);
        }
        void OnMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            try
            {
                var message = e.Message ?? throw new ArgumentException($"{nameof(e.Message)} property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                var result = default(bool);
                var resultRequest1 = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                // A "Boolean" reply with Result true is the only outcome that returns true.
                if (resultRequest1?.ResultType == "Boolean")
                {
                    var resultRequest2 = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                    if (resultRequest2 != null)
                    {
                        result = resultRequest2.Result;
                    }
                }

                Connection.MessageReceived -= OnMessageReceived;
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                Connection.MessageReceived -= OnMessageReceived;
                tcs.TrySetException(ex);
            }
        }
    }
    /// <summary>
    /// Sends the appointment id and product line and returns the server's boolean reply.
    /// </summary>
    public async Task<bool> RemoveAppointment(string appointmentID, ProductLine? product)
    {
        ThrowIfWaitingForServer();
        var tcs = new TaskCompletionSource<bool>();
        isWaitingForServerResponse = true;
        try
        {
            Connection.MessageReceived += OnMessageReceived;
            await WriteAsync(new RemoveAppointmentClientMethod(appointmentID, product)).ConfigureAwait(false);
            var value = await tcs.Task;
            isWaitingForServerResponse = false;
            return value;
        }
        catch (Exception ex)
        {
            isWaitingForServerResponse = false;
            OnExceptionOccurred(ex);
            // The caller sees the original exception, not a wrapper, because the faulted task is
            // awaited here.
            return await Task.FromException<bool>(ex);
        }
        void OnMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            try
            {
                var message = e.Message ?? throw new ArgumentException($"{nameof(e.Message)} property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                var result = default(bool);
                var resultRequest1 = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                if (resultRequest1?.ResultType == "Boolean")
                {
                    var resultRequest2 = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                    if (resultRequest2 != null)
                    {
                        result = resultRequest2.Result;
                    }
                }

                // Detaching here leaves the connection with no handler from this call once its
                // reply is consumed.
                Connection.MessageReceived -= OnMessageReceived;
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                Connection.MessageReceived -= OnMessageReceived;
                tcs.TrySetException(ex);
            }
        }
    }
    /// <summary>
    /// Sends only the product line; the returned boolean is whatever the server reports in its
    /// Boolean reply.
    /// </summary>
    public async Task<bool> RestartAppWithAdmin(ProductLine? product)
    {
        ThrowIfWaitingForServer();
        var tcs = new TaskCompletionSource<bool>();
        isWaitingForServerResponse = true;
        try
        {
            Connection.MessageReceived += OnMessageReceived;
            // As in the other awaited methods, this write is made only after the reply handler is
            // attached.
            await WriteAsync(new RestartAppWithAdminClientMethod(product)).ConfigureAwait(false);
            var value = await tcs.Task;
            isWaitingForServerResponse = false;
            return value;
        }
        catch (Exception ex)
        {
            isWaitingForServerResponse = false;
            OnExceptionOccurred(ex);
            return await Task.FromException<bool>(ex);
        }
        void OnMessageReceived(object? sender, ConnectionMessageEventArgs<string> e)
        {
            try
            {
                var message = e.Message ?? throw new ArgumentException($"{nameof(e.Message)} property of received H.Pipes.Args.ConnectionMessageEventArgs<string> object is null");
                var result = default(bool);
                var resultRequest1 = JsonSerializer.Deserialize<ReturnMethodResultRequest>(message);
                // If the reply is not a Boolean result, the call completes with false and raises
                // no exception.
                if (resultRequest1?.ResultType == "Boolean")
                {
                    var resultRequest2 = JsonSerializer.Deserialize<ReturnMethodResultRequest<bool>>(message);
                    if (resultRequest2 != null)
                    {
                        result = resultRequest2.Result;
                    }
                }

                Connection.MessageReceived -= OnMessageReceived;
                tcs.SetResult(result);
            }
            catch (Exception ex)
            {
                Connection.MessageReceived -= OnMessageReceived;
                tcs.TrySetException(ex);
            }
        }
    }
    /// <summary>
    /// Shared by every request method; the RpcRequest constraint limits it to request objects, and
    /// the caller's concrete type is inferred as T, so that type's properties are serialized. None
    /// of the callers passes a cancellation token, so writes use the default.
    /// </summary>
    private async Task WriteAsync<T>(T method, CancellationToken cancellationToken = default) where T : RpcRequest
    {
        var json = JsonSerializer.Serialize(method);
        // Goes through Connection, so writing before Initialize throws InvalidOperationException
        // here.
        await Connection.WriteAsync(json, cancellationToken).ConfigureAwait(false);
    }
}
