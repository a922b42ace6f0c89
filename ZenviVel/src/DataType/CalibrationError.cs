/*
 * Software calibration error code, a single flag at bit 28 (268435456).
 */
namespace ZenviVel.DataType;
public enum CalibrationError
{
    SOFTWARE_CALIBRATION_ERROR = (1 << 28)
}
