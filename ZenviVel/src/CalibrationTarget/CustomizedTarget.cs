/*
 * Stores one user-defined calibration target as a flat set of properties for Newtonsoft.Json, with
 * a default for every setting. It converts both ways with UserModeTarget by copying the same group
 * of fields. ConvertFromV1 upgrades legacy CustomizedTargetV1 records, and CompareTo orders
 * targets newest first by CreatedDate.
 */
using Newtonsoft.Json;
using ZenviVel.DataType;
using ZenviVel;
using System;
using System.Windows;

namespace ZenviVel.CalibrationTarget
{
    public class CustomizedTarget : IComparable<CustomizedTarget>
    {
        public static readonly Version CURRENT_VERISON = new Version(1, 0, 0);

        /// <summary>
        /// Set to local time at construction. The UserModeTarget constructor stamps it again, and
        /// ConvertFromV1 and deserialization replace it with the stored value.
        /// </summary>
        public DateTimeOffset CreatedDate { get; set; } = DateTimeOffset.Now;
        public Version Version { get; set; } = CURRENT_VERISON;

        public string Name { get; set; } =  string.Empty;
        public CalibrationTargetType TargetType { get; set; } = CalibrationTargetType.HardwareCalibration;
        public Gamut Gamut { get; set; } = Gamut.sRGB;
        public bool IsCustomizedGamut { get; set; } = false;
        public Point CustomizedRed { get; set; } = new Point(0.64, 0.33);
        public Point CustomizedGreen { get; set; } = new Point(0.30, 0.60);
        public Point CustomizedBlue { get; set; } = new Point(0.15, 0.06);
        public EOTF EOTF { get; set; } = EOTF.Gamma;
        public double Gamma { get; set; } = 2.2;
        public BrightnessType MaxBrightnessType { get; set; } = BrightnessType.Nits;
        public double Brightness { get; set; } = 80;
        public BrightnessType MinBrightnessType { get; set; } = BrightnessType.Nits;
        public double MinBrightness { get; set; } = 1.2;
        public string CustomizedColorName { get; set; } = "";
        public Point CustomizedColorTarget { get; set; } = new Point(0.313, 0.329);
        public int ColorTemperature { get; set; } = 6500;
        public bool IsCustomizedColor { get; set; } = false;
        public WhitePointTargetType WhitePointType { get; set; } = WhitePointTargetType.ColorTemperature;
        public WhitePointStandardValue WhiteStandard { get; set; } = WhitePointStandardValue.D65;

        public CustomizedTarget() { }

        /// <summary>
        /// Copies the target settings from a UserModeTarget and stamps CreatedDate with the current
        /// time, so a copy made this way sorts as the newest record. Version keeps its default.
        /// </summary>
        public CustomizedTarget(UserModeTarget userModeTarget)
        {
            CreatedDate = DateTimeOffset.Now;
            Name =  userModeTarget.TargetName;
            TargetType = userModeTarget.TargetType;
            // Gamut configure
            Gamut = userModeTarget.TargetGamut;

            // Gamma/ PQ configure
            EOTF = userModeTarget.EOTF;
            Gamma = userModeTarget.Gamma;
            // Brightness configure
            MaxBrightnessType = userModeTarget.MaxBrightnessType;
            Brightness = userModeTarget.Brightness;

            MinBrightnessType = userModeTarget.MinBrightnessType;
            MinBrightness = userModeTarget.MinBrightness;

            // White Point configure
            WhitePointType = userModeTarget.WhitePointType;
            ColorTemperature = userModeTarget.ColorTemperature;
            WhiteStandard = userModeTarget.WhiteStandard;
            CustomizedColorName = userModeTarget.CustomizedColorName;
            CustomizedColorTarget = userModeTarget.CustomizedColorTarget;

            IsCustomizedGamut = userModeTarget.IsCustomizedGamut;
            CustomizedRed = userModeTarget.CustomizedRed;
            CustomizedGreen = userModeTarget.CustomizedGreen;
            CustomizedBlue = userModeTarget.CustomizedBlue;
        }

        /// <summary>
        /// True only for the PQ and HLG curves; every other EOTF value, Gamma included, counts as
        /// non-HDR.
        /// </summary>
        public bool IsHDR => EOTF == EOTF.PQ || EOTF == EOTF.HLG;

        /// <summary>
        /// JsonIgnore keeps this out of the stored record, since it is rebuilt from other fields.
        /// Coordinates print to four decimals, so the default (0.313, 0.329) shows as "(0.3130,
        /// 0.3290)", using the current culture's decimal separator. A temperature of 6500 shows as
        /// "6500K". A standard value shows its dictionary name, or an empty string when that name
        /// is null.
        /// </summary>
        [JsonIgnore]
        public string WhitePointText => WhitePointType switch
        {
            WhitePointTargetType.ColorCoordinate => $"({CustomizedColorTarget.X.ToString("F4")}, {CustomizedColorTarget.Y.ToString("F4")})",
            WhitePointTargetType.StanardValue => WhitePointStandard.WhitePointStandardDict[WhiteStandard].StandardName ?? "",
            WhitePointTargetType.ColorTemperature => $"{ColorTemperature}K",
            _ => "Unknow"
        };

