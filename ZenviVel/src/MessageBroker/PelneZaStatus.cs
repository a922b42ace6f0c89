/*
 * Carries one flag saying whether the service is online, false until set.
 */
namespace ZenviVel.MessageBroker
{  
    public class PelneZaStatus
    {
        public bool IsServiceOnline { get; set; } = false;
    }
}
