/*
 * Declares a calibration window's contract: an end-of-process callback with an integer result, the
 * current display model and a message center, plus a nested enum of process kinds.
 */
using ZenviVel.Models;
using ZenviVel.MessageBroker;

namespace ZenviVel.CalibrateWindow
{
    public interface ICalibrationWindow
    {
        public enum CalibrateType
        {
            Calibrating,
            WarmUp,
            Unifomity,
            Correlation,
            SoftwareCalibration,
            AdjustBrightness
        }
        void CalibrationProcessEnd(int result);
        IDisplayModel CurrentDisplayModel { get; }
        public IProArtMessageCenter MessageCenter { get; }
    }
}
