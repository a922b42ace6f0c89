using System;
using H.IpcGenerators;

namespace PelneZa
{
    public class GetNightLightStatusServerMethod : RunMethodRequest
    {
        /// <param name="sid">No further explanation needed.</param>
        public GetNightLightStatusServerMethod(string sid)
        {
            Name = "GetNightLightStatus";
            // A null sid throws ArgumentNullException, but an empty string is accepted as it is.
            Sid = sid ?? throw new ArgumentNullException(nameof(sid));
        }

        /// <summary>
        /// No further explanation needed.
        /// </summary>
        public string Sid { get; set; }
    }
}
