/*
 * Returns fixed calibration limits for one display model via ICalibrationSetting: five EOTF
 * choices, colour temperature from 4000 to 10000, gamma from 1.6 to 2.8, and SDR, HDR and DICOM
 * brightness sliders. The values are static readonly fields created once when the class is first
 * used, and the properties expose those same objects to every caller. The SDR and DICOM numbers
 * equal those of PA32UCESetting, and the HDR numbers equal those of PA32UCGSetting.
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
    public class PA32UCXSetting : ICalibrationSetting
    {
        /// <summary>
        /// Construction waits until Instance is first read. The default Lazy&lt;T&gt; mode yields
        /// one object even under concurrent first access.
        /// </summary>
        private static readonly Lazy<PA32UCXSetting> lazy =
        new Lazy<PA32UCXSetting>(() => new PA32UCXSetting());

        public static PA32UCXSetting Instance { get { return lazy.Value; } }

        /// <summary>
        /// EOTFList returns this collection itself, so a mutation by any caller is shared by all.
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
        /// The slider runs from 0 to 600. The labels are 40, then steps of 150 to 600.
        /// SoftwareCalibrationSetting reuses these exact numbers and this converter for all its
        /// sliders.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "150", "300", "450", "600" },
            Max = 600,
            Min = 0,
            BrightnessConverter = new PA32UCXBrightnessValueConverter(),
        };

        /// <summary>
        /// The range runs from 200 to 1200, while the labels begin at 300 and end with "Max" after
        /// 1000. The values go through PA32UCXHDRBrightnessValueConverter instead of the converter
        /// PA32UCGSetting uses.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "300", "400", "600", "800", "1000", "Max" },
            Max = 1200,
            Min = 200,
            BrightnessConverter = new PA32UCXHDRBrightnessValueConverter(),
        };

        /// <summary>
        /// There are five labels, 100 apart, from 200 to 600. They match Min and Max.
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
        /// This model returns true, so it reports uniformity support.
        /// </summary>
        public bool SupportUniformity => true;
        public bool SupportHDR => true;
        public BrightnessSliderSettings SDRBrightnessSettings => mSDRBrightnessSettings;
        public BrightnessSliderSettings HDRBrightnessSettings => mHDRBrightnessSettings;
        public BrightnessSliderSettings DICOMBrightnessSettings => mDICOMBrightnessSettings;

    }
}
