/*
 * Builds a text dump of the USB device hierarchy under each host controller that WMI's
 * Win32_USBController returns. GetUSBDeviceTree resolves each controller to a Configuration
 * Manager device node and hands it to PassThroughNode. PassThroughNode walks that node's subtree
 * depth-first without recursion, using CM_Get_Child, CM_Get_Sibling and CM_Get_Parent as a cursor.
 * GetDeviceEntity turns a node into a Win32PnPEntity through its instance ID and a WMI lookup, and
 * IsUSBDevice reuses it to pick children. One StringBuilder collects all output.
 */
using System;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using ZenviVel.Logger;

namespace ZenviVel.UsbManager
{
    public class UsbDeviceTreeHelper
    {
        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern int CM_Locate_DevNodeA(ref int pdnDevInst, string pDeviceID, int ulFlags);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern int CM_Get_Child(out int pdnDevInst, int dnDevInst, int ulFlags);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern int CM_Get_Sibling(out int pdnDevInst, int dnDevInst, int ulFlags);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern int CM_Get_Device_ID(int dnDevInst, StringBuilder Buffer, uint BufferLen, int ulFlags = 0);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern int CM_Get_Device_ID_Size(out uint pulLen, int dnDevInst, uint flags);

        private const int CM_LOCATE_DEVNODE_NORMAL = 0x00000000; // Locate node with filter CM_LOCATE_DEVNODE_NORMAL only

        [DllImport("setupapi.dll")]
        private static extern int CM_Get_Parent(out int pdnDevInst, int dnDevInst, int ulFlags);

        private const int CR_SUCCESS = (0x00000000);

        /// <summary>
        /// Returns a timestamp header line followed by one tree per controller, in the order WMI
        /// enumerates them. With no controllers, only the header is returned.
        /// </summary>
        public static string GetUSBDeviceTree()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("USB Device Tree Created Date: ");
            sb.Append(DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine);

            // 取得系統中所有現存的PCI裝置資訊
            ManagementObjectSearcher management = new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_USBController");

            foreach (ManagementObject obj in management.Get())
            {
                // 一個一個取得USB主機訊息
                int devNode = 0;
                string did = (string)obj["DeviceID"];
                // 用CM_Locate_DevNodeA取得有Dev的Node
                int retval = CM_Locate_DevNodeA(ref devNode, did, CM_LOCATE_DEVNODE_NORMAL);

                PassThroughNode(devNode, sb);
            }

            return sb.ToString();
        }

        private static void PassThroughNode(int devNode, StringBuilder output)
        {
            // curNode is the walk's cursor, level is the indentation depth below the controller,
            // and childNode receives each CM_* out result.
            bool bDone = false;
            int curNode = devNode;
            int level = 0;
            int childNode = 0;
            int retval = 0;
            bool print_devinfo = true;
            while (!bDone)
            {
                Win32PnPEntity devEntity = GetDeviceEntity(curNode);
                if (print_devinfo)
                {
                    // Indents two spaces per level, so a device two hops below the controller gets
                    // four leading spaces.
                    for (int i = 0; i < level; i++)
                        output.Append("  ");

                    // A null entity from a failed ID lookup leaves an empty line, because
                    // AppendLine(null) writes only the line break.
                    output.AppendLine(devEntity?.ToString());

                    print_devinfo = false;
                }
                // Check if there Child Node
                retval = CM_Get_Child(out childNode, curNode, 0);
                // Scans from the first child across its siblings until one passes IsUSBDevice. If
                // none does, the last CM_Get_Sibling failure ends the scan with a non-zero retval.
                while (retval == CR_SUCCESS && !IsUSBDevice(childNode))
                    retval = CM_Get_Sibling(out childNode, childNode, 0);
                if (retval == CR_SUCCESS)
                {
                    if (IsUSBDevice(childNode))
                    { // 檢查Hub是否為USB裝置
                        level++;
                        curNode = childNode;
                        print_devinfo = true;
                        continue;
                    }
                }

                // No USB child was found, so backtrack: take the next sibling if there is one,
                // otherwise climb to the parent and try again from there.
                while (true)
                {
                    // Stopping at the root keeps the walk inside this controller's subtree.
                    if (curNode == devNode)
                    {
                        bDone = true;
                        break;
                    }
                    // check if there Sibling Node
                    retval = CM_Get_Sibling(out childNode, curNode, 0);
                    if (retval == CR_SUCCESS)
                    {
                        curNode = childNode;
                        print_devinfo = true;
                        break;
                    }

                    retval = CM_Get_Parent(out childNode, curNode, 0);
                    if (retval == CR_SUCCESS)
                    {
                        level--;
                        curNode = childNode;
                        if (curNode == devNode)
                        {
                            bDone = true;
                            break;
                        }
                    }
                    else
                    {
                        bDone = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when either CM call fails. Otherwise the entity always has DeviceID set,
        /// and its other fields are filled from WMI when a match exists.
        /// </summary>
        private static Win32PnPEntity GetDeviceEntity(int devNode)
        {
            uint sizeBackwardCompat = 0;
            int retval = CM_Get_Device_ID_Size(out sizeBackwardCompat, devNode, 0);
            if (retval != CR_SUCCESS)
            {
                Console.WriteLine($"Can't locate devNode - {devNode}");
                return null;
            }
            else
            {
                // The reported size excludes the terminating null, hence the extra character in
                // both the capacity and the length passed in.
                StringBuilder sb = new StringBuilder((int)sizeBackwardCompat + 1);
                retval = CM_Get_Device_ID(devNode, sb, sizeBackwardCompat + 1);
                if (retval != CR_SUCCESS)
                {
                    Console.WriteLine($"Can't locate devNode - {devNode}");
                    return null;
                }
                else
                {
                    Win32PnPEntity device = new Win32PnPEntity
                    {
                        DeviceID = sb.ToString(),
                    };

                    // WQL string literals treat a backslash as an escape, so each backslash
                    // becomes the % wildcard and each quote is escaped. An ID A\B\C is matched as
                    // A%B%C, which can also match other IDs.
                    string deviceQuery = @"SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE '" + device.DeviceID.Replace(@"\", "%").Replace("'", @"\'") + "'";

                    ManagementObjectSearcher searcher =
                        new ManagementObjectSearcher(@"root\CIMV2", deviceQuery);

                    ManagementObjectCollection devices = searcher.Get();

                    // When WMI returns no entity for the ID, only DeviceID is filled in.
                    ManagementObject first = devices.OfType<ManagementObject>().FirstOrDefault();
                    if (first != null)
                    {
                        device.Caption = (string)first["Caption"];
                        device.Description = (string)first["Description"];
                        device.ConfigManagerErrorCode = (uint)first["ConfigManagerErrorCode"];
                    }

                    return device;
                }
            }
        }

        /// <summary>
        /// Matches USB or HID anywhere in the instance ID, case-sensitively. A node whose ID cannot
        /// be read counts as not USB, and each call runs its own WMI query.
        /// </summary>
        private static bool IsUSBDevice(int devNode)
        {
            Win32PnPEntity device = GetDeviceEntity(devNode);

            if (device == null)
                return false;

            if (device.DeviceID.Contains(@"USB") || device.DeviceID.Contains(@"HID"))
                return true;
            return false;
        }
    }
}
