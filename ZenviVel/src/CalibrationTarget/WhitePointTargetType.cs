/*
 * Whether a white point is targeted by CCT, coordinates, or standard.
 */
namespace ZenviVel.CalibrationTarget;
public enum WhitePointTargetType
{
    ColorTemperature = 0,
    ColorCoordinate = 1,
    StanardValue = 2
}
