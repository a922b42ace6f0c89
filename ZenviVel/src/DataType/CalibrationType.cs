/*
 * Hardware versus software calibration, numbered like CalibrationTargetType.
 */
namespace ZenviVel.DataType;
public enum CalibrationType
{
    Hardware = 0,
    Software = 1
}
