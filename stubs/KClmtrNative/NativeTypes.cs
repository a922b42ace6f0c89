// Stand-in for the native half of the colorimeter SDK wrapper (KClmtrBase): the native structs and
// the two enums that the managed wrapper uses but the decompiled assembly does not hold. Each struct
// has the size the wrapper allocates and the offsets it reads; what sits inside is this stand-in's.
using System.Runtime.InteropServices;

namespace KClmtrBase
{
	// No member of these two is named by the wrapper, so none is made up here.
	public enum DecibelMode
	{
	}

	public enum CorrectionMode
	{
	}
}

namespace KClmtrBase.KClmtrNative
{
	/// <summary>
	/// P holds red, green, blue and white as x/y pairs, then the white Y.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 128)]
	public unsafe struct GamutSpec
	{
		internal fixed double P[9];

		internal GamutCode Code;
	}

	/// <summary>
	/// A measured (or converted) colour with the gamut spec it is read against. Every other value the
	/// wrapper reads is computed from these.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 400)]
	public struct Measurement
	{
		internal double X, Y, Z, RawX, RawY, RawZ, MinX, MaxX, MinY, MaxY, MinZ, MaxZ;

		internal GamutSpec Gamut;

		internal int Error, Averaging;

		internal MeasurementRange RedRange, GreenRange, BlueRange;
	}

	[StructLayout(LayoutKind.Sequential, Size = 36)]
	public struct FlickerSetting
	{
		/// <summary>
		/// start at byte 0 and end at byte 4, as wRange reads them.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 8)]
		public struct Range
		{
			internal int start, end;
		}

		/// <summary>
		/// The range at byte 0, the mode at byte 8 and the corrections at byte 12, as
		/// wRangeCorrecionArray reads them.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Size = 24)]
		public struct RangeCorrecionArray
		{
			internal Range range;

			internal CorrectionMode mode;

			internal bo corrections;
		}
	}

	/// <summary>
	/// A matrix: Row at byte 4 and Column at byte 8, as gt reads them.
	/// </summary>
	[StructLayout(LayoutKind.Explicit, Size = 12)]
	public struct bp
	{
		[FieldOffset(4)]
		public int Row;

		[FieldOffset(8)]
		public int Column;
	}

	// The owning members at byte 24 of Counts and byte 12 of RangeCorrecionArray. The stand-in
	// stores nothing in them, so their destructors have nothing to release.
	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct ao
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 12)]
	internal struct bo
	{
	}
}
