/*
 * Supplies fixed calibration limits for one monitor model through ICalibrationSetting, as a single
 * lazily created instance. All data is static or constant, so every caller gets the same objects:
 * three EOTF choices, color temperature 5000 to 12000, gamma 2.0 to 2.4, and three brightness
 * slider setups. The SDR and HDR setups hold the same values, 40 to 300, while the DICOM setup
 * starts at 200. Each setup has its own PA27UCXBrightnessValueConverter instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZenviVel.DataType;
using ZenviVel.ZenviVelApp.CalibrationSettings;
using ZenviVel.ZenviVelApp.Converter;
using ZenviVel.ViewModel;

namespace ZenviVel.CalibrationSetting
{
    public class MH2441ASetting : ICalibrationSetting
    {
        /// <summary>
        /// Lazy&lt;T&gt; builds the instance on the first read of Instance and, in its default
        /// thread-safe mode, builds it only once even if threads race.
        /// </summary>
        private static readonly Lazy<MH2441ASetting> lazy = new Lazy<MH2441ASetting>(() => new MH2441ASetting());

        /// <summary>
        /// EOTFList returns this same collection, so a change made through it is seen by every user
        /// of this setting.
        /// </summary>
        private static readonly ObservableCollection<ProArtComboBoxItem> mEOTFList = new ObservableCollection<ProArtComboBoxItem>()
        {
            new ProArtComboBoxItem() { Text = "sRGB", Value = EOTF.sRGB },
            new ProArtComboBoxItem() { Text = "Gamma", Value = EOTF.Gamma},
            new ProArtComboBoxItem() { Text = "DICOM", Value = EOTF.DICOM},
        };

        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "100", "150", "200", "250", "300" },
            Max = 300,
            Min = 40,
            BrightnessConverter = new PA27UCXBrightnessValueConverter()
        };

        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "100", "150", "200", "250", "300" },
            Max = 300,
            Min = 40,
            BrightnessConverter = new PA27UCXBrightnessValueConverter()
        };

        /// <summary>
        /// This range is narrower than SDR's: 200 to 300, with three ticks at 200, 250 and 300.
        /// </summary>
        private static readonly BrightnessSliderSettings mDICOMBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "200", "250", "300" },
            Max = 300,
            Min = 200,
            BrightnessConverter = new PA27UCXBrightnessValueConverter()
        };

        public static MH2441ASetting Instance
        {
            get
            {
                return lazy.Value;
            }
        }

        public int ColorTemperatureMinium => 5000;
        public int ColorTemperatureMaxium => 12000;

        public List<string> ColorTemperatureTickLabels => CalibrationSettingFactory.MedicalColorTemperatureTickLabel;

        public double GammaMinium => 2.0;

        public double GammaMaximum => 2.4;

        public IList<ProArtComboBoxItem> EOTFList => mEOTFList;

        public bool SupportUniformity => false;

        public bool SupportHDR => false;

        public BrightnessSliderSettings SDRBrightnessSettings => mSDRBrightnessSettings;

        public BrightnessSliderSettings HDRBrightnessSettings => mHDRBrightnessSettings;

        public BrightnessSliderSettings DICOMBrightnessSettings => mDICOMBrightnessSettings;
    }
}
