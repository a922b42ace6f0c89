/*
 * Decides whether the machine counts as located in mainland China by chaining three checks,
 * cheapest first: the local time zone id, a failed five-second GET to Google, and a Microsoft home
 * page redirect whose final URL carries a China marker. A check that fails, or any exception, ends
 * with false.
 */
using System.Net.Http;
using Microsoft.Extensions.Logging;

namespace ZenviVel.Utilities;

public static class GeoLocationChecker
{
    static readonly string GoogleUrl = "https://www.google.com/";
    static readonly string MicrosoftUrl = "https://www.microsoft.com/";
    public static async Task<bool> CheckIsLocatedCN(ILogger logger)
    {
        try
        {
            logger.LogInformation("Check CM Region Start");
            var isTimeZoneCN  = TimeZoneInfo.Local.Id.Contains("China Standard Time");
            if (!isTimeZoneCN)
            {
                logger.LogInformation("Not CN TimeZone");
                return false;
            }

            // Reaching Google means not in China, so the slower redirect probe runs only when this
            // GET fails.
            var canConnectToGoogle = await CanConnectToUrlAsync(GoogleUrl, logger);
            if (canConnectToGoogle)
            {
                logger.LogInformation("Can connect to Google");
                return false;
            }

            var isContainCN = UrlContainsCNRedirect(MicrosoftUrl, logger);
            if (isContainCN == true)
            {
                return true;
            }
            
            return false;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Check CN Region failed.");
            return false;
        }
    }


    /// <summary>
    /// A timeout, a connection error or a non-2xx status all yield false.
    /// </summary>
    static async Task<bool> CanConnectToUrlAsync(string url,ILogger logger)
    {
        try
        {
            using var client = new HttpClient();
            client.Timeout = TimeSpan.FromSeconds(5);
            var response = await client.GetAsync(url);
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "CanConnectToUrlAsync Error");
            return false;
        }
    }

    public static string? GetFinalUrl(string url, ILogger logger)
    {
        string? finalUrl = null;
        try
        {
            // An unregistered ProgID gives a null type, so CreateInstance throws and the catch
            // returns null.
            Type winHttpType = Type.GetTypeFromProgID("WinHttp.WinHttpRequest.5.1");
            dynamic? httpClient = Activator.CreateInstance(winHttpType);

            // 6 = WinHttpRequestOption_EnableRedirects
            httpClient.Option[6] = true;
            // False makes the request synchronous, so Send blocks until the redirects finish or a
            // timeout fires.
            httpClient.Open("GET", url, false);
            // Milliseconds for resolve, connect, send and receive, in that order.
            httpClient.SetTimeouts(5000, 5000, 5000, 1000);
            httpClient.Send();

            // 1 = WinHttpRequestOption_URL
            finalUrl = httpClient.Option[1];
            return finalUrl;
        }
        catch (Exception e)
        {
            logger.LogError(e, "GetFinalUrl failed");
            return null;
        }
    }

    public static bool UrlContainsCNRedirect(string url, ILogger logger)
    {
        var finalUrl = GetFinalUrl(url, logger);
        if (string.IsNullOrEmpty(finalUrl))
        {
            logger.LogError("Unable to obtain the final redirect URL");
            return false;
        }

        logger.LogInformation("UrlContainsCNRedirect] Final URL: {FinalUrl}", finalUrl);
        // The match is ordinal and case-sensitive: a final URL ending in /zh-cn/ passes, as does
        // any URL containing /cn.
        return finalUrl.Contains("zh-cn") || finalUrl.Contains("/cn");
    }
}
