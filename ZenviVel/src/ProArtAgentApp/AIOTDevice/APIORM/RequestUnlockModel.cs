/*
 * Names one serial number plus nullable flags for unlocking tasks and OSD profiles.
 */
namespace ZenviVel.ProArtAgentApp.AIOTDevice.APIORM
{
    public class RequestUnlockModel
    {
        public string SerialNumber { get; set; } = string.Empty;
        public bool? UnlockTask { get; set; } = null;
        public bool? UnlcokOSDProfile { get; set; } = null;
    }
}
