/*
 * Carries one calibration job: the display's model and serial, where the request came from, sensor
 * connection settings, preset and user-mode targets, the step list and an embedded-sensor flag.
 */
using ZenviVel.Calibrator;
using ZenviVel.DataType;
using System.Collections.Generic;

namespace ZenviVel.CalibrationTarget
{
    public interface ICalibrationData
    {
        string ModelName { get; set; }
        string SerialNumber { get; set; }
        AppointmentSource Source { get; set; }
        CalibratorConnectParameter CalibratorParameter { get; set; }
        List<int> PresetModeTarget { get; set; }
        UserModeTarget UserModeTarget { get; set; }
        List<string> Steps { get; set; } 
        int SupportedEmbeddedSensor { get; set; }
    }
}
