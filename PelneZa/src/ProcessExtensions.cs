using PelneZa.AdvancedColorManager;

namespace PelneZa
{
    public static class ProcessExtensions
    {
        /// <summary>
        /// "DOMAIN\user" of the user at the console; null when nobody is signed in there.
        /// </summary>
        public static string? GetActiveUser()
        {
            int sessionId = WcsHelper.WTSGetActiveConsoleSessionId();
            var user = WcsHelper.GetWtsInfo(sessionId, WcsHelper.WTS_INFO_CLASS.WTSUserName);
            if (string.IsNullOrEmpty(user))
            {
                return null;
            }
            var domain = WcsHelper.GetWtsInfo(sessionId, WcsHelper.WTS_INFO_CLASS.WTSDomainName);
            return string.IsNullOrEmpty(domain) ? user : $@"{domain}\{user}";
        }
    }
}
