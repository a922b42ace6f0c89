/*
 * Cdecl callback placing the sensor pattern; same shape as SetPatternPosition.
 */
using System.Runtime.InteropServices;
namespace ZenviVel.ZenviVelCore;
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate int SetSensorPatternPosition(nint instance, int left, int top, int width, int height);
