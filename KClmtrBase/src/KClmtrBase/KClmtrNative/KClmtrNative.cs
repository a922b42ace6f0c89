using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace KClmtrBase.KClmtrNative
{
	/// <summary>
	/// Represents the native C++ type 'Counts'.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 40)]
	public struct Counts
	{
		/// <summary>
		/// Represents the destructor for the native C++ type 'Counts'.
		/// </summary>
		[SpecialName]
		public unsafe static void Destruct(Counts* counts)
		{
			// Counts is 40 bytes. The member starting at byte 24 is the only part this destructor
			// releases, and it is released in place.
			Module1.ri((ao*)((byte*)counts + 24));
		}
	}

	/// <summary>
	/// Represents the native C++ type 'Flicker'.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 136)]
	public struct Flicker
	{
		/// <summary>
		/// Represents the destructor for the native C++ type 'Flicker'.
		/// </summary>
		[SpecialName]
		public unsafe static void Destruct(Flicker* flicker)
		{
			// Flicker uses the same destructor call as wFlicker.FreeNative, so both release paths
			// treat the 136-byte block the same way.
			Module1.aci(flicker);
		}
	}
}
