/*
 * Reads and toggles a setting stored as a binary Data value under a per-user CloudStore registry
 * key. A 43-byte blob with bytes 0x10 and 0x00 at offsets 23 and 24 counts as on. Turning it on
 * inserts those two bytes and turning it off removes them. Either change also increments the
 * eight-byte value at offset 10 and rewrites byte 18. A missing key or value reads as off, and the
 * setter then does nothing.
 */
using Microsoft.Win32;
using System;

namespace ZenviVel.Utilities
{
    public class NightLightHelper
    {
        internal static readonly string _nightLightRegPath = @"Software\Microsoft\Windows\CurrentVersion\CloudStore\Store\DefaultAccount\Current\default$windows.data.bluelightreduction.bluelightreductionstate\windows.data.bluelightreduction.bluelightreductionstate\";
        public static bool NightStatus
        {
            get
            {
                var key = Registry.CurrentUser.OpenSubKey(_nightLightRegPath);
                var data = key?.GetValue("Data") as byte[];
                if (data != null)
                {

                    return checkNightLightStatus(data);
                }
                return false;
            }
            set
            {

                // The key is opened writable, and Data is replaced only when both the key and the
                // value exist.
                var key = Registry.CurrentUser.OpenSubKey(_nightLightRegPath, true);
                var data = key?.GetValue("Data") as byte[];
                if (data != null)
                {
                    var newData = setNightightStatus(data, value);
                    key?.SetValue("Data", newData);
                }
            }
        }


        internal static bool checkNightLightStatus(byte[] data)
        {

            // Any other length reads as off, and this check also keeps the index reads below in
            // range.
            if (data.Length == 43)
            {

                if (data[23] == 0x10 && data[24] == 0x0)
                {
                    return true;
                }
            }
            return false;
        }


        internal static byte[] setNightightStatus(byte[] data, bool status)
        {

            bool isNightLightNow = checkNightLightStatus(data);

            if (isNightLightNow != status)
            {
                if (status)
                {
                    // The 23 leading bytes, the two inserted bytes and 18 bytes copied from offset
                    // 23 add up to 43, so the source must hold at least 41 bytes.
                    byte[] newData = new byte[43];

                    Array.Copy(data, 0, newData, 0, 23);
                    newData[23] = 0x10;
                    newData[24] = 0x0;
                    Array.Copy(data, 23, newData, 25, 18);


                    addTimeMark(ref newData);
                    newData[18] = 0x15;
                    return newData;

                }
                else
                {
                    // This branch runs only when the blob is on, which means it is 43 bytes long,
                    // so copying 18 bytes from offset 25 stays in range and yields 41.
                    byte[] newData = new byte[41];

                    Array.Copy(data, 0, newData, 0, 23);
                    Array.Copy(data, 25, newData, 23, 18);
                    addTimeMark(ref newData);
                    newData[18] = 0x13;
                    return newData;
                }

            }
            return data;
        }

        static void addTimeMark(ref byte[] data)
        {
            // BitConverter uses the machine byte order both ways, so the value round-trips; for
            // example, a stored 5 is written back as 6.
            var time = BitConverter.ToInt64(data, 10);

            time++;

            var newTime = BitConverter.GetBytes(time);
            for (int i = 0; i < 8; i++)
            {
                data[10 + i] = newTime[i];
            }

        }



    }
}
