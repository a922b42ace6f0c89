/*
 * Transfer curves; sRGB and Gamma values are swapped versus DataType.EOTF.
 */
namespace ZenviVel.CalibrationTarget;
public enum EOTFType
{
    PQ = 0,
    HLG = 1,
    sRGB = 2,
    Gamma = 3,
    DICOM = 4
}
