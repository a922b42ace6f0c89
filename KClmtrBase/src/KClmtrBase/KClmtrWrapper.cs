/*
 * Managed wrappers here each own one block of native memory through a pointer field, for a gamut
 * specification, the gt object, a measurement, flicker settings with their nested range types, and
 * a flicker result. A constructor asks Module1.@new for a fixed-size block (128, 12, 400, 36, 8,
 * 24 or 136 bytes), fills it either through a Module1 routine or by writing ints directly, and
 * stores the pointer in the field only after the try block finishes. Properties and methods then
 * pass that pointer to Module1 routines or read raw offsets from it. Dispose and Destroy both lead
 * to the release code, which in most classes runs a Module1 teardown routine and then
 * Module1.delete with the size used at allocation. The GC.KeepAlive(this) after each native access
 * keeps the wrapper reachable until the call that uses its pointer has returned.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using KClmtrBase.KClmtrNative;
using std;

namespace KClmtrBase
{
	namespace KClmtrWrapper
	{
		public partial class wGamutSpec : IDisposable
		{
			/// <summary>
			/// Delegates to FreeNative, the same release path both branches of Dispose take, so the
			/// gamut block is released the same way whichever route is used.
			/// </summary>
			private void Destroy()
			{
				this.FreeNative();
			}

			/// <summary>
			/// The nine values go to Module1.za unchanged and in parameter order, together with a
			/// fresh 128-byte block.
			/// </summary>
			public unsafe wGamutSpec(double redX, double redY, double greenX, double greenY, double blueX, double blueY, double whiteX, double whiteY, double whiteBigY)
			{
				GamutSpec* ptr = checked((GamutSpec*)Module1.@new(128U));
				// constructed turns true once construction has finished. The catch block frees the
				// raw storage only when the native constructor threw, because at that point no
				// object exists to destruct.
				bool constructed = false;
				try
				{
					// If allocation yields null, the construction call is skipped but the flag is
					// still set, so the catch has nothing to free and gs is stored as null.
					if (ptr != null)
					{
						Module1.za(ptr, redX, redY, greenX, greenY, blueX, blueY, whiteX, whiteY, whiteBigY);
						constructed = true;
					}
					else
					{
						constructed = true;
					}
				}
				catch
				{
					if (!constructed)
					{
						Module1.delete(ptr, 128U);
					}
					throw;
				}
				// gs is assigned only after the try block, so a constructor that throws never
				// leaves a partly built block in the field.
				this.gs = ptr;
				GC.KeepAlive(this);
			}

			/// <summary>
			/// Builds a separate 128-byte block from _gs and stores that new block rather than _gs,
			/// so the caller keeps responsibility for the pointer it passed in.
			/// </summary>
			public unsafe wGamutSpec(GamutSpec* _gs)
			{
				GamutSpec* ptr = checked((GamutSpec*)Module1.@new(128U));
				bool constructed = false;
				try
				{
					if (ptr != null)
					{
						Module1.za(ptr, _gs);
						constructed = true;
					}
					else
					{
						constructed = true;
					}
				}
				catch
				{
					if (!constructed)
					{
						Module1.delete(ptr, 128U);
					}
					throw;
				}
				this.gs = ptr;
				GC.KeepAlive(this);
			}

			/// <summary>
			/// Follows the same allocation pattern, with Module1.za given only the block, so the
			/// starting contents are whatever that routine writes.
			/// </summary>
			public unsafe wGamutSpec()
			{
				GamutSpec* ptr = checked((GamutSpec*)Module1.@new(128U));
				bool constructed = false;
				try
				{
					if (ptr != null)
					{
						Module1.za(ptr);
						constructed = true;
					}
					else
					{
						constructed = true;
					}
				}
				catch
				{
					if (!constructed)
					{
						Module1.delete(ptr, 128U);
					}
					throw;
				}
				this.gs = ptr;
				GC.KeepAlive(this);
			}

			/// <summary>
			/// Forwards to the two-argument overload with 100.0. The wMeasurement factory methods
			/// below pass the same 100.0 together with REC709.
			/// </summary>
			public static unsafe wGamutSpec fromCode(GamutCode code)
			{
				return wGamutSpec.fromCode(code, 100.0);
			}

			/// <summary>
			/// Reads the current GamutCode from the native block through Module1.ze. The value is
			/// not cached in the wrapper.
			/// </summary>
			public unsafe GamutCode getCodeSpec()
			{
				GamutCode result = Module1.ze(this.gs);
				GC.KeepAlive(this);
				return result;
			}

			/// <summary>
			/// Each of the four setters forwards its coordinates with gs to its own Module1 routine
			/// and returns nothing, so the managed side makes no range check on the values.
			/// </summary>
			public unsafe void setRed(double x, double y)
			{
				Module1.zf(this.gs, x, y);
				GC.KeepAlive(this);
			}

			public unsafe void setGreen(double x, double y)
			{
				Module1.zg(this.gs, x, y);
				GC.KeepAlive(this);
			}

			public unsafe void setBlue(double x, double y)
			{
				Module1.zh(this.gs, x, y);
				GC.KeepAlive(this);
			}

			public unsafe void setWhite(double x, double y, double bigY)
			{
				Module1.zi(this.gs, x, y, bigY);
				GC.KeepAlive(this);
			}

			/// <summary>
			/// The caller supplies three writable double locations for the Module1 routine to fill.
			/// If they point into managed memory, that memory must stay pinned for the whole call.
			/// Every getter takes a bigY pointer, including the three primaries, whose setters
			/// accept only x and y.
			/// </summary>
			public unsafe void getWhite(double* x, double* y, double* bigY)
			{
				Module1.zj(this.gs, x, y, bigY);
				GC.KeepAlive(this);
			}

			public unsafe void getRed(double* x, double* y, double* bigY)
			{
				Module1.zk(this.gs, x, y, bigY);
				GC.KeepAlive(this);
			}

			public unsafe void getGreen(double* x, double* y, double* bigY)
			{
				Module1.zl(this.gs, x, y, bigY);
				GC.KeepAlive(this);
			}

			public unsafe void getBlue(double* x, double* y, double* bigY)
			{
				Module1.zm(this.gs, x, y, bigY);
				GC.KeepAlive(this);
			}

			/// <summary>
			/// Both branches call FreeNative, so the gamut block is released identically whether
			/// the caller passes true or false.
			/// </summary>
			[HandleProcessCorruptedStateExceptions]
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
				if (disposing)
				{
					this.FreeNative();
				}
				else
				{
					this.FreeNative();
				}
			}

			/// <summary>
			/// SuppressFinalize follows Dispose(true) so the runtime does not also schedule
			/// finalization for an object whose native block has already been handed back.
			/// </summary>
			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Owned pointer to the 128-byte gamut block. It is set once by a constructor and
			/// passed as is to every Module1 routine in this class.
			/// </summary>
			private unsafe GamutSpec* gs;
		}
	}
}
namespace KClmtrBase.KClmtrWrapper
{
	/// <summary>
	/// Wraps a 12-byte native block built by Module1.tg from a caller-supplied bp pointer. It
	/// exposes the ints at byte offsets 4 and 8 as Row and Column.
	/// </summary>
	public class gt : IDisposable
	{
		public unsafe gt(bp* v)
		{
			// In the 12 bytes, the ints read by Row and Column sit at offsets 4 and 8, and the
			// getters here do not touch offsets 0 to 3.
			bp* ptr = checked((bp*)Module1.@new(12U));
			bool constructed = false;
			try
			{
				if (ptr != null)
				{
					Module1.tg(ptr, v);
					constructed = true;
				}
				else
				{
					constructed = true;
				}
			}
			catch
			{
				if (!constructed)
				{
					Module1.delete(ptr, 12U);
				}
				throw;
			}
			this.matrix = ptr;
			GC.KeepAlive(this);
		}

		private void Destroy()
		{
			this.FreeNative();
		}

		public unsafe int Row
		{
			get
			{
				// Reads offset 4 straight from the block without a Module1 call, so the value
				// reflects the block as it is at the moment of the read.
				int result = *(int*)((byte*)this.matrix + 4);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe int Column
		{
			get
			{
				int result = *(int*)((byte*)this.matrix + 8);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Module1.tw runs on the block while its storage is still allocated. Only after that does
		/// Module1.delete hand back the same 12 bytes used at allocation.
		/// </summary>
		private unsafe void FreeNative()
		{
			bp* ptr = this.matrix;
			if (ptr != null)
			{
				Module1.tw(ptr);
				Module1.delete(ptr, 12U);
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.FreeNative();
			}
			else
			{
				this.FreeNative();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		private unsafe bp* matrix;
	}
}
namespace KClmtrBase.KClmtrWrapper
{
	public partial class wMeasurement : IDisposable
	{
		/// <summary>
		/// Every property from here to MaxZ forwards m to its own Module1 routine and returns the
		/// result unchanged. Nothing is cached, so each read goes to the native block again.
		/// </summary>
		public unsafe double CIE1931_x
		{
			get
			{
				double result = Module1.aal(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double CIE1931_y
		{
			get
			{
				double result = Module1.aam(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double BigX
		{
			get
			{
				double result = Module1.aan(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double BigY
		{
			get
			{
				double result = Module1.aao(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double BigZ
		{
			get
			{
				double result = Module1.aap(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double BigXRaw
		{
			get
			{
				double result = Module1.aaq(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double BigYRaw
		{
			get
			{
				double result = Module1.aar(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double BigZRaw
		{
			get
			{
				double result = Module1.aas(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double RGB_Red
		{
			get
			{
				double result = Module1.aat(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double RGB_Green
		{
			get
			{
				double result = Module1.aau(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double RGB_Blue
		{
			get
			{
				double result = Module1.aav(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double CIE1974_u
		{
			get
			{
				double result = Module1.aaw(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double CIE1974_v
		{
			get
			{
				double result = Module1.aax(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double Wavelength_nm
		{
			get
			{
				double result = Module1.aay(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double Wavelength_duv
		{
			get
			{
				double result = Module1.aaz(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double Lab_L
		{
			get
			{
				double result = Module1.aba(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double Lab_a
		{
			get
			{
				double result = Module1.abb(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double LAB_b
		{
			get
			{
				double result = Module1.abc(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double LCh_C
		{
			get
			{
				double result = Module1.abe(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double LCh_h
		{
			get
			{
				double result = Module1.abf(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double hue
		{
			get
			{
				double result = Module1.abg(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double saturation
		{
			get
			{
				double result = Module1.abh(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double value
		{
			get
			{
				double result = Module1.abi(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// The three channel ranges come back from Module1 as MeasurementRange values, with no
		/// conversion in this wrapper.
		/// </summary>
		public unsafe MeasurementRange RedRange
		{
			get
			{
				MeasurementRange result = Module1.abj(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe MeasurementRange GreenRange
		{
			get
			{
				MeasurementRange result = Module1.abk(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe MeasurementRange BlueRange
		{
			get
			{
				MeasurementRange result = Module1.abl(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double ColorTemputure_K
		{
			get
			{
				double result = Module1.abm(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double ColorTemputure_duv
		{
			get
			{
				double result = Module1.abn(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe int errorcode
		{
			get
			{
				int result = Module1.abo(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe int Averagingby
		{
			get
			{
				int result = Module1.abp(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double MinX
		{
			get
			{
				double result = Module1.abq(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double MaxX
		{
			get
			{
				double result = Module1.abr(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double MinY
		{
			get
			{
				double result = Module1.abs(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double MaxY
		{
			get
			{
				double result = Module1.abt(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double MinZ
		{
			get
			{
				double result = Module1.abu(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe double MaxZ
		{
			get
			{
				double result = Module1.abv(this.m);
				GC.KeepAlive(this);
				return result;
			}
		}

		private void Destroy()
		{
			this.FreeNative();
		}

		/// <summary>
		/// Builds a new 400-byte block from the other wrapper's m through Module1.abw. A null _m
		/// raises NullReferenceException inside the try, so the catch deletes the new block before
		/// rethrowing.
		/// </summary>
		public unsafe wMeasurement(wMeasurement _m)
		{
			Measurement* ptr = checked((Measurement*)Module1.@new(400U));
			bool constructed = false;
			try
			{
				if (ptr != null)
				{
					Module1.abw(ptr, _m.m);
					constructed = true;
				}
				else
				{
					constructed = true;
				}
			}
			catch
			{
				if (!constructed)
				{
					Module1.delete(ptr, 400U);
				}
				throw;
			}
			this.m = ptr;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Gives this wrapper its own block built from measurement. The source pointer is neither
		/// stored nor released here.
		/// </summary>
		public unsafe wMeasurement(Measurement* measurement)
		{
			Measurement* ptr = checked((Measurement*)Module1.@new(400U));
			bool constructed = false;
			try
			{
				if (ptr != null)
				{
					Module1.abw(ptr, measurement);
					constructed = true;
				}
				else
				{
					constructed = true;
				}
			}
			catch
			{
				if (!constructed)
				{
					Module1.delete(ptr, 400U);
				}
				throw;
			}
			this.m = ptr;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Module1.abw receives only the block, so the starting values of all the properties above
		/// come from that routine.
		/// </summary>
		public unsafe wMeasurement()
		{
			Measurement* ptr = checked((Measurement*)Module1.@new(400U));
			bool constructed = false;
			try
			{
				if (ptr != null)
				{
					Module1.abw(ptr);
					constructed = true;
				}
				else
				{
					constructed = true;
				}
			}
			catch
			{
				if (!constructed)
				{
					Module1.delete(ptr, 400U);
				}
				throw;
			}
			this.m = ptr;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Copying first means that if the copy throws, this keeps its old block unchanged.
		/// Assigning a wrapper to itself also works, because the copy exists before anything is
		/// swapped.
		/// </summary>
		[SpecialName]
		public wMeasurement op_Assign(wMeasurement m)
		{
			// A temporary copy of m is built, its native block is swapped into this, and the
			// temporary is then disposed together with the old block before returning this.
			wMeasurement wMeasurement = new wMeasurement(m);
			bool constructed = false;
			wMeasurement result;
			try
			{
				result = wMeasurement;
				constructed = true;
			}
			catch
			{
				if (!constructed)
				{
					wMeasurement.Dispose();
				}
				throw;
			}
			unsafe
			{
				Measurement* old = this.m;
				this.m = wMeasurement.m;
				wMeasurement.m = old;
			}
			wMeasurement.Dispose();
			GC.KeepAlive(this);
			return this;
		}

		/// <summary>
		/// Each three-value factory creates a fresh REC709 gamut with 100.0 and passes it to the
		/// four-argument overload of the same name, so results depend on that fixed gamut.
		/// </summary>
		public static wMeasurement fromXYZ(double X, double Y, double Z)
		{
			wGamutSpec wGamutSpec = wGamutSpec.fromCode(GamutCode.REC709, 100.0);
			return wMeasurement.fromXYZ(X, Y, Z, wGamutSpec);
		}

		public static wMeasurement fromxyY(double x, double y, double Y)
		{
			wGamutSpec wGamutSpec = wGamutSpec.fromCode(GamutCode.REC709, 100.0);
			return wMeasurement.fromxyY(x, y, Y, wGamutSpec);
		}

		public static wMeasurement fromuvprimeY(double u, double v, double Y)
		{
			wGamutSpec wGamutSpec = wGamutSpec.fromCode(GamutCode.REC709, 100.0);
			return wMeasurement.fromuvprimeY(u, v, Y, wGamutSpec);
		}

		public static wMeasurement fromTempduvY(double _temp, double _tempduv, double Y)
		{
			wGamutSpec wGamutSpec = wGamutSpec.fromCode(GamutCode.REC709, 100.0);
			return wMeasurement.fromTempduvY(_temp, _tempduv, Y, wGamutSpec);
		}

		public static wMeasurement fromnmduvY(double _nm, double _nmduv, double Y)
		{
			wGamutSpec wGamutSpec = wGamutSpec.fromCode(GamutCode.REC709, 100.0);
			return wMeasurement.fromnmduvY(_nm, _nmduv, Y, wGamutSpec);
		}

		public static wMeasurement fromRGB(double red, double green, double blue)
		{
			wGamutSpec wGamutSpec = wGamutSpec.fromCode(GamutCode.REC709, 100.0);
			return wMeasurement.fromRGB(red, green, blue, wGamutSpec);
		}

		/// <summary>
		/// A static conversion routed to Module1.aaj. No instance or native block is involved, and
		/// toFootLamberts does the same through Module1.aak.
		/// </summary>
		public static double toNits(double FootLamberts)
		{
			return Module1.aaj(FootLamberts);
		}

		public static double toFootLamberts(double nits)
		{
			return Module1.aak(nits);
		}

		/// <summary>
		/// Unlike the other FreeNative methods here, this makes a single Module1.apm call with 1U
		/// and no separate Module1.delete, so the release of the 400 bytes rests on that one call.
		/// </summary>
		private unsafe void FreeNative()
		{
			Measurement* ptr = this.m;
			if (ptr != null)
			{
				Module1.apm(ptr, 1U);
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.FreeNative();
			}
			else
			{
				this.FreeNative();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Owned 400-byte block. op_Assign swaps it between wrappers, so the pointer a wrapper
		/// holds can change after construction.
		/// </summary>
		private unsafe Measurement* m;
	}
}
namespace KClmtrBase.KClmtrWrapper
{
	/// <summary>
	/// The public fields are plain managed values that the constructors here leave at their type
	/// defaults (0, false, the zero enum member, null). The native settings live separately in the
	/// 36-byte block behind the settings field.
	/// </summary>
	public class wFlickerSetting : IDisposable
	{
		public int samples;

		public int speed;

		public int numberOfPeaks;

		public bool cosine;

		public bool smoothing;

		public bool JETIADiscount_DB;

		public bool JEITADiscount_Percent;

		public DecibelMode decibel;

		public PercentMode percent;

		/// <summary>
		/// Each element is a wrapper that owns its own 24-byte block and needs its own Dispose,
		/// because FreeNative in this class releases only settings.
		/// </summary>
		public wFlickerSetting.wRangeCorrecionArray[] corrections;

		private unsafe FlickerSetting* settings;

		/// <summary>
		/// Unlike the other constructors, the stored pointer is the value returned by Module1.sk,
		/// not ptr itself. The flag is set after the if, so a null ptr leaves created, and
		/// therefore settings, null.
		/// </summary>
		public unsafe wFlickerSetting(FlickerSetting* s)
		{
			FlickerSetting* ptr = (FlickerSetting*)Module1.@new(36U);
			FlickerSetting* created = null;
			bool constructed = false;
			try
			{
				if (ptr != null)
				{
					created = Module1.sk(ptr, s);
				}
				constructed = true;
			}
			catch
			{
				if (!constructed)
				{
					Module1.delete(ptr, 36U);
				}
				throw;
			}
			this.settings = created;
			GC.KeepAlive(this);
		}

		public unsafe wFlickerSetting()
		{
			FlickerSetting* ptr = (FlickerSetting*)Module1.@new(36U);
			FlickerSetting* created = null;
			bool constructed = false;
			try
			{
				if (ptr != null)
				{
					created = Module1.sk(ptr);
				}
				constructed = true;
			}
			catch
			{
				if (!constructed)
				{
					Module1.delete(ptr, 36U);
				}
				throw;
			}
			this.settings = created;
			GC.KeepAlive(this);
		}

		private void Destroy()
		{
			this.FreeNative();
		}

		/// <summary>
		/// Module1.sl runs on the block before Module1.delete hands back its 36 bytes. A null
		/// settings skips both calls.
		/// </summary>
		private unsafe void FreeNative()
		{
			FlickerSetting* ptr = this.settings;
			if (ptr != null)
			{
				Module1.sl(ptr);
				Module1.delete(ptr, 36U);
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.FreeNative();
			}
			else
			{
				this.FreeNative();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Owns an 8-byte pair of ints, start at offset 0 and end at offset 4. They are read and
		/// written directly, without any Module1 call.
		/// </summary>
		public class wRange : IDisposable
		{
			public unsafe int start
			{
				get
				{
					return *(int*)this.r;
				}
				set
				{
					*(int*)this.r = value;
				}
			}

			public unsafe int end
			{
				get
				{
					return *(int*)((byte*)this.r + 4);
				}
				set
				{
					*(int*)((byte*)this.r + 4) = value;
				}
			}

			/// <summary>
			/// Counts the inclusive span end - start + 1. The default range 0 to 100 gives 101,
			/// start 5 with end 3 gives -1, and because the arithmetic is unchecked, extreme values
			/// wrap instead of throwing.
			/// </summary>
			public unsafe int numbers()
			{
				FlickerSetting.Range* range = this.r;
				int result = *(int*)((byte*)range + 4) - *(int*)range + 1;
				GC.KeepAlive(this);
				return result;
			}

			/// <summary>
			/// Copies both ints from range into a new block, so later writes through this wrapper
			/// do not reach the source.
			/// </summary>
			public unsafe wRange(FlickerSetting.Range* range)
			{
				FlickerSetting.Range* ptr = checked((FlickerSetting.Range*)Module1.@new(8U));
				bool constructed = false;
				try
				{
					if (ptr != null)
					{
						*(int*)ptr = *(int*)range;
						*(int*)((byte*)ptr + 4) = *(int*)((byte*)range + 4);
						constructed = true;
					}
					else
					{
						constructed = true;
					}
				}
				catch
				{
					if (!constructed)
					{
						Module1.delete(ptr, 8U);
					}
					throw;
				}
				this.r = ptr;
				GC.KeepAlive(this);
			}

			public unsafe wRange(int _start, int _end)
			{
				FlickerSetting.Range* ptr = checked((FlickerSetting.Range*)Module1.@new(8U));
				bool constructed = false;
				try
				{
					if (ptr != null)
					{
						*(int*)ptr = _start;
						*(int*)((byte*)ptr + 4) = _end;
						constructed = true;
					}
					else
					{
						constructed = true;
					}
				}
				catch
				{
					if (!constructed)
					{
						Module1.delete(ptr, 8U);
					}
					throw;
				}
				this.r = ptr;
				GC.KeepAlive(this);
			}

			/// <summary>
			/// The default pair is start 0 and end 100.
			/// </summary>
			public unsafe wRange()
			{
				FlickerSetting.Range* ptr = checked((FlickerSetting.Range*)Module1.@new(8U));
				bool constructed = false;
				try
				{
					if (ptr != null)
					{
						*(int*)ptr = 0;
						*(int*)((byte*)ptr + 4) = 100;
						constructed = true;
					}
					else
					{
						constructed = true;
					}
				}
				catch
				{
					if (!constructed)
					{
						Module1.delete(ptr, 8U);
					}
					throw;
				}
				this.r = ptr;
				GC.KeepAlive(this);
			}

			/// <summary>
			/// Deletes the 8 bytes directly, with no null check. The two ints need no native
			/// teardown call before release.
			/// </summary>
			private unsafe void Destroy()
			{
				Module1.delete(this.r, 8U);
				GC.KeepAlive(this);
			}

			/// <summary>
			/// Writes start and end into caller-owned storage a and returns a. The caller gets an
			/// independent copy, never this wrapper's own pointer.
			/// </summary>
			public unsafe FlickerSetting.Range* getNative(FlickerSetting.Range* a)
			{
				FlickerSetting.Range* ptr = this.r;
				*(int*)a = *(int*)ptr;
				*(int*)((byte*)a + 4) = *(int*)((byte*)ptr + 4);
				return a;
			}

			private unsafe void FreeNative()
			{
				Module1.delete(this.r, 8U);
				GC.KeepAlive(this);
			}

			/// <summary>
			/// The disposing branch performs inline the same delete and KeepAlive that FreeNative
			/// performs, so both branches behave alike.
			/// </summary>
			[HandleProcessCorruptedStateExceptions]
			protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
				if (disposing)
				{
					Module1.delete(this.r, 8U);
					GC.KeepAlive(this);
				}
				else
				{
					this.FreeNative();
				}
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			private unsafe FlickerSetting.Range* r;
		}

		/// <summary>
		/// Owns a 24-byte block. Its first 8 bytes are read as a Range, the int at offset 8 holds
		/// the CorrectionMode, and the part from offset 12 is handed to Module1.ub on release.
		/// </summary>
		public class wRangeCorrecionArray : IDisposable
		{
			/// <summary>
			/// Returns a new wRange copied from the first 8 bytes, so setting start or end on it
			/// leaves this block unchanged. The caller owns the returned wrapper and must dispose
			/// it.
			/// </summary>
			public unsafe wFlickerSetting.wRange rangeOfHz
			{
				get
				{
					return new wFlickerSetting.wRange((FlickerSetting.Range*)this.cArray);
				}
			}

			public unsafe CorrectionMode mode
			{
				get
				{
					// Casts the stored int directly, so a value that matches no CorrectionMode
					// member comes back as an unnamed enum value instead of throwing.
					return (CorrectionMode)(*(int*)((byte*)this.cArray + 8));
				}
				set
				{
					*(int*)((byte*)this.cArray + 8) = (int)value;
				}
			}

			/// <summary>
			/// Module1.si builds the new block from cArr. The wrapper keeps its own block, and cArr
			/// stays with the caller.
			/// </summary>
			public unsafe wRangeCorrecionArray(FlickerSetting.RangeCorrecionArray* cArr)
			{
				FlickerSetting.RangeCorrecionArray* ptr = checked((FlickerSetting.RangeCorrecionArray*)Module1.@new(24U));
				bool constructed = false;
				try
				{
					if (ptr != null)
					{
						Module1.si(ptr, cArr);
						constructed = true;
					}
					else
					{
						constructed = true;
					}
				}
				catch
				{
					if (!constructed)
					{
						Module1.delete(ptr, 24U);
					}
					throw;
				}
				this.cArray = ptr;
				GC.KeepAlive(this);
			}

			public unsafe wRangeCorrecionArray()
			{
				FlickerSetting.RangeCorrecionArray* ptr = checked((FlickerSetting.RangeCorrecionArray*)Module1.@new(24U));
				bool constructed = false;
				try
				{
					if (ptr != null)
					{
						Module1.si(ptr);
						constructed = true;
					}
					else
					{
						constructed = true;
					}
				}
				catch
				{
					if (!constructed)
					{
						Module1.delete(ptr, 24U);
					}
					throw;
				}
				this.cArray = ptr;
				GC.KeepAlive(this);
			}

			private void Destroy()
			{
				this.FreeNative();
			}

			/// <summary>
			/// Module1.ub receives the address at byte offset 12, not the start of the block,
			/// before the whole 24 bytes are deleted.
			/// </summary>
			private unsafe void FreeNative()
			{
				FlickerSetting.RangeCorrecionArray* ptr = this.cArray;
				if (ptr != null)
				{
					Module1.ub((bo*)((byte*)ptr + 12));
					Module1.delete(ptr, 24U);
				}
				GC.KeepAlive(this);
			}

			[HandleProcessCorruptedStateExceptions]
			protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
			{
				if (disposing)
				{
					this.FreeNative();
				}
				else
				{
					this.FreeNative();
				}
			}

			public void Dispose()
			{
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			private unsafe FlickerSetting.RangeCorrecionArray* cArray;
		}
	}
}
namespace KClmtrBase.KClmtrWrapper
{
	/// <summary>
	/// Wraps a 136-byte block, the same size declared for the Flicker struct, and exposes BigY,
	/// Range and ErrorCode through Module1 reads.
	/// </summary>
	public class wFlicker : IDisposable
	{
		public unsafe double BigY
		{
			get
			{
				double result = Module1.sr(this.f);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe MeasurementRange Range
		{
			get
			{
				MeasurementRange result = Module1.ss(this.f);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe int ErrorCode
		{
			get
			{
				int result = Module1.ta(this.f);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// Builds its own block from flicker with Module1.tc. The source pointer stays with the
		/// caller and is never released here.
		/// </summary>
		public unsafe wFlicker(Flicker* flicker)
		{
			Flicker* ptr = checked((Flicker*)Module1.@new(136U));
			bool constructed = false;
			try
			{
				if (ptr != null)
				{
					Module1.tc(ptr, flicker);
					constructed = true;
				}
				else
				{
					constructed = true;
				}
			}
			catch
			{
				if (!constructed)
				{
					Module1.delete(ptr, 136U);
				}
				throw;
			}
			this.f = ptr;
			GC.KeepAlive(this);
		}

		public unsafe wFlicker()
		{
			Flicker* ptr = checked((Flicker*)Module1.@new(136U));
			bool constructed = false;
			try
			{
				if (ptr != null)
				{
					Module1.tc(ptr);
					constructed = true;
				}
				else
				{
					constructed = true;
				}
			}
			catch
			{
				if (!constructed)
				{
					Module1.delete(ptr, 136U);
				}
				throw;
			}
			this.f = ptr;
			GC.KeepAlive(this);
		}

		private void Destroy()
		{
			this.FreeNative();
		}

		/// <summary>
		/// Module1.aci is the same call Flicker.Destruct makes, so the block goes through that
		/// teardown before its 136 bytes are deleted.
		/// </summary>
		private unsafe void FreeNative()
		{
			Flicker* ptr = this.f;
			if (ptr != null)
			{
				Module1.aci(ptr);
				Module1.delete(ptr, 136U);
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				this.FreeNative();
			}
			else
			{
				this.FreeNative();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Owned 136-byte flicker block. It stays null only when allocation returned null.
		/// </summary>
		private unsafe Flicker* f;
	}
}
