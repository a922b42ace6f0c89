namespace ZenviVel.ZenviVelApp.Interface
{
    /// <summary>
    /// Connection flags shared with the calibration UI.
    /// </summary>
    public interface ICalibrationProcedure
    {
        /// <summary>
        /// Monitor connection status
        /// </summary>
        bool MonitorConnectStatus { get; set; }

        /// <summary>
        /// Calibrator connection status
        /// </summary>
        bool SensorConnectStatus { get; set; }
    }
}
