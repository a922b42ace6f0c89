//************************************************
// List of all Delegates
//************************************************
using System;
using KClmtrBase.KClmtrNative;

namespace KClmtrBase.KClmtrWrapper
{
    using Byte = System.Byte;
    
    /// <summary>
    /// Takes a raw pointer to a Counts value, so both the delegate and its callers need an unsafe
    /// context.
    /// </summary>
    internal unsafe delegate void DelCounts(Counts* c);

    /// <summary>
    /// Same pointer pattern, for Flicker data.
    /// </summary>
    internal unsafe delegate void DelFlicker(Flicker* f);

    /// <summary>
    /// Same pointer pattern, for Measurement data.
    /// </summary>
    internal unsafe delegate void DelMeasure(Measurement* m);
}
