/*
 * Holds one display's settings, keyed by model name and serial number and stored as indented JSON
 * in setting.json under the folder FileHelper gives for that pair. GetMonitorSetting loads that
 * file or, when it is missing or unreadable, builds and saves a new record, filling preset-mode
 * slots for models that support them; Refresh pulls stored values into an existing instance
 * through it. ApplyUserMode and ApplyPresetMode look up a HistoryList entry by name and pass its
 * folder to an ICalibrationControl.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using ZenviVel.CalibrationTarget;
using ZenviVel.DataType;
using ZenviVel.Properties;
using ZenviVel.ZenviVelCore;
using ZenviVel.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace ZenviVel.Models
{
	public class DisplayConfigSetting
	{
		public string ModelName { get; set; } = string.Empty;

		public string SerialNumber { get; set; } = string.Empty;

		public string UserMode1 { get; set; } = string.Empty;

		public string UserMode2 { get; set; } = string.Empty;

		public string UserMode3 { get; set; } = string.Empty;

		public string? UserMode1Alias { get; set; } = null;

		public string? UserMode2Alias { get; set; } = null;

		public string? UserMode3Alias { get; set; } = null;

		public string EmbeddedCalibratorLastDate { get; set; } = string.Empty;

        public DateTimeOffset? LastCalibrateDate { get; set; } = null;

		public Dictionary<int, string> PresetModeSettingList { get; set; } = new();

		public ObservableCollection<HistoryModel> HistoryList { get; set; } = new();

		public ObservableCollection<string> Appointment { get; set; } = new();

		public bool OSDProfileLock { get; set; } = false;

		public bool TaskLock { get; set; } = false;

        public long RequestUnlockTimestamp { get; set; } = 0;

        public int BindState { get; set; } = 0;

        public string Owner { get; set; } = string.Empty;

		/// <summary>
		/// Reloads through GetMonitorSetting, which may create and save the file, then copies only
		/// the user modes, aliases, Appointment and the lock, bind and owner fields; dates,
		/// HistoryList and PresetModeSettingList keep their in-memory values.
		/// </summary>
		public void Refresh()
		{
			DisplayConfigSetting tempSetting = GetMonitorSetting(ModelName, SerialNumber);

			// available settings
			UserMode1 = tempSetting.UserMode1;
			UserMode2 = tempSetting.UserMode2;
			UserMode3 = tempSetting.UserMode3;
			UserMode1Alias = tempSetting.UserMode1Alias;
			UserMode2Alias = tempSetting.UserMode2Alias;
			UserMode3Alias = tempSetting.UserMode3Alias;
			Appointment = tempSetting.Appointment;

			// settings controlled by service
			OSDProfileLock = tempSetting.OSDProfileLock;
			TaskLock = tempSetting.TaskLock;
			BindState = tempSetting.BindState;
			Owner = tempSetting.Owner;
		}

		public static DisplayConfigSetting GetMonitorSetting(string modelName, string sn, Microsoft.Extensions.Logging.ILogger? logger = null)
		{
			DisplayConfigSetting? monitorSetting = null;

			// Path.GetFileName keeps only the last path segment of each value, e.g. dir\PA32
			// becomes PA32, so the folder lookup sees no directory parts.
			modelName = Path.GetFileName(modelName);
			sn = Path.GetFileName(sn);

			if (FileHelper.CheckMonitorSettingPath(modelName, sn))
			{
				var dataPath = Path.GetFullPath(FileHelper.GetMonitorSettingPath(modelName, sn));

				string json = FileHelper.SafeReadAllText(dataPath, "setting.json", logger);
				if (json != null)
				{
					// A JsonException is logged and leaves monitorSetting null, so the fallback
					// below rebuilds the record.
					try
					{
						monitorSetting = JsonConvert.DeserializeObject<DisplayConfigSetting>(json);
					}
					catch (JsonException ex)
					{
						logger?.LogError(ex, "Exception Occurred.");
					}

					if (monitorSetting != null)
					{
						if (DisplaySupportHelper.IsSupportPresetMode(modelName))
						{
							// Only an explicit JSON null gives null here, since a missing property
							// keeps the initializer's empty dictionary; the list is then rebuilt
							// with one empty string per preset index.
							if (monitorSetting.PresetModeSettingList == null)
							{
								monitorSetting.PresetModeSettingList = new Dictionary<int, string>();
								foreach (var item in PresetModeHelper.PresetModeDictionary[monitorSetting.ModelName])
								{
									monitorSetting.PresetModeSettingList.Add(item.PresetModeIndex, "");
								}
							}
							// Runs on every load of a supported model, so the file is rewritten
							// even when nothing changed.
							monitorSetting.SaveMonitorModel(logger);
						}
					}
				}
			}

			// Reached when the folder check fails, the read gives null, or parsing fails or yields
			// null; a new record for the trimmed names is built and saved immediately.
			if (monitorSetting == null)
			{
				monitorSetting = new DisplayConfigSetting() { ModelName = modelName, SerialNumber = sn };
				if (DisplaySupportHelper.IsSupportPresetMode(modelName))
				{
					monitorSetting.PresetModeSettingList = new Dictionary<int, string>();
					foreach (var item in PresetModeHelper.PresetModeDictionary[modelName])
					{
						monitorSetting.PresetModeSettingList.Add(item.PresetModeIndex, "");
					}
				}

				monitorSetting.SaveMonitorModel(logger);
			}

			return monitorSetting;
		}

		/// <summary>
		/// Serializes the whole object, HistoryList included, and returns FileHelper's write
		/// result; any exception is logged and turned into false.
		/// </summary>
		public bool SaveMonitorModel(Microsoft.Extensions.Logging.ILogger? logger = null)
		{
			try
			{
				logger?.LogDebug(nameof(SaveMonitorModel));
				var dataPath = Path.GetFullPath(FileHelper.GetMonitorSettingPath(ModelName, SerialNumber));
				string newJson = JsonConvert.SerializeObject(this, Formatting.Indented);
				return FileHelper.SafeWriteAllText(newJson, dataPath, "setting.json", logger);
			}
			catch (Exception ex)
			{
				logger?.LogError(ex, "Exception Occurred.");
				logger?.LogError(ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Stops at the first HistoryList entry whose name matches exactly and applies it from that
		/// entry's subfolder with a trailing separator; success means LastError is 0 after the
		/// call.
		/// </summary>
		public bool ApplyUserMode(int mode, string historyName, ICalibrationControl calibrationControl, Microsoft.Extensions.Logging.ILogger? logger = null)
		{
			foreach (var item in HistoryList)
			{
				if (historyName.Equals(item.HistoryName))
				{
					var path = Path.Combine(FileHelper.GetMonitorSettingPath(ModelName, SerialNumber), item.HistoryName) + Path.DirectorySeparatorChar;
					calibrationControl.ApplyUserMode(mode, path);
					if (calibrationControl.LastError != 0) logger?.LogError($"Apply User Mode failed: {calibrationControl.LastError}");

					return calibrationControl.LastError == 0;
				}
			}

			logger?.LogError($"[{historyName}] is not found in HistoryList");
			return false;
		}

		public bool ApplyPresetMode(int modeIndex, string historyName, ICalibrationControl calibrationControl, Microsoft.Extensions.Logging.ILogger? logger = null, bool isSaveToFlash = false)
		{
			// Checks run in order: name found, entry marked as preset mode, entry's
			// PresetModeIndex equal to modeIndex; each failure logs and returns false before the
			// control is called. Example: an entry with index 2 asked for modeIndex 3 is refused.
			var targetHistory = HistoryList.FirstOrDefault(x => x.HistoryName == historyName);

			if (targetHistory == null)
			{
				logger?.LogWarning($"[{historyName}] is not found in HistoryList");
				return false;
			}
			else if (!targetHistory.IsPresetMode)
			{
				logger?.LogWarning($"[{historyName}] is not for preset mode");
				return false;
			}
			else
			{
				var path = Path.Combine(FileHelper.GetMonitorSettingPath(ModelName, SerialNumber), targetHistory.HistoryName) + Path.DirectorySeparatorChar;
				if (targetHistory.PresetModeIndex != modeIndex)
				{
					logger?.LogError($"[{historyName}] is for mode index [{targetHistory.PresetModeIndex}], not for [{modeIndex}]");
					return false;
				}

				var result = calibrationControl.ApplyPresetMode(modeIndex, path, isSaveToFlash);
				if (!result)
				{
					logger?.LogError($"Apply Preset Mode Index: {modeIndex} to {historyName} failed: {calibrationControl.LastError}");
				}

				return result;
			}
		}
	}
}
