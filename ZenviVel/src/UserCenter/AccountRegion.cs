/*
 * Account region: global or CN, numbered 0 and 1.
 */
namespace ZenviVel.UserCenter;

public enum AccountRegion
{
    Global = 0,
    CN = 1
}
