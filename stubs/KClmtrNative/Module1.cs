// Stand-in for the native half of the colorimeter SDK wrapper (KClmtrBase): the global class Module1
// through which every wrapper member reaches native code. It holds only the members the wrapper
// calls. The obfuscated names are the ones the wrapper uses; the From* and GamutFromCode entry points
// serve the wrapper's own missing halves, whose native names are not known. The colour maths is in
// Cie.cs.
using System;
using System.Runtime.InteropServices;
using KClmtrBase;
using KClmtrBase.KClmtrNative;
using std;

internal static unsafe class Module1
{
	// operator new and sized operator delete
	internal static void* @new(uint size) => NativeMemory.Alloc(size);
	internal static void delete(void* p, uint size) => NativeMemory.Free(p);

	// Primaries and white (x, y) of each GamutCode in enum order: NTSC 1953 with illuminant C;
	// EBU, Rec. 709, Rec. 2020 and SMPTE-C with D65; DCI-P3 with the DCI white.
	private static readonly double[][] Gamuts =
	{
		new[] { 0.67, 0.33, 0.21, 0.71, 0.14, 0.08, 0.3101, 0.3162 },
		new[] { 0.64, 0.33, 0.29, 0.60, 0.15, 0.06, 0.3127, 0.3290 },
		new[] { 0.64, 0.33, 0.30, 0.60, 0.15, 0.06, 0.3127, 0.3290 },
		new[] { 0.708, 0.292, 0.170, 0.797, 0.131, 0.046, 0.3127, 0.3290 },
		new[] { 0.630, 0.340, 0.310, 0.595, 0.155, 0.070, 0.3127, 0.3290 },
		new[] { 0.680, 0.320, 0.265, 0.690, 0.150, 0.060, 0.314, 0.351 },
	};

	// A spec with no code of its own (USER_DEFINE) starts from the default gamut's values.
	internal static void GamutFromCode(GamutSpec* t, GamutCode code, double whiteY)
	{
		double[] g = Gamuts[(int)code < Gamuts.Length ? (int)code : (int)GamutCode.defaultGamut];
		za(t, g[0], g[1], g[2], g[3], g[4], g[5], g[6], g[7], whiteY);
		t->Code = code;
	}

	internal static GamutSpec* za(GamutSpec* t, double rx, double ry, double gx, double gy, double bx, double by, double wx, double wy, double wY)
	{
		double* p = t->P;
		p[0] = rx; p[1] = ry; p[2] = gx; p[3] = gy; p[4] = bx; p[5] = by; p[6] = wx; p[7] = wy; p[8] = wY;
		t->Code = GamutCode.USER_DEFINE;
		return t;
	}

	internal static GamutSpec* za(GamutSpec* t, GamutSpec* o) => Copy(t, *o);

	internal static GamutSpec* za(GamutSpec* t)
	{
		GamutFromCode(t, GamutCode.defaultGamut, 100.0);
		return t;
	}

	internal static GamutCode ze(GamutSpec* g) => g->Code;
	internal static void zf(GamutSpec* g, double x, double y) => SetXy(g, 0, x, y);
	internal static void zg(GamutSpec* g, double x, double y) => SetXy(g, 2, x, y);
	internal static void zh(GamutSpec* g, double x, double y) => SetXy(g, 4, x, y);

	internal static void zi(GamutSpec* g, double x, double y, double Y)
	{
		SetXy(g, 6, x, y);
		g->P[8] = Y;
	}

	internal static void zj(GamutSpec* g, double* x, double* y, double* Y)
	{
		*x = g->P[6];
		*y = g->P[7];
		*Y = g->P[8];
	}

	internal static void zk(GamutSpec* g, double* x, double* y, double* Y) => GetPrimary(g, 0, x, y, Y);
	internal static void zl(GamutSpec* g, double* x, double* y, double* Y) => GetPrimary(g, 1, x, y, Y);
	internal static void zm(GamutSpec* g, double* x, double* y, double* Y) => GetPrimary(g, 2, x, y, Y);

