using ProArtClrLib;
using ZenviVel.CalibrationTarget;
using ZenviVel.DataType;
using System.Collections.Generic;
using System.Drawing;

namespace ZenviVel.Models
{
	/// <summary>
	/// Capability description for one model. The defaults describe a 3840x2160 PA32UCXR at 500 nits
	/// SDR and 1000 nits HDR.
	/// </summary>
	internal class MonitorInfomationModel
	{
		/// <summary> ModelName </summary>
		public string ModelName { get; init; } = Constants.PRODUCT_PA32UCXR;

		/// <summary> Native resolution </summary>
		public Point NativeResolution { get; init; } = new Point(3840, 2160);

		/// <summary> Support Preset Mode Calibration </summary>
		public bool IsSupportPresetModeCalibration { get; init; } = true;

		/// <summary> Support Uniformity Calibration </summary>
		public bool IsSupportUniformityCalibration { get; init; } = true;

		/// <summary> Support Embedded Sensor </summary>
		public bool IsSupportEmbeddedSensor { get; init; } = false;

		/// <summary> Support HDR Calibration </summary>
		public bool IsSupportHDR { get; init; } = true;

		/// <summary> Support DICOM Calibration </summary>
		public bool IsSupportDICOM { get; init; } = true;

		/// <summary> Max SDR Brightness </summary>
		public int MaxSDRBrightness { get; init; } = 500;

        /// <summary> Max HDR Brightness </summary>
        public int MaxHDRBrightness { get; init; } = 1000;

        /// <summary> Preset Mode List </summary>
        public List<NewPresetModeTarge> PresetModeList { get; init; } = null;
	}

	/// <summary>
	/// Brightness limits in the same units as the model's brightness values; by default the range
	/// is 40 to 300, with HasMaxium false.
	/// </summary>
	internal class BrightnessConfig
	{
		/// <summary> Max Brightness </summary>
		public int Max { get; init; } = 300;

		/// <summary> Min Brightness </summary>
		public int Min { get; init; } = 40;

        /// <summary> Has Max Brightness </summary>
        public bool HasMaxium { get; init; } = false;
    }


    /// <summary>
    /// Target values for one preset mode. Every nullable target stays null unless the preset
    /// defines it.
    /// </summary>
    internal class NewPresetModeTarge
    {
        /// <summary>
        /// Mode Name
        /// </summary>
        public string PresetModeName { get; init; } = "";

        /// <summary>
        /// Index of presetmode
        /// </summary>
        public int PresetModeIndex { get; init; } = 0;

        /// <summary>
        /// Default Gamma
        /// </summary>
        public double? DefaultGamma { get; init; } = null;

        /// <summary>
        /// Color temperature target
        /// </summary>
        public int? ColorTemperature { get; init; } = null;

        /// <summary>
        /// WhitePoint Point
        /// </summary>
        public Point? WhitePoint { get; init; } = null;

        /// <summary>
        /// Target brightness
        /// </summary>
        public int? TargetBrightness { get; init; } = null;

        /// <summary>
        /// OSD brightness
        /// </summary>
        public int? OSDBrightness { get; init; } = null;

        /// <summary>
        /// Mode Gamut
        /// </summary>
        public Gamut TargetGamut { get; init; } = Gamut.Panel_Native;

        /// <summary>
        /// Mode EOTF
        /// </summary>
        public EOTF TargetEOTF { get; init; } = EOTF.Gamma;

        /// <summary>
        /// Support gamma list
        /// </summary>
        public List<double> SupoortGammaList { get; init; } = null;
    }
}
