/*
 * Chooses hardware or software calibration for a user-mode target.
 */
namespace ZenviVel.CalibrationTarget;

public enum CalibrationTargetType
{
    HardwareCalibration = 0,
    SwoftwareCalibration = 1
}
