/*
 * Plain data holder pairing a list of EOTF values with one list of LinearTransform each for SDR,
 * HDR and DICOM brightness; every list starts empty rather than null.
 */
using System.Collections.Generic;

namespace ZenviVel.ZenviVelApp.CalibrationSettings
{
    public class UserModeCalibrationSetting
    {
        public List<ZenviVel.DataType.EOTF> EOTFList { get; set; } = new List<ZenviVel.DataType.EOTF>();

        public List<LinearTransform> SDRBrightnessConvert { get; set; } = new List<LinearTransform>();

        public List<LinearTransform> HDRBrightnessConvert { get; set; } = new List<LinearTransform>();

        public List<LinearTransform> DICOMBrightnessConvert { get; set; } = new List<LinearTransform>();
    }
}
