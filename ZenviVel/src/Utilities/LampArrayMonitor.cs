/*
 * Returns true only when a service named exactly logi_lamparray_service, compared
 * case-sensitively, is currently running.
 */
using System;
using System.Linq;
using System.ServiceProcess;

namespace ZenviVel.Utilities
{
    public static class LampArrayMonitor
    {

        public static bool IsLampArrayRunning()
        {
            // GetServices runs outside the try, so its exceptions reach the caller.
            var svrList = ServiceController.GetServices();
            try
            {
                var targetSvr = svrList.FirstOrDefault(s => s.ServiceName.Equals("logi_lamparray_service"));
                return targetSvr != null && targetSvr.Status == ServiceControllerStatus.Running;
            }
            catch (Exception)
            {
                return false;
            }
        }


    }
}