	// A changed primary or white makes the spec a user-defined one.
	private static void SetXy(GamutSpec* g, int i, double x, double y)
	{
		g->P[i] = x;
		g->P[i + 1] = y;
		g->Code = GamutCode.USER_DEFINE;
	}

	// A primary's Y is its share of the white: its entry in the Y row of the RGB to XYZ matrix.
	private static void GetPrimary(GamutSpec* g, int i, double* x, double* y, double* Y)
	{
		*x = g->P[2 * i];
		*y = g->P[2 * i + 1];
		*Y = Cie.RgbToXyz(g)[3 + i];
	}

	// Copy constructors are plain copies: no block holds a pointer (the native layout is 32-bit and
	// leaves no room for one), so the destructors have nothing to release.
	private static T* Copy<T>(T* t, T o) where T : unmanaged
	{
		*t = o;
		return t;
	}

	internal static bp* tg(bp* t, bp* o) => Copy(t, *o);
	internal static void tw(bp* p) { }
	internal static FlickerSetting* sk(FlickerSetting* t, FlickerSetting* o) => Copy(t, *o);
	internal static FlickerSetting* sk(FlickerSetting* t) => Copy(t, default(FlickerSetting));
	internal static void sl(FlickerSetting* p) { }
	internal static FlickerSetting.RangeCorrecionArray* si(FlickerSetting.RangeCorrecionArray* t, FlickerSetting.RangeCorrecionArray* o) => Copy(t, *o);
	internal static void ub(bo* p) { }
	internal static void ri(ao* p) { }
	internal static Flicker* tc(Flicker* t, Flicker* o) => Copy(t, *o);
	internal static Flicker* tc(Flicker* t) => Copy(t, default(Flicker));
	internal static void aci(Flicker* p) { }
	internal static void __ExceptionPtrCopy(exception_ptr* t, exception_ptr* o) => Copy(t, *o);
	internal static void __ExceptionPtrDestroy(exception_ptr* p) { }

	// A new correction's range is the one wRange() gives, 0 to 100.
	internal static FlickerSetting.RangeCorrecionArray* si(FlickerSetting.RangeCorrecionArray* t)
	{
		*t = default;
		t->range.end = 100;
		return t;
	}

	// Flicker holds Y as a double at byte 0, the range at byte 8 and the error bits at byte 12.
	internal static double sr(Flicker* f) => *(double*)f;
	internal static MeasurementRange ss(Flicker* f) => *(MeasurementRange*)((byte*)f + 8);
	internal static int ta(Flicker* f) => *(int*)((byte*)f + 12);

	// Measurement: constructors, the scalar deleting destructor, and the conversions into it. A
	// converted colour is one reading: raw, minimum and maximum equal the value.
	internal static Measurement* abw(Measurement* t, Measurement* o) => Copy(t, *o);

	internal static Measurement* abw(Measurement* t)
	{
		*t = default;
		za(&t->Gamut);
		return t;
	}

	internal static void apm(Measurement* m, uint flags)
	{
		if ((flags & 1U) != 0)
		{
			NativeMemory.Free(m);
		}
	}

	internal static Measurement FromXYZ(double X, double Y, double Z, GamutSpec* g)
	{
		Measurement m = default;
		m.X = m.RawX = m.MinX = m.MaxX = X;
		m.Y = m.RawY = m.MinY = m.MaxY = Y;
		m.Z = m.RawZ = m.MinZ = m.MaxZ = Z;
		m.Gamut = *g;
		m.Averaging = 1;
		return m;
	}

	internal static Measurement FromxyY(double x, double y, double Y, GamutSpec* g) => FromXYZ(x * Y / y, Y, (1 - x - y) * Y / y, g);

	internal static Measurement FromuvprimeY(double u, double v, double Y, GamutSpec* g)
	{
		double d = 6 * u - 16 * v + 12;
		return FromxyY(9 * u / d, 4 * v / d, Y, g);
	}

