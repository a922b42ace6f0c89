/*
 * Describes calibration limits for calibration done in software, where only Gamma and sRGB are
 * offered and neither uniformity nor HDR is supported. Colour temperature and gamma ranges match
 * the hardware models. One static brightness settings object, with the same values as the SDR
 * settings of PA32UCXSetting, serves as the SDR, HDR and DICOM settings at once.
 */
using ZenviVel.DataType;
using ZenviVel.ZenviVelApp.CalibrationSettings;
using ZenviVel.ZenviVelApp.Converter;
using ZenviVel.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices.JavaScript;

namespace ZenviVel.CalibrationSetting
{
    public class SoftwareCalibrationSetting : ICalibrationSetting
    {
        /// <summary>
        /// Construction is deferred to the first Instance read. Lazy&lt;T&gt; by default makes sure
        /// only one object comes out of it.
        /// </summary>
        private static readonly Lazy<SoftwareCalibrationSetting> lazy =
        new Lazy<SoftwareCalibrationSetting>(() => new SoftwareCalibrationSetting());

        public static SoftwareCalibrationSetting Instance { get { return lazy.Value; } }

        /// <summary>
        /// The list offers just two choices and is handed out by reference to every caller.
        /// </summary>
        private static readonly ObservableCollection<ProArtComboBoxItem> mEOTFList = new()
        {
            new ProArtComboBoxItem(){Text = "Gamma", Value = EOTF.Gamma},
            new ProArtComboBoxItem(){Text = "sRGB", Value = EOTF.sRGB},
        };

        /// <summary>
        /// This is the only brightness object in the class. The range is 0 to 600, with labels 40
        /// and then steps of 150, converted through PA32UCXBrightnessValueConverter.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "150", "300", "450", "600" },
            Max = 600,
            Min = 0,
            BrightnessConverter = new PA32UCXBrightnessValueConverter(),
        };

        public int ColorTemperatureMinium => 4000;
        public int ColorTemperatureMaxium => 10000;
        public List<string> ColorTemperatureTickLabels => CalibrationSettingFactory.ProArtColorTemperatureTickLabel;
        public double GammaMinium => 1.6;
        public double GammaMaximum => 2.8;
        public IList<ProArtComboBoxItem> EOTFList => mEOTFList;
        public bool SupportUniformity => false;
        /// <summary>
        /// This returns false, but the HDR property below still returns an object, namely the SDR
        /// settings.
        /// </summary>
        public bool SupportHDR => false;
        public BrightnessSliderSettings SDRBrightnessSettings => mSDRBrightnessSettings;
        /// <summary>
        /// This is the same reference as SDRBrightnessSettings. The DICOM property on the next line
        /// returns it too, so a change made through any of the three is seen by all.
        /// </summary>
        public BrightnessSliderSettings HDRBrightnessSettings => mSDRBrightnessSettings;
        public BrightnessSliderSettings DICOMBrightnessSettings => mSDRBrightnessSettings;

    }
}
