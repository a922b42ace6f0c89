/*
 * Shuts the machine down through WMI's Win32Shutdown method and puts it to sleep through the
 * Windows Forms suspend call. Both methods return true whenever no exception escapes.
 */
using System.Linq;
using System.Management;
using System.Windows.Forms;

namespace ZenviVel.Utilities
{
    public static class PowerHelper
    {
        public static bool ShutDown()
        {
            ManagementBaseObject outParams = null;

            var mc = new ManagementClass("Win32_OperatingSystem");
            mc.Get();
            // This is set before the method call because a shutdown needs its privilege enabled on
            // the WMI connection.
            mc.Scope.Options.EnablePrivileges = true;
            ManagementBaseObject inParams = mc.GetMethodParameters("Win32Shutdown");
            inParams["Flags"] = "1";
            inParams["Reserved"] = "0";
            foreach (var mo in mc.GetInstances().OfType<ManagementObject>())
            {
                outParams = mo.InvokeMethod("Win32Shutdown", inParams, null);
            }
            return true;
        }
        public static bool Sleep()
        {
            // The suspend is not forced and wake events stay enabled; the returned success flag is
            // ignored.
            Application.SetSuspendState(PowerState.Suspend, false, false);
            return true;
        }
    }
}
