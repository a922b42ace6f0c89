/*
 * Gamut choices whose values do not line up with DataType.Gamut.
 */
namespace ZenviVel.CalibrationTarget;

public enum GamutType
{
    sRGB = 0,
    AdobeRGB = 1,
    DCI = 2,
    Rec2020 = 3,
    PanelNative = 4,
    EBU = 5,
    SMPTE_C = 6,
    Customized = 7
}
