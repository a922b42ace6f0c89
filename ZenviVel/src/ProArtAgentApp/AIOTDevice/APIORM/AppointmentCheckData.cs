/*
 * Carries an appointment check request as a plain data holder: device, appointment id and tag,
 * task timestamp and token. String fields default to empty.
 */
namespace ZenviVel.ProArtAgentApp.AIOTDevice.APIORM
{
    public class AppointmentCheckData
    {
        public string device { get; set; } = string.Empty;
        public string appoId { get; set; } = string.Empty;
        public long taskTimestamp { get; set; }
        public string appoTag { get; set; } = string.Empty;
        public string token { get; set; } = string.Empty;
    }
}
