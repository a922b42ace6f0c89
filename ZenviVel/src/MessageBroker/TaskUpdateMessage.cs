/*
 * Bundles task update data and upload file data into one message; the constructor stores both
 * references as passed, without null checks.
 */
using ZenviVel.ProArtAgentApp.AIOTDevice.APIORM;

namespace ZenviVel.MessageBroker;
public class TaskUpdateMessage
{
    public TaskUpdateData TaskData { get; set; }
    public UploadFileData UploadData { get; set; }

    public TaskUpdateMessage(TaskUpdateData taskUpdateData, UploadFileData uploadFileData)
    {
        TaskData = taskUpdateData;
        UploadData = uploadFileData;
    }
}
