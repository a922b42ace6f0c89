/*
 * An empty class: it declares no members, holds no state and has no behavior.
 */
using ZenviVel.CalibrationSetting;
using ZenviVel.DataType;
using ZenviVel.ZenviVelApp.CalibrationSettings;
using ZenviVel.ZenviVelApp.Converter;
using ZenviVel.ViewModel;

namespace ZenviVel.ZenviVelApp.CalibrationSettings
{
    public class SliderConvertSetting
    {
    }
}
