// Stand-in for the H.Pipes package (not served): one end of a named pipe that carries whole
// messages, each written as a 4-byte big-endian length followed by the formatter's bytes.
using System.Buffers.Binary;
using System.IO.Pipes;
using H.Formatters;
using H.Pipes.Args;

namespace H.Pipes;

public interface IPipeConnection<T>
{
    event EventHandler<ConnectionMessageEventArgs<T>>? MessageReceived;

    event EventHandler<ExceptionEventArgs>? ExceptionOccurred;

    Task WriteAsync(T value, CancellationToken cancellationToken = default);
}

public sealed class PipeConnection<T> : IPipeConnection<T>, IAsyncDisposable
{
    private readonly PipeStream stream;
    private readonly IFormatter formatter;
    private readonly SemaphoreSlim writeLock = new(1, 1);
    private readonly CancellationTokenSource readCancellation = new();

    internal PipeConnection(PipeStream stream, IFormatter formatter)
    {
        this.stream = stream;
        this.formatter = formatter;
    }

    public event EventHandler<ConnectionMessageEventArgs<T>>? MessageReceived;

    public event EventHandler<ExceptionEventArgs>? ExceptionOccurred;

    public event EventHandler<ConnectionEventArgs<T>>? Disconnected;

    public bool IsConnected => stream.IsConnected && !readCancellation.IsCancellationRequested;

    /// <summary>
    /// Reads messages in order until the other end closes the pipe, then raises Disconnected once.
    /// </summary>
    internal void Start()
    {
        _ = Task.Run(async () =>
        {
            try
            {
                var header = new byte[4];
                while (await ReadExactlyAsync(header))
                {
                    var body = new byte[BinaryPrimitives.ReadInt32BigEndian(header)];
                    if (!await ReadExactlyAsync(body))
                    {
                        break;
                    }
                    MessageReceived?.Invoke(this, new ConnectionMessageEventArgs<T>(this, formatter.Deserialize<T>(body)!));
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception exception)
            {
                ExceptionOccurred?.Invoke(this, new ExceptionEventArgs(exception));
            }
            readCancellation.Cancel();
            Disconnected?.Invoke(this, new ConnectionEventArgs<T>(this));
        });
    }

    private async Task<bool> ReadExactlyAsync(byte[] buffer)
    {
        int read = 0;
        while (read < buffer.Length)
        {
            int count = await stream.ReadAsync(buffer.AsMemory(read), readCancellation.Token);
            if (count == 0)
            {
                return false;
            }
            read += count;
        }
        return true;
    }

    public async Task WriteAsync(T value, CancellationToken cancellationToken = default)
    {
        var body = formatter.Serialize(value);
        var frame = new byte[4 + body.Length];
        BinaryPrimitives.WriteInt32BigEndian(frame, body.Length);
        body.CopyTo(frame, 4);

        await writeLock.WaitAsync(cancellationToken);
        try
        {
            await stream.WriteAsync(frame, cancellationToken);
            await stream.FlushAsync(cancellationToken);
        }
        finally
        {
            writeLock.Release();
        }
    }

    public async ValueTask DisposeAsync()
    {
        readCancellation.Cancel();
        await stream.DisposeAsync();
    }
}
