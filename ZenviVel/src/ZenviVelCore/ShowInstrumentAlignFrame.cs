/*
 * Cdecl callback drawing an alignment frame centred at a point.
 */
using System.Runtime.InteropServices;

namespace ZenviVel.ZenviVelCore;

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int ShowInstrumentAlignFrame(nint instance, int centerX, int centerY);
