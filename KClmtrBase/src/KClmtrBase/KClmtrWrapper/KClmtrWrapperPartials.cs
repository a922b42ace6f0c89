//************************************************
// The halves of the partial classes wGamutSpec and wMeasurement that the decompiled assembly lacks:
// the members KClmtrWrapper.cs calls on them.
//************************************************
using System;
using KClmtrBase.KClmtrNative;

namespace KClmtrBase.KClmtrWrapper
{
	public partial class wGamutSpec
	{
		/// <summary>
		/// The spec of a gamut code, with the white at whiteBigY.
		/// </summary>
		public static unsafe wGamutSpec fromCode(GamutCode code, double whiteBigY)
		{
			GamutSpec spec;
			Module1.GamutFromCode(&spec, code, whiteBigY);
			return new wGamutSpec(&spec);
		}

		internal unsafe GamutSpec* Native
		{
			get
			{
				return this.gs;
			}
		}

		private unsafe void FreeNative()
		{
			GamutSpec* ptr = this.gs;
			if (ptr != null)
			{
				Module1.delete(ptr, 128U);
			}
			GC.KeepAlive(this);
		}
	}

	public partial class wMeasurement
	{
		// Each conversion builds the native measurement read against the given spec, and the
		// wrapper keeps its own copy of it.
		private static unsafe wMeasurement Wrap(Measurement m, wGamutSpec gs)
		{
			GC.KeepAlive(gs);
			return new wMeasurement(&m);
		}

		public static unsafe wMeasurement fromXYZ(double X, double Y, double Z, wGamutSpec gs)
		{
			return Wrap(Module1.FromXYZ(X, Y, Z, gs.Native), gs);
		}

		public static unsafe wMeasurement fromxyY(double x, double y, double Y, wGamutSpec gs)
		{
			return Wrap(Module1.FromxyY(x, y, Y, gs.Native), gs);
		}

		public static unsafe wMeasurement fromuvprimeY(double u, double v, double Y, wGamutSpec gs)
		{
			return Wrap(Module1.FromuvprimeY(u, v, Y, gs.Native), gs);
		}

		public static unsafe wMeasurement fromTempduvY(double _temp, double _tempduv, double Y, wGamutSpec gs)
		{
			return Wrap(Module1.FromTempduvY(_temp, _tempduv, Y, gs.Native), gs);
		}

		public static unsafe wMeasurement fromnmduvY(double _nm, double _nmduv, double Y, wGamutSpec gs)
		{
			return Wrap(Module1.FromnmduvY(_nm, _nmduv, Y, gs.Native), gs);
		}

		public static unsafe wMeasurement fromRGB(double red, double green, double blue, wGamutSpec gs)
		{
			return Wrap(Module1.FromRGB(red, green, blue, gs.Native), gs);
		}
	}
}
