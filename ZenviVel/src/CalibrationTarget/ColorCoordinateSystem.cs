/*
 * Selects the CIE 1931 xy or CIE 1976 u'v' chromaticity space.
 */
namespace ZenviVel.CalibrationTarget;
public enum ColorCoordinateSystem
{
    CIE_1931 = 0,
    CIE_1976 = 1
}
