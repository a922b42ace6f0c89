/*
 * Wraps a MonitorInfo to expose one display's identity, area, scaling and display settings through
 * IDisplayModel; each member calls into MonitorInfo on every read, with nothing cached. Equality
 * compares serial number and model name.
 */
using DotNetMonitorInfoCLR;
using Serilog;
using System;
using System.Text.RegularExpressions;
using System.Windows;

namespace ZenviVel.Models
{
	public class DisplayModel : IDisplayModel, IEquatable<DisplayModel?>
	{
		private MonitorInfo _instance;
		private ILogger? _logger;

		public DisplayModel(MonitorInfo instance, ILogger? logger = null)
		{
			_instance = instance;
			_logger = logger;
		}

		public string ModelName => _instance.GetModelName();

		public string SerialNumber
		{
			get
			{
				string serialNumber = _instance.GetSerialNumber();
				// IsMatch has no anchors, so any string holding at least one ASCII letter or digit
				// passes, e.g. "-A-"; one with none, such as "" or "---", is logged and returned
				// as empty.
				Regex regex = new Regex(@"[0-9a-zA-Z]+");

				if (!regex.IsMatch(serialNumber))
				{
					_logger?.Error("Serial number is invalid: {0}", serialNumber);
					return string.Empty;
				}
				return serialNumber;
			}
		}
		public string DevicePath => _instance.GetDevicePath();

		public string DeviceName => _instance.GetDeviceName();

		public string ManufacturerId => _instance.GetManufactureId();

		/// <summary>
		/// Both sides re-run the SerialNumber check, so two displays whose serials are each
		/// rejected compare equal when their model names match.
		/// </summary>
		public bool Equals(DisplayModel? other)
		{
			if (other == null) return false;
			return SerialNumber.Equals(other.SerialNumber) && ModelName.Equals(other.ModelName);
		}

		public Rect GetDisplayArea()
		{
			var result = _instance.GetCurrentSetting();
			return new Rect
			{
				X = result.Left,
				Y = result.Top,
				Width = result.Width,
				Height = result.Height
			};
		}

		public double GetScalingFactor()
		{
			return _instance.GetScaleFactor();
		}

		public int GetScreenOrientation()
		{
			var result = _instance.GetCurrentSetting();
			return result.Orientation;
		}

		public DisplaySetting GetCurrentSetting()
		{
			return _instance.GetCurrentSetting();
		}

		public DisplaySetting GetNativeSetting()
		{
			return _instance.GetDefaultSetting();
		}

		public bool SetDisplaySetting(DisplaySetting setting)
		{
			return _instance.SetDisplaySetting(setting);
		}

		public int PhysicWidth => _instance.GetPhysicWidth();

		public int PhysicHeight => _instance.GetPhysicHeight();
	}
}
