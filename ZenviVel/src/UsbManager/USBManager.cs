/*
 * Static table mapping USBIdentity to names; PID comes first, so "1100" is the PID.
 */
using System.Collections.Generic;


namespace ZenviVel.UsbManager
{
    public static class USBManager
    {
        public static Dictionary<USBIdentity, string> SupportList = new Dictionary<USBIdentity, string>()
        {
            { new USBIdentity("1100","0BDA"), "Reltek"}
        };
    }
}
