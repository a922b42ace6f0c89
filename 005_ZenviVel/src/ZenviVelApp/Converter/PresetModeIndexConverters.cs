using ZenviVel.CalibrationTarget;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
    /// <summary>
    /// Preset mode index (an entry of AppointmentData.PresetModeTargets) to the preset's name on
    /// the model set in ModelName. An index the model doesn't have gives an empty text.
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class PresetModeIndexConverter : IValueConverter
    {
        public string ModelName { get; set; } = string.Empty;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int index && PresetModeHelper.GetPresetModeTarget(ModelName, index) is PresetModeTarget target)
                return target.PresetModeName;
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Preset mode index to the preset's tone curve as the appointment list shows it
    /// (AppointmentEOTFText).
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class PresetModeIndexEOTFConverter : IValueConverter
    {
        public string ModelName { get; set; } = string.Empty;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int index && PresetModeHelper.GetPresetModeTarget(ModelName, index) is PresetModeTarget target)
                return target.AppointmentEOTFText;
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Preset mode index to the preset's brightness text (BrightnessText).
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class PresetModeIndexBrightnessConverter : IValueConverter
    {
        public string ModelName { get; set; } = string.Empty;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int index && PresetModeHelper.GetPresetModeTarget(ModelName, index) is PresetModeTarget target)
                return target.BrightnessText;
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Preset mode index to the preset's white points (ColorTemperatureText).
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class PresetModeIndexColorTemperatureConverter : IValueConverter
    {
        public string ModelName { get; set; } = string.Empty;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int index && PresetModeHelper.GetPresetModeTarget(ModelName, index) is PresetModeTarget target)
                return target.ColorTemperatureText;
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
