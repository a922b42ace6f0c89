/*
 * Builds the per-mode OSD listing for one monitor from its stored display settings and calibration
 * history. LoadModeFromSettings finds the monitor by model name and serial number. It then emits
 * two user-mode entries followed by one entry for each preset mode known for that model. An
 * entry's current setting is the stored name only when a matching history record exists, and the
 * factory-default label otherwise. Its selectable list holds only the history names whose source
 * is the cloud.
 */
using ZenviVel.CalibrationTarget;
using ZenviVel.DataType;
using ZenviVel.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenviVel.ProArtAgentApp.AIOTDevice.APIORM
{
    public class OsdModeData 
    {
        /// <summary>
        /// Label used whenever a mode has no stored setting, or its stored name has no matching
        /// history record.
        /// </summary>
        private static readonly string DefaultString = "Factory Default";
        public string modeName { get; set; } = "";
        public int modeIndex { get; set; } = 0;
        public string currentSetting { get; set; } = DefaultString;
        public List<string> settingList { get; set; } = new List<string>();

        /// <summary>
        /// Returns null when no setting exists for the model and serial number. Otherwise the list
        /// starts with User Mode 1 and User Mode 2 at indexes 1 and 2, followed by the preset modes
        /// in the dictionary's enumeration order.
        /// </summary>
        static public List<OsdModeData> LoadModeFromSettings(string modelname, string sn)
        {
            var monitorSetting = DisplayConfigSetting.GetMonitorSetting(modelname, sn);

            if (monitorSetting == null)
            {
                return null;
            }

            List<OsdModeData> nOSDInfo = new List<OsdModeData>();

            List<HistoryModel> historyList = monitorSetting.HistoryList.ToList();

            List<string> settinglist = new List<string>();
            List<string> cloudSettingList = new List<string>();
            // settinglist holds every non-preset history name and is used for validation, while
            // cloudSettingList keeps only the cloud-sourced names for display. As a result,
            // currentSetting can name a local history entry that is absent from its own
            // settingList.
            foreach (var history in historyList.FindAll(e => e.IsPresetMode == false))
            {
                settinglist.Add(history.HistoryName);
                if (history.Source == AppointmentSource.Cloud)
                {
                    cloudSettingList.Add(history.HistoryName);
                }
            }

            string setting_mode_1 = monitorSetting.UserMode1;
            if (!settinglist.Contains(setting_mode_1))
                setting_mode_1 = DefaultString;
            // Both user-mode entries share the same cloudSettingList instance, so changing one
            // entry's list changes the other.
            nOSDInfo.Add(new OsdModeData() { modeName = "User Mode 1", modeIndex = 1, currentSetting = setting_mode_1.Equals(string.Empty)? DefaultString : setting_mode_1, settingList = cloudSettingList });

            string setting_mode_2 = monitorSetting.UserMode2;
            if (!settinglist.Contains(setting_mode_2))
                setting_mode_2 = DefaultString;
            nOSDInfo.Add(new OsdModeData() { modeName = "User Mode 2", modeIndex = 2, currentSetting = setting_mode_2.Equals(string.Empty) ? DefaultString : setting_mode_2, settingList = cloudSettingList });

            if (PresetModeHelper.PresetModeDictionary.Keys.Contains(monitorSetting.ModelName))
            {
                foreach (var presetmode in PresetModeHelper.PresetModeDictionary[monitorSetting.ModelName])
                {
                    List<string> presetmodesettinglist = new List<string>();
                    List<string> presetCloudSettingList = new List<string>();
                    // History entries are matched to a preset by PresetModeIndex, so a stored
                    // preset setting counts only if it was recorded under that same index.
                    foreach (var history in historyList.FindAll(e => e.IsPresetMode == true && e.PresetModeIndex == presetmode.PresetModeIndex))
                    {
                        presetmodesettinglist.Add(history.HistoryName);
                        if (history.Source == AppointmentSource.Cloud)
                        {
                            presetCloudSettingList.Add(history.HistoryName);
                        }
                    }

                    string settings = DefaultString;
                    // A preset index missing from PresetModeSettingList, or a stored name with no
                    // matching history, both yield the default label.
                    if (monitorSetting.PresetModeSettingList.Keys.Contains(presetmode.PresetModeIndex))
                    {
                        settings = monitorSetting.PresetModeSettingList[presetmode.PresetModeIndex];
                    }

                    if (!presetmodesettinglist.Contains(settings))
                        settings = DefaultString;
                    nOSDInfo.Add(new OsdModeData() { modeName = presetmode.PresetModeName + " Mode", modeIndex = presetmode.PresetModeIndex, currentSetting = settings, settingList = presetCloudSettingList });
                }
            }

            return nOSDInfo;

        }
    }
}
