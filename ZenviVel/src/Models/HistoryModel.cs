using ZenviVel.CalibrationTarget;
using ZenviVel.DataType;
using System;
using System.Text;
using System.Text.Json.Serialization;

namespace ZenviVel.Models
{
	/// <summary>
	/// One calibration run. Only the fields not marked JsonIgnore are saved with
	/// DisplayConfigSetting.
	/// </summary>
	public class HistoryModel
	{
        public DateTimeOffset CreatedDate { get; set; } = DateTimeOffset.Now;

        public string ModelName { get; set; } = "Dummy";

        public string SerialNumber { get; set; } = "Dummy SN";

        public string HistoryName { get; set; } = "";

        // Only work for backup supportting, Normal history name contain those details
        public bool IsPresetMode { get; set; } = false;

        // Only work for backup supportting, Normal history name contain those details
        public bool IsHDR { get; set; } = false;

        // Only work for backup supportting, Normal history name contain those details
        public string ModeName { get; set; } = "User Mode";

        // Only work for backup supportting, Normal history name contain those details
        public int PresetModeIndex { get; set; } = 0;

        public CalibrationType CalibrationType { get; set; } = CalibrationType.Hardware;

		/// <summary>
		/// This is the System.Text.Json attribute, which Newtonsoft.Json does not honor, so saving
		/// through JsonConvert still writes this property.
		/// </summary>
		[JsonIgnore]
		public string ModeDesc
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				// Every non-hardware calibration is reported as "Software_SDR", whatever IsHDR and
				// ModeName hold.
				if (CalibrationType == CalibrationType.Hardware)
				{
					sb.Append(ModeName);
					sb.Append("_");
					if (IsHDR)
					{
						sb.Append("HDR");
					}
					else
					{
						sb.Append("SDR");
					}

					return sb.ToString();
				}
				else
				{
					return "Software_SDR";
				}
			}
		}

		[JsonIgnore]
		public string NameDateString
		{
			get
			{
                // Names shorter than 12 characters fall back to the creation time in the same
                // 12-character yyyyMMddHHmm form, e.g. 202401311405.
                if (HistoryName.Length < 12)
                {
                    return CreatedDate.ToString("yyyyMMddHHmm");
                }

				// Otherwise the last 12 characters of the name are taken as its timestamp.
				return HistoryName.Substring(HistoryName.Length - 12, 12);
			}
		}

		public string TaskId { get; set; } = string.Empty;

		public AppointmentSource Source { get; set; } = AppointmentSource.Local;
	}
}
