/*
 * Cdecl callback showing a message chosen by index, not text.
 */
using System.Runtime.InteropServices;

namespace ZenviVel.ZenviVelCore;

[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int ShowMessage(nint instance, int messageIndex);
