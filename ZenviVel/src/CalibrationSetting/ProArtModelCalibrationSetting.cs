/*
 * Supplies fixed calibration limits for each settings class: a color temperature range with tick
 * labels, a gamma range, the EOTF choices shown in a combo box, uniformity and HDR flags, and
 * three brightness slider definitions for SDR, HDR and DICOM. Every class follows one pattern.
 * Instance is created lazily and shared, and every getter returns either a constant or a static
 * readonly object. There is no instance state, so it makes no difference which instance a caller
 * holds. Each slider definition pairs a Min/Max range and string tick labels with a converter
 * object. Nothing here validates values; callers read these limits and must keep their own inputs
 * within them.
 */
using ZenviVel.DataType;
using ZenviVel.ZenviVelApp;
using ZenviVel.ZenviVelApp.CalibrationSettings;
using ZenviVel.ZenviVelApp.Converter;
using ZenviVel.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

#region Setting

namespace ZenviVel.CalibrationSetting
{
    /// <summary>
    /// Reports a higher color temperature window (5000 to 12000) than the 4000 to 10000 classes
    /// below, a narrow 2.0 to 2.4 gamma window and only three EOTF entries. SupportHDR is false,
    /// yet HDRBrightnessSettings still returns a populated object whose numbers equal the SDR
    /// slider's.
    /// </summary>
    public class MH2741ASetting : ICalibrationSetting
    {
        /// <summary>
        /// Lazy&lt;T&gt; built with only a factory delegate uses ExecutionAndPublication mode, so
        /// concurrent first reads of Instance still build exactly one object.
        /// </summary>
        private static readonly Lazy<MH2741ASetting> lazy = new(() => new MH2741ASetting());

        /// <summary>
        /// The factory delegate runs on the first read of Instance, not when the type is loaded.
        /// </summary>
        public static MH2741ASetting Instance => lazy.Value;

        /// <summary>
        /// The constructor is public, so code can create instances besides Instance. Every getter
        /// reads constants or static fields, so those extra instances return the very same lists
        /// and slider objects.
        /// </summary>
        public MH2741ASetting() : base() { }


        #region --- Public Variable ---

        /// <summary>
        /// The color temperature bounds are ints while the gamma bounds below are doubles, so code
        /// combining both must convert types. The color temperature span here is 12000 - 5000 =
        /// 7000.
        /// </summary>
        public int ColorTemperatureMinium { get => 5000; }
        public int ColorTemperatureMaxium { get => 12000; }
        /// <summary>
        /// The tick labels come from a list held by CalibrationSettingFactory rather than by this
        /// class, so their count and values are not set next to the 5000 and 12000 bounds.
        /// </summary>
        public List<string> ColorTemperatureTickLabels { get => CalibrationSettingFactory.MedicalColorTemperatureTickLabel; }
        public double GammaMinium { get => 2.0; }
        public double GammaMaximum { get => 2.4; }
        /// <summary>
        /// Returns the static ObservableCollection itself, typed as IList. An Add or Remove made
        /// through this property changes the list for every caller and every instance, and raises
        /// collection-changed notifications to anything bound to it.
        /// </summary>
        public IList<ProArtComboBoxItem> EOTFList { get => mEOTFList; }
        public bool SupportUniformity { get => false; }
        public bool SupportHDR { get => false; }
        public BrightnessSliderSettings SDRBrightnessSettings { get => mSDRBrightnessSettings; }
        public BrightnessSliderSettings HDRBrightnessSettings { get => mHDRBrightnessSettings; }
        public BrightnessSliderSettings DICOMBrightnessSettings { get => mDICOMBrightnessSettings; }

        #endregion


        #region --- Local Variable ---

        /// <summary>
        /// Order matters to any index-based selection: here sRGB sits at index 0, while the
        /// HDR-capable classes below put Gamma first.
        /// </summary>
        private static readonly ObservableCollection<ProArtComboBoxItem> mEOTFList = new ObservableCollection<ProArtComboBoxItem>(){
            new ProArtComboBoxItem(){ Text = "sRGB", Value = EOTF.sRGB },
            new ProArtComboBoxItem(){ Text = "Gamma", Value = EOTF.Gamma },
            new ProArtComboBoxItem(){ Text = "DICOM", Value = EOTF.DICOM },
        };

