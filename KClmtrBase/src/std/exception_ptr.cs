using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace std
{
	/// <summary>
	/// Represents a C++ exception_ptr.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 8)]
	internal struct exception_ptr
	{
		/// <summary>
		/// Represents the copy constructor for the native C++ type 'exception_ptr'.
		/// </summary>
		/// <param name="_this">The exception_ptr being constructed.</param>
		/// <param name="_other">The exception_ptr to copy.</param>
		[SpecialName]
		public unsafe static void Construct(exception_ptr* _this, exception_ptr* _other)
		{
			// Copy only into a real target. A null target makes this a no-op, and nothing is read
			// from the source.
			if (_this != null)
			{
				Module1.__ExceptionPtrCopy(_this, _other);
			}
		}

		/// <summary>
		/// Represents the destructor for the native C++ type 'exception_ptr'.
		/// </summary>
		/// <param name="_this">The exception_ptr being destroyed.</param>
		[SpecialName]
		public unsafe static void Destruct(exception_ptr* _this)
		{
			// This releases whatever this exception_ptr refers to. The struct's own 8 bytes of
			// storage belong to the caller.
			Module1.__ExceptionPtrDestroy(_this);
		}
	}
}
