/*
 * Holds the result of a bind for a device: a handle code and a message.
 */
namespace ZenviVel.ProArtAgentApp.AIOTDevice.APIORM
{
    public class BindResultData
    {
        public string device { get; set; } = string.Empty;
        public int handleCode { get; set; }
        public string message { get; set; } = string.Empty;
    }
}
