/*
 * Holds an HTTP response code, a message and a handle code returned by a request.
 */
namespace ZenviVel.ProArtAgentApp.AIOTDevice.APIORM
{
    public class ColorManagerHttpResponse
    {
        public int httpResponse { get; set; }
        public string message { get; set; }
        public int handleCode { get; set; }
    }
}
