namespace ZenviVel.DataType;
/// <summary>
/// None is -1. The values after sRGB count up implicitly, so inserting a member shifts all later
/// values.
/// </summary>
public enum Gamut
{
    None = -1,
    sRGB = 0,
    Adobe_RGB,
    Rec_709,
    /// <summary>
    /// DCI_P3
    /// </summary>
    DCI_P3,
    /// <summary>
    /// BT_2020
    /// </summary>
    BT_2020,
    Panel_Native,
    EBU,
    SMPTE_C
}
