/*
 * Reports whether the current Windows user identity holds the built-in Administrators role,
 * disposing the identity once checked.
 */
using System.Security.Principal;

namespace ZenviVel.Utilities
{
    public static class AdminHelper
    {
        public static bool IsRunAsAdministrator()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
        }
    }
}
