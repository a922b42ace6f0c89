/*
 * Error code reported when display information does not match, -1000.
 */
namespace ZenviVel.ZenviVelCore;
public enum CalibrationControlError
{
    DisplayInfoDismatch = -1000
}
