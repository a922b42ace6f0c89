/*
 * Broadcasts WM_SETTINGCHANGE to all top-level windows, waiting at most five seconds per window
 * and not waiting on windows that are hung.
 */
using System.Runtime.InteropServices;

namespace ZenviVel.Utilities
{
    public class SendMessageHelper
    {
        [DllImport("user32.dll", EntryPoint = "SendMessageTimeout", SetLastError = true)]
        static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint Msg, UIntPtr wParam, IntPtr lParam, SendMessageTimeoutFlags fuFlags, uint uTimeout, out UIntPtr lpdwResult);

        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            SMTO_NORMAL = 0x0,
            SMTO_BLOCK = 0x1,
            SMTO_ABORTIFHUNG = 0x2,
            SMTO_NOTIMEOUTIFNOTHUNG = 0x8,
            SMTO_ERRORONEXIT = 0x20
        }

        /// <summary>
        /// 0xffff is the broadcast handle, which delivers the message to every top-level window.
        /// </summary>
        public static readonly IntPtr HWND_BROADCAST = new(0xffff);
        public const uint WM_SETTINGCHANGE = 0x1A;

        public static void NotifyColorProfileChanged()
        {
            // Recommended input from https://learn.microsoft.com/en-us/previous-versions/windows/desktop/legacy/ms725497(v=vs.85)#remarks
            IntPtr env = Marshal.StringToHGlobalAuto("Environment");
            try
            {
                // The return value and lpdwResult are discarded, so a timeout or failure is not
                // reported to the caller.
                _ = SendMessageTimeout(HWND_BROADCAST, WM_SETTINGCHANGE, UIntPtr.Zero, IntPtr.Zero, SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 5000, out _);
            }
            finally
            {
                // The finally frees the allocated HGlobal string even if the send throws.
                if (env != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(env);
                }
            }
        }
    }
}
