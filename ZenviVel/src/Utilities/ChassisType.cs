namespace ZenviVel.Utilities;
/// <summary>
/// Values match the SMBIOS chassis type codes, so they must not be renumbered.
/// </summary>
public enum ChassisType
{
    /// <summary>
    /// Desktop mutil-purpose PC
    /// </summary>
    Desktop = 3,
    /// <summary>
    /// Laptop seperatd keyboard
    /// </summary>
    Portable = 4,
    /// <summary>
    /// Laptop integrated keyboard
    /// </summary>
    Laptop = 9,
    /// <summary>
    /// Notebook very small notebook + monitor
    /// </summary>
    Notebook = 10,
    /// <summary>
    /// hand held device
    /// </summary>
    HandHeld = 21,
    /// <summary>
    /// SMBIOS code 1; the code for unknown is 2.
    /// </summary>
    Other = 1,
    Unknown = 2
}
