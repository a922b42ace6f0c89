/*
 * Exposes the app's user settings as static properties over Settings.Default, so callers read and
 * write them without touching the settings object directly. Every setter assigns the setting and
 * then calls Save at once, so each assignment is persisted on its own rather than in a batch. Four
 * string properties are stored as the output of StringCipher.Encrypt and returned through
 * StringCipher.Decrypt, with null or empty kept as an empty string. The rest pass values through
 * unchanged, and AccountRegion converts between the enum and a stored int.
 */
using ZenviVel.Properties;
using ZenviVel.UserCenter;

namespace ZenviVel.Utilities
{
    public static class AppConfigHelper
    {
        public static string Ticket
        {
            get
            {
                var ticket = Settings.Default.Ticket;
                // An unset or empty stored value returns an empty string and skips Decrypt
                // entirely.
                if (string.IsNullOrEmpty(ticket))
                    return "";

                // The getter and setter pass the same StringCipher.DefaultPass, so a value written
                // by the setter is read back with the matching pass.
                return StringCipher.Decrypt(ticket, StringCipher.DefaultPass);
            }
            set
            {
                // Null and empty both store an empty string, which the getter maps back to empty,
                // so assigning null reads back as an empty string, never null.
                if (string.IsNullOrEmpty(value))
                    Settings.Default.Ticket = "";

                else
                    Settings.Default.Ticket = StringCipher.Encrypt(value, StringCipher.DefaultPass);

                // Save runs after either branch, so clearing the value is persisted too.
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Follows the same empty check and StringCipher round trip as the property above, on the
        /// CusID setting.
        /// </summary>
        public static string CusID
        {
            get
            {
                var cusID = Settings.Default.CusID;
                if (string.IsNullOrEmpty(cusID))
                    return "";

                return StringCipher.Decrypt(cusID, StringCipher.DefaultPass);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    Settings.Default.CusID = "";

                else
                    Settings.Default.CusID = StringCipher.Encrypt(value, StringCipher.DefaultPass);

                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Same pattern again, on the UserName setting.
        /// </summary>
        public static string UserName
        {
            get
            {
                var userName = Settings.Default.UserName;
                if (string.IsNullOrEmpty(userName))
                    return "";

                return StringCipher.Decrypt(userName, StringCipher.DefaultPass);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    Settings.Default.UserName = "";

                else
                    Settings.Default.UserName = StringCipher.Encrypt(value, StringCipher.DefaultPass);

                Settings.Default.Save();
            }
        }

        public static string Email
        {
            get
            {
                // The local is named userName, but it holds the Email setting; the round trip
                // matches the properties above.
                var userName = Settings.Default.Email;
                if (string.IsNullOrEmpty(userName))
                    return "";

                return StringCipher.Decrypt(userName, StringCipher.DefaultPass);
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                    Settings.Default.Email = "";

                else
                    Settings.Default.Email = StringCipher.Encrypt(value, StringCipher.DefaultPass);

                Settings.Default.Save();
            }
        }        

        /// <summary>
        /// From here on, settings are stored and returned as given, with no empty-string mapping
        /// and no StringCipher call; each setter still saves immediately.
        /// </summary>
        public static bool PrivacyPolicyAgreement
        {
            get
            {
                return Settings.Default.PrivacyPolicyAgreement;
            }
            set
            {
                Settings.Default.PrivacyPolicyAgreement = value;
                Settings.Default.Save();
            }
        }

        public static bool HDRReminder
        {
            get
            {
                return Settings.Default.HDRReminder;
            }
            set
            {
                Settings.Default.HDRReminder = value;
                Settings.Default.Save();
            }
        }

        public static string LastCheckUpdateDate
        {
            get
            {
                // The value is a plain string, with no date parsing or format check in this code.
                return Settings.Default.LastCheckUpdateDate;
            }
            set
            {
                Settings.Default.LastCheckUpdateDate = value;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Get / set the calibrator used last time. Return empty string if no such calibrator used.
        /// </summary>
        public static string LastUsedCalibrator
        {
            get
            {
                // The property is named LastUsedCalibrator, but it reads and writes the setting
                // key LastUseCalibrator.
                return Settings.Default.LastUseCalibrator;
            }
            set
            {
                Settings.Default.LastUseCalibrator = value;
                Settings.Default.Save();
            }
        }

        public static int PatternIntervalTime
        {
            get
            {
                // No range is enforced, so zero or negative values are stored and returned as
                // given.
                return Settings.Default.PatternIntervalTime;
            }
            set
            {
                Settings.Default.PatternIntervalTime = value;
                Settings.Default.Save();
            }
        }

        public static AccountRegion AccountRegion
        {
            get
            {
                // The cast does not validate the stored int, so a number outside the enum's
                // defined members comes back as an undefined value rather than throwing; for
                // example, a stored 99 returns (AccountRegion)99.
                return (AccountRegion)Settings.Default.AccountRegion;
            }
            set
            {
                // Stored as the enum's underlying int, which the getter casts back.
                Settings.Default.AccountRegion = (int)value;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Get / set the ID token.
        /// </summary>
        public static string IdToken
        {
            get
            {
                // IdToken and RefreshToken pass straight through to settings, without the
                // StringCipher round trip used by the first four string properties.
                return Settings.Default.IdToken;
            }
            set
            {
                Settings.Default.IdToken = value;
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Get / set the refreshToken in obtained from auth code.
        /// </summary>
        public static string RefreshToken
        {
            get
            {
                return Settings.Default.RefreshToken;
            }
            set
            {
                Settings.Default.RefreshToken = value;
                Settings.Default.Save();
            }
        }

        public static bool MassDepolyFlag
        {
            get
            {
                return Settings.Default.MassDepolyFlag;
            }
            set
            {
                Settings.Default.MassDepolyFlag = value;
                Settings.Default.Save();
            }
        }

        public static DateTime LastCalibrateTime
        {
            get
            {
                return Settings.Default.LastCalibrateTime;
            }
            set
            {
                // The DateTime is stored as given, including its Kind, with no conversion to UTC
                // or local time here.
                Settings.Default.LastCalibrateTime = value;
                Settings.Default.Save();
            }
        }
    }
}
