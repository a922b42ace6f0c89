using Newtonsoft.Json;
using System.Collections.ObjectModel;
using System.Windows;

namespace ZenviVel.CalibrationTarget
{
	/// <summary>
	/// Result of uniformity calibration.
	/// </summary>
	public class UniformityResult
	{
		/// <summary>
		/// Both lists are stored as passed, not copied, so later changes by the caller show through
		/// Before and After.
		/// </summary>
		private List<DataType.MeasureData> _before;
		private List<DataType.MeasureData> _after;
		/// <summary>
		/// Block size of the uniformity calibration.
		/// </summary>
		public int Size { get; private set; }
		/// <summary>
		/// Measured values of before calibration.
		/// </summary>
		public ReadOnlyCollection<DataType.MeasureData> Before { get => _before.AsReadOnly(); }
		/// <summary>
		/// Measured values of after calibration.
		/// </summary>
		public ReadOnlyCollection<DataType.MeasureData> After { get => _after.AsReadOnly(); }

		/// <summary>
		/// init uniformity result object.
		/// </summary>
		/// <param name="size">Block size of the uniformity calibration.</param>
		/// <param name="before">Measured values of before calibration.</param>
		/// <param name="after">Measured values of after calibration.</param>
		public UniformityResult(int size, List<DataType.MeasureData> before, List<DataType.MeasureData> after)
		{
			// Size is stored as given; nothing here checks it against the number of entries in
			// either list.
			Size = size;
			_before = before;
			_after = after;
		}
	}

	/// <summary>
	/// User mode calibration target data model.
	/// </summary>
	public class UserModeTarget : IUserModeTarget
	{

		/// <summary>
		/// target unique name
		/// </summary>
		public string TargetName { get; set; } = string.Empty;
		/// <summary>
		/// target calibration process
		/// </summary>
		public CalibrationTargetType TargetType { get; set; } = CalibrationTargetType.HardwareCalibration;
		/// <summary>
		/// target gamut
		/// </summary>
		public DataType.Gamut TargetGamut { get; set; } = DataType.Gamut.sRGB;
		/// <summary>
		/// Use customized gamut or not<br/>
		/// True -> use customized gamut<br/>
		/// False -> use defined gamut in "TargetGamut"<br/>
		/// </summary>
		public bool IsCustomizedGamut { get; set; } = false;
		/// <summary>
		/// customized red point in Gamut
		/// </summary>
		public Point CustomizedRed { get; set; } = new Point(0.64, 0.33);
		/// <summary>
		/// customized green point in Gamut
		/// </summary>
		public Point CustomizedGreen { get; set; } = new Point(0.30, 0.60);
		/// <summary>
		/// customized blue point in Gamut
		/// </summary>
		public Point CustomizedBlue { get; set; } = new Point(0.15, 0.06);
		/// <summary>
		/// target EOTF type
		/// </summary>
		public DataType.EOTF EOTF { get; set; } = DataType.EOTF.Gamma;
		/// <summary>
		/// Gamma value, valid when EOTF was EOTF.Gamma
		/// </summary>
		public double Gamma { get; set; } = 2.2;
		/// <summary>
		/// Display-only text derived from EOTF and Gamma, so it is left out of the JSON to keep
		/// saved targets limited to the settings themselves.
		/// </summary>
		[JsonIgnore]
		public string EOTFText
		{
			get
			{
				// Only the Gamma curve carries a number; for example Gamma 2.2 shows as "Gamma
				// 2.2" with one decimal, while other curves show their enum name.
				if (EOTF == DataType.EOTF.Gamma)
					return "Gamma " + Gamma.ToString("F1");
				else
					return EOTF.ToString();
			}
		}
		/// <summary>
		/// max brightness type<br/>
		/// Nits -> custom brightness<br/>
		/// Percentage -> percentage of maximum brightness in PQ<br/>
		/// MaximumInPQ -> maximum brightness in PQ
		/// </summary>
		public BrightnessType MaxBrightnessType { get; set; } = BrightnessType.Nits;
		/// <summary>
		/// custom target brightness, valid when MaxBrightnessType was BrightnessType.Nits
		/// </summary>
		public double Brightness { get; set; } = 80.0f;
		/// <summary>
		/// min brightness type<br/>
		/// Nits -> custom brightness<br/>
		/// Percentage -> percentage of black brightness in PQ<br/>
		/// MinInPQ -> minimum brightness in PQ
		/// </summary>
		public BrightnessType MinBrightnessType { get; set; } = BrightnessType.Nits;
		/// <summary>
		/// custom target brightness, valid when MinBrightnessType was BrightnessType.Nits
		/// </summary>
		public double MinBrightness { get; set; } = 1.2;

		/// <summary>
		/// Customized Color Name
		/// </summary>
		public string CustomizedColorName { get; set; } = "";
		/// <summary>
		/// Customized White Point Target
		/// </summary>
		public Point CustomizedColorTarget
		{
			// Defaults to (0.313, 0.329), the D65 white point rounded to three decimals, and is
			// used only when WhitePointType is ColorCoordinate.
			get;
			set;
		} = new Point(0.313, 0.329);

