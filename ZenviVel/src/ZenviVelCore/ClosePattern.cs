/*
 * Cdecl callback that native calibration code calls to close the pattern.
 */
using System.Runtime.InteropServices;

namespace ZenviVel.ZenviVelCore;

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int ClosePattern(nint instance);
