using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
    /// <summary>
    /// HDR slider with ticks 300 to 600, then "Max" at 700: the same mapping as the PA32UCE's.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PA24US_HDR_BrightnessValueConverter : PA32UCE_HDR_BrightnessValueConverter
    {
    }
}
