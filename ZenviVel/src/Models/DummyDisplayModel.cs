/*
 * IDisplayModel with a caller-supplied model name and serial number and fixed values for
 * everything else: a 1920x1080 area at the origin, scaling 1.0, null display settings, and
 * SetDisplaySetting reports true without applying anything.
 */
using DotNetMonitorInfoCLR;
using System.Windows;

namespace ZenviVel.Models
{
	public class DummyDisplayModel : IDisplayModel
	{
		private string _modelName = string.Empty;
        private string _serialNumber = string.Empty;

		public DummyDisplayModel(string modelName, string serialNumber)
		{
			_modelName = modelName;
			_serialNumber = serialNumber;
		}

		public string ModelName => _modelName;

        public string SerialNumber => _serialNumber;

        public int PhysicWidth => 160;

        public int PhysicHeight => 90;

        public string DevicePath => "";

        public string DeviceName => "Dummy";

        public string ManufacturerId => "Dummy";

        public Rect GetDisplayArea()
		{
			return new Rect(0, 0, 1920, 1080);
		}

		public double GetScalingFactor()
		{
			return 1.0;
		}

		/// <summary>
		/// Returns null, unlike DisplayModel, so callers must handle a missing setting.
		/// </summary>
		public DisplaySetting? GetCurrentSetting()
		{
			return null;
		}

		public DisplaySetting? GetNativeSetting()
		{
			return null;
		}

		public bool SetDisplaySetting(DisplaySetting setting)
		{
			return true;
		}
	}
}
