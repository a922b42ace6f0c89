/*
 * What the machine does once calibration ends: nothing, shut down, sleep.
 */
namespace ZenviVel.DataType;

public enum ActionAfterCalibrationPolicy
{
    NoAction,
    ShutDown,
    Sleep
}
