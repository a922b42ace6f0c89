/*
 * Supplies calibration limits for one display model that offers only Gamma and sRGB. It reports
 * neither uniformity nor HDR support. Colour temperature is 4000 to 10000 and gamma is 1.6 to 2.8,
 * as in the other models. The SDR and HDR brightness settings are two separate static objects with
 * identical values, and the DICOM property reuses the HDR object. Everything is built once when
 * the class is first used.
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
    public class PQ22UCSetting : ICalibrationSetting
    {
        /// <summary>
        /// The instance is created on the first Instance read. The default Lazy&lt;T&gt; mode
        /// produces only one object even under concurrent access.
        /// </summary>
        private static readonly Lazy<PQ22UCSetting> lazy =
        new Lazy<PQ22UCSetting>(() => new PQ22UCSetting());

        public static PQ22UCSetting Instance { get { return lazy.Value; } }

        /// <summary>
        /// The list has just two entries, with no DICOM, PQ or HLG. It is returned by reference, so
        /// caller edits are shared.
        /// </summary>
        private static readonly ObservableCollection<ProArtComboBoxItem> mEOTFList = new()
        {
            new ProArtComboBoxItem(){Text = "Gamma", Value = EOTF.Gamma},
            new ProArtComboBoxItem(){Text = "sRGB", Value = EOTF.sRGB},
        };

        /// <summary>
        /// The slider runs from 40 to 120 in steps of 10, with nine labels that match Min and Max
        /// exactly. The values go through PQ22BrightnessValueConverter.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "50", "60", "70", "80", "90", "100", "110", "120" },
            Max = 120,
            Min = 40,
            BrightnessConverter = new PQ22BrightnessValueConverter(),
        };

        /// <summary>
        /// This object holds the same values as the SDR settings but is a distinct object. A change
        /// made through HDRBrightnessSettings or DICOMBrightnessSettings therefore does not reach
        /// SDRBrightnessSettings.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "50", "60", "70", "80", "90", "100", "110", "120" },
            Max = 120,
            Min = 40,
            BrightnessConverter = new PQ22BrightnessValueConverter(),
        };

        public int ColorTemperatureMinium => 4000;
        public int ColorTemperatureMaxium => 10000;
        public List<string> ColorTemperatureTickLabels => CalibrationSettingFactory.ProArtColorTemperatureTickLabel;
        public double GammaMinium => 1.6;
        public double GammaMaximum => 2.8;
        public IList<ProArtComboBoxItem> EOTFList => mEOTFList;
        public bool SupportUniformity => false;
        /// <summary>
        /// This model returns false, yet HDRBrightnessSettings still returns a usable object rather
        /// than null.
        /// </summary>
        public bool SupportHDR => false;
        public BrightnessSliderSettings SDRBrightnessSettings => mSDRBrightnessSettings;
        public BrightnessSliderSettings HDRBrightnessSettings => mHDRBrightnessSettings;
        /// <summary>
        /// This returns the HDR object, so DICOMBrightnessSettings and HDRBrightnessSettings are
        /// the same reference.
        /// </summary>
        public BrightnessSliderSettings DICOMBrightnessSettings => mHDRBrightnessSettings;

    }
}
