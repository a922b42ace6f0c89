/*
 * How a brightness target is given: in nits, limited, or fixed.
 */
namespace ZenviVel.CalibrationTarget;
public enum BrightnessType
{
    Nits = 0,
    Limited = 1,
    Fixed = 2
}
