/*
 * Builds the online or offline state message. When online, the constructor fills in the user, the
 * optional token, the host name, an address, the model, a fixed platform, the assembly version and
 * the whole-hour UTC offset. When offline, only state is set, so serialization drops the null
 * fields.
 */
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace ZenviVel.ProArtAgentApp.AIOTDevice.Message
{
    public class MessageOnlineStatus : AbstractMessage
    {
        public int state { get; set; }
        public string? user { set; get; } = null;
        public string? userToken { set; get; } = null;
        public string? host { set; get; } = null;
        public string? ip { set; get; } = null;
        public string? model { set; get; } = null;
        public string? platform { set; get; } = null;
        public string? version { set; get; } = null;
        public int? utc { set; get; } = null;

        public MessageOnlineStatus(bool online, string model, string userId, string token) : base("state")
        {
            state = (online == true) ? 1 : 0;

            if (online == true)
            {
                user = userId;
                if (!string.IsNullOrEmpty(token))
                {
                    userToken = token;
                }
                // Checked after assignment, so an online message with a null or empty user id
                // throws instead of being sent without a user.
                if (string.IsNullOrEmpty(user))
                {
                    throw new Exception("User is null");
                }

                host = Dns.GetHostName();
                ip = GetIp();
                this.model = model;
                platform = "x64";
                Version? v = Assembly.GetExecutingAssembly().GetName()?.Version;
                if (v != null) { 
                    version = v.ToString();
                }
                // Hours keeps only the whole-hour part of the offset, so +05:30 gives 5.
                utc = DateTimeOffset.Now.Offset.Hours;
            }
        }

        /// <summary>
        /// Looks up this host's addresses and returns the first IPv4 one, else the first IPv6 one,
        /// else null.
        /// </summary>
        private string? GetIp()
        {
            IPHostEntry Host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in Host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }
            foreach (IPAddress ip in Host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetworkV6)
                {
                    return ip.ToString();
                }
            }
            return null;
        }
    }
}
