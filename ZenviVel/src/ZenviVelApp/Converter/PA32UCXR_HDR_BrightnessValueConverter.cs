using System.Windows.Data;

namespace ZenviVel.ZenviVelApp.Converter
{
    /// <summary>
    /// HDR slider with ticks 300 to 1000, then "Max" at 1100: past 1000 the result is -1, the
    /// maximum brightness, which ConvertBack puts back on the "Max" tick.
    /// </summary>
    [ValueConversion(typeof(double), typeof(double))]
    public class PA32UCXR_HDR_BrightnessValueConverter : PA32UCE_HDR_BrightnessValueConverter
    {
        public PA32UCXR_HDR_BrightnessValueConverter() : base(1000, 1100) { }
    }
}
