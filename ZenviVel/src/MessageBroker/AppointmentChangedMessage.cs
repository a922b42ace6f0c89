/*
 * Carries one display's model name and serial number, both defaulting to empty.
 */
namespace ZenviVel.MessageBroker
{
    public class AppointmentChangedMessage
    {
        public string ModelName { get; set; } = string.Empty;
        public string SerialNumber { get; set; } = string.Empty;
    }
}
