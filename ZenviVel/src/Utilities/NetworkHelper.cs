/*
 * Tells whether at least one real network interface is up. Interfaces that are down, are loopback
 * or tunnel types, are slower than the caller's minimum, or have "virtual" in their name or
 * description are skipped. The first interface that survives every filter returns true.
 */
using System.Net.NetworkInformation;

namespace ZenviVel.Utilities
{
    public class NetworkHelper
    {
        public static bool IsNetworkAvailable()
        {

            // A minimum of 0 lets any speed through, so only the other filters apply.
            return IsNetworkAvailable(0);
        }

        public static bool IsNetworkAvailable(long minimumSpeed)
        {
            if (NetworkInterface.GetIsNetworkAvailable() == false)
                return false;

            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                // discard because of standard reasons
                if ((ni.OperationalStatus != OperationalStatus.Up) ||
                    (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) ||
                    (ni.NetworkInterfaceType == NetworkInterfaceType.Tunnel))
                    continue;

                // this allow to filter modems, serial, etc.
                if (ni.Speed < minimumSpeed)
                    continue;

                // discard virtual cards (virtual box, virtual pc, etc.)
                if (ni.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    ni.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0)
                    continue;

                // This check is still needed after the virtual filter, because this adapter's
                // description does not contain that word.
                if ((ni.Description.Equals("Microsoft Loopback Adapter", StringComparison.OrdinalIgnoreCase)))
                    continue;

                return true;
            }
            return false;
        }
    }
}
