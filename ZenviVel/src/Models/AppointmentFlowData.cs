/*
 * Bundles one appointment's data with its list of step names and an integer embedded-sensor
 * support value that defaults to 0.
 */
using ZenviVel.Appointment;
using System.Collections.Generic;

namespace ZenviVel.Models
{
    public class AppointmentFlowData
    {
        public AppointmentData AppointmentData { get; set; } = new AppointmentData();
        public List<string> AppointmentSteps { get; set; } = new List<string>();

        public int SupportedEmbeddedSensor { get; set; } = 0;
    }
}
