/*
 * Defines one display model's calibration limits for ICalibrationSetting: five EOTF choices,
 * colour temperature from 4000 to 10000, gamma from 1.6 to 2.8, and brightness sliders for SDR,
 * HDR and DICOM. All values are static readonly objects made once on first use and returned as
 * they are by the properties, so every caller shares them. It follows PA32UCDMSetting closely but
 * extends SDR and DICOM up to 300.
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
    public class PA32USDSetting : ICalibrationSetting
    {
        /// <summary>
        /// Lazy&lt;T&gt; creates the instance only on the first Instance read. Its default mode
        /// prevents a second object when threads race.
        /// </summary>
        private static readonly Lazy<PA32USDSetting> lazy =
        new Lazy<PA32USDSetting>(() => new PA32USDSetting());

        public static PA32USDSetting Instance { get { return lazy.Value; } }

        /// <summary>
        /// This collection is shared through EOTFList without copying, so any change to it is
        /// visible to every reader.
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
        /// Min is 50 and Max is 300, while the first label is "40". After that the labels rise by
        /// 50 to 300. The values use the same PA32DCBrightnessValueConverter as PA32UCDMSetting.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "100", "150", "200", "250", "300" },
            Max = 300,
            Min = 50,
            BrightnessConverter = new PA32DCBrightnessValueConverter(),
        };

        /// <summary>
        /// These are the same range, labels and converter as the HDR settings of PA32KCXSetting and
        /// PA32UCDMSetting.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "300", "400", "500", "600", "700", "800", "900", "1000", "Max" },
            Max = 1100,
            Min = 300,
            BrightnessConverter = new PA32UCXR_HDR_BrightnessValueConverter(),
        };

        /// <summary>
        /// The labels step by 10 from 200 to 250 and then jump 50 to 300, so the spacing is uneven
        /// toward Max.
        /// </summary>
        private static readonly BrightnessSliderSettings mDICOMBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "200", "210", "220", "230", "240", "250", "300" },
            Max = 300,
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
        /// This model returns false, like PA32UCDMSetting.
        /// </summary>
        public bool SupportUniformity => false;
        public bool SupportHDR => true;
        public BrightnessSliderSettings SDRBrightnessSettings => mSDRBrightnessSettings;
        public BrightnessSliderSettings HDRBrightnessSettings => mHDRBrightnessSettings;
        public BrightnessSliderSettings DICOMBrightnessSettings => mDICOMBrightnessSettings;

    }
}
