/*
 * Where a custom button draws its icon, or no icon.
 */
namespace ZenviVel.CustomComponent;
public enum ButtonIconPosition
{
    Left = 0,
    Right = 1,
    None = 2
}
