/*
 * Holds fixed calibration targets for display preset modes and looks them up by model name and
 * preset index. PresetModeDict maps a preset index to a label, each static PresetModeTarget field
 * defines one preset, and PresetModeDictionary groups presets into an ordered list per model key.
 * GetPresetModeTarget searches a model's list for the entry whose PresetModeIndex equals the
 * requested index, and returns null when the model or the index is absent. All tables are built
 * once by static initializers on first use of the class. Most model lists hold references to the
 * same shared preset objects rather than copies, so a change made to one of them is seen through
 * every list that holds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviVel.DataType;
using System.Collections.Immutable;

namespace ZenviVel.CalibrationTarget
{
	/// <summary>
	/// Has only static members, so it never needs an instance. A duplicate key in either dictionary
	/// initializer would throw ArgumentException during static initialization, which surfaces as a
	/// TypeInitializationException on first use.
	/// </summary>
	public class PresetModeHelper
	{
		/// <summary>
		/// Index-to-label table covering 3 through 15 and 18. Indexes 16 and 17 have no entry, so
		/// the indexer throws KeyNotFoundException for them while TryGetValue returns false. The
		/// labels do not always equal the PresetModeName of the matching target: 15 gives
		/// "DICOM100" where PresetDICOM_100 carries "DICOM_100", and 14 gives "DICOM0" where the
		/// inline index-14 entries carry "DICOM", so matching targets by these strings fails for
		/// those indexes.
		/// </summary>
		public static readonly ImmutableDictionary<int, string> PresetModeDict = new Dictionary<int, string>()
		{
            { 3, "Standard"},
			{ 4, "sRGB"},
            { 5, "AdobeRGB"},
			{ 6, "BT. 2020"},
			{ 7, "DCI-P3"},
			{ 8, "DICOM"},
			{ 9, "BT. 709"},
			{ 10, "HDR_PQ DCI"},
			{ 11, "HDR_PQ BT.2020"},
			{ 12, "HDR_HLG BT2100"},
			{ 13, "HDR_HLG DCI"},
			{ 14, "DICOM0"},
			{ 15, "DICOM100"},
			{ 18, "DICOM50"}
		}.ToImmutableDictionary();


		/// <summary>
		/// Index 3 target, shared by reference across the first twenty-two model lists.
		/// PresetModeShowGamma offers five gammas while Gamma holds only 2.2. The float literals
		/// widen to double, so 2.2f becomes 2.2000000476837158, and == against the double 2.2 is
		/// false.
		/// </summary>
		public static readonly PresetModeTarget PresetStandard = new PresetModeTarget()
		{
			PresetModeName = "Standard",
			PresetModeShowGamma = new List<double> { 1.8f, 2.0f, 2.2f, 2.4f, 2.6f },
			Gamma = new List<double> { 2.2f },
			ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_5000K, PresetWhiteColor.CCT_5500K, PresetWhiteColor.CCT_9300K },
			Gamut = Gamut.Panel_Native,
			EOTF = EOTF.Gamma,
			PWMSetting = 70,
			BrightnessUI = 50,
			Brightness = 0,
			IsHDR = false,
			PresetModeIndex = 3,
		};


		/// <summary>
		/// Index 4 target and the only static preset field with EOTF.sRGB. Unlike Standard, it
		/// fixes Brightness at 80 and sets PWMSetting to -1. Its Gamma and PresetModeShowGamma are
		/// separate List instances that hold the same widened 2.2f value.
		/// </summary>
		public static readonly PresetModeTarget PresetsRGB = new PresetModeTarget()
		{
			PresetModeName = "sRGB",
			PresetModeShowGamma = new List<double> { 2.2f },
			Gamma = new List<double> { 2.2f },
			ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K },
			Gamut = Gamut.sRGB,
			EOTF = EOTF.sRGB,
			Brightness = 80,
			PWMSetting = -1,
			BrightnessUI = 50,
			IsHDR = false,
			PresetModeIndex = 4,
		};


		/// <summary>
		/// Index 5 target with Brightness 160, the highest Brightness of any preset in this class.
		/// It keeps EOTF.Gamma with a single 2.2 gamma and 6500K as the only temperature.
		/// </summary>
		public static readonly PresetModeTarget PresetsAdobeRGB = new PresetModeTarget()
		{
			PresetModeName = "AdobeRGB",
			PresetModeShowGamma = new List<double> { 2.2f },
			Gamma = new List<double> { 2.2f },
			ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K },
			Gamut = Gamut.Adobe_RGB,
			EOTF = EOTF.Gamma,
			Brightness = 160,
			PWMSetting = -1,
			BrightnessUI = 50,
			IsHDR = false,
			PresetModeIndex = 5,
		};


		/// <summary>
		/// Index 6 target. It offers the same five-value gamma choice as Standard, but its default
		/// Gamma is 2.4, which widens from float to 2.4000000953674316.
		/// </summary>
		public static readonly PresetModeTarget PresetsRec2020 = new PresetModeTarget()
		{
			PresetModeName = "BT. 2020",
			PresetModeShowGamma = new List<double> { 1.8f, 2.0f, 2.2f, 2.4f, 2.6f },
			Gamma = new List<double> { 2.4f },
			ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_5000K, PresetWhiteColor.CCT_5500K, PresetWhiteColor.CCT_9300K },
			Gamut = Gamut.BT_2020,
			EOTF = EOTF.Gamma,
			Brightness = 100,
			PWMSetting = -1,
			BrightnessUI = 50,
			IsHDR = false,
			PresetModeIndex = 6,
		};


		/// <summary>
		/// Index 7 target, the only one whose ColorTemperature includes CCT_THEATER and whose gamma
		/// choices are just 2.2 and 2.6, with 2.6 as the default. Brightness 48f widens to exactly
		/// 48.0, because 48 is representable in float.
		/// </summary>
		public static readonly PresetModeTarget PresetsDCIP3 = new PresetModeTarget()
		{
			PresetModeName = "DCI-P3",
			PresetModeShowGamma = new List<double> { 2.2f, 2.6f },
			Gamma = new List<double> { 2.6f },
			ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_THEATER, PresetWhiteColor.CCT_6500K },
			Gamut = Gamut.DCI_P3,
			EOTF = EOTF.Gamma,
			Brightness = 48f,
			PWMSetting = -1,
			BrightnessUI = 50,
			IsHDR = false,
			PresetModeIndex = 7,
		};


		/// <summary>
		/// Index 8 target placed in the first twenty-two model lists. It and PresetsNewDICOM are
		/// the only presets here that set MinBrightness (0.05); every other preset leaves it at the
		/// PresetModeTarget default.
		/// </summary>
		public static readonly PresetModeTarget PresetsDICOM = new PresetModeTarget()
		{
			PresetModeName = "DICOM",
			PresetModeShowGamma = new List<double> { 2.2f },
			Gamma = new List<double> { 2.2f },
			ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_5000K, PresetWhiteColor.CCT_5500K, PresetWhiteColor.CCT_9300K },
			Gamut = Gamut.Panel_Native,
			EOTF = EOTF.DICOM,
			MinBrightness = 0.05,
			Brightness = 0,
			PWMSetting = 70,
			BrightnessUI = 50,
			IsHDR = false,
			PresetModeIndex = 8,
		};

		/// <summary>
		/// Has the same name, index 8, gamma, gamut, EOTF and brightness values as PresetsDICOM and
		/// differs only in its ColorTemperature list, so PresetModeIndex or PresetModeName alone
		/// cannot tell the two apart. For index 8, GetPresetModeTarget returns PresetsDICOM, not
		/// this object, on every model key.
		/// </summary>
		public static readonly PresetModeTarget PresetsNewDICOM = new PresetModeTarget()
		{
			PresetModeName = "DICOM",
			PresetModeShowGamma = new List<double> { 2.2f },
			Gamma = new List<double> { 2.2f },
			ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_7500K, PresetWhiteColor.CCT_9300K },
			Gamut = Gamut.Panel_Native,
			EOTF = EOTF.DICOM,
			MinBrightness = 0.05,
			Brightness = 0,
			PWMSetting = 70,
			BrightnessUI = 50,
			IsHDR = false,
			PresetModeIndex = 8,
		};


		/// <summary>
		/// Index 9 target. It shares Gamut.sRGB with PresetsRGB but pairs it with EOTF.Gamma, a
		/// default gamma of 2.4 and Brightness 100, and it keeps the five gamma and four
		/// temperature choices.
		/// </summary>
		public static readonly PresetModeTarget PresetsRec709 = new PresetModeTarget()
		{
			PresetModeName = "BT. 709",
			PresetModeShowGamma = new List<double> { 1.8f, 2.0f, 2.2f, 2.4f, 2.6f },
			Gamma = new List<double> { 2.4f },
			ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_5000K, PresetWhiteColor.CCT_5500K, PresetWhiteColor.CCT_9300K },
			Gamut = Gamut.sRGB,
			EOTF = EOTF.Gamma,
			Brightness = 100,
			PWMSetting = -1,
			BrightnessUI = 50,
			IsHDR = false,
			PresetModeIndex = 9,
		};


		/// <summary>
		/// Index 10, first of four HDR targets (indexes 10 to 13). All four set IsHDR, BrightnessUI
		/// 100, and -1 for both Brightness and PWMSetting; no SDR target uses -1 for Brightness.
		/// The four differ only in name, index, Gamut (DCI_P3 or BT_2020) and EOTF (PQ or HLG).
		/// </summary>
		public static readonly PresetModeTarget PresetsHDR_PQ_DCI = new PresetModeTarget()
		{
			PresetModeName = "HDR_PQ DCI",
			PresetModeShowGamma = new List<double> { 2.2f },
			Gamma = new List<double> { 2.2f },
			ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K },
			Gamut = Gamut.DCI_P3,
			EOTF = EOTF.PQ,
			Brightness = -1,
			PWMSetting = -1,
			BrightnessUI = 100,
			IsHDR = true,
			PresetModeIndex = 10,
		};


		/// <summary>
		/// Index 11 uses the same PQ EOTF as index 10 but with Gamut.BT_2020. Its name matches the
		/// PresetModeDict label for 11 character for character, including the dot and the space.
		/// </summary>
		public static readonly PresetModeTarget PresetsHDR_PQ_Rec2020 = new PresetModeTarget()
		{
			PresetModeName = "HDR_PQ BT.2020",
			PresetModeShowGamma = new List<double> { 2.2f },
			Gamma = new List<double> { 2.2f },
			ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K },
			Gamut = Gamut.BT_2020,
			EOTF = EOTF.PQ,
			Brightness = -1,
			PWMSetting = -1,
			BrightnessUI = 100,
			IsHDR = true,
			PresetModeIndex = 11,
		};


		/// <summary>
		/// Index 12 is HLG over BT_2020. Across the HDR block, 10 is PQ with DCI_P3, 11 is PQ with
		/// BT_2020, 12 is HLG with BT_2020 and 13 is HLG with DCI_P3, so the gamut order is
		/// reversed between the PQ and HLG pairs.
		/// </summary>
		public static readonly PresetModeTarget PresetsHDR_HLG_BT2100 = new PresetModeTarget()
		{
			PresetModeName = "HDR_HLG BT2100",
			PresetModeShowGamma = new List<double> { 2.2f },
			Gamma = new List<double> { 2.2f },
			ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K },
			Gamut = Gamut.BT_2020,
			EOTF = EOTF.HLG,
			Brightness = -1,
			PWMSetting = -1,
			BrightnessUI = 100,
			IsHDR = true,
			PresetModeIndex = 12,
		};


		/// <summary>
		/// Index 13 closes the HDR block and the shared eleven-entry lists. No first-group model
		/// list goes past it, so those models have no target for 14, 15 or 18.
		/// </summary>
		public static readonly PresetModeTarget PresetsHDR_HLG_DCI = new PresetModeTarget()
		{
			PresetModeName = "HDR_HLG DCI",
			PresetModeShowGamma = new List<double> { 2.2f },
			Gamma = new List<double> { 2.2f },
			ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K },
			Gamut = Gamut.DCI_P3,
			EOTF = EOTF.HLG,
			Brightness = -1,
			PWMSetting = -1,
			BrightnessUI = 100,
			IsHDR = true,
			PresetModeIndex = 13,
		};

		/// <summary>
		/// Index 15 target, shared by reference by the last six model lists. It and PresetDICOM_50
		/// are the only targets that set SelectableInApp to false. PresetModeShowGamma uses the
		/// double literal 2.2 while Gamma uses 2.2f, so the two lists hold 2.2 and
		/// 2.2000000476837158, and == between them is false.
		/// </summary>
		public static readonly PresetModeTarget PresetDICOM_100 = new PresetModeTarget()
		{
			PresetModeName = "DICOM_100",
			SelectableInApp = false,
			PresetModeShowGamma = new List<double> { 2.2 },
			Gamma = new List<double> { 2.2f },
			ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_7500K,PresetWhiteColor.CCT_5000K,
			PresetWhiteColor.CCT_5500K, PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_9300K, PresetWhiteColor.CCT_12000K },
			Gamut = Gamut.Panel_Native,
			EOTF = EOTF.DICOM,
			Brightness = 0,
			PWMSetting = 100,
			BrightnessUI = 100,
			IsHDR = false,
			PresetModeIndex = 15,
		};

		/// <summary>
		/// Index 18 target. Every field except PresetModeName and PresetModeIndex equals
		/// PresetDICOM_100, including the six-temperature list that starts with 7500K. As with
		/// PresetDICOM_100, a change to one of its lists shows up in all six models that reference
		/// it.
		/// </summary>
		public static readonly PresetModeTarget PresetDICOM_50 = new PresetModeTarget()
		{
			PresetModeName = "DICOM_50",
			SelectableInApp = false,
			PresetModeShowGamma = new List<double> { 2.2 },
			Gamma = new List<double> { 2.2f },
			ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_7500K,PresetWhiteColor.CCT_5000K,
			PresetWhiteColor.CCT_5500K, PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_9300K, PresetWhiteColor.CCT_12000K },
			Gamut = Gamut.Panel_Native,
			EOTF = EOTF.DICOM,
			Brightness = 0,
			PWMSetting = 100,
			BrightnessUI = 100,
			IsHDR = false,
			PresetModeIndex = 18,
		};

		/// <summary>
		/// Maps a model key to an ordered preset list. Keys use the default ordinal, case-sensitive
		/// string comparer, so a key with different case or an added suffix is a separate entry.
		/// The first twenty-two keys each get a new List holding the same eleven shared targets,
		/// ordered by index 3 to 13. The last six keys get Native (3), sRGB (4) and DICOM (14)
		/// objects created inline per key, followed by the shared index 15 and 18 targets. The
		/// outer Dictionary and each List are mutable, so entries changed at runtime are what
		/// GetPresetModeTarget sees.
		/// </summary>
		public static readonly Dictionary<string, List<PresetModeTarget>> PresetModeDictionary = new Dictionary<string, List<PresetModeTarget>>
		{
			{
                "PA32UCG", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PA32UCR", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PA32DC", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PA27DCE", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PA32UCXR", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PA24US", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PA32KCX", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PA32UCDM", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PA32UCE", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PA27UCGE", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PA32UCDMR", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PA32UCDMR-K", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PA27UCDMR", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PA32USD", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PA27USD", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PQ099", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PQ09U", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PQ09UC", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PQ09CF", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PQ079", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PQ07U", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"PQ07UC", new List<PresetModeTarget>
				{
					 PresetStandard,
					 PresetsRGB,
					 PresetsAdobeRGB,
					 PresetsRec2020,
					 PresetsDCIP3,
					 PresetsDICOM,
					 PresetsRec709,
					 PresetsHDR_PQ_DCI,
					 PresetsHDR_PQ_Rec2020,
					 PresetsHDR_HLG_BT2100,
					 PresetsHDR_HLG_DCI
				}
			},
			{
				"MH3281A", new List<PresetModeTarget>
				{
					new PresetModeTarget()
					{
						// Per-model Native target at index 3, taking Standard's place for these
						// six models. It has three gamma choices instead of five, six temperatures
						// including 7500K and 12000K, and PWMSetting 50 instead of 70.
						PresetModeName = "Native",
						PresetModeShowGamma = new List<double> { 2.0f, 2.2f, 2.4f },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_5000K, PresetWhiteColor.CCT_5500K,
						PresetWhiteColor.CCT_7500K, PresetWhiteColor.CCT_9300K, PresetWhiteColor.CCT_12000K  },
						Gamut = Gamut.Panel_Native,
						EOTF = EOTF.Gamma,
						Brightness = 0,
						PWMSetting = 50,
						BrightnessUI = 50,
						IsHDR = false,
						PresetModeIndex = 3,
					},
					new PresetModeTarget()
					{
						PresetModeName = "sRGB",
						PresetModeShowGamma = new List<double> { 2.2 },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K },
						Gamut = Gamut.sRGB,
						EOTF = EOTF.sRGB,
						Brightness = 80,
						PWMSetting = -1,
						BrightnessUI = 50,
						IsHDR = false,
						PresetModeIndex = 4,
					},
					new PresetModeTarget()
					{
						PresetModeName = "DICOM",
						PresetModeShowGamma = new List<double> { 2.2 },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_7500K,PresetWhiteColor.CCT_5000K,
					PresetWhiteColor.CCT_5500K, PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_9300K, PresetWhiteColor.CCT_12000K },
						Gamut = Gamut.Panel_Native,
						EOTF = EOTF.DICOM,
						Brightness = 0,
						PWMSetting = 100,
						BrightnessUI = 100,
						IsHDR = false,
						PresetModeIndex = 14,
					},
					PresetDICOM_100, PresetDICOM_50,
				}
			},
			{
				"HA3281A", new List<PresetModeTarget>
				{
					new PresetModeTarget()
					{
						// Each of the last six keys builds its own Native, sRGB and DICOM objects
						// here. Editing them through one model leaves the other models untouched,
						// unlike the shared static targets that follow each trio.
						PresetModeName = "Native",
						PresetModeShowGamma = new List<double> { 2.0f, 2.2f, 2.4f },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_5000K, PresetWhiteColor.CCT_5500K,
						PresetWhiteColor.CCT_7500K, PresetWhiteColor.CCT_9300K, PresetWhiteColor.CCT_12000K  },
						Gamut = Gamut.Panel_Native,
						EOTF = EOTF.Gamma,
						Brightness = 0,
						PWMSetting = 50,
						BrightnessUI = 50,
						IsHDR = false,
						PresetModeIndex = 3,
					},
					new PresetModeTarget()
					{
						PresetModeName = "sRGB",
						PresetModeShowGamma = new List<double> { 2.2 },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K },
						Gamut = Gamut.sRGB,
						EOTF = EOTF.sRGB,
						Brightness = 80,
						PWMSetting = -1,
						BrightnessUI = 50,
						IsHDR = false,
						PresetModeIndex = 4,
					},
					new PresetModeTarget()
					{
						PresetModeName = "DICOM",
						PresetModeShowGamma = new List<double> { 2.2 },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_7500K,PresetWhiteColor.CCT_5000K,
					PresetWhiteColor.CCT_5500K, PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_9300K, PresetWhiteColor.CCT_12000K },
						Gamut = Gamut.Panel_Native,
						EOTF = EOTF.DICOM,
						Brightness = 0,
						PWMSetting = 100,
						BrightnessUI = 100,
						IsHDR = false,
						PresetModeIndex = 14,
					},
					PresetDICOM_100, PresetDICOM_50,
				}
			},
			{
				"MH2441A", new List<PresetModeTarget>
				{
					new PresetModeTarget()
					{
						// The sRGB entry below matches PresetsRGB in every value it sets except
						// PresetModeShowGamma, which holds the double 2.2 rather than the widened
						// 2.2f. It is also a separate object, so a reference comparison with
						// PresetsRGB is false.
						PresetModeName = "Native",
						PresetModeShowGamma = new List<double> { 2.0f, 2.2f, 2.4f },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_5000K, PresetWhiteColor.CCT_5500K,
						PresetWhiteColor.CCT_7500K, PresetWhiteColor.CCT_9300K, PresetWhiteColor.CCT_12000K  },
						Gamut = Gamut.Panel_Native,
						EOTF = EOTF.Gamma,
						Brightness = 0,
						PWMSetting = 50,
						BrightnessUI = 50,
						IsHDR = false,
						PresetModeIndex = 3,
					},
					new PresetModeTarget()
					{
						PresetModeName = "sRGB",
						PresetModeShowGamma = new List<double> { 2.2 },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K },
						Gamut = Gamut.sRGB,
						EOTF = EOTF.sRGB,
						Brightness = 80,
						PWMSetting = -1,
						BrightnessUI = 50,
						IsHDR = false,
						PresetModeIndex = 4,
					},
					new PresetModeTarget()
					{
						PresetModeName = "DICOM",
						PresetModeShowGamma = new List<double> { 2.2 },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_7500K,PresetWhiteColor.CCT_5000K,
					PresetWhiteColor.CCT_5500K, PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_9300K, PresetWhiteColor.CCT_12000K },
						Gamut = Gamut.Panel_Native,
						EOTF = EOTF.DICOM,
						Brightness = 0,
						PWMSetting = 100,
						BrightnessUI = 100,
						IsHDR = false,
						PresetModeIndex = 14,
					},
					PresetDICOM_100, PresetDICOM_50,
				}
			},
			{
				"HA2441A", new List<PresetModeTarget>
				{
					new PresetModeTarget()
					{
						// In this list's DICOM entry, EOTF is assigned before Gamut. Object
						// initializer assignments run in the order written, but the values
						// assigned are the same as in the other five models' DICOM entries.
						PresetModeName = "Native",
						PresetModeShowGamma = new List<double> { 2.0f, 2.2f, 2.4f },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_5000K, PresetWhiteColor.CCT_5500K,
						PresetWhiteColor.CCT_7500K, PresetWhiteColor.CCT_9300K, PresetWhiteColor.CCT_12000K  },
						Gamut = Gamut.Panel_Native,
						EOTF = EOTF.Gamma,
						Brightness = 0,
						PWMSetting = 50,
						BrightnessUI = 50,
						IsHDR = false,
						PresetModeIndex = 3,
					},
					new PresetModeTarget()
					{
						PresetModeName = "sRGB",
						PresetModeShowGamma = new List<double> { 2.2 },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K },
						Gamut = Gamut.sRGB,
						EOTF = EOTF.sRGB,
						Brightness = 80,
						PWMSetting = -1,
						BrightnessUI = 50,
						IsHDR = false,
						PresetModeIndex = 4,
					},
					new PresetModeTarget()
					{
						PresetModeName = "DICOM",
						PresetModeShowGamma = new List<double> { 2.2 },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_7500K,PresetWhiteColor.CCT_5000K,
					PresetWhiteColor.CCT_5500K, PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_9300K, PresetWhiteColor.CCT_12000K },
						EOTF = EOTF.DICOM,
						Gamut = Gamut.Panel_Native,
						Brightness = 0,
						PWMSetting = 100,
						BrightnessUI = 100,
						IsHDR = false,
						PresetModeIndex = 14,
					},
					PresetDICOM_100, PresetDICOM_50,
				}
			},
			{
				"MH2741A", new List<PresetModeTarget>
				{
					new PresetModeTarget()
					{
						// The index 14 DICOM entry below differs from PresetsDICOM at index 8: it
						// sets no MinBrightness, uses PWMSetting 100 and BrightnessUI 100, and
						// lists six temperatures starting with 7500K. The same values recur in
						// PresetDICOM_100 and PresetDICOM_50, apart from name, index and
						// SelectableInApp.
						PresetModeName = "Native",
						PresetModeShowGamma = new List<double> { 2.0f, 2.2f, 2.4f },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_5000K, PresetWhiteColor.CCT_5500K,
						PresetWhiteColor.CCT_7500K, PresetWhiteColor.CCT_9300K, PresetWhiteColor.CCT_12000K  },
						Gamut = Gamut.Panel_Native,
						EOTF = EOTF.Gamma,
						Brightness = 0,
						PWMSetting = 50,
						BrightnessUI = 50,
						IsHDR = false,
						PresetModeIndex = 3,
					},
					new PresetModeTarget()
					{
						PresetModeName = "sRGB",
						PresetModeShowGamma = new List<double> { 2.2 },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K },
						Gamut = Gamut.sRGB,
						EOTF = EOTF.sRGB,
						Brightness = 80,
						PWMSetting = -1,
						BrightnessUI = 50,
						IsHDR = false,
						PresetModeIndex = 4,
					},
					new PresetModeTarget()
					{
						PresetModeName = "DICOM",
						PresetModeShowGamma = new List<double> { 2.2 },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_7500K,PresetWhiteColor.CCT_5000K,
					PresetWhiteColor.CCT_5500K, PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_9300K, PresetWhiteColor.CCT_12000K },
						EOTF = EOTF.DICOM,
						Gamut = Gamut.Panel_Native,
						Brightness = 0,
						PWMSetting = 100,
						BrightnessUI = 100,
						IsHDR = false,
						PresetModeIndex = 14,
					},
					PresetDICOM_100, PresetDICOM_50,
				}
			},
			{
				"HA2741A", new List<PresetModeTarget>
				{
					new PresetModeTarget()
					{
						// In this list and the other five built inline, indexes 5 through 13 have
						// no entry. For example, a request for index 7 checks all five entries (3,
						// 4, 14, 15, 18), finds no match and returns null.
						PresetModeName = "Native",
						PresetModeShowGamma = new List<double> { 2.0f, 2.2f, 2.4f },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_5000K, PresetWhiteColor.CCT_5500K,
						PresetWhiteColor.CCT_7500K, PresetWhiteColor.CCT_9300K, PresetWhiteColor.CCT_12000K  },
						Gamut = Gamut.Panel_Native,
						EOTF = EOTF.Gamma,
						Brightness = 0,
						PWMSetting = 50,
						BrightnessUI = 50,
						IsHDR = false,
						PresetModeIndex = 3,
					},
					new PresetModeTarget()
					{
						PresetModeName = "sRGB",
						PresetModeShowGamma = new List<double> { 2.2 },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_6500K },
						Gamut = Gamut.sRGB,
						EOTF = EOTF.sRGB,
						Brightness = 80,
						PWMSetting = -1,
						BrightnessUI = 50,
						IsHDR = false,
						PresetModeIndex = 4,
					},
					new PresetModeTarget()
					{
						PresetModeName = "DICOM",
						PresetModeShowGamma = new List<double> { 2.2 },
						Gamma = new List<double> { 2.2f },
						ColorTemperature = new List<PresetWhiteColor> { PresetWhiteColor.CCT_7500K,PresetWhiteColor.CCT_5000K,
					PresetWhiteColor.CCT_5500K, PresetWhiteColor.CCT_6500K, PresetWhiteColor.CCT_9300K, PresetWhiteColor.CCT_12000K },
						Gamut = Gamut.Panel_Native,
						EOTF = EOTF.DICOM,
						Brightness = 0,
						PWMSetting = 100,
						BrightnessUI = 100,
						IsHDR = false,
						PresetModeIndex = 14,
					},
					PresetDICOM_100, PresetDICOM_50,
				}
			},
		};

		/// <summary>
		/// Resolves a preset for a model by an exact key match, then a linear scan of that model's
		/// list comparing PresetModeIndex. If two entries shared an index the first would win, but
		/// no list here repeats one. For example, a first-group key with index 7 returns
		/// PresetsDCIP3 after four misses, while index 14 on the same key returns null.
		/// </summary>
		public static PresetModeTarget GetPresetModeTarget(string modelName, int index)
		{
			// Checking the key before using the indexer stops an unknown model from throwing
			// KeyNotFoundException. The Contains call ends in the dictionary's own key lookup, so
			// a null modelName throws ArgumentNullException instead of returning null.
			if (PresetModeDictionary.Keys.Contains(modelName))
			{
				// Enumerates the stored List directly; if that list is modified while this loop
				// runs, the enumerator throws InvalidOperationException.
				foreach (PresetModeTarget t in PresetModeDictionary[modelName])
				{
					// Plain int equality against the requested index with no range check, so
					// negative or unlisted values simply never match.
					if (t.PresetModeIndex == index)
					{
						// Returns the stored object itself, not a copy. For the shared static
						// targets, editing Gamma, ColorTemperature or another list on the result
						// changes that preset for every model and for later calls.
						return t;
					}
				}
			}

			// Reached for a model key not in the dictionary or an index absent from that model's
			// list, such as index 5 on any of the last six keys, so callers must handle null.
			return null;
		}
	}
}
