/*
 * Holds a bind action request for a device; code and invite are optional and stay null unless set.
 */
namespace ZenviVel.ProArtAgentApp.AIOTDevice.APIORM
{
    public class BindActionData
    {
        public string device { get; set; } = string.Empty;
        public int action { get; set; }
        public string? code { get; set; } = null;
        public string token { get; set; } = string.Empty;
        public int? invite { get; set; } = null;
    }
}
