namespace ZenviVel.DataType;

/// <summary>
/// Lifecycle of a scheduled calibration.
/// </summary>
public enum AppointmentStatus
{
    /// <summary>
    /// 初始状态，表示新创建。
    /// </summary>
    Ready = 0,
    /// <summary>
    /// 延后执行
    /// </summary>
    Postpone = 1,
    /// <summary>
    /// 运行中
    /// </summary>
    Running = 2,
    /// <summary>
    /// 无法执行，终止于失败
    /// </summary>
    Abort = 3
}
