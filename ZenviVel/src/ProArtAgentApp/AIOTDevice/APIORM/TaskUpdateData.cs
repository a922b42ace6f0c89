/*
 * Carries the outcome of one appointment run: its result status, the device and the appointment id
 * and tag it belongs to, two timestamps, the produced profile names and file paths, a state code,
 * notes and an error code.
 */
using ZenviVel.DataType;
using System.Collections.Generic;
using System.Reflection.Emit;

namespace ZenviVel.ProArtAgentApp.AIOTDevice.APIORM
{
    public class TaskUpdateData
    {
        public AppointmentResultStatus result { get; set; }
        public List<string> ResultFilePath { get; set; } = new List<string>();//檔案路徑陣列
        public string Device { get; set; } =  string.Empty;
        public string appoId { get; set; } = string.Empty;
        public string appoTag { get; set; } = string.Empty;
        public long taskTimestamp { get; set; }
        public long timestamp { get; set; }
        public string profileName { get; set; } = string.Empty;
        public List<string> profileNameDetail { get; set; } = new List<string> ();
        public int state { get; set; }
        public string notes { get; set; } = string.Empty;
        public int HITError { get; set; }
    }
}
