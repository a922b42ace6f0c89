/*
 * Request shape for applying OSD settings: a target id plus a list pairing each mode index with
 * the setting string to apply.
 */
using System.Collections.Generic;

namespace ZenviVel.ProArtAgentApp.AIOTDevice.APIORM
{
    public class OsdApplyRequestData
    {
        public string id { get; set; } = string.Empty;
        public List<OSDSettingData> settings { get; set; } = new List<OSDSettingData>();
    }

    public class OSDSettingData 
    {
        public int modeIndex { get; set; } 
        public string setting { get; set; } = null;
    }
}
