/*
 * Standard illuminant white points for the user-mode WhiteStandard target.
 */
namespace ZenviVel.CalibrationTarget;
public enum WhitePointStandardValue
{
    D50 = 0,
    D55 = 1,
    D65 = 2,
    DCI_P3 = 3
}