	internal static Measurement FromTempduvY(double temp, double duv, double Y, GamutSpec* g)
	{
		Cie.UvFromTempDuv(temp, duv, out double u, out double v);
		return FromuvprimeY(u, 1.5 * v, Y, g);
	}

	internal static Measurement FromnmduvY(double nm, double duv, double Y, GamutSpec* g)
	{
		Cie.UvPrimeFromNmDuv(g, nm, duv, out double u, out double v);
		return FromuvprimeY(u, v, Y, g);
	}

	internal static Measurement FromRGB(double red, double green, double blue, GamutSpec* g)
	{
		double[] xyz = Cie.Mul(Cie.RgbToXyz(g), new[] { red, green, blue });
		return FromXYZ(xyz[0], xyz[1], xyz[2], g);
	}

	// Measurement getters
	internal static double aal(Measurement* m) => m->X / (m->X + m->Y + m->Z);
	internal static double aam(Measurement* m) => m->Y / (m->X + m->Y + m->Z);
	internal static double aan(Measurement* m) => m->X;
	internal static double aao(Measurement* m) => m->Y;
	internal static double aap(Measurement* m) => m->Z;
	internal static double aaq(Measurement* m) => m->RawX;
	internal static double aar(Measurement* m) => m->RawY;
	internal static double aas(Measurement* m) => m->RawZ;
	internal static double aat(Measurement* m) => Cie.Rgb(m)[0];
	internal static double aau(Measurement* m) => Cie.Rgb(m)[1];
	internal static double aav(Measurement* m) => Cie.Rgb(m)[2];

	// CIE 1976 u', v' (the scale fromuvprimeY takes)
	internal static double aaw(Measurement* m) => 4 * m->X / (m->X + 15 * m->Y + 3 * m->Z);
	internal static double aax(Measurement* m) => 9 * m->Y / (m->X + 15 * m->Y + 3 * m->Z);
	internal static double aay(Measurement* m) => Cie.Dominant(m, out _);

	internal static double aaz(Measurement* m)
	{
		Cie.Dominant(m, out double duv);
		return duv;
	}

	internal static double aba(Measurement* m) => Cie.Lab(m)[0];
	internal static double abb(Measurement* m) => Cie.Lab(m)[1];
	internal static double abc(Measurement* m) => Cie.Lab(m)[2];

	internal static double abe(Measurement* m)
	{
		double[] lab = Cie.Lab(m);
		return Math.Sqrt(lab[1] * lab[1] + lab[2] * lab[2]);
	}

	internal static double abf(Measurement* m)
	{
		double[] lab = Cie.Lab(m);
		return (Math.Atan2(lab[2], lab[1]) * 180 / Math.PI + 360) % 360;
	}

	internal static double abg(Measurement* m) => Cie.Hsv(m)[0];
	internal static double abh(Measurement* m) => Cie.Hsv(m)[1];
	internal static double abi(Measurement* m) => Cie.Hsv(m)[2];
	internal static MeasurementRange abj(Measurement* m) => m->RedRange;
	internal static MeasurementRange abk(Measurement* m) => m->GreenRange;
	internal static MeasurementRange abl(Measurement* m) => m->BlueRange;
	internal static double abm(Measurement* m) => Cie.Cct(m, out _);

	internal static double abn(Measurement* m)
	{
		Cie.Cct(m, out double duv);
		return duv;
	}

	internal static int abo(Measurement* m) => m->Error;
	internal static int abp(Measurement* m) => m->Averaging;
	internal static double abq(Measurement* m) => m->MinX;
	internal static double abr(Measurement* m) => m->MaxX;
	internal static double abs(Measurement* m) => m->MinY;
	internal static double abt(Measurement* m) => m->MaxY;
	internal static double abu(Measurement* m) => m->MinZ;
	internal static double abv(Measurement* m) => m->MaxZ;

	// Foot-lamberts and nits: 1 fL = 1/pi cd/ft2, and 1 ft = 0.3048 m.
	internal static double aaj(double fL) => fL / (Math.PI * 0.3048 * 0.3048);
	internal static double aak(double nits) => nits * Math.PI * 0.3048 * 0.3048;
}