		/// <summary>
		/// target white point, valid when WhitePointType was WhitePointTargetType.ColorTemperature
		/// </summary>
		public int ColorTemperature { get; set; } = 6500;
		/// <summary>
		/// target white point type
		/// </summary>
		public WhitePointTargetType WhitePointType { get; set; } = WhitePointTargetType.ColorTemperature;
		/// <summary>
		/// Derived display text, left out of the JSON like EOTFText.
		/// </summary>
		[JsonIgnore]
		public string WhitePointText
		{
			get
			{
				// The StanardValue branch indexes the dictionary directly, so a WhiteStandard
				// value without an entry throws KeyNotFoundException instead of falling through to
				// "Unknow".
				return WhitePointType switch
				{
					WhitePointTargetType.ColorCoordinate => $"({CustomizedColorTarget.X.ToString("F4")}, {CustomizedColorTarget.Y.ToString("F4")})",
					WhitePointTargetType.StanardValue => WhitePointStandard.WhitePointStandardDict[WhiteStandard].StandardName ?? "",
					WhitePointTargetType.ColorTemperature => $"{ColorTemperature}K",
					_ => "Unknow",
				};
			}
		}
		/// <summary>
		/// target white point valid when WhitePointType was WhitePointTargetType.StanardValue
		/// </summary>
		public WhitePointStandardValue WhiteStandard { get; set; } = WhitePointStandardValue.D65;

		/// <summary>
		/// target mode:<br/>
		/// 0 -> HDR<br/>
		/// 1 -> Office<br/>
		/// 2 -> Multimedia<br/>
		/// 3 -> Game<br/>
		/// </summary>
		[JsonIgnore]
		public int Mode { get; set; } = 1;
		/// <summary>
		/// Is HDR or not<br/>
		/// True -> HDR Mode<br/>
		/// False -> SDR Mode<br/>
		/// </summary>
		public bool IsHDR { get => EOTF == DataType.EOTF.PQ || EOTF == DataType.EOTF.HLG; }
		/// <summary>
		/// uniformity calibration type: <br/>
		/// DataType.UniformityConfig.Uniformity_Off -> no uniformity calibration; <br/>
		/// UniformityConfig.Uniformity_16 -> 16x16 uniformity calibration; <br/>
		/// UniformityConfig.Uniformity_32 -> 32x32 uniformity calibration; <br/>
		/// UniformityConfig.Uniformity_64 -> 64x64 uniformity calibration.
		/// </summary>
		[JsonIgnore]
		public DataType.UniformityConfig UniformityTarget { get; set; } = DataType.UniformityConfig.Uniformity_Off;


		/// <summary>
		/// deep copy
		/// </summary>
		/// <returns>The new deep copied object.</returns>
		public UserModeTarget DeepCopy()
		{
			// Every value copied is a value type or an immutable string, so the copy shares no
			// mutable state with the source. UniformityTarget is not copied and is reset to
			// Uniformity_Off in the new object.
			return new UserModeTarget()
			{
				TargetName = TargetName,
				TargetGamut = TargetGamut,
				EOTF = EOTF,
				Gamma = Gamma,
				MaxBrightnessType = MaxBrightnessType,
				Brightness = Brightness,
				MinBrightnessType = MinBrightnessType,
				MinBrightness = MinBrightness,
				WhitePointType = WhitePointType,
				WhiteStandard = WhiteStandard,
				CustomizedColorName = CustomizedColorName,
				CustomizedColorTarget = CustomizedColorTarget,
				ColorTemperature = ColorTemperature,
				Mode = Mode,
				TargetType = TargetType,
				CustomizedBlue = CustomizedBlue,
				CustomizedGreen = CustomizedGreen,
				CustomizedRed = CustomizedRed,
				IsCustomizedGamut = IsCustomizedGamut,
			};
		}
	}

	/// <summary>
	/// The WhitePointStandard class provides a predefined set of standard white point values<br/>
	/// and their corresponding color coordinates, as defined by various color standards.<br/>
	/// </summary>
	public class WhitePointStandard
	{
		/// <summary>
		/// The defaults describe D65 with four-decimal coordinates, which is slightly coarser than
		/// the D65 entry in WhitePointStandardDict.
		/// </summary>
		public string StandardName { get; set; } = "D65";
		public Point ColorCoordinate { get; set; } = new Point(0.3127, 0.3290);

		/// <summary>
		/// Predefined standard white-point values and their matching color coordinates,<br/>
		/// used as a lookup table when creating or validating white-point calibration targets.
		/// </summary>
		public static readonly Dictionary<WhitePointStandardValue, WhitePointStandard> WhitePointStandardDict =
		new Dictionary<WhitePointStandardValue, WhitePointStandard>
		{
			{ WhitePointStandardValue.D50,
				new WhitePointStandard { StandardName = "D50", ColorCoordinate = new Point(0.345669, 0.358496) } },
			{ WhitePointStandardValue.D55,
				new WhitePointStandard { StandardName = "D55", ColorCoordinate = new Point(0.332424, 0.347426) } },
			{ WhitePointStandardValue.D65,
				new WhitePointStandard { StandardName = "D65", ColorCoordinate = new Point(0.312727, 0.329023) } },
			{ WhitePointStandardValue.DCI_P3,
				new WhitePointStandard { StandardName = "DCI-P3", ColorCoordinate = new Point(0.3140, 0.3510) } }
		};
	}
}
