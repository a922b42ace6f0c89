/*
 * Provides a display model's calibration limits for ICalibrationSetting: five EOTF choices, colour
 * temperature from 4000 to 10000, gamma from 1.6 to 2.8, and SDR, HDR and DICOM brightness slider
 * settings. Each value is a static readonly field built once on first use of the class. The
 * properties return those shared objects as they are. Its HDR range matches PA32UCXSetting
 * numerically but uses a different converter.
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
    public class PA32UCGSetting : ICalibrationSetting
    {
        /// <summary>
        /// The object is built on the first read of Instance. Lazy&lt;T&gt; by default makes sure
        /// racing first reads get the same object.
        /// </summary>
        private static readonly Lazy<PA32UCGSetting> lazy =
        new Lazy<PA32UCGSetting>(() => new PA32UCGSetting());

        public static PA32UCGSetting Instance { get { return lazy.Value; } }

        /// <summary>
        /// This single list is returned as EOTFList without copying, so edits by one caller reach
        /// all others.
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
        /// The slider runs from 0 to 400, with labels 40, 100, 200, 300 and 400. The first gap is
        /// 60 and the rest are 100. The values go through PA32UCGBrightnessValueConverter.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "100", "200", "300", "400" },
            Max = 400,
            Min = 0,
            BrightnessConverter = new PA32UCGBrightnessValueConverter(),
        };

        /// <summary>
        /// Min is 200, below the first label of 300, and Max is 1200, placed where the final "Max"
        /// label follows 1000.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "300", "400", "600", "800", "1000", "Max" },
            Max = 1200,
            Min = 200,
            BrightnessConverter = new PA32UCGHDRBrightnessValueConverter(),
        };

        /// <summary>
        /// The labels fall every 50 between 200 and 400, so they line up with Min and Max.
        /// </summary>
        private static readonly BrightnessSliderSettings mDICOMBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "200", "250", "300", "350", "400" },
            Max = 400,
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
        /// This model returns true; the same is true for PA32KCXSetting, PA32UCESetting and
        /// PA32UCXSetting.
        /// </summary>
        public bool SupportUniformity => true;
        public bool SupportHDR => true;
        public BrightnessSliderSettings SDRBrightnessSettings => mSDRBrightnessSettings;
        public BrightnessSliderSettings HDRBrightnessSettings => mHDRBrightnessSettings;
        public BrightnessSliderSettings DICOMBrightnessSettings => mDICOMBrightnessSettings;

    }
}
