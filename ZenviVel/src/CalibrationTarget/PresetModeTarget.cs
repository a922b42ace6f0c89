/*
 * Describes one preset display mode with the values Json.NET reads and writes: name, index, gamma
 * and white-point lists, EOTF, gamut and brightness settings. Four JsonIgnore properties turn
 * those values into display strings, joining list entries with " / ". GetDefaultTarget turns the
 * preset into a UserModeTarget using only the first entry of the Gamma and ColorTemperature lists.
 * Both lists must therefore be non-null and non-empty before it is called.
 */
using ZenviVel.DataType;
using Newtonsoft.Json;
using ZenviVel.Language;
using ZenviVel.Utilities;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace ZenviVel.CalibrationTarget
{
    /// <summary>
    /// create a simplify model to save user target for preset mode in upgrade case
    /// </summary>
    public class PresetModeTarget : IPresetModeTarget
    {
        /// <summary>
        /// For the Gamma EOTF, the shown gamma values are joined with one decimal, e.g. [2.2, 2.4]
        /// gives "Gamma : 2.2 / 2.4". An empty list gives just "Gamma : " and a null list gives an
        /// empty string. Any other EOTF shows its enum name after "EOTF : ".
        /// </summary>
        [JsonIgnore]
        public string EOTFText
        {
            get
            {
                if (EOTF == EOTF.Gamma)
                {
                    if (PresetModeShowGamma == null)
                        return "";
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.Append("Gamma : ");
                    for (int i = 0; i < PresetModeShowGamma.Count; i++)
                    {
                        stringBuilder.Append(PresetModeShowGamma[i].ToString("F1"));
                        if (i != PresetModeShowGamma.Count - 1)
                        {
                            stringBuilder.Append(" / ");
                        }
                    }
                    return stringBuilder.ToString();
                }
                else
                {
                    return "EOTF : " + EOTF.ToString();
                }
            }
        }
        /// <summary>
        /// Joins PresetModeShowGamma the same way as EOTFText, but the "Gamma:" label is followed
        /// by a line break. Other EOTFs show only the bare enum name.
        /// </summary>
        [JsonIgnore]
        public string AppointmentEOTFText
        {
            get
            {
                if (EOTF == EOTF.Gamma)
                {
                    if (Gamma == null)
                        return "";
                    StringBuilder stringBuilder = new StringBuilder();
                    stringBuilder.Append("Gamma:\n");
                    for (int i = 0; i < PresetModeShowGamma.Count; i++)
                    {
                        stringBuilder.Append(PresetModeShowGamma[i].ToString("F1"));
                        if (i != PresetModeShowGamma.Count - 1)
                        {
                            stringBuilder.Append(" / ");
                        }
                    }
                    return stringBuilder.ToString();
                }
                else
                {
                    return EOTF.ToString();
                }
            }
        }
        /// <summary>
        /// Each white preset becomes its label, with CCT_THEATER shown as DCI-P3, e.g. [CCT_6500K,
        /// CCT_THEATER] gives "6500K / DCI-P3". A value with no case adds no text but still gets a
        /// separator, which leaves an empty slot between the slashes. A null list gives an empty
        /// string.
        /// </summary>
        [JsonIgnore]
        public string ColorTemperatureText
        {
            get
            {
                if (ColorTemperature == null)
                    return "";
                StringBuilder stringBuilder = new StringBuilder();
                for (int i = 0; i < ColorTemperature.Count; i++)
                {
                    switch (ColorTemperature[i])
                    {
                        case PresetWhiteColor.CCT_5000K:
                            stringBuilder.Append("5000K");
                            break;
                        case PresetWhiteColor.CCT_5500K:
                            stringBuilder.Append("5500K");
                            break;
                        case PresetWhiteColor.CCT_6500K:
                            stringBuilder.Append("6500K");
                            break;
                        case PresetWhiteColor.CCT_7500K:
                            stringBuilder.Append("7500K");
                            break;
                        case PresetWhiteColor.CCT_9300K:
                            stringBuilder.Append("9300K");
                            break;
                        case PresetWhiteColor.CCT_12000K:
                            stringBuilder.Append("12000K");
                            break;
                        case PresetWhiteColor.CCT_THEATER:
                            stringBuilder.Append("DCI-P3");
                            break;
                        default:
                            break;
                    }
                    if (i != ColorTemperature.Count - 1)
                    {
                        stringBuilder.Append(" / ");
                    }
                }
                return stringBuilder.ToString();
            }
        }
        /// <summary>
        /// Only a positive brightness is printed, e.g. 80 gives "80" followed by the localized
        /// unit. Zero or a negative value shows a dash in its place.
        /// </summary>
        [JsonIgnore]
        public string BrightnessText
        {
            get
            {
                if (Brightness > 0)
                {
                    return Brightness.ToString() + " " + Resource.string_brightness_unit;
                }
                else
                {
                    return "- " + Resource.string_brightness_unit;
                }
            }
        }
        
        /// <summary>
        /// Builds a user-mode target from this preset. Brightness is truncated to an int, so 80.7
        /// becomes 80.
        /// </summary>
        public UserModeTarget GetDefaultTarget()
        {
            var target = new UserModeTarget();
            target.Brightness = (int)Brightness;
            target.WhitePointType = WhitePointTargetType.ColorTemperature;
            // Only the first white preset is used. A null list still throws NullReferenceException
            // despite the ! operator, and an empty one throws ArgumentOutOfRangeException. Values
            // with no case keep the ColorTemperature type with UserModeTarget's initial
            // temperature.
            switch (ColorTemperature![0])
            {
                case PresetWhiteColor.CCT_5000K:
                    target.ColorTemperature = 5000;
                    break;
                case PresetWhiteColor.CCT_5500K:
                    target.ColorTemperature = 5500;
                    break;
                case PresetWhiteColor.CCT_6500K:
                    target.ColorTemperature = 6500;
                    break;
                case PresetWhiteColor.CCT_7500K:
                    target.ColorTemperature = 7500;
                    break;
                case PresetWhiteColor.CCT_9300K:
                    target.ColorTemperature = 9300;
                    break;
                case PresetWhiteColor.CCT_12000K:
                    target.ColorTemperature = 12000;
                    break;
                // The theater preset switches to the DCI_P3 standard white point while still
                // putting 6500 in the temperature field.
                case PresetWhiteColor.CCT_THEATER:
                    target.ColorTemperature = 6500;
                    target.WhitePointType = WhitePointTargetType.StanardValue;
                    target.WhiteStandard = WhitePointStandardValue.DCI_P3;
                    break;
                default:
                    break;
            }
            target.IsCustomizedGamut = false;
            target.TargetGamut = Gamut;
            target.EOTF = EOTF;
            // Uses the first gamma entry; PresetModeShowGamma only feeds the text properties.
            target.Gamma = Gamma![0];
            target.TargetName = PresetModeName;
            // Nits is chosen only when BrightnessUI is exactly 100; the default -1 and every other
            // value give Limited.
            target.MaxBrightnessType = BrightnessUI == 100 ? BrightnessType.Nits : BrightnessType.Limited;
            target.Mode = PresetModeIndex;
            return target;
        }

        public int PresetModeIndex { get; set; } = 0;

        public bool SelectableInApp { get; set; } = true;
        public string PresetModeName { get; set; } = "Dummy Mode";
        /// <summary>
        /// Values shown in EOTFText and AppointmentEOTFText; GetDefaultTarget reads Gamma instead.
        /// </summary>
        public List<double> PresetModeShowGamma { get; set; } = new List<double> { };
        public List<double>? Gamma { get; set; } = new List<double>() { };
        public List<PresetWhiteColor>? ColorTemperature { get; set; } = new List<PresetWhiteColor>() { };
        public EOTF EOTF { get; set; } = EOTF.Gamma;
        public Gamut Gamut { get; set; } = Gamut.sRGB;
        public double Brightness { get; set; } = 80;
        public bool IsHDR { get; set; } = false;
        public int PWMSetting { get; set; } = -1;
        /// <summary>
        /// Only its comparison with 100 in GetDefaultTarget matters in this class; the default -1
        /// yields Limited.
        /// </summary>
        public int BrightnessUI { get; set; } = -1;
        public double MinBrightness { get; set; } = 0.5;
        public List<string> HITParameter { get; set; } = new List<string>();
    }
}
