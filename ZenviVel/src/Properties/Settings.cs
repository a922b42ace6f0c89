/*
 * Gives typed read and write access to the app's user-scoped settings through one shared instance.
 * Each property reads and writes the base class's string-keyed indexer, using its own name as the
 * key. When user.config holds no value, the default comes from the property's DefaultSettingValue
 * string, converted to the property's type. Values set on the instance stay in memory until Save
 * is called.
 */
namespace ZenviVel.Properties
{
    /// <summary>
    /// The user-scoped settings behind AppConfigHelper, kept by the default settings provider in
    /// the user's profile (user.config). Account values are stored as AppConfigHelper hands them
    /// over (Ticket, CusID, UserName and Email already encrypted); Save writes them all.
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// Built once when the type initializes. The instance is wrapped by
        /// ApplicationSettingsBase.Synchronized, so reads and writes from several threads go
        /// through the wrapper's locking.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        /// <summary>
        /// Every caller gets this same instance, so a value set by one part of the app is seen by
        /// all the others and is saved together with them.
        /// </summary>
        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Ticket
        {
            get
            {
                // The indexer key must equal the property name, because the base class looks the
                // setting up by that name; a misspelt key throws instead of returning a default.
                // The cast holds because the stored value has the property's declared type.
                return ((string)(this["Ticket"]));
            }
            set
            {
                // Only the in-memory value changes here. Until Save runs, a restart brings back
                // the previously stored value.
                this["Ticket"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string CusID
        {
            get
            {
                return ((string)(this["CusID"]));
            }
            set
            {
                this["CusID"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UserName
        {
            get
            {
                return ((string)(this["UserName"]));
            }
            set
            {
                this["UserName"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Email
        {
            get
            {
                return ((string)(this["Email"]));
            }
            set
            {
                this["Email"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool PrivacyPolicyAgreement
        {
            get
            {
                // The default string "False" is converted to a bool, so this cast works even
                // before the user has ever stored a value.
                return ((bool)(this["PrivacyPolicyAgreement"]));
            }
            set
            {
                this["PrivacyPolicyAgreement"] = value;
            }
        }

        /// <summary>
        /// On until the user ticks "do not show again" on the startup HDR notice.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool HDRReminder
        {
            get
            {
                return ((bool)(this["HDRReminder"]));
            }
            set
            {
                this["HDRReminder"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastCheckUpdateDate
        {
            get
            {
                // The setting is a plain string with an empty default, so callers choose the date
                // format. They must handle the empty value before parsing it.
                return ((string)(this["LastCheckUpdateDate"]));
            }
            set
            {
                this["LastCheckUpdateDate"] = value;
            }
        }

        /// <summary>
        /// Empty until a calibrator has been used.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LastUseCalibrator
        {
            get
            {
                return ((string)(this["LastUseCalibrator"]));
            }
            set
            {
                this["LastUseCalibrator"] = value;
            }
        }

        /// <summary>
        /// Milliseconds between patterns; App.Active sets 300 unless the command line passes /i.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("300")]
        public int PatternIntervalTime
        {
            get
            {
                // When nothing is stored, the default string "300" is converted to the int 300.
                return ((int)(this["PatternIntervalTime"]));
            }
            set
            {
                this["PatternIntervalTime"] = value;
            }
        }

        /// <summary>
        /// An AccountRegion value; 0 is Global.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int AccountRegion
        {
            get
            {
                // The region is stored as an int rather than as the enum, so callers convert
                // between the two themselves.
                return ((int)(this["AccountRegion"]));
            }
            set
            {
                this["AccountRegion"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string IdToken
        {
            get
            {
                return ((string)(this["IdToken"]));
            }
            set
            {
                this["IdToken"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string RefreshToken
        {
            get
            {
                return ((string)(this["RefreshToken"]));
            }
            set
            {
                this["RefreshToken"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool MassDepolyFlag
        {
            get
            {
                // The property name is used as the stored key, so renaming the property would lose
                // values already saved under the old name.
                return ((bool)(this["MassDepolyFlag"]));
            }
            set
            {
                this["MassDepolyFlag"] = value;
            }
        }

        /// <summary>
        /// DateTime.MinValue until the first calibration is applied.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0001-01-01T00:00:00")]
        public global::System.DateTime LastCalibrateTime
        {
            get
            {
                return ((global::System.DateTime)(this["LastCalibrateTime"]));
            }
            set
            {
                this["LastCalibrateTime"] = value;
            }
        }
    }
}
