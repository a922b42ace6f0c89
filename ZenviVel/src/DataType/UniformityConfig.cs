namespace ZenviVel.DataType;
/// <summary>
/// The values do not follow declaration order: Factory is 3, while 3x3 is 1 and 5x5 is 2.
/// </summary>
public enum UniformityConfig
{
    /// <summary>
    /// Uniformity status off
    /// </summary>
    Uniformity_Off = 0,
    /// <summary>
    /// Factory mode
    /// </summary>
    Uniformity_Factory = 3,
    /// <summary>
    /// Uniformity ON 3x3
    /// </summary>
    Uniformity_3x3 = 1,
    /// <summary>
    /// Uniformity ON 5x5
    /// </summary>
    Uniformity_5x5 = 2
}
