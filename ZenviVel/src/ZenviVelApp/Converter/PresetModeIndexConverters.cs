using ZenviVel.CalibrationTarget;
using System;
using System.Globalization;
using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
    /// <summary>
    /// Preset mode index (an entry of AppointmentData.PresetModeTargets) to a text of that preset on
    /// the model set in ModelName. An index the model doesn't have gives an empty text.
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public abstract class PresetModeIndexTextConverter : IValueConverter
    {
        public string ModelName { get; set; } = string.Empty;

        protected abstract string GetText(PresetModeTarget target);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int index && PresetModeHelper.GetPresetModeTarget(ModelName, index) is PresetModeTarget target)
                return GetText(target);
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The preset's name.
    /// </summary>
    public class PresetModeIndexConverter : PresetModeIndexTextConverter
    {
        protected override string GetText(PresetModeTarget target) => target.PresetModeName;
    }

    /// <summary>
    /// The preset's tone curve as the appointment list shows it (AppointmentEOTFText).
    /// </summary>
    public class PresetModeIndexEOTFConverter : PresetModeIndexTextConverter
    {
        protected override string GetText(PresetModeTarget target) => target.AppointmentEOTFText;
    }

    /// <summary>
    /// The preset's brightness text (BrightnessText).
    /// </summary>
    public class PresetModeIndexBrightnessConverter : PresetModeIndexTextConverter
    {
        protected override string GetText(PresetModeTarget target) => target.BrightnessText;
    }

    /// <summary>
    /// The preset's white points (ColorTemperatureText).
    /// </summary>
    public class PresetModeIndexColorTemperatureConverter : PresetModeIndexTextConverter
    {
        protected override string GetText(PresetModeTarget target) => target.ColorTemperatureText;
    }
}
