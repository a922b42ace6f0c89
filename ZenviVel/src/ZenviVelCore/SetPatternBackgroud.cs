/*
 * Cdecl callback setting the pattern background to an RGB colour.
 */
using System.Runtime.InteropServices;
namespace ZenviVel.ZenviVelCore;
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int SetPatternBackground(nint instance, int r, int g, int b );
