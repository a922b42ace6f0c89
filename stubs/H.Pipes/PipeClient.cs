// Stand-in for the H.Pipes package (not served): the client end of a named pipe, which can
// reconnect by itself after the server goes away.
using System.IO.Pipes;
using H.Formatters;
using H.Pipes.Args;

namespace H.Pipes;

public sealed class PipeClient<T> : IPipeConnection<T>, IAsyncDisposable
{
    /// <summary>
    /// The retry delay is fixed at 100 ms in this stub, whereas H.Pipes takes the reconnection
    /// interval as an optional constructor argument.
    /// </summary>
    private static readonly TimeSpan ReconnectionInterval = TimeSpan.FromMilliseconds(100);
    private readonly string pipeName;
    private readonly IFormatter formatter;
    private PipeConnection<T>? connection;
    private bool isDisconnecting;

    public PipeClient(string pipeName, IFormatter? formatter = null)
    {
        this.pipeName = pipeName;
        this.formatter = formatter ?? new NewtonsoftJsonFormatter();
    }

    public event EventHandler<ConnectionMessageEventArgs<T>>? MessageReceived;

    public event EventHandler<ExceptionEventArgs>? ExceptionOccurred;

    public event EventHandler<ConnectionEventArgs<T>>? Connected;

    public event EventHandler<ConnectionEventArgs<T>>? Disconnected;

    /// <summary>
    /// When true, a connection that the server closed is opened again, and a write made while
    /// disconnected connects first.
    /// </summary>
    public bool AutoReconnect { get; set; } = true;

    public bool IsConnected => connection?.IsConnected == true;

    public bool IsConnecting { get; private set; }

    public async Task ConnectAsync(CancellationToken cancellationToken = default)
    {
        isDisconnecting = false;
        IsConnecting = true;
        try
        {
            // The server name is always "." (the local machine) in this stub, whereas H.Pipes lets
            // the constructor name the server to connect to.
            var stream = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
            try
            {
                await stream.ConnectAsync(cancellationToken);
            }
            catch
            {
                await stream.DisposeAsync();
                throw;
            }
            var opened = new PipeConnection<T>(stream, formatter);
            opened.MessageReceived += (_, e) => MessageReceived?.Invoke(this, e);
            opened.ExceptionOccurred += (_, e) => ExceptionOccurred?.Invoke(this, e);
            opened.Disconnected += OnDisconnected;
            connection = opened;
            opened.Start();
            Connected?.Invoke(this, new ConnectionEventArgs<T>(opened));
        }
        finally
        {
            IsConnecting = false;
        }
    }

    private async void OnDisconnected(object? sender, ConnectionEventArgs<T> e)
    {
        Disconnected?.Invoke(this, e);
        while (AutoReconnect && !isDisconnecting && !IsConnected)
        {
            await Task.Delay(ReconnectionInterval);
            try
            {
                if (!isDisconnecting && !IsConnecting && !IsConnected)
                {
                    await ConnectAsync();
                }
            }
            catch (Exception exception)
            {
                ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(exception));
            }
        }
    }

    public async Task WriteAsync(T value, CancellationToken cancellationToken = default)
    {
        if (!IsConnected && AutoReconnect && !IsConnecting)
        {
            await ConnectAsync(cancellationToken);
        }
        var current = connection;
        if (current == null || !current.IsConnected)
        {
            throw new InvalidOperationException("The pipe client is not connected.");
        }
        await current.WriteAsync(value, cancellationToken);
    }

    public async Task DisconnectAsync(CancellationToken cancellationToken = default)
    {
        isDisconnecting = true;
        if (connection != null)
        {
            await connection.DisposeAsync();
            connection = null;
        }
    }

    public async ValueTask DisposeAsync() => await DisconnectAsync();
}
