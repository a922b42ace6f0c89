using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
    /// <summary>
    /// PQ22 slider: 40 to 120 with a tick every 10 from Min, so the slider position is the
    /// brightness.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PQ22BrightnessValueConverter : LinearBrightnessValueConverter
    {
    }
}
