namespace ZenviVel.CalibrationTarget;
/// <summary>
/// The numeric values are mode indices and must stay stable, since code can exchange them as plain
/// ints.
/// </summary>
public enum CalibratingModeType
{
    /// <summary>
    /// Multiple preset modes.
    /// </summary>
    MODE_MULTI_PRESET = 0,

    /// <summary>
    /// User mode 1.
    /// </summary>
    MODE_USER_1 = 1,

    /// <summary>
    /// User mode 2.
    /// </summary>
    MODE_USER_2 = 2,

    /// <summary>
    /// Standard mode.
    /// </summary>
    MODE_STANDARD = 3,

    /// <summary>
    /// sRGB mode.
    /// </summary>
    MODE_SRGB = 4,

    /// <summary>
    /// Adobe RGB mode.
    /// </summary>
    MODE_ADOBE = 5,

    /// <summary>
    /// Rec. ITU‑R BT.2020 mode.
    /// </summary>
    MODE_REC2020 = 6,

    /// <summary>
    /// DCI‑P3 mode.
    /// </summary>
    MODE_DCIP3 = 7,

    /// <summary>
    /// DICOM mode.
    /// </summary>
    MODE_DICOM = 8,

    /// <summary>
    /// Rec. ITU‑R BT.709 mode.
    /// </summary>
    MODE_REC709 = 9,

    /// <summary>
    /// HDR PQ DCI‑P3 mode.
    /// </summary>
    MODE_HDR_PQ_DCI = 10,

    /// <summary>
    /// HDR PQ Rec. 2020 mode.
    /// </summary>
    MODE_HDR_PQ_REC2020 = 11,

    /// <summary>
    /// HDR HLG Rec. 2020 mode.
    /// </summary>
    MODE_HDR_HLG_REC2020 = 12,

    /// <summary>
    /// HDR HLG DCI‑P3 mode.
    /// </summary>
    MODE_HDR_HLG_DCI = 13,

    /// <summary>
    /// DICOM 0 mode.
    /// </summary>
    MODE_DICOM_0 = 14,

    /// <summary>
    /// DICOM 100 mode.
    /// </summary>
    MODE_DICOM_100 = 15,

    /// <summary>
    /// DICOM 300 mode.
    /// </summary>
    MODE_DICOM_300 = 16,

    /// <summary>
    /// DICOM 500 mode.
    /// </summary>
    MODE_DICOM_500 = 17
}
