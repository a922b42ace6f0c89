/*
 * Carries one AIOTEvent value plus the model name and serial number of the display involved; both
 * strings default to empty.
 */
namespace ZenviVel.MessageBroker
{
    public class AIOTEventMessage
    {
        public enum AIOTEvent
        {
            UserLogin = 0,
            UserLogout,
            PrivacyPolicyStatusChange,
			ApplyingProfile,
			DeviceTwinsUpdate,
			USBConnectted,
        }

		public AIOTEvent Event { get; set; }

		public string ModelName { get; set; } = string.Empty;

		public string SerialNumber { get; set; } = string.Empty;
    }
}
