/*
 * Exposes one display model's calibration limits through ICalibrationSetting: five EOTF choices,
 * colour temperature from 4000 to 10000, gamma from 1.6 to 2.8, and brightness sliders for SDR,
 * HDR and DICOM. All values are static readonly objects created once when the class is first
 * touched. The properties simply return them, so callers share a single copy of each. Its SDR and
 * DICOM settings carry the same numbers as PA32UCXSetting.
 */
using ZenviVel.DataType;
using ZenviVel.ZenviVelApp.CalibrationSettings;
using ZenviVel.ZenviVelApp.Converter;
using ZenviVel.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZenviVel.CalibrationSetting
{
    public class PA32UCESetting : ICalibrationSetting
    {
        /// <summary>
        /// Lazy&lt;T&gt; defers construction until Instance is first read. With its default
        /// thread-safety mode, only one object is ever produced through this path.
        /// </summary>
        private static readonly Lazy<PA32UCESetting> lazy =
        new Lazy<PA32UCESetting>(() => new PA32UCESetting());

        public static PA32UCESetting Instance { get { return lazy.Value; } }

        /// <summary>
        /// EOTFList hands out this collection by reference, so any caller that edits it alters the
        /// choices for all other readers.
        /// </summary>
        private static readonly ObservableCollection<ProArtComboBoxItem> mEOTFList = new()
        {
            new ProArtComboBoxItem(){Text = "Gamma", Value = EOTF.Gamma},
            new ProArtComboBoxItem(){Text = "sRGB", Value = EOTF.sRGB},
            new ProArtComboBoxItem(){Text = "DICOM", Value = EOTF.DICOM},
            new ProArtComboBoxItem(){Text = "PQ", Value = EOTF.PQ},
            new ProArtComboBoxItem(){Text = "HLG", Value = EOTF.HLG},
        };

        /// <summary>
        /// The slider runs from 0 to 600. The labels start at 40 and then go 150, 300, 450 and 600,
        /// which is steps of 150 ending at Max. PA32UCXSetting and SoftwareCalibrationSetting also
        /// use PA32UCXBrightnessValueConverter.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "150", "300", "450", "600" },
            Max = 600,
            Min = 0,
            BrightnessConverter = new PA32UCXBrightnessValueConverter(),
        };

        /// <summary>
        /// This is the narrowest HDR range in this namespace, from 300 to 700. The "Max" label
        /// follows 600, which is 100 below Max. The range has its own
        /// PA32UCE_HDR_BrightnessValueConverter.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "300", "400", "500", "600", "Max" },
            Max = 700,
            Min = 300,
            BrightnessConverter = new PA32UCE_HDR_BrightnessValueConverter(),
        };

        /// <summary>
        /// The labels run every 100 from 200 to 600, so both ends match Min and Max.
        /// </summary>
        private static readonly BrightnessSliderSettings mDICOMBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "200", "300", "400", "500", "600" },
            Max = 600,
            Min = 200,
            BrightnessConverter = new LinearBrightnessValueConverter(),
        };

        public int ColorTemperatureMinium => 4000;
        public int ColorTemperatureMaxium => 10000;
        public List<string> ColorTemperatureTickLabels => CalibrationSettingFactory.ProArtColorTemperatureTickLabel;
        public double GammaMinium => 1.6;
        public double GammaMaximum => 2.8;
        public IList<ProArtComboBoxItem> EOTFList => mEOTFList;
        /// <summary>
        /// This model returns true, so this one reports uniformity support.
        /// </summary>
        public bool SupportUniformity => true;
        public bool SupportHDR => true;
        public BrightnessSliderSettings SDRBrightnessSettings => mSDRBrightnessSettings;
        public BrightnessSliderSettings HDRBrightnessSettings => mHDRBrightnessSettings;
        public BrightnessSliderSettings DICOMBrightnessSettings => mDICOMBrightnessSettings;

    }
}
