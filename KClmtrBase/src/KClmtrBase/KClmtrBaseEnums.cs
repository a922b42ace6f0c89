namespace KClmtrBase
{
    public enum GamutCode
    {
        // These are NTSC and SMPTE-C primaries
        NTSC = 0,
        // These are REC709.
        defaultGamut = 2,
        /// <summary>
        /// Values below count on from here, so REC709 is 2 and equals defaultGamut; REC2020 is 3,
        /// through USER_DEFINE at 6. Inserting a member shifts them.
        /// </summary>
        EBU = 1,
        REC709,
        REC2020,
        SMPTE,
        DCIP3,
        USER_DEFINE,
    }

    /// <summary>
    /// Each code is a single bit, so one result can carry several at once; test with a bitwise AND
    /// rather than equality. There is no Flags attribute, so ToString of a combined value shows a
    /// number.
    /// </summary>
    public enum KleinsErrorCodes : uint
    {
        NONE = 0x0000,						// Ok
        NOT_OPEN = 0x0001,                  // Not open yet
        TIMED_OUT = 0x0002,					// Instrument took too long to respond
        LOST_CONNECTION = 0x0004,			// Error on link
        BAD_VALUES = 0x0008,				// Measured values were non-sensical
        CONVERTED_NM = 0x0010,				// Success but converted from eV to nm
        KELVINS = 0x0020,					// Measured Kelvins not luminance
        AIMING_LIGHTS = 0x0040,				// Aiming lights are on; no luminance measured
        AVERAGING_LOW_LIGHT = 0x0080,		// Averaging; low light level
        BOTTOM_UNDER_RANGE = 0x0100,		// No bottom flicker measured; level fell into underrange
        TOP_OVER_RANGE = 0x0200,            // No top flicker measured; level ranged into overrange.
        OVER_HIGH_RANGE = 0x0400,			// Landed into overrange probably.
        BLACK_ZERO = 0x0800,				// No black level
        BLACK_OVERDRIVE = 0x1000,			// OD memory not defined
        BLACK_EXCESSIVE = 0x2000,			// Over defined limit
        BLACK_PARSING_ROM = 0x4000,			// Problem parsing ROM file
        BLACK_STORING_ROM = 0x8000,			// UNable to store to ROM file
        CAL_WHITE_RGB = 0x00010000,			// Green level too low
        CAL_STORING = 0x00020000,			// Unable to make integer matrix
        CAL_CONVERT_BINARY = 0x00040000,	// Not an RGB calibration
        FFT_BAD_STRING = 0x00080000,        // Unable to parse
        FFT_RANGE_CAL = 0x00100000,			// FFT not yet calibrated for this range
        FFT_NO_XYZ = 0x00200000,			// FFT not functional because XYZ not yet measured
        FFT_NO_RANGE = 0x00400000,          // FFT not yet functional for that range
        FFT_INSUFFICIENT_DATA = 0x00800000, // Only success contrast not percent
        FFT_PREVIOUS_RANGE = 0x01000000,	// Was using data from another range
        FFT_NOT_SUPPORTED = 0x02000000,		// Only required RGB flicker... sorry
        FFT_BAD_SAMPLES = 0x04000000,		// Went into overrange or black level shifted
        FFT_OVER_SATURATED = 0x08000000,	// One or more flicker channels were overrange or otherwise maxed out.  No flicker computed therefore

        /// <summary>
        /// This is bit 28, above the int range for a signed shift, which is why the enum is uint.
        /// </summary>
        FIRMWARE = 0x10000000,
    }

    public enum MeasurementRange
    {
        range1 = 1,
        range2 = 2,
        range3 = 3,
        range4 = 4,
        range5 = 5,
        range6 = 6,

        // and an alias for each of the above... why?  well
        // the min max function is the same except when zero is skipped
        // then they downgrade to these aliases
        range1B = 1,
        range1T = 2,
        range2B = 3,
        range2T = 4,
        range3B = 5,
        range3T = 6,
    }

    public enum PercentMode
    {
        ContrastMethod = 0,
        /// <summary>
        /// This is 1.
        /// </summary>
        Normaized,
    }

    public enum SpeedMode
    {
        SPEEDMODE_NORMAL = 0,
        /// <summary>
        /// This is 1.
        /// </summary>
        SPEEDMODE_FAST,
    }
}
