/*
 * Answers the laptop question by asking WMI for the chassis types of each system enclosure, and
 * returns true for the first enclosure whose first listed type is 8, 9, 10 or 21.
 */
using System.Linq;
using System.Management;

namespace ZenviVel.Utilities
{
    public static class HardwareDetctor
    {
        public static bool IsLaptop()
        {
            try
            {
                using var objSearcher = new ManagementObjectSearcher("SELECT ChassisTypes FROM Win32_SystemEnclosure");
                foreach (var obj in objSearcher.Get().OfType<ManagementObject>())
                {
                    ushort[] chassisTypes = (ushort[])obj["ChassisTypes"];
                    // An enclosure that reports no chassis types is skipped rather than treated as
                    // a failure.
                    if (chassisTypes == null || chassisTypes.Length == 0)
                        continue;

                    ushort chassis = chassisTypes[0];

                    if (chassis == 8 || chassis == 9 || chassis == 10 || chassis == 21)
                    {

                        return true;
                    }
                } 
            }
            catch (Exception ex)
            {
                // WMI errors go only to the console and are reported as false.
                Console.WriteLine("WMI 查詢錯誤: " + ex.Message);
                return false;
            }
            return false;
        }


    }
}
