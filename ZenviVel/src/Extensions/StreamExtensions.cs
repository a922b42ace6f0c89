/*
 * Copies one stream into another through a fixed buffer, reporting the running byte total after
 * each write and passing a cancellation token to every read and write.
 */
namespace ZenviVel.Extensions
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;

    public static class StreamExtensions
    {
        public static async Task CopyToAsync(this Stream source, Stream destination, int bufferSize, IProgress<long>? progress = null, ILogger? logger = null, CancellationToken cancellationToken = default)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            if (!source.CanRead)
                throw new ArgumentException("Has to be readable", nameof(source));
            if (destination == null)
                throw new ArgumentNullException(nameof(destination));
            if (!destination.CanWrite)
                throw new ArgumentException("Has to be writable", nameof(destination));
            if (bufferSize < 0)
                throw new ArgumentOutOfRangeException(nameof(bufferSize));

            var buffer = new byte[bufferSize];
            long totalBytesRead = 0;

            try
            {
                int bytesRead;
                // The loop ends when a read returns 0 at end of stream. With an 81920-byte buffer,
                // the reports run 81920, 163840 and so on.
                while ((bytesRead = await source.ReadAsync(buffer, 0, buffer.Length, cancellationToken).ConfigureAwait(false)) != 0)
                {
                    await destination.WriteAsync(buffer, 0, bytesRead, cancellationToken).ConfigureAwait(false);
                    totalBytesRead += bytesRead;
                    progress?.Report(totalBytesRead);
                }
            }
            catch (OperationCanceledException cancel)
            {
                logger?.LogInformation(cancel, "CopyToAsync was canceled");
            }
            catch (Exception ex)
            {
                // Any other failure is logged and then rethrown unchanged.
                logger?.LogError(ex, "CopyToAsync failed");
                throw;
            }
        }
    }
}