        /// <summary>
        /// Each slider definition is built once per class during static initialization. Its Ticks
        /// are strings, so code that uses them as numeric positions must parse them.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "100", "150", "200", "250", "300", "350" },
            Max = 350.0,
            Min = 50.0,
            BrightnessConverter = new PA27UCXBrightnessValueConverter(),
        };

        /// <summary>
        /// Holds the same numbers as the SDR slider but is a separate object with its own converter
        /// instance, so changing one leaves the other as it is.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "100", "150", "200", "250", "300", "350" },
            Max = 350.0,
            Min = 50.0,
            BrightnessConverter = new PA27UCXBrightnessValueConverter(),
        };

        /// <summary>
        /// The DICOM range starts higher, at 200, and ends at 350: a span of 150 against the SDR
        /// span of 350 - 50 = 300, labeled by four ticks.
        /// </summary>
        private static readonly BrightnessSliderSettings mDICOMBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "200", "250", "300", "350" },
            Max = 350.0,
            Min = 200.0,
            BrightnessConverter = new PA27UCXBrightnessValueConverter(),
        };

        #endregion
    }

    /// <summary>
    /// Shares the color temperature, gamma, EOTF list and flags of MH2741ASetting. Its SDR
    /// brightness is narrowed to 50 to 250, and HDR gets its own 300 to 600 range with a dedicated
    /// HDR converter even though SupportHDR returns false.
    /// </summary>
    public class MH3281ASetting : ICalibrationSetting
    {
        private static readonly Lazy<MH3281ASetting> lazy = new(() => new MH3281ASetting());

        public static MH3281ASetting Instance => lazy.Value;

        public MH3281ASetting() : base() { }


        #region --- Public Variable ---

        public int ColorTemperatureMinium { get => 5000; }
        public int ColorTemperatureMaxium { get => 12000; }
        public List<string> ColorTemperatureTickLabels { get => CalibrationSettingFactory.MedicalColorTemperatureTickLabel; }
        public double GammaMinium { get => 2.0; }
        public double GammaMaximum { get => 2.4; }
        public IList<ProArtComboBoxItem> EOTFList { get => mEOTFList; }
        public bool SupportUniformity { get => false; }
        /// <summary>
        /// Reports false, matching the EOTF list below, which offers no PQ or HLG entry.
        /// </summary>
        public bool SupportHDR { get => false; }
        public BrightnessSliderSettings SDRBrightnessSettings { get => mSDRBrightnessSettings; }
        public BrightnessSliderSettings HDRBrightnessSettings { get => mHDRBrightnessSettings; }
        public BrightnessSliderSettings DICOMBrightnessSettings { get => mDICOMBrightnessSettings; }

        #endregion


        #region --- Local Variable ---

        /// <summary>
        /// A separate collection from the one in MH2741ASetting, with equal content; each class
        /// owns its own static list.
        /// </summary>
        private static readonly ObservableCollection<ProArtComboBoxItem> mEOTFList = new ObservableCollection<ProArtComboBoxItem>(){
            new ProArtComboBoxItem(){ Text = "sRGB", Value = EOTF.sRGB },
            new ProArtComboBoxItem(){ Text = "Gamma", Value = EOTF.Gamma },
            new ProArtComboBoxItem(){ Text = "DICOM", Value = EOTF.DICOM },
        };

        /// <summary>
        /// SDR and DICOM here use different converter types, PA32DCBrightnessValueConverter over 50
        /// to 250 and PA27UCXBrightnessValueConverter over 200 to 250.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "100", "150", "200", "250" },
            Max = 250.0,
            Min = 50.0,
            BrightnessConverter = new PA32DCBrightnessValueConverter(),
        };

        /// <summary>
        /// The last tick is the literal text Max, not a number, so code that parses every tick as a
        /// number cannot handle it. The numeric ceiling is held in Max = 600.0.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "300", "400", "500", "Max" },
            Max = 600.0,
            Min = 300.0,
            BrightnessConverter = new PA32DCHDRBrightnessValueConverter(),
        };

        /// <summary>
        /// Six labels spaced by 10 cover the whole 200 to 250 span, so the first and last labels
        /// equal Min and Max.
        /// </summary>
        private static readonly BrightnessSliderSettings mDICOMBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "200", "210", "220", "230", "240", "250" },
            Max = 250.0,
            Min = 200.0,
            BrightnessConverter = new PA27UCXBrightnessValueConverter(),
        };

        #endregion
    }



    /// <summary>
    /// The first class here with both uniformity and HDR support. It widens gamma to 1.6 to 2.8,
    /// uses a 4000 to 10000 color temperature range, and adds PQ and HLG to the EOTF choices.
    /// </summary>
    public class PA24USSetting : ICalibrationSetting
    {
        private static readonly Lazy<PA24USSetting> lazy = new(() => new PA24USSetting());

        public static PA24USSetting Instance => lazy.Value;

        /// <summary>
        /// The class declares no instance fields, so this constructor has nothing to set.
        /// </summary>
        public PA24USSetting() : base() { }


        #region --- Public Variable ---

        public int ColorTemperatureMinium { get => 4000; }
        public int ColorTemperatureMaxium { get => 10000; }
        /// <summary>
        /// Uses the factory's ProArtColorTemperatureTickLabel list instead of the medical list that
        /// the 5000 to 12000 classes use.
        /// </summary>
        public List<string> ColorTemperatureTickLabels { get => CalibrationSettingFactory.ProArtColorTemperatureTickLabel; }
        public double GammaMinium { get => 1.6; }
        public double GammaMaximum { get => 2.8; }
        public IList<ProArtComboBoxItem> EOTFList { get => mEOTFList; }
        public bool SupportUniformity { get => true; }
        public bool SupportHDR { get => true; }
        public BrightnessSliderSettings SDRBrightnessSettings { get => mSDRBrightnessSettings; }
        public BrightnessSliderSettings HDRBrightnessSettings { get => mHDRBrightnessSettings; }
        public BrightnessSliderSettings DICOMBrightnessSettings { get => mDICOMBrightnessSettings; }

        #endregion


        #region --- Local Variable ---

        /// <summary>
        /// Five entries with Gamma at index 0. PQ and HLG appear only in the classes whose
        /// SupportHDR returns true.
        /// </summary>
        private static readonly ObservableCollection<ProArtComboBoxItem> mEOTFList = new ObservableCollection<ProArtComboBoxItem>(){
            new ProArtComboBoxItem(){ Text = "Gamma", Value = EOTF.Gamma },
            new ProArtComboBoxItem(){ Text = "sRGB", Value = EOTF.sRGB },
            new ProArtComboBoxItem(){ Text = "DICOM", Value = EOTF.DICOM },
            new ProArtComboBoxItem(){ Text = "PQ", Value = EOTF.PQ },
            new ProArtComboBoxItem(){ Text = "HLG", Value = EOTF.HLG },
        };

        /// <summary>
        /// Each of the three sliders uses a different converter type: PA24US_SDR for SDR,
        /// PA24US_HDR for HDR and LinearBrightnessValueConverter for DICOM.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "100", "150", "200", "250", "300", "350" },
            Max = 350.0,
            Min = 50.0,
            BrightnessConverter = new PA24US_SDR_BrightnessValueConverter(),
        };

        /// <summary>
        /// Five labels end with Max. The numeric range is 300 to 700, a span of 400.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "300", "400", "500", "600", "Max" },
            Max = 700.0,
            Min = 300.0,
            BrightnessConverter = new PA24US_HDR_BrightnessValueConverter(),
        };

        private static readonly BrightnessSliderSettings mDICOMBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "200", "250", "300", "350" },
            Max = 350.0,
            Min = 200.0,
            BrightnessConverter = new LinearBrightnessValueConverter(),
        };

        #endregion
    }

    #region --- CalibrationSetting ---

    /// <summary>
    /// Matches PA24USSetting in color temperature, gamma and EOTF choices, but reports
    /// SupportUniformity as false and uses narrower SDR, HDR and DICOM ranges.
    /// </summary>
    public class PA27DCESetting : ICalibrationSetting
    {
        private static readonly Lazy<PA27DCESetting> lazy = new(() => new PA27DCESetting());

        public static PA27DCESetting Instance => lazy.Value;

        public PA27DCESetting() : base() { }


        #region --- Public Variable ---

        public int ColorTemperatureMinium { get => 4000; }
        public int ColorTemperatureMaxium { get => 10000; }
        public List<string> ColorTemperatureTickLabels { get => CalibrationSettingFactory.ProArtColorTemperatureTickLabel; }
        public double GammaMinium { get => 1.6; }
        public double GammaMaximum { get => 2.8; }
        public IList<ProArtComboBoxItem> EOTFList { get => mEOTFList; }
        public bool SupportUniformity { get => false; }
        /// <summary>
        /// Both flags are constant getters, so HDR is reported as supported and uniformity as not
        /// without any check at run time.
        /// </summary>
        public bool SupportHDR { get => true; }
        public BrightnessSliderSettings SDRBrightnessSettings { get => mSDRBrightnessSettings; }
        public BrightnessSliderSettings HDRBrightnessSettings { get => mHDRBrightnessSettings; }
        public BrightnessSliderSettings DICOMBrightnessSettings { get => mDICOMBrightnessSettings; }

        #endregion


        #region --- Local Variable ---

        private static readonly ObservableCollection<ProArtComboBoxItem> mEOTFList = new ObservableCollection<ProArtComboBoxItem>(){
            new ProArtComboBoxItem(){ Text = "Gamma", Value = EOTF.Gamma },
            new ProArtComboBoxItem(){ Text = "sRGB", Value = EOTF.sRGB },
            new ProArtComboBoxItem(){ Text = "DICOM", Value = EOTF.DICOM },
            new ProArtComboBoxItem(){ Text = "PQ", Value = EOTF.PQ },
            new ProArtComboBoxItem(){ Text = "HLG", Value = EOTF.HLG },
        };

        /// <summary>
        /// The SDR and DICOM sliders each construct their own PA27DCEBrightnessValueConverter. They
        /// are two objects of the same type, not one shared converter.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "100", "150", "200", "250" },
            Max = 250.0,
            Min = 50.0,
            BrightnessConverter = new PA27DCEBrightnessValueConverter(),
        };

        /// <summary>
        /// The HDR range is only 360 - 300 = 60 wide. It is labeled in steps of 10 from 300 to 350,
        /// followed by a closing Max label.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "300", "310", "320", "330", "340", "350", "Max" },
            Max = 360.0,
            Min = 300.0,
            BrightnessConverter = new PA27DCEHDRBrightnessValueConverter(),
        };

        private static readonly BrightnessSliderSettings mDICOMBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "200", "210", "220", "230", "240", "250" },
            Max = 250.0,
            Min = 200.0,
            BrightnessConverter = new PA27DCEBrightnessValueConverter(),
        };

        #endregion
    }

    #endregion


    #region --- CalibrationSetting ---

    /// <summary>
    /// Supports uniformity and HDR like PA24USSetting. Its SDR slider runs from 0 to 600 and its
    /// DICOM slider from 200 to 600, the widest DICOM span in this file at 400.
    /// </summary>
    public class PA27UCGESetting : ICalibrationSetting
    {
        private static readonly Lazy<PA27UCGESetting> lazy = new(() => new PA27UCGESetting());

        public static PA27UCGESetting Instance => lazy.Value;

        public PA27UCGESetting() : base() { }


        #region --- Public Variable ---

        public int ColorTemperatureMinium { get => 4000; }
        public int ColorTemperatureMaxium { get => 10000; }
        public List<string> ColorTemperatureTickLabels { get => CalibrationSettingFactory.ProArtColorTemperatureTickLabel; }
        public double GammaMinium { get => 1.6; }
        public double GammaMaximum { get => 2.8; }
        public IList<ProArtComboBoxItem> EOTFList { get => mEOTFList; }
        public bool SupportUniformity { get => true; }
        public bool SupportHDR { get => true; }
        public BrightnessSliderSettings SDRBrightnessSettings { get => mSDRBrightnessSettings; }
        public BrightnessSliderSettings HDRBrightnessSettings { get => mHDRBrightnessSettings; }
        public BrightnessSliderSettings DICOMBrightnessSettings { get => mDICOMBrightnessSettings; }

        #endregion


        #region --- Local Variable ---

        private static readonly ObservableCollection<ProArtComboBoxItem> mEOTFList = new ObservableCollection<ProArtComboBoxItem>(){
            new ProArtComboBoxItem(){ Text = "Gamma", Value = EOTF.Gamma },
            new ProArtComboBoxItem(){ Text = "sRGB", Value = EOTF.sRGB },
            new ProArtComboBoxItem(){ Text = "DICOM", Value = EOTF.DICOM },
            new ProArtComboBoxItem(){ Text = "PQ", Value = EOTF.PQ },
            new ProArtComboBoxItem(){ Text = "HLG", Value = EOTF.HLG },

        };

        /// <summary>
        /// Min is the int literal 0, which widens to 0.0 for the double property, so the SDR range
        /// covers the full 600 up to Max. The labels after the first step by 150.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "150", "300", "450", "600" },
            Max = 600.0,
            Min = 0,
            BrightnessConverter = new PA32UCXBrightnessValueConverter(),
        };

        /// <summary>
        /// HDR uses PA32UCE_HDR_BrightnessValueConverter over 300 to 700, the same numeric range as
        /// PA24USSetting but a different converter type.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "300", "400", "500", "600", "Max" },
            Max = 700.0,
            Min = 300.0,
            BrightnessConverter = new PA32UCE_HDR_BrightnessValueConverter(),
        };

        /// <summary>
        /// DICOM goes through LinearBrightnessValueConverter over 200 to 600, with a label at every
        /// 100.
        /// </summary>
        private static readonly BrightnessSliderSettings mDICOMBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "200", "300", "400", "500", "600" },
            Max = 600.0,
            Min = 200.0,
            BrightnessConverter = new LinearBrightnessValueConverter(),

        };

        #endregion
    }

    #endregion

    #region --- CalibrationSetting ---

    /// <summary>
    /// Has the same flags, color temperature, gamma and EOTF choices as PA27UCGESetting. Its HDR
    /// slider has the highest Max in this file, 1200, over a span of 1200 - 200 = 1000.
    /// </summary>
    public class PA27UCXSetting : ICalibrationSetting
    {
        private static readonly Lazy<PA27UCXSetting> lazy = new(() => new PA27UCXSetting());

        public static PA27UCXSetting Instance => lazy.Value;

        public PA27UCXSetting() : base() { }


        #region --- Public Variable ---

        public int ColorTemperatureMinium { get => 4000; }
        public int ColorTemperatureMaxium { get => 10000; }
        public List<string> ColorTemperatureTickLabels { get => CalibrationSettingFactory.ProArtColorTemperatureTickLabel; }
        public double GammaMinium { get => 1.6; }
        public double GammaMaximum { get => 2.8; }
        public IList<ProArtComboBoxItem> EOTFList { get => mEOTFList; }
        public bool SupportUniformity { get => true; }
        public bool SupportHDR { get => true; }
        public BrightnessSliderSettings SDRBrightnessSettings { get => mSDRBrightnessSettings; }
        public BrightnessSliderSettings HDRBrightnessSettings { get => mHDRBrightnessSettings; }
        public BrightnessSliderSettings DICOMBrightnessSettings { get => mDICOMBrightnessSettings; }

        #endregion


        #region --- Local Variable ---

        private static readonly ObservableCollection<ProArtComboBoxItem> mEOTFList = new ObservableCollection<ProArtComboBoxItem>(){
            new ProArtComboBoxItem(){ Text = "Gamma", Value = EOTF.Gamma },
            new ProArtComboBoxItem(){ Text = "sRGB", Value = EOTF.sRGB },
            new ProArtComboBoxItem(){ Text = "DICOM", Value = EOTF.DICOM },
            new ProArtComboBoxItem(){ Text = "PQ", Value = EOTF.PQ },
            new ProArtComboBoxItem(){ Text = "HLG", Value = EOTF.HLG }
        };

        /// <summary>
        /// Min is the int 50, which widens to 50.0. SDR covers 50 to 300, a span of 250, through
        /// the PA27UCX converter, which the MH2741A and MH3281A classes also use.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "100", "150", "200", "250", "300" },
            Max = 300.0,
            Min = 50,
            BrightnessConverter = new PA27UCXBrightnessValueConverter(),
        };

        

        /// <summary>
        /// The labels step by 100 from 300 to 400, then by 200 up to 1000, before ending in Max.
        /// Code that spaces ticks evenly by index will not match their numeric spacing.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "300", "400", "600", "800", "1000", "Max" },
            Max = 1200.0,
            Min = 200.0,
            BrightnessConverter = new PA27UCXHDRBrightnessValueConverter(),
        };

        /// <summary>
        /// DICOM labels step by 20 from 200 to 300, so the first and last labels match Min and Max
        /// exactly.
        /// </summary>
        private static readonly BrightnessSliderSettings mDICOMBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "200", "220", "240", "260", "280", "300" },
            Max = 300.0,
            Min = 200.0,
            BrightnessConverter = new LinearBrightnessValueConverter(),
        };

        #endregion
    }

    #endregion

    #region --- CalibrationSetting ---

    /// <summary>
    /// HDR-capable but without uniformity. Its SDR and HDR sliders use the same numbers and
    /// converter types as MH3281ASetting, while its DICOM slider uses
    /// LinearBrightnessValueConverter in place of the PA27UCX converter.
    /// </summary>
    public class PA32DCSetting : ICalibrationSetting
    {
        private static readonly Lazy<PA32DCSetting> lazy = new(() => new PA32DCSetting());

        public static PA32DCSetting Instance => lazy.Value;

        public PA32DCSetting() : base() { }


        #region --- Public Variable ---

        public int ColorTemperatureMinium { get => 4000; }
        public int ColorTemperatureMaxium { get => 10000; }
        public List<string> ColorTemperatureTickLabels { get => CalibrationSettingFactory.ProArtColorTemperatureTickLabel; }
        public double GammaMinium { get => 1.6; }
        public double GammaMaximum { get => 2.8; }
        public IList<ProArtComboBoxItem> EOTFList { get => mEOTFList; }
        public bool SupportUniformity { get => false; }
        public bool SupportHDR { get => true; }
        public BrightnessSliderSettings SDRBrightnessSettings { get => mSDRBrightnessSettings; }
        public BrightnessSliderSettings HDRBrightnessSettings { get => mHDRBrightnessSettings; }
        public BrightnessSliderSettings DICOMBrightnessSettings { get => mDICOMBrightnessSettings; }

        #endregion


        #region --- Local Variable ---

        private static readonly ObservableCollection<ProArtComboBoxItem> mEOTFList = new ObservableCollection<ProArtComboBoxItem>(){
            new ProArtComboBoxItem(){ Text = "Gamma", Value = EOTF.Gamma },
            new ProArtComboBoxItem(){ Text = "sRGB", Value = EOTF.sRGB },
            new ProArtComboBoxItem(){ Text = "DICOM", Value = EOTF.DICOM },
            new ProArtComboBoxItem(){ Text = "PQ", Value = EOTF.PQ },
            new ProArtComboBoxItem(){ Text = "HLG", Value = EOTF.HLG }
        };

        /// <summary>
        /// Min is the int literal 50, which widens to 50.0, giving a span of 250 - 50 = 200 across
        /// five labels.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "100", "150", "200", "250" },
            Max = 250.0,
            Min = 50,
            BrightnessConverter = new PA32DCBrightnessValueConverter(),
        };

        /// <summary>
        /// Three numeric labels step by 100 from 300 to 500, and Max stands for the 600 ceiling.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "300", "400", "500", "Max" },
            Max = 600.0,
            Min = 300.0,
            BrightnessConverter = new PA32DCHDRBrightnessValueConverter(),
        };

        private static readonly BrightnessSliderSettings mDICOMBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "200", "210", "220", "230", "240", "250" },
            Max = 250.0,
            Min = 200.0,
            BrightnessConverter = new LinearBrightnessValueConverter(),
        };

        #endregion
    }

    #endregion

    #region --- CalibrationSetting ---

    /// <summary>
    /// Supports uniformity and HDR and has the largest SDR range in this file, 0 to 1000, with
    /// dedicated SDR and HDR converter types.
    /// </summary>
    public class PA32UCXRSetting : ICalibrationSetting
    {
        private static readonly Lazy<PA32UCXRSetting> lazy = new(() => new PA32UCXRSetting());

        public static PA32UCXRSetting Instance => lazy.Value;

        public PA32UCXRSetting() : base() { }


        #region --- Public Variable ---

        public int ColorTemperatureMinium { get => 4000; }
        public int ColorTemperatureMaxium { get => 10000; }
        public List<string> ColorTemperatureTickLabels { get => CalibrationSettingFactory.ProArtColorTemperatureTickLabel; }
        public double GammaMinium { get => 1.6; }
        public double GammaMaximum { get => 2.8; }
        public IList<ProArtComboBoxItem> EOTFList { get => mEOTFList; }
        public bool SupportUniformity { get => true; }
        public bool SupportHDR { get => true; }
        public BrightnessSliderSettings SDRBrightnessSettings { get => mSDRBrightnessSettings; }
        public BrightnessSliderSettings HDRBrightnessSettings { get => mHDRBrightnessSettings; }
        public BrightnessSliderSettings DICOMBrightnessSettings { get => mDICOMBrightnessSettings; }

        #endregion


        #region --- Local Variable ---

        private static readonly ObservableCollection<ProArtComboBoxItem> mEOTFList = new ObservableCollection<ProArtComboBoxItem>(){
            new ProArtComboBoxItem(){ Text = "Gamma", Value = EOTF.Gamma },
            new ProArtComboBoxItem(){ Text = "sRGB", Value = EOTF.sRGB },
            new ProArtComboBoxItem(){ Text = "DICOM", Value = EOTF.DICOM },
            new ProArtComboBoxItem(){ Text = "PQ", Value = EOTF.PQ },
            new ProArtComboBoxItem(){ Text = "HLG", Value = EOTF.HLG }
        };

        /// <summary>
        /// Six labels. From 200 upward they step by 200 and end exactly at Max = 1000.0.
        /// </summary>
        private static readonly BrightnessSliderSettings mSDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "40", "200", "400", "600", "800", "1000" },
            Max = 1000.0,
            Min = 0,
            BrightnessConverter = new PA32UCXR_SDR_BrightnessValueConverter(),
        };

        /// <summary>
        /// Nine labels: eight numeric ones step by 100 from 300 to 1000, then Max for the top of
        /// the 300 to 1100 range.
        /// </summary>
        private static readonly BrightnessSliderSettings mHDRBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "300", "400", "500", "600", "700", "800", "900", "1000", "Max" },
            Max = 1100.0,
            Min = 300.0,
            BrightnessConverter = new PA32UCXR_HDR_BrightnessValueConverter(),
        };

        /// <summary>
        /// DICOM spans 200 to 450 in steps of 50, a span of 250, mapped through
        /// LinearBrightnessValueConverter.
        /// </summary>
        private static readonly BrightnessSliderSettings mDICOMBrightnessSettings = new BrightnessSliderSettings()
        {
            Ticks = new List<string>() { "200", "250", "300", "350", "400", "450" },
            Max = 450.0,
            Min = 200.0,
            BrightnessConverter = new LinearBrightnessValueConverter(),
        };

        #endregion
    }

    #endregion
}

#endregion
