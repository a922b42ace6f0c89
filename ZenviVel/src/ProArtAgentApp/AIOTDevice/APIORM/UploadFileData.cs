/*
 * Pairs a device and a task id with the path of a file to upload.
 */
namespace ZenviVel.ProArtAgentApp.AIOTDevice.APIORM
{
    public class UploadFileData
    {
        public string Device { get; set; }
        public string TaskId { get; set; }
        public string UploadPath { get; set; }
    }
}
