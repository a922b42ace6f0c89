/*
 * Supplies the fixed calibration limits that ICalibrationSetting asks for: colour temperature from
 * 4000 to 10000, gamma from 1.6 to 2.8, five EOTF choices, and separate brightness slider settings
 * for SDR, HDR and DICOM. All the data is held in static readonly fields that are built once when
 * the class is first used. The properties only return those fields, so every caller and every
 * instance sees the same objects.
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
    public class PA32KCXSetting : ICalibrationSetting
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode runs the factory once, even if several threads read
        /// Instance at the same moment. Nothing is built until the first access.
        /// </summary>
        private static readonly Lazy<PA32KCXSetting> lazy =
        new Lazy<PA32KCXSetting>(() => new PA32KCXSetting());

        public static PA32KCXSetting Instance { get { return lazy.Value; } }

        /// <summary>
        /// EOTFList returns this collection without copying it, so an item a caller adds or removes
        /// changes the list for every later reader.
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
        /// The slider runs from 0 to 1000, but the first tick label is 40. After that the labels
        /// rise by 200 up to 1000, which equals Max.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "200", "400", "600", "800", "1000" },
            Max = 1000,
            Min = 0,
            BrightnessConverter = new PA32UCXR_SDR_BrightnessValueConverter(),
        };

        /// <summary>
        /// The last tick is the text "Max", not a number. It follows the 1000 label, and Max is
        /// 1100, which is 100 above the highest numeric label.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "300", "400", "500", "600", "700", "800", "900", "1000", "Max" },
            Max = 1100,
            Min = 300,
            BrightnessConverter = new PA32UCXR_HDR_BrightnessValueConverter(),
        };

        /// <summary>
        /// The ticks fall every 200, so the first and last labels match Min and Max. Brightness is
        /// mapped through LinearBrightnessValueConverter.
        /// </summary>
        private static readonly BrightnessSliderSettings mDICOMBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "200", "400", "600", "800", "1000" },
            Max = 1000,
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
        /// This model returns true, while PA32UCDMSetting, PA32USDSetting, PQ22UCSetting and
        /// SoftwareCalibrationSetting return false.
        /// </summary>
        public bool SupportUniformity => true;
        public bool SupportHDR => true;
        public BrightnessSliderSettings SDRBrightnessSettings => mSDRBrightnessSettings;
        public BrightnessSliderSettings HDRBrightnessSettings => mHDRBrightnessSettings;
        public BrightnessSliderSettings DICOMBrightnessSettings => mDICOMBrightnessSettings;

    }
}
