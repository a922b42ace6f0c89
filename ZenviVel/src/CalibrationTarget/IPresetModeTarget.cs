/*
 * Describes one preset mode's calibration target: its index and name, gamma lists, a list of
 * preset white points, EOTF, gamut, brightness values, the HDR flag and a PWM setting.
 */
using ZenviVel.DataType;
using System.Collections.Generic;

namespace ZenviVel.CalibrationTarget
{
    public interface IPresetModeTarget
    {
        int PresetModeIndex { get; set; }
        string PresetModeName { get; set; }
        List<double> PresetModeShowGamma { get; set; }
        List<double> Gamma { get; set; }
        List<PresetWhiteColor> ColorTemperature { get; set; }
        EOTF EOTF { get; set; }
        Gamut Gamut { get; set; }
        double Brightness { get; set; }
        bool IsHDR { get; set; }
        int PWMSetting { get; set; }
        /// <summary>
        /// The brightness for UI show
        /// </summary>
        int BrightnessUI { get; set; }
        /// <summary>
        /// A double like Brightness, unlike the integer BrightnessUI.
        /// </summary>
        double MinBrightness { get; set; }

    }
}
