using ZenviVel.Appointment;
using ZenviVel.Calibrator;
using ZenviVel.DataType;
using System.Collections.Generic;

namespace ZenviVel.CalibrationTarget
{
    /// <summary>
    /// Calibration setup built from a booked job. Defaults below stand in until an appointment
    /// fills them.
    /// </summary>
    public class CalibrationData : ICalibrationData
    {
        /// <summary>
        /// Copies fields one to one. The calibrator connection is rebuilt from the appointment's
        /// calibrator name, and its profile is set on that new object.
        /// </summary>
        public static CalibrationData ParsingFromAppointment(AppointmentData appointment)
        {
            // Steps and SupportedEmbeddedSensor are not set here, so they keep their defaults: an
            // empty list and 0.
            CalibrationData data = new CalibrationData() {
                ModelName = appointment.ModelName,
                SerialNumber = appointment.SerialNumber,
                Source = appointment.Source,
                PresetModeTarget = appointment.PresetModeTargets,
                UserModeTarget = appointment.UserModeTarget,
                CalibratorParameter = new CalibratorConnectParameter(appointment.CalibratorName) { Profile = appointment.CalibratorProfile }
            };
            return data;
        }

        /// <summary>
        /// Device ModelName
        /// </summary>
        public string ModelName { get; set; } = "UnknowDevice";

        /// <summary>
        /// Device SerialNumber
        /// </summary>
        public string SerialNumber { get; set; } = "0000000000000";

        /// <summary>
        /// Calibration Source, Local or Cloud
        /// </summary>
        public AppointmentSource Source { get; set; } = AppointmentSource.Local;

        /// <summary>
        /// The Color Target of Preset Mode
        /// </summary>
        public List<int> PresetModeTarget { get; set; } = null;

        /// <summary>
        /// The Color Target of User Mode
        /// </summary>
        public UserModeTarget UserModeTarget { get; set; } = null;

        /// <summary>
        /// Calibrator Parameter
        /// </summary>
        public CalibratorConnectParameter CalibratorParameter { get; set; } = new CalibratorConnectParameter();

        /// <summary>
        /// Steps of Calibration, it's an order list of CalibrationStepGUID
        /// </summary>
        public List<string> Steps { get; set; } = new List<string>();

        /// <summary>
        /// Stays 0 unless a caller sets it.
        /// </summary>
        public int SupportedEmbeddedSensor { get; set; } = 0;
    }
}
