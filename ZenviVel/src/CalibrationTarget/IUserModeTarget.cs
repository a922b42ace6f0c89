using Newtonsoft.Json;
using ZenviVel.DataType;
using System.Windows;

namespace ZenviVel.CalibrationTarget
{
    /// <summary>
    /// User-defined calibration target. The Customized points are used when IsCustomizedGamut is
    /// set.
    /// </summary>
    public interface IUserModeTarget
    {
        string TargetName { get; set; }
        /// <summary>
        /// Chooses between hardware and software calibration.
        /// </summary>
        CalibrationTargetType TargetType { get; set; }
        Gamut TargetGamut { get; set; }
        /// <summary>
        /// User define or presetted gamut
        /// </summary>
        bool IsCustomizedGamut { get; set; }
        /// <summary>
        /// save red primary value
        /// </summary>
        Point CustomizedRed { get; set; }
        /// <summary>
        /// save green primary value
        /// </summary>
        Point CustomizedGreen { get; set; }
        /// <summary>
        /// save blue primary value
        /// </summary>
        Point CustomizedBlue { get; set; }
        /// <summary>
        /// Gamma applies when the EOTF is Gamma.
        /// </summary>
        EOTF EOTF { get; set; }
        double Gamma { get; set; }
        /// <summary>
        /// Brightness type is fixed, limited or nits
        /// </summary>
        BrightnessType MaxBrightnessType { get; set; }
        /// <summary>
        /// Target brightness for user mode
        /// </summary>
        double Brightness { get; set; }
        /// <summary>
        /// Tells how MinBrightness is read, in the same way MaxBrightnessType does for Brightness.
        /// </summary>
        BrightnessType MinBrightnessType { get; set; }
        double MinBrightness { get; set; }
        /// <summary>
        /// Customized gamut color name
        /// </summary>
        string CustomizedColorName { get; set; }
        /// <summary>
        /// User define gamut target color coordinare
        /// </summary>
        Point CustomizedColorTarget { get; set; }
        /// <summary>
        /// Used when WhitePointType is ColorTemperature; the other white point types use
        /// CustomizedColorTarget or WhiteStandard.
        /// </summary>
        int ColorTemperature { get; set; }
        /// <summary>
        /// is HDR Mode
        /// </summary>
        bool IsHDR { get; }
        /// <summary>
        /// Chooses which of the white point fields is used.
        /// </summary>
        WhitePointTargetType WhitePointType { get; set; }
        WhitePointStandardValue WhiteStandard { get; set; }
        /// <summary>
        /// Display text is derived from EOTF, so it is left out of the JSON.
        /// </summary>
        [JsonIgnore]
        string EOTFText { get; }
    }
}
