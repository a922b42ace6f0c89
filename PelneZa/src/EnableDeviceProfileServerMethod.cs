using System;
using H.IpcGenerators;

namespace PelneZa
{
    public class EnableDeviceProfileServerMethod : RunMethodRequest
    {
        /// <param name="devicePath">No further explanation needed.</param>
        /// <param name="isEnabled">No further explanation needed.</param>
        public EnableDeviceProfileServerMethod(string devicePath, bool? isEnabled)
        {
            Name = "EnableDeviceProfile";
            DevicePath = devicePath ?? throw new ArgumentNullException(nameof(devicePath));
            // isEnabled is nullable, but a null throws here, so a new request always carries a
            // value. The public setter can still set it to null later.
            IsEnabled = isEnabled ?? throw new ArgumentNullException(nameof(isEnabled));
        }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public string DevicePath { get; set; }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public bool? IsEnabled { get; set; }
    }
}
