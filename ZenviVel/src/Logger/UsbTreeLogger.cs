/*
 * Writes an indented text tree of USB devices. For every USB controller that WMI reports,
 * GetUSBDeviceTree finds its device node through the Windows configuration manager, and
 * PassThroughNode walks the nodes below it depth first. Each node becomes a Win32PnPEntity: its
 * device ID is read with the configuration manager, and its caption, description and error code
 * come from a WMI lookup on that ID. The walk descends only into children whose device ID contains
 * USB or HID.
 */
using System.Management;
using System.Runtime.InteropServices;
using System.Text;

namespace ZenviVel.Logger
{
    public class Win32PnPEntity
    {
        public string Caption { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string DeviceID { get; set; } = string.Empty;
        public UInt32 ConfigManagerErrorCode { get; set; }

        public override string ToString()
        {
            // Prints as "Caption(code) - [DeviceID]"; with no WMI match the caption stays empty,
            // giving "(0) - [id]".
            return $"{Caption}({ConfigManagerErrorCode}) - [{DeviceID}]";
        }
    }

    public class UsbTreeLogger
    {
        /// <summary>
        /// Both are zero: the normal locate flag, and the success code the configuration manager
        /// functions return.
        /// </summary>
        private const int CM_LOCATE_DEVNODE_NORMAL = 0x00000000;
        private const int CR_SUCCESS = 0x00000000;

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern int CM_Locate_DevNodeA(ref int pdnDevInst,
                                                     string pDeviceID,
                                                     int ulFlags);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern int CM_Get_Child(out int pdnDevInst, int dnDevInst, int ulFlags);

        [DllImport("setupapi.dll", SetLastError = true)]
        private static extern int CM_Get_Sibling(out int pdnDevInst, int dnDevInst, int ulFlags);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern int CM_Get_Device_ID(int dnDevInst, StringBuilder Buffer, uint BufferLen, int ulFlags = 0);

        [DllImport("setupapi.dll", SetLastError = true)]
        public static extern int CM_Get_Device_ID_Size(out uint pulLen, int dnDevInst, uint flags);

        [DllImport("setupapi.dll")]
        private static extern int CM_Get_Parent(out int pdnDevInst, int dnDevInst, int ulFlags);

        public static string GetUSBDeviceTree()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("USB Device Tree Created Date: ");
            sb.Append(DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss") + Environment.NewLine);

            var objSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_USBController");
            foreach (ManagementObject obj in objSearcher.Get())
            {
                int objDevNode = 0;
                var DeviceID = (string)obj["DeviceID"];

                // The ANSI entry point receives the WMI device ID and fills the node handle.
                int result = CM_Locate_DevNodeA(ref objDevNode, DeviceID, CM_LOCATE_DEVNODE_NORMAL);

                PassThroughNode(objDevNode, sb);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Walks without recursion, following the configuration manager's child, sibling and parent
        /// links and indenting two spaces per depth level. It stops when the climb returns to the
        /// starting node, when a parent lookup fails, when the start has no qualifying child, or
        /// when any device's ID cannot be read.
        /// </summary>
        private static void PassThroughNode(int devNode, StringBuilder output)
        {
            bool isEnded = false;
            int node = devNode;
            int depth = 0;
            int childResult = 0;
            int nextDevNode = 0;
            int result = 0;
            bool isPrint = true;

            while (!isEnded)
            {
                var device = GetDeviceEntity(node);
                if (device == null)
                    return;

                if (isPrint == true)
                {
                    for (int i = 0; i < depth; i++)
                        output.Append("  ");
                    output.AppendLine($"{device.ToString()}");
                    isPrint = false;
                }

                // Scans the children in sibling order for the first one whose ID marks it as USB
                // or HID, then descends into it.
                childResult = CM_Get_Child(out nextDevNode, node, 0);
                while (childResult == CR_SUCCESS && !IsUSBDevice(nextDevNode))
                    childResult = CM_Get_Sibling(out nextDevNode, nextDevNode, 0);
                if (childResult == CR_SUCCESS)
                {
                    if (IsUSBDevice(nextDevNode))
                    {
                        depth++;
                        node = nextDevNode;
                        isPrint = true;
                        continue;
                    }
                }
                // Reaching here at the start node means it has no USB or HID child, so only the
                // controller line is printed.
                if (node == devNode)
                    break;
                // Climbs: moves to the next sibling if there is one; otherwise steps up to the
                // parent and tries that parent's sibling, without printing the parent again.
                while (true)
                {
                    result = CM_Get_Sibling(out nextDevNode, node, 0);
                    if (result == CR_SUCCESS)
                    {
                        node = nextDevNode;
                        isPrint = true;
                        break;
                    }

                    result = CM_Get_Parent(out nextDevNode, node, 0);
                    if (result == CR_SUCCESS)
                    {
                        depth--;

                        node = nextDevNode;
                        if (node == devNode)
                        {
                            isEnded = true;
                            break;
                        }
                    }
                    else
                    {
                        isEnded = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns null if the device ID cannot be read. WMI fields keep their defaults if WMI has
        /// no matching entity.
        /// </summary>
        private static Win32PnPEntity? GetDeviceEntity(int devNode)
        {
            uint len = 0;
            // The reported size excludes the terminating null, hence the extra character in both
            // the buffer and the length.
            int result = CM_Get_Device_ID_Size(out len, devNode, 0);
            if (result != CR_SUCCESS)
            {
                Console.WriteLine($"Can't locate devNode - {devNode}");
                return null;
            }

            StringBuilder strBldr = new StringBuilder((int)len + 1);
            result = CM_Get_Device_ID(devNode, strBldr, len + 1);
            if (result != CR_SUCCESS)
            {
                Console.WriteLine($"Can't locate devNode - {devNode}");
                return null;
            }

            var device = new Win32PnPEntity()
            {
                DeviceID = strBldr.ToString()
            };

            // Backslashes become % wildcards and single quotes are escaped with a backslash, so an
            // ID A\B\C is queried as LIKE 'A%B%C'. Only the first match is used.
            string query = "SELECT * FROM Win32_PnPEntity WHERE DeviceID LIKE '" + device.DeviceID.Replace("\\", "%").Replace("'", "\\'") + "'";
            var objSearcher = new ManagementObjectSearcher("root\\CIMV2", query);
            var objCollection = objSearcher.Get();
            var entity = objCollection.OfType<ManagementObject>().FirstOrDefault();
            if (entity == null)
                return device;
            device.Caption = (string)entity["Caption"];
            device.Description = (string)entity["Description"];
            device.ConfigManagerErrorCode = (UInt32)entity["ConfigManagerErrorCode"];

            return device;
        }

        private static bool IsUSBDevice(int devNode)
        {
            var device = GetDeviceEntity(devNode);
            if (device == null)
                return false;

            // The test is case-sensitive and matches the text anywhere in the ID. Each call runs a
            // fresh WMI query through GetDeviceEntity.
            if (device.DeviceID.Contains("USB") || device.DeviceID.Contains("HID"))
                return true;

            return false;
        }
    }
}
