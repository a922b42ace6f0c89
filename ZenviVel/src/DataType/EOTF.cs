namespace ZenviVel.DataType;

/// <summary>
/// EOTF type
/// </summary>
public enum EOTF
{
    /// <summary>
    /// For preset mode, there is no such EOTF item.
    /// </summary>
    Unsupported = -1,
    /// <summary>
    /// PQ
    /// </summary>
    PQ = 0,
    /// <summary>
    /// HLG
    /// </summary>
    HLG = 1,

    /// <summary>
    /// Numbered 2 here but 3 in CalibrationTarget.EOTFType.
    /// </summary>
    Gamma = 2,
    /// <summary>
    /// sRGB
    /// </summary>
    sRGB = 3,
    DICOM = 4
}
