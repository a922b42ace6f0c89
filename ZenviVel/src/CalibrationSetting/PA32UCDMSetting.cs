/*
 * Holds fixed calibration limits for one display model behind ICalibrationSetting: five EOTF
 * choices, colour temperature from 4000 to 10000, gamma from 1.6 to 2.8, and brightness slider
 * settings for SDR, HDR and DICOM. Every value lives in a static readonly field created once on
 * first use, and the properties return those shared objects unchanged. Unlike several models in
 * this namespace, it reports no uniformity support.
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
    public class PA32UCDMSetting : ICalibrationSetting
    {
        /// <summary>
        /// The instance is created lazily on the first read of Instance. The default Lazy&lt;T&gt;
        /// mode means concurrent first reads still get a single object.
        /// </summary>
        private static readonly Lazy<PA32UCDMSetting> lazy =
        new Lazy<PA32UCDMSetting>(() => new PA32UCDMSetting());

        public static PA32UCDMSetting Instance { get { return lazy.Value; } }

        /// <summary>
        /// This one collection is handed out as EOTFList to every caller. A change made through
        /// that reference is therefore seen everywhere.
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
        /// Min is 50 and Max is 250, yet the first tick label is "40", which lies below Min. The
        /// remaining labels step by 50 up to 250. PA32USDSetting uses the same
        /// PA32DCBrightnessValueConverter.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "100", "150", "200", "250" },
            Max = 250,
            Min = 50,
            BrightnessConverter = new PA32DCBrightnessValueConverter(),
        };

        /// <summary>
        /// These are the same numbers and converter as the HDR settings of PA32KCXSetting and
        /// PA32USDSetting: 300 to 1100, with a final "Max" label after 1000.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "300", "400", "500", "600", "700", "800", "900", "1000", "Max" },
            Max = 1100,
            Min = 300,
            BrightnessConverter = new PA32UCXR_HDR_BrightnessValueConverter(),
        };

        /// <summary>
        /// The range spans only 50 units, from 200 to 250, so the six labels sit 10 apart.
        /// </summary>
        private static readonly BrightnessSliderSettings mDICOMBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "200", "210", "220", "230", "240", "250" },
            Max = 250,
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
        /// This model returns false, whereas PA32KCXSetting, PA32UCESetting, PA32UCGSetting and
        /// PA32UCXSetting return true.
        /// </summary>
        public bool SupportUniformity => false;
        public bool SupportHDR => true;
        public BrightnessSliderSettings SDRBrightnessSettings => mSDRBrightnessSettings;
        public BrightnessSliderSettings HDRBrightnessSettings => mHDRBrightnessSettings;
        public BrightnessSliderSettings DICOMBrightnessSettings => mDICOMBrightnessSettings;

    }
}
