using System;
using H.IpcGenerators;

namespace PelneZa
{
    public class VerifyServiceServerMethod : RunMethodRequest
    {
        /// <param name="timestamp">Unix time in seconds, as text.</param>
        /// <param name="token">Base64 HMAC of the timestamp.</param>
        public VerifyServiceServerMethod(string timestamp, string token)
        {
            Name = "VerifyService";
            Timestamp = timestamp ?? throw new ArgumentNullException(nameof(timestamp));
            Token = token ?? throw new ArgumentNullException(nameof(token));
        }

        public string Timestamp { get; set; }

        public string Token { get; set; }
    }
}
