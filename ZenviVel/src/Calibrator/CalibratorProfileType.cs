/*
 * How a calibrator profile is picked: automatically, by index, or path.
 */
namespace ZenviVel.Calibrator;
public enum CalibratorProfileType
{
    TYPE_AUTO = 0,
    TYPE_INDEX = 1,
    TYPE_PATH = 2
}
