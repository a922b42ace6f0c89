/*
 * Describes per-display calibration UI settings: the EOTF choices, uniformity and HDR support,
 * colour-temperature and gamma ranges, and brightness slider settings for SDR, HDR and DICOM.
 */
using ZenviVel.Models;
using System.Collections.Generic;

namespace ZenviVel.CalibrationSetting
{
    public interface ICalibrationSetting
    {
        IList<ViewModel.ProArtComboBoxItem> EOTFList { get; }
        bool SupportUniformity { get; }
        bool SupportHDR { get; }
        /// <summary>
        /// Each Minium/Maxium pair bounds one slider, the colour-temperature range as ints.
        /// </summary>
        int ColorTemperatureMinium { get; }
        int ColorTemperatureMaxium { get; }
        List<string> ColorTemperatureTickLabels { get; }
        double GammaMinium { get; }
        double GammaMaximum { get; }
        BrightnessSliderSettings SDRBrightnessSettings { get; }
        BrightnessSliderSettings HDRBrightnessSettings { get; }
        BrightnessSliderSettings DICOMBrightnessSettings { get; }

    }
}
