/*
 * Starts an executable in the session of the user at the console, from the service. It takes the
 * user token of that session, duplicates it as a primary token, builds that user's environment
 * block and calls CreateProcessAsUser on the interactive desktop. The call blocks until the child
 * exits and returns its exit code. Any failure along the way is logged and returned as -1, and the
 * finally block releases the environment block and both tokens whatever happened.
 */
using Microsoft.Extensions.Logging;
using PelneZa.AdvancedColorManager;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace PelneZa
{
    /// <summary>
    /// Starts a program in the session of the user at the console, from the service's session.
    /// </summary>
    public static class SessionHelper
    {
        /// <summary>
        /// Asks for whatever access the caller can get on the duplicated token.
        /// </summary>
        private const uint MAXIMUM_ALLOWED = 0x02000000;
        private const int SecurityImpersonation = 2;
        /// <summary>
        /// DuplicateTokenEx is asked for a primary token (1) at impersonation level 2, the kind of
        /// token CreateProcessAsUser takes.
        /// </summary>
        private const int TokenPrimary = 1;
        /// <summary>
        /// CreateEnvironmentBlock builds a Unicode block, so this flag has to go with it.
        /// </summary>
        private const uint CREATE_UNICODE_ENVIRONMENT = 0x00000400;
        private const uint CREATE_NO_WINDOW = 0x08000000;
        /// <summary>
        /// Passed to WaitForSingleObject to wait with no time limit.
        /// </summary>
        private const uint INFINITE = 0xFFFFFFFF;

        /// <summary>
        /// Field order and types follow the Win32 STARTUPINFO layout, and cb must hold its
        /// marshalled size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct STARTUPINFO
        {
            public int cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public int dwX, dwY, dwXSize, dwYSize, dwXCountChars, dwYCountChars, dwFillAttribute, dwFlags;
            public short wShowWindow, cbReserved2;
            public IntPtr lpReserved2, hStdInput, hStdOutput, hStdError;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PROCESS_INFORMATION
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public int dwProcessId;
            public int dwThreadId;
        }

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQueryUserToken(int sessionId, out IntPtr token);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool DuplicateTokenEx(IntPtr existingToken, uint desiredAccess, IntPtr tokenAttributes, int impersonationLevel, int tokenType, out IntPtr newToken);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool CreateEnvironmentBlock(out IntPtr environment, IntPtr token, bool inherit);

        [DllImport("userenv.dll", SetLastError = true)]
        private static extern bool DestroyEnvironmentBlock(IntPtr environment);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CreateProcessAsUser(IntPtr token, string? applicationName, string commandLine, IntPtr processAttributes, IntPtr threadAttributes, bool inheritHandles, uint creationFlags, IntPtr environment, string? currentDirectory, ref STARTUPINFO startupInfo, out PROCESS_INFORMATION processInformation);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern uint WaitForSingleObject(IntPtr handle, uint milliseconds);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetExitCodeProcess(IntPtr process, out int exitCode);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Runs "exePath arguments" as the console user, waits for it and returns its exit code;
        /// -1 when it could not be started.
        /// </summary>
        public static int StartProcessInActiveSession(string exePath, string arguments, ILogger logger)
        {
            IntPtr userToken = IntPtr.Zero, primaryToken = IntPtr.Zero, environment = IntPtr.Zero;
            try
            {
                int sessionId = WcsHelper.WTSGetActiveConsoleSessionId();
                // Each step runs only when the one before it succeeded; a session id of -1 means
                // no session is attached to the console.
                if (sessionId == -1 || !WTSQueryUserToken(sessionId, out userToken) ||
                    !DuplicateTokenEx(userToken, MAXIMUM_ALLOWED, IntPtr.Zero, SecurityImpersonation, TokenPrimary, out primaryToken) ||
                    !CreateEnvironmentBlock(out environment, primaryToken, false))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // winsta0\default is the interactive desktop, so the program runs on the desktop
                // the user sees.
                var startupInfo = new STARTUPINFO { cb = Marshal.SizeOf<STARTUPINFO>(), lpDesktop = @"winsta0\default" };
                // The path is quoted so that spaces in it do not split the command line, and the
                // working directory is the folder of the exe.
                if (!CreateProcessAsUser(primaryToken, null, $"\"{exePath}\" {arguments}", IntPtr.Zero, IntPtr.Zero, false,
                        CREATE_UNICODE_ENVIRONMENT | CREATE_NO_WINDOW, environment, Path.GetDirectoryName(exePath), ref startupInfo, out var processInfo))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Blocks the calling thread until the child exits, with no timeout.
                WaitForSingleObject(processInfo.hProcess, INFINITE);
                GetExitCodeProcess(processInfo.hProcess, out int exitCode);
                // Both handles returned by CreateProcessAsUser belong to the caller and are closed
                // here.
                CloseHandle(processInfo.hThread);
                CloseHandle(processInfo.hProcess);
                logger.LogInformation("{Exe} exited with {ExitCode}", Path.GetFileName(exePath), exitCode);
                return exitCode;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Start {Exe} in the active session failed", exePath);
                return -1;
            }
            finally
            {
                // Only handles that were actually obtained are released, so an early failure skips
                // the rest.
                if (environment != IntPtr.Zero) DestroyEnvironmentBlock(environment);
                if (primaryToken != IntPtr.Zero) CloseHandle(primaryToken);
                if (userToken != IntPtr.Zero) CloseHandle(userToken);
            }
        }
    }
}