        /// <summary>
        /// Sorts newest first because the date comparison is negated. If this target was created
        /// after other, CreatedDate.CompareTo gives 1 and the method returns -1, placing this one
        /// earlier. A null other also returns -1, so non-null targets sort ahead of null.
        /// </summary>
        public int CompareTo(CustomizedTarget other)
        {
            if (other == null) return -1;
            else return -1 * CreatedDate.CompareTo(other.CreatedDate);
        }

        /// <summary>
        /// Reverse of the UserModeTarget constructor over the same field set; CreatedDate and
        /// Version are not written.
        /// </summary>
        public UserModeTarget ConvertToUserModeTarget()
        {
            UserModeTarget userModeTarget = new UserModeTarget();
            userModeTarget.TargetType = TargetType;
            userModeTarget.TargetName = Name;
            userModeTarget.TargetGamut = Gamut;
            userModeTarget.EOTF = EOTF;
            userModeTarget.Gamma = Gamma;
            userModeTarget.MaxBrightnessType = MaxBrightnessType;
            userModeTarget.Brightness = Brightness;
            userModeTarget.MinBrightnessType = MinBrightnessType;
            userModeTarget.MinBrightness = MinBrightness;
            userModeTarget.WhitePointType = WhitePointType;
            userModeTarget.ColorTemperature = ColorTemperature;
            userModeTarget.WhiteStandard = WhiteStandard;
            userModeTarget.CustomizedColorName = CustomizedColorName;
            userModeTarget.CustomizedColorTarget = CustomizedColorTarget;
            userModeTarget.IsCustomizedGamut = IsCustomizedGamut;
            userModeTarget.CustomizedRed = CustomizedRed;
            userModeTarget.CustomizedGreen = CustomizedGreen;
            userModeTarget.CustomizedBlue = CustomizedBlue;
            return userModeTarget;
        }

        /// <summary>
        /// CreatedDate arrives already converted to local time by the V1 getter and becomes a
        /// DateTimeOffset with the local offset. V1 has no target type or custom gamut, so these
        /// are fixed to hardware calibration and false. Both brightness types and the white point
        /// type are inferred below from stored values.
        /// </summary>
        public static CustomizedTarget ConvertFromV1(CustomizedTargetV1 target)
        {
            CustomizedTarget customizedTarget = new CustomizedTarget()
            {
                CreatedDate = (DateTimeOffset)target.CreatedDate,
                // set target type
                TargetType = CalibrationTargetType.HardwareCalibration,
                // set name.
                Name = target.Name,
                // set brightness/ PQ/ Gamma configure
                EOTF = target.EOTF,
                Gamma = target.Gamma,
                // set gamut/ color configure
                Gamut = target.Gamut,
                IsCustomizedGamut = false,
                Brightness = target.Brightness,
                MinBrightness = target.MinBrightness,
                ColorTemperature = target.ColorTemperature,
                CustomizedColorName = target.CustomizedColorName,
                CustomizedColorTarget = target.CustomizedColorTarget,
            };
            // Brightness below 0, or at or above 10000, gives Limited: -1 or 10000 give Limited,
            // while 120 gives Nits. A NaN fails both comparisons and gives Nits. The number itself
            // is copied unchanged.
            if (target.Brightness < 0 || target.Brightness >= 10000)
            {
                customizedTarget.MaxBrightnessType = BrightnessType.Limited;
            }
            else
            {
                customizedTarget.MaxBrightnessType = BrightnessType.Nits;
            }

            // working around the corrupted brightness configure which was fixed at v1.0.7.8
            if (double.IsInfinity(target.MinBrightness) || double.IsNaN(target.MinBrightness))
            {
                // rescue mode.
                target.MinBrightness = 0;
            }

            // The NaN and Infinity reset above is written to the V1 object before this test. Such
            // values therefore read as 0 here and give Limited, whereas a NaN would otherwise
            // compare false and give Nits. Beyond that, 0.5 gives Limited and the default 1.2
            // gives Nits.
            if (target.MinBrightness < 0.8)
            {
                customizedTarget.MinBrightnessType = BrightnessType.Limited;
            }
            else
            {
                customizedTarget.MinBrightnessType = BrightnessType.Nits;
            }
            // V1 records only a custom coordinate or a color temperature, so a legacy record never
            // maps to the StanardValue white point type.
            if (target.IsCustomizedColor == true)
            {
                customizedTarget.WhitePointType = WhitePointTargetType.ColorCoordinate;
            }
            else
            {
                customizedTarget.WhitePointType = WhitePointTargetType.ColorTemperature;
            }
            return customizedTarget;
        }
    }
}
