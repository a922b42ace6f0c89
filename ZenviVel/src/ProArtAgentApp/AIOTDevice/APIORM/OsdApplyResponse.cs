/*
 * Result of an OSD apply request: the id, a numeric result, reason text and a handle code.
 */
namespace ZenviVel.ProArtAgentApp.AIOTDevice.APIORM
{
    public class OsdApplyResponse
    {
        public string id { get; set; } = "";
        public int result { get; set; } = 0;
        public string reason { get; set; } = "";
        public int handelCode { get; set; } = 0;
    }
}
