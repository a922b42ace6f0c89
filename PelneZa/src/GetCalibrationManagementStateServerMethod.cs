/*
 * Request for the server method named GetCalibrationManagementState, carrying no arguments beyond
 * its name.
 */
using H.IpcGenerators;

namespace PelneZa
{
    public class GetCalibrationManagementStateServerMethod : RunMethodRequest
    {
        public GetCalibrationManagementStateServerMethod()
        {
            Name = "GetCalibrationManagementState";
        }
    }
}
