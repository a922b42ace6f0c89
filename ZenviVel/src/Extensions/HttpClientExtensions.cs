/*
 * Downloads a URL into a stream and, when both a progress sink and a Content-Length are present,
 * reports the completed fraction from 0 to 1.
 */
namespace ZenviVel.Extensions
{
    using System;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.Extensions.Logging;

    public static class HttpClientExtensions
    {
        public static async Task DownloadAsync(this HttpClient client, string requestUri, Stream destination, IProgress<float>? progress = null, ILogger? logger = null, CancellationToken cancellationToken = default)
        {
            // ResponseHeadersRead returns once the headers arrive, so the body is streamed rather
            // than buffered. The token is not passed here, so cancellation takes effect only once
            // the body is being read.
            using (HttpResponseMessage response = await client.GetAsync(requestUri, HttpCompletionOption.ResponseHeadersRead))
            {
                // A non-success status throws before anything is written to the destination.
                response.EnsureSuccessStatusCode();
                var contentLength = response.Content.Headers.ContentLength;
                logger?.LogInformation($"Content-Length: {contentLength}");
                using (Stream download = await response.Content.ReadAsStreamAsync(cancellationToken))
                {
                    // no progress... no contentLength... very sad
                    if (progress is null || !contentLength.HasValue)
                    {
                        await download.CopyToAsync(destination);
                        return;
                    }
                    // Such progress and contentLength much reporting Wow!
                    Progress<long> relativeProgress = new Progress<long>(totalBytes => progress.Report(totalBytes / (float)contentLength.Value));
                    await download.CopyToAsync(destination, 81920, relativeProgress!, logger, cancellationToken);
                    // A final 1 marks completion.
                    progress.Report(1);
                }
            }
        }
    }
}
