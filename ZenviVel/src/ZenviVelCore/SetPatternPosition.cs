/*
 * Cdecl callback placing the pattern at left/top with width and height.
 */
using System.Runtime.InteropServices;
namespace ZenviVel.ZenviVelCore;
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int SetPatternPosition(nint instance, int left, int top, int width, int height);
