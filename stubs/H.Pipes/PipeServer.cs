// Stand-in for the H.Pipes package (not served): the server end of a named pipe, which accepts
// any number of clients and gives each its own connection.
using System.IO.Pipes;
using H.Formatters;
using H.Pipes.Args;

namespace H.Pipes;

public sealed class PipeServer<T> : IAsyncDisposable
{
    private readonly string pipeName;
    private readonly IFormatter formatter;
    private CancellationTokenSource? listening;

    public PipeServer(string pipeName, IFormatter? formatter = null)
    {
        this.pipeName = pipeName;
        this.formatter = formatter ?? new NewtonsoftJsonFormatter();
    }

    public event EventHandler<ConnectionEventArgs<T>>? ClientConnected;

    public event EventHandler<ConnectionEventArgs<T>>? ClientDisconnected;

    public event EventHandler<ConnectionMessageEventArgs<T>>? MessageReceived;

    public event EventHandler<ExceptionEventArgs>? ExceptionOccurred;

    /// <summary>
    /// Creates each listening stream; set it to give the pipe an access list.
    /// </summary>
    public Func<string, NamedPipeServerStream> CreatePipeStreamFunc { get; set; } = name =>
        new NamedPipeServerStream(name, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

    /// <summary>
    /// Opens the first listening stream, then keeps accepting clients in the background until
    /// DisposeAsync.
    /// </summary>
    public Task StartAsync(CancellationToken cancellationToken = default)
    {
        listening = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        var token = listening.Token;
        var stream = CreatePipeStreamFunc(pipeName);
        _ = Task.Run(async () =>
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    await stream.WaitForConnectionAsync(token);
                    var connection = new PipeConnection<T>(stream, formatter);
                    connection.MessageReceived += (_, e) => MessageReceived?.Invoke(this, e);
                    connection.ExceptionOccurred += (_, e) => ExceptionOccurred?.Invoke(this, e);
                    connection.Disconnected += (_, e) => ClientDisconnected?.Invoke(this, e);
                    ClientConnected?.Invoke(this, new ConnectionEventArgs<T>(connection));
                    connection.Start();
                }
                catch (OperationCanceledException)
                {
                    await stream.DisposeAsync();
                    break;
                }
                catch (Exception exception)
                {
                    await stream.DisposeAsync();
                    ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(exception));
                }
                stream = CreatePipeStreamFunc(pipeName);
            }
        });
        return Task.CompletedTask;
    }

    /// <summary>
    /// Stops accepting clients; connections already made stay open.
    /// </summary>
    public ValueTask DisposeAsync()
    {
        listening?.Cancel();
        return ValueTask.CompletedTask;
    }
}
