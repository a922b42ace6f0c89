using System;
using H.IpcGenerators;

namespace PelneZa
{
    public class SetNightLightStatusServerMethod : RunMethodRequest
    {
        /// <param name="sid">No further explanation needed.</param>
        /// <param name="isEnable">No further explanation needed.</param>
        public SetNightLightStatusServerMethod(string sid, bool? isEnable)
        {
            Name = "SetNightLightStatus";
            Sid = sid ?? throw new ArgumentNullException(nameof(sid));
            // isEnable is nullable, but a null throws, so a new request always carries true or
            // false. The setter still allows null.
            IsEnable = isEnable ?? throw new ArgumentNullException(nameof(isEnable));
        }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public string Sid { get; set; }
        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public bool? IsEnable { get; set; }
    }
}
