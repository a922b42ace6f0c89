/*
 * Handle plus seven Cdecl callbacks, laid out sequentially for the native calibration API.
 */
using System;
using System.Runtime.InteropServices;

namespace ZenviVel.ZenviVelCore;

[StructLayout(LayoutKind.Sequential, Size =32)]
public struct ZenviVelInterface
{
    public IntPtr instance;
    /// <summary>
    /// Field order is the native layout; keep these delegates referenced while native code may call
    /// them.
    /// </summary>
    public SetPatternBackground SetPatternBackgroud;
    public SetPatternPosition SetPatternPosition;
    public ShowColorPattern ShowColorPattern;
    public ShowInstrumentAlignFrame ShowInstrumentAlignFrame;
    public ShowMessage ShowMessage;
    public ClosePattern ClosePattern;
    public SetSensorPatternPosition SetSensorPatternPosition;
}
