/*
 * Describes the calibration options for the PQ series as one lazily created shared instance, which
 * the factory returns for seven model names. Next to MH2441A it adds PQ and HLG, reports HDR
 * support, and widens gamma to 1.6 to 2.8 with color temperature 4000 to 10000. Each brightness
 * mode has its own converter type, so the mapping from slider position to shown number differs by
 * mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZenviVel.CalibrationSetting;
using ZenviVel.DataType;
using ZenviVel.ZenviVelApp.Converter;
using ZenviVel.ViewModel;

namespace ZenviVel.ZenviVelApp.CalibrationSettings
{
    public class PQSeriesSettings : ICalibrationSetting
    {
        private static readonly Lazy<PQSeriesSettings> lazy = new Lazy<PQSeriesSettings>(() => new PQSeriesSettings());

        private static readonly ObservableCollection<ProArtComboBoxItem> mEOTFList = new ObservableCollection<ProArtComboBoxItem>()
        {
            new ProArtComboBoxItem() { Text = "Gamma", Value = EOTF.Gamma },
            new ProArtComboBoxItem() { Text = "sRGB", Value = EOTF.sRGB },
            new ProArtComboBoxItem() { Text = "DICOM", Value = EOTF.DICOM },
            new ProArtComboBoxItem() { Text = "PQ", Value = EOTF.PQ },
            new ProArtComboBoxItem() { Text = "HLG", Value = EOTF.HLG },
        };

        /// <summary>
        /// The slider starts at 0 while the first tick reads 40: PQSeriesrightnessValueConverter
        /// shows 0 as 40 and joins the raw scale at 150, stretching the low end of the track.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "150", "300", "450", "600", "750" },
            Max = 750,
            Min = 0,
            BrightnessConverter = new PQSeriesrightnessValueConverter()
        };

        /// <summary>
        /// The last tick is the text "Max" rather than a number, and the range runs to 1100, past
        /// the 1000 tick.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "300", "400", "500", "600", "700", "800", "900", "1000", "Max" },
            Max = 1100,
            Min = 300,
            BrightnessConverter = new PA32UCXR_HDR_BrightnessValueConverter()
        };

        /// <summary>
        /// PQSeriesDICOMBrightnessValueConverter shows slider 150 as 200 and meets the raw scale at
        /// 300, matching the first two tick labels.
        /// </summary>
        private static readonly BrightnessSliderSettings mDICOMBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "200", "300", "450", "600", "750" },
            Max = 750,
            Min = 150,
            BrightnessConverter = new PQSeriesDICOMBrightnessValueConverter()
        };

        public static PQSeriesSettings Instance
        {
            get
            {
                return lazy.Value;
            }
        }

        public List<string> ColorTemperatureTickLabels => CalibrationSettingFactory.ProArtColorTemperatureTickLabel;
        public int ColorTemperatureMinium => 4000;
        public int ColorTemperatureMaxium => 10000;
        public double GammaMinium => 1.6;
        public double GammaMaximum => 2.8;

        public IList<ProArtComboBoxItem> EOTFList => mEOTFList;

        public bool SupportUniformity => false;

        public bool SupportHDR => true;

        public BrightnessSliderSettings SDRBrightnessSettings => mSDRBrightnessSettings;

        public BrightnessSliderSettings HDRBrightnessSettings => mHDRBrightnessSettings;

        public BrightnessSliderSettings DICOMBrightnessSettings => mDICOMBrightnessSettings;
    }
}
