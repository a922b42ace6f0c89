/*
 * Cdecl callback showing an RGB colour patch for measurement.
 */
using System.Runtime.InteropServices;

namespace ZenviVel.ZenviVelCore;

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int ShowColorPattern(nint instance, int r, int g, int b);
