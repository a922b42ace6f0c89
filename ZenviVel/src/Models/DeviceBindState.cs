namespace ZenviVel.Models
{
    /// <summary>
    /// Values of DisplayConfigSetting.BindState that the cloud sets through the device twin.
    /// </summary>
    public static class DeviceBindState
    {
        /// <summary>
        /// Managed by a cloud account (the bound state of DeviceBindingViewModel).
        /// </summary>
        public const int IOTActivated = 1;
        /// <summary>
        /// Managed, and carried over from an earlier management account.
        /// </summary>
        public const int IOTMigrated = 5;
    }
}
