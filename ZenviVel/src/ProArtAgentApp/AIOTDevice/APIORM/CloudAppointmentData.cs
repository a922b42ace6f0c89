/*
 * Maps an appointment record received from the cloud onto the app's AppointmentData. In that
 * record most choices are integer codes, and the start time is split into date, hour, minute and
 * offset parts. TranslateToAppointment holds all the logic. It first stamps the caller's model
 * name and serial number, then rebuilds the start time with its UTC offset. It then decodes, in
 * turn, the repeat policy, calibrator, post-calibration action, reminder bits, target mode and
 * warm-up. A thrown exception at any step, or a preset mode with no preset list, yields null
 * instead of a partial object.
 */
using ZenviVel.Appointment;
using ZenviVel.CalibrationTarget;
using ZenviVel.Calibrator;
using ZenviVel.DataType;
using ZenviVel.Models;
using PelneZaContracts.DataType;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ZenviVel.ProArtAgentApp.AIOTDevice.APIORM
{
    public class CloudAppointmentData
    {
        public string appoId { get; set; } = string.Empty;
        public string appoTag { get; set; } = string.Empty;
        /// <summary>
        /// Expected as the date part in yyyy.MM.dd form, to which TranslateToAppointment appends
        /// the hour, minute and offset before parsing; a null or differently formatted value makes
        /// that parse throw, so the translation returns null.
        /// </summary>
        public string? repeatStartDate { get; set; } = string.Empty;
        public int? repeatType { get; set; } = null;
        public bool? repeatPostpone { get; set; } = false;
        /// <summary>
        /// Whole-hour UTC offset, used both in the parsed start string and copied to
        /// AppointmentData.UTC; when it is null the offset text is empty, the exact parse fails and
        /// the translation returns null.
        /// </summary>
        public int? utc { get; set; } = null;
        public int? repeatStartHour { get; set; } = null;
        public int? repeatStartMin { get; set; } = null;
        public int? repeatCycle { get; set; } = null;
        public int? repeatPeriod { get; set; } = null;
        public int? nextTimestamp { get; set; } = null;
        /// <summary>
        /// Unix time in milliseconds that becomes CreatedDate; null maps to the Unix epoch.
        /// </summary>
        public long? updateTimestamp { get; set; } = null;
        public int? calibrator { get; set; } = null;
        public bool? calibratorEmbedded { get; set; } = null;
        public int? postAction { get; set; } = null;
        /// <summary>
        /// Bit mask of reminder lead times that TranslateToAppointment decodes; 0 means no extra
        /// reminder.
        /// </summary>
        public int? reminderType { get; set; } = null;
        public int? reminderValue { get; set; } = 0;
        public int? mode { get; set; } = null;
        public int? range { get; set; } = null;
        public int? gamut { get; set; } = null;
        public int? eotf { get; set; } = null;
        public int? brightness { get; set; } = null;
        public float? brightnessMin { get; set; } = null;
        public string? userTargetName { get; set; } = null;
        public List<int>? presetTarget { get; set; } = null;
        public ColorPoint? colorXY { get; set; } = null;
        /// <summary>
        /// Read only when eotf is 1; a null value there makes the float cast throw, so the whole
        /// translation returns null.
        /// </summary>
        public float? gamma { get; set; } = 2.2f;
        public int? colorTemperature { get; set; } = null;
        public int? warmUp { get; set; } = null;
        /// <summary>
        /// Looked up among the preset-mode dictionary keys when mode is 0, unlike the modelName
        /// argument, which is used for the DICOM check.
        /// </summary>
        public string? model { get; set; } = string.Empty;
        public bool? time_arrived { get; set; } = false;

        /// <summary>
        /// Returns a filled AppointmentData, or null when presetTarget is missing in preset mode or
        /// any step throws. Repeat and calibrator codes that match no case leave those fields as
        /// the new object holds them, while post action, gamut, EOTF, white point and warm-up fall
        /// back to explicit defaults.
        /// </summary>
        public AppointmentData? TranslateToAppointment(string modelName, string serialNumber)
        {
            try
            {
                AppointmentData calibrateData = new AppointmentData();
                calibrateData.ModelName = modelName;
                calibrateData.SerialNumber = serialNumber;
                calibrateData.CreatedDate = DateTimeOffset.FromUnixTimeMilliseconds(updateTimestamp ?? 0);
                calibrateData.Source = AppointmentSource.Cloud;

                // Example: a date part with hour 9, minute 5 and utc -3 builds "<date> 09:05
                // -03:00", while utc 8 builds "<date> 09:05 +08:00". The plus sign is added by
                // hand because the 00 format prints none for positive numbers, and negative
                // offsets already carry their minus sign.
                string startDate_str = repeatStartDate + " " + $"{repeatStartHour,0:00}" + ":" + $"{repeatStartMin,0:00}";
                if (utc >= 0)
                {
                    startDate_str += " +" + $"{utc:00}" + ":00";
                }
                else
                {
                    startDate_str += " " + $"{utc:00}" + ":00";
                }

                // InvariantInfo makes the parse independent of the machine culture, and K reads
                // the appended +hh:mm or -hh:mm offset.
                DateTimeOffset startDate = DateTimeOffset.ParseExact(startDate_str, "yyyy.MM.dd HH:mm K", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                calibrateData.StartDate = startDate;

                calibrateData.UTC = utc ?? 0;
                calibrateData.NextRunTimestamp = nextTimestamp ?? 0;
                calibrateData.ID = appoId;
                calibrateData.Tag = appoTag;
                calibrateData.IsEnabled = true;
                calibrateData.IsTimeArrived = time_arrived ?? false;
                // Code 0 is a single run, 1 weekly and 2 monthly; any other value, null included,
                // sets no repeat here.
                switch (repeatType)
                {
                    case 0:
                        calibrateData.Repeat = RepeatPolicy.Single;
                        break;
                    case 1:
                        calibrateData.Repeat = RepeatPolicy.Week;
                        // repeatPeriod is cast straight to DayOfWeek, where 0 is Sunday, and
                        // repeatCycle is the week interval, which defaults to 1.
                        calibrateData.WeeklyRepeat = new WeeklyRepeat() { DayOfWeek = (DayOfWeek)(repeatPeriod ?? 0), WeekInterval = repeatCycle ?? 1 };
                        break;
                    case 2:
                        calibrateData.Repeat = RepeatPolicy.Month;
                        // Here repeatPeriod is the day of the month, defaulting to 15, and only
                        // monthly repeats carry the postpone-to-next-working-day flag.
                        calibrateData.MonthlyRepeat = new MonthlyRepeat() { Day = repeatPeriod ?? 15, MonthInterval = repeatCycle ?? 1 };
                        calibrateData.PostoneToNextWorkingDay = repeatPostpone ?? false;
                        break;
                    default:
                        break;
                }

                // Cloud calibrator codes 0 to 21 map onto each device config's CalibratorName; an
                // unknown or null code leaves CalibratorName unchanged, so a new device code needs
                // its own case here.
                switch (calibrator)
                {
                    case 0:
                        calibrateData.CalibratorName = EmbeddedConfig.CalibratorName;
                        break;
                    case 1:
                        calibrateData.CalibratorName = I1DisplayProConfig.CalibratorName;
                        break;
                    case 2:
                        calibrateData.CalibratorName = K10Config.CalibratorName;
                        break;
                    case 3:
                        calibrateData.CalibratorName = Spyder5EliteConfig.CalibratorName;
                        break;
                    case 4:
                        calibrateData.CalibratorName = SpyderXEliteConfig.CalibratorName;
                        break;
                    case 5:
                        calibrateData.CalibratorName = I1DisplayProPlusConfig.CalibratorName;
                        break;
                    case 6:
                        calibrateData.CalibratorName = ColorCheckerDisplayProConfig.CalibratorName;
                        break;
                    case 7:
                        calibrateData.CalibratorName = ColorCheckerDisplayPlusConfig.CalibratorName;
                        break;
                    case 8:
                        calibrateData.CalibratorName = I1Pro2Config.CalibratorName;
                        break;
                    case 9:
                        calibrateData.CalibratorName = I1Pro3Config.CalibratorName;
                        break;
                    case 10:
                        calibrateData.CalibratorName = SpyderX2EliteConfig.CalibratorName;
                        break;
                    case 11:
                        calibrateData.CalibratorName = SpyderX2UltraConfig.CalibratorName;
                        break;
                    case 12:
                        calibrateData.CalibratorName = CR100Config.CalibratorName;
                        break;
                    case 13:
                        calibrateData.CalibratorName = CR250Config.CalibratorName;
                        break;
                    case 14:
                        calibrateData.CalibratorName = DisplayProHLConfig.CalibratorName;
                        break;
                    case 15:
                        calibrateData.CalibratorName = DisplayPlusHLConfig.CalibratorName;
                        break;
                    case 16:
                        calibrateData.CalibratorName = CR300Config.CalibratorName;
                        break;
                    case 17:
                        calibrateData.CalibratorName = Spyder2024Config.CalibratorName;
                        break;
                    case 18:
                        calibrateData.CalibratorName = SpyderProConfig.CalibratorName;
                        break;
                    case 19:
                        calibrateData.CalibratorName = CA410Config.CalibratorName;
                        break;
                    case 20:
                        calibrateData.CalibratorName = MCA02Config.CalibratorName;
                        break;
                    case 21:
                        calibrateData.CalibratorName = MK550TConfig.CalibratorName;
                        break;
                    default:
                        break;
                }

                calibrateData.UseEmbeddedCalibratorBackup = calibratorEmbedded ?? false;

                // Unknown or null codes fall back to NoAction, the same as code 0.
                switch (postAction)
                {
                    case 0:
                        calibrateData.ActionAfterCalibration = ActionAfterCalibrationPolicy.NoAction;
                        break;
                    case 1:
                        calibrateData.ActionAfterCalibration = ActionAfterCalibrationPolicy.ShutDown;
                        break;
                    case 2:
                        calibrateData.ActionAfterCalibration = ActionAfterCalibrationPolicy.Sleep;
                        break;
                    default:
                        calibrateData.ActionAfterCalibration = ActionAfterCalibrationPolicy.NoAction;
                        break;
                }

                // A null reminderType is not equal to 0, so this flag becomes true, while every
                // bit test below yields false because the lifted & with null gives null.
                calibrateData.IsAdditionalReminder = !(reminderType == 0);

                // Example: reminderType 5 (0x01 | 0x04) sets only the fifteen-minute and one-hour
                // flags, and 0x3F sets all six.
                calibrateData.IsReminderFifteenMinute = (reminderType & 0x01) == 0x01;
                calibrateData.IsReminderThirtyMinute = (reminderType & 0x02) == 0x02;
                calibrateData.IsReminderOneHour = (reminderType & 0x04) == 0x04;
                calibrateData.IsReminderTwoHour = (reminderType & 0x08) == 0x08;
                calibrateData.IsReminderOneDay = (reminderType & 0x10) == 0x10;
                calibrateData.IsReminderTwoDay = (reminderType & 0x20) == 0x20;

                // Mode 0 targets preset modes; every other value, null included, is treated as a
                // user-mode calibration and stored in SaveMode, which defaults to 1.
                switch (mode)
                {
                    case 0:
                        if (presetTarget is not null)
                        {
                            calibrateData.PresetModeTargets = new List<int>();
                            // When model is not a known key, PresetModeTargets stays an empty list
                            // rather than null.
                            if (PresetModeHelper.PresetModeDictionary.ContainsKey(model))
                            {
                                foreach (var preset in presetTarget)
                                {
                                    // Cloud preset numbers are shifted by 3 to the local preset
                                    // index. Example: preset 2 becomes 5, and preset 5 becomes 8,
                                    // which is then replaced by 14 on models that IsSupportDICOM_0
                                    // accepts.
                                    int presetIndex = preset + 3;
                                    if (presetIndex == 8 && DisplaySupportHelper.IsSupportDICOM_0(modelName))
                                    {
                                        presetIndex = 14;
                                    }
                                    calibrateData.PresetModeTargets.Add(presetIndex);
                                }
                            }
                        }
                        else
                        {
                            // A preset-mode record without presetTarget yields null, the same
                            // result callers get for a failed translation.
                            return null;
                        }
                        break;
                    default:
                        int tbrightness = brightness ?? 80;
                        calibrateData.SaveMode = mode ?? 1;
                        // A missing brightness becomes 80 and a missing minimum becomes 0.2.
                        // Brightness above 1000 is raised to 10000, which the check below turns
                        // into a Limited maximum: 1200 becomes 10000 with type Limited, while 400
                        // stays 400 with type Nits.
                        calibrateData.UserModeTarget = new UserModeTarget() { TargetName = this.userTargetName, Brightness = (tbrightness <= 1000 ? tbrightness : 10000), MinBrightness = brightnessMin ?? 0.2f };
                        if (calibrateData.UserModeTarget.Brightness >= 10000)
                        {
                            calibrateData.UserModeTarget.MaxBrightnessType = BrightnessType.Limited;
                        }
                        else
                        {
                            calibrateData.UserModeTarget.MaxBrightnessType = BrightnessType.Nits;
                        }

                        if (brightnessMin == null)
                        {
                            calibrateData.UserModeTarget.MinBrightnessType = BrightnessType.Limited;
                        }
                        else
                        {
                            // Nits is chosen only for a normal value strictly above 0.2; zero,
                            // exactly 0.2, subnormal values and NaN all fall back to Limited.
                            if (float.IsNormal((float)brightnessMin) && (brightnessMin > 0.2f))
                            {
                                calibrateData.UserModeTarget.MinBrightnessType = BrightnessType.Nits;
                            }
                            else
                            {
                                calibrateData.UserModeTarget.MinBrightnessType = BrightnessType.Limited;
                            }
                        }


                        // Codes 1 to 4 pick the named gamut; anything else, including 0 or null,
                        // means sRGB.
                        switch (gamut)
                        {
                            case 1:
                                calibrateData.UserModeTarget.TargetGamut = Gamut.Adobe_RGB;
                                break;
                            case 2:
                                calibrateData.UserModeTarget.TargetGamut = Gamut.Rec_709;
                                break;
                            case 3:
                                calibrateData.UserModeTarget.TargetGamut = Gamut.DCI_P3;
                                break;
                            case 4:
                                calibrateData.UserModeTarget.TargetGamut = Gamut.BT_2020;
                                break;
                            default:
                                calibrateData.UserModeTarget.TargetGamut = Gamut.sRGB;
                                break;
                        }

                        // Only code 1 copies the gamma value; other curves ignore it, and unknown
                        // codes fall back to sRGB.
                        switch (eotf)
                        {
                            case 1:
                                calibrateData.UserModeTarget.EOTF = EOTF.Gamma;
                                calibrateData.UserModeTarget.Gamma = (float)gamma;
                                break;
                            case 2:
                                calibrateData.UserModeTarget.EOTF = EOTF.DICOM;
                                break;
                            case 3:
                                calibrateData.UserModeTarget.EOTF = EOTF.PQ;
                                break;
                            case 4:
                                calibrateData.UserModeTarget.EOTF = EOTF.HLG;
                                break;
                            default:
                                calibrateData.UserModeTarget.EOTF = EOTF.sRGB;
                                break;
                        }

                        // Both coordinates must be present to use a chromaticity target; otherwise
                        // the white point comes from colorTemperature, which defaults to 6500.
                        if (colorXY?.x != null && colorXY?.y != null)
                        {
                            calibrateData.UserModeTarget.WhitePointType = WhitePointTargetType.ColorCoordinate;
                            calibrateData.UserModeTarget.CustomizedColorTarget = new System.Windows.Point((double)colorXY?.x, (double)colorXY?.y);
                        }
                        else
                        {
                            calibrateData.UserModeTarget.WhitePointType = WhitePointTargetType.ColorTemperature;
                            calibrateData.UserModeTarget.ColorTemperature = colorTemperature ?? 6500;
                        }
                        break;
                }

                // Only an explicit 0 disables auto warm-up; null or any other value enables it.
                switch (warmUp)
                {
                    case 0:
                        calibrateData.AutoWarmUp = false;
                        break;
                    default:
                        calibrateData.AutoWarmUp = true;
                        break;
                }

                return calibrateData;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Minimal form of a cloud appointment that carries only its id and tag.
    /// </summary>
    public class CloudAppointmentHeader
    {
        public string appoId { get; set; } = string.Empty;
        public string appoTag { get; set; } = string.Empty;
    }
}
