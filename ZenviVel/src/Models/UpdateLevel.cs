/*
 * Marks an update as critical or optional.
 */
namespace ZenviVel.Models;
public enum UpdateLevel
{
    Critical = 0,
    Optional = 1
}
