/*
 * Preset white points; values follow declaration order, not colour temperature.
 */
namespace ZenviVel.CalibrationTarget;
public enum PresetWhiteColor
{
    CCT_5000K = 0,
    CCT_5500K = 1,
    CCT_6500K = 2,
    CCT_9300K = 3,
    CCT_THEATER = 4,
    CCT_7500K = 5,
    CCT_12000K = 6
}
