// Stand-in for the native half of the colorimeter SDK wrapper (KClmtrBase): the colorimetry behind
// the conversions, from the CIE 1931 standard observer and the standard CIE formulas.
using System;

namespace KClmtrBase.KClmtrNative
{
	internal static unsafe class Cie
	{
		// CIE 1931 2-degree colour-matching functions x, y, z from 380 to 780 nm in 5 nm steps.
		private static readonly double[] Cmf =
		{
			0.001368, 0.000039, 0.006450, 0.002236, 0.000064, 0.010550, // 380, 385
			0.004243, 0.000120, 0.020050, 0.007650, 0.000217, 0.036210, // 390, 395
			0.014310, 0.000396, 0.067850, 0.023190, 0.000640, 0.110200, // 400, 405
			0.043510, 0.001210, 0.207400, 0.077630, 0.002180, 0.371300, // 410, 415
			0.134380, 0.004000, 0.645600, 0.214770, 0.007300, 1.039050, // 420, 425
			0.283900, 0.011600, 1.385600, 0.328500, 0.016840, 1.622960, // 430, 435
			0.348280, 0.023000, 1.747060, 0.348060, 0.029800, 1.782600, // 440, 445
			0.336200, 0.038000, 1.772110, 0.318700, 0.048000, 1.744100, // 450, 455
			0.290800, 0.060000, 1.669200, 0.251100, 0.073900, 1.528100, // 460, 465
			0.195360, 0.090980, 1.287640, 0.142100, 0.112600, 1.041900, // 470, 475
			0.095640, 0.139020, 0.812950, 0.057950, 0.169300, 0.616200, // 480, 485
			0.032010, 0.208020, 0.465180, 0.014700, 0.258600, 0.353300, // 490, 495
			0.004900, 0.323000, 0.272000, 0.002400, 0.407300, 0.212300, // 500, 505
			0.009300, 0.503000, 0.158200, 0.029100, 0.608200, 0.111700, // 510, 515
			0.063270, 0.710000, 0.078250, 0.109600, 0.793200, 0.057250, // 520, 525
			0.165500, 0.862000, 0.042160, 0.225750, 0.914850, 0.029840, // 530, 535
			0.290400, 0.954000, 0.020300, 0.359700, 0.980300, 0.013400, // 540, 545
			0.433450, 0.994950, 0.008750, 0.512050, 1.000000, 0.005750, // 550, 555
			0.594500, 0.995000, 0.003900, 0.678400, 0.978600, 0.002750, // 560, 565
			0.762100, 0.952000, 0.002100, 0.842500, 0.915400, 0.001800, // 570, 575
			0.916300, 0.870000, 0.001650, 0.978600, 0.816300, 0.001400, // 580, 585
			1.026300, 0.757000, 0.001100, 1.056700, 0.694900, 0.001000, // 590, 595
			1.062200, 0.631000, 0.000800, 1.045600, 0.566800, 0.000600, // 600, 605
			1.002600, 0.503000, 0.000340, 0.938400, 0.441200, 0.000240, // 610, 615
			0.854450, 0.381000, 0.000190, 0.751400, 0.321000, 0.000100, // 620, 625
			0.642400, 0.265000, 0.000050, 0.541900, 0.217000, 0.000030, // 630, 635
			0.447900, 0.175000, 0.000020, 0.360800, 0.138200, 0.000010, // 640, 645
			0.283500, 0.107000, 0, 0.218700, 0.081600, 0, // 650, 655
			0.164900, 0.061000, 0, 0.121200, 0.044580, 0, // 660, 665
			0.087400, 0.032000, 0, 0.063600, 0.023200, 0, // 670, 675
			0.046770, 0.017000, 0, 0.032900, 0.011920, 0, // 680, 685
			0.022700, 0.008210, 0, 0.015840, 0.005723, 0, // 690, 695
			0.011359, 0.004102, 0, 0.008111, 0.002929, 0, // 700, 705
			0.005790, 0.002091, 0, 0.004109, 0.001484, 0, // 710, 715
			0.002899, 0.001047, 0, 0.002049, 0.000740, 0, // 720, 725
			0.001440, 0.000520, 0, 0.001000, 0.000361, 0, // 730, 735
			0.000690, 0.000249, 0, 0.000476, 0.000172, 0, // 740, 745
			0.000332, 0.000120, 0, 0.000235, 0.000085, 0, // 750, 755
			0.000166, 0.000060, 0, 0.000117, 0.000042, 0, // 760, 765
			0.000083, 0.000030, 0, 0.000059, 0.000021, 0, // 770, 775
			0.000042, 0.000015, 0 // 780
		};

		private const int First = 380, Step = 5, Count = 81;

		internal static double[] Xyz(double x, double y, double Y) => new[] { x * Y / y, Y, (1 - x - y) * Y / y };

		internal static double[] Mul(double[] m, double[] v) => new[]
		{
			m[0] * v[0] + m[1] * v[1] + m[2] * v[2],
			m[3] * v[0] + m[4] * v[1] + m[5] * v[2],
			m[6] * v[0] + m[7] * v[1] + m[8] * v[2],
		};

		private static double[] Inverse(double[] m)
		{
			double[] r =
			{
				m[4] * m[8] - m[5] * m[7], m[2] * m[7] - m[1] * m[8], m[1] * m[5] - m[2] * m[4],
				m[5] * m[6] - m[3] * m[8], m[0] * m[8] - m[2] * m[6], m[2] * m[3] - m[0] * m[5],
				m[3] * m[7] - m[4] * m[6], m[1] * m[6] - m[0] * m[7], m[0] * m[4] - m[1] * m[3],
			};
			double det = m[0] * r[0] + m[1] * r[3] + m[2] * r[6];
			for (int i = 0; i < 9; i++)
			{
				r[i] /= det;
			}
			return r;
		}

		// RGB to XYZ (row-major): the primaries' XYZ as columns, each scaled so that RGB 1, 1, 1 is
		// the white at its Y.
		internal static double[] RgbToXyz(GamutSpec* g)
		{
			double* p = g->P;
			double[] m = new double[9];
			for (int c = 0; c < 3; c++)
			{
				double[] xyz = Xyz(p[2 * c], p[2 * c + 1], 1);
				m[c] = xyz[0];
				m[3 + c] = xyz[1];
				m[6 + c] = xyz[2];
			}
			double[] s = Mul(Inverse(m), Xyz(p[6], p[7], p[8]));
			for (int i = 0; i < 9; i++)
			{
				m[i] *= s[i % 3];
			}
			return m;
		}

		internal static double[] Rgb(Measurement* m) => Mul(Inverse(RgbToXyz(&m->Gamut)), new[] { m->X, m->Y, m->Z });

		// CIE 1976 L*a*b* against the gamut's white at its Y.
		internal static double[] Lab(Measurement* m)
		{
			double* p = m->Gamut.P;
			double[] w = Xyz(p[6], p[7], p[8]);
			double fx = F(m->X / w[0]), fy = F(m->Y / w[1]), fz = F(m->Z / w[2]);
			return new[] { 116 * fy - 16, 500 * (fx - fy), 200 * (fy - fz) };
		}

		private static double F(double t) => t > 216.0 / 24389 ? Math.Cbrt(t) : (24389.0 / 27 * t + 16) / 116;

		// Hue (degrees), saturation and value of the RGB values (hexcone model).
		internal static double[] Hsv(Measurement* m)
		{
			double[] c = Rgb(m);
			double max = Math.Max(c[0], Math.Max(c[1], c[2])), d = max - Math.Min(c[0], Math.Min(c[1], c[2]));
			double h = d == 0 ? 0 : max == c[0] ? (c[1] - c[2]) / d : max == c[1] ? 2 + (c[2] - c[0]) / d : 4 + (c[0] - c[1]) / d;
			return new[] { (h * 60 + 360) % 360, max == 0 ? 0 : d / max, max };
		}

		// CIE 1960 u, v of a Planckian radiator (Planck's law with c2 = 1.4388e-2 m K).
		private static void Planck(double T, out double u, out double v)
		{
			double X = 0, Y = 0, Z = 0;
			for (int i = 0; i < Count; i++)
			{
				double l = (First + Step * i) * 1e-9, e = 1 / (l * l * l * l * l * (Math.Exp(1.4388e-2 / (l * T)) - 1));
				X += e * Cmf[3 * i];
				Y += e * Cmf[3 * i + 1];
				Z += e * Cmf[3 * i + 2];
			}
			u = 4 * X / (X + 15 * Y + 3 * Z);
			v = 6 * Y / (X + 15 * Y + 3 * Z);
		}

		// Correlated colour temperature: the Planckian point nearest in CIE 1960 uv, searched over
		// 10 to 1000 mired (100000 K to 1000 K). Duv is the distance, positive above the locus.
		internal static double Cct(Measurement* m, out double duv)
		{
			double d = m->X + 15 * m->Y + 3 * m->Z, u = 4 * m->X / d, v = 6 * m->Y / d;
			Func<double, double> dist = mired =>
			{
				Planck(1e6 / mired, out double pu, out double pv);
				return Math.Sqrt((pu - u) * (pu - u) + (pv - v) * (pv - v));
			};
			double best = 10, bestDist = dist(10);
			for (double mired = 11; mired <= 1000; mired++)
			{
				double dm = dist(mired);
				if (dm < bestDist)
				{
					best = mired;
					bestDist = dm;
				}
			}
			double lo = Math.Max(best - 1, 10), hi = Math.Min(best + 1, 1000);
			while (hi - lo > 1e-9)
			{
				double a = lo + (hi - lo) / 3, b = hi - (hi - lo) / 3;
				if (dist(a) < dist(b))
				{
					hi = b;
				}
				else
				{
					lo = a;
				}
			}
			double T = 2e6 / (lo + hi);
			Planck(T, out _, out double lv);
			duv = Math.Sign(v - lv) * dist(1e6 / T);
			return T;
		}

		// The inverse: the Planckian point at temp, moved duv along the locus normal that points up.
		internal static void UvFromTempDuv(double temp, double duv, out double u, out double v)
		{
			Planck(temp, out u, out v);
			Planck(1e6 / (1e6 / temp - 0.01), out double u0, out double v0);
			Planck(1e6 / (1e6 / temp + 0.01), out double u1, out double v1);
			double du = u1 - u0, dv = v1 - v0, n = Math.Sqrt(du * du + dv * dv);
			u -= duv * dv / n;
			v += duv * du / n;
		}

		// Chromaticity x, y of the spectral locus at table step k, straight between the rows.
		private static void Locus(double k, out double x, out double y)
		{
			int i = Math.Min((int)k, Count - 2);
			Row(i, out double ax, out double ay);
			Row(i + 1, out double bx, out double by);
			x = ax + (k - i) * (bx - ax);
			y = ay + (k - i) * (by - ay);
		}

		private static void Row(int i, out double x, out double y)
		{
			double s = Cmf[3 * i] + Cmf[3 * i + 1] + Cmf[3 * i + 2];
			x = Cmf[3 * i] / s;
			y = Cmf[3 * i + 1] / s;
		}

		private static void UvPrime(double x, double y, out double u, out double v)
		{
			u = 4 * x / (-2 * x + 12 * y + 3);
			v = 9 * y / (-2 * x + 12 * y + 3);
		}

		// Dominant wavelength: where the ray from the gamut's white through the colour meets the
		// spectral locus. A ray that meets the purple line gives the complementary wavelength,
		// negative. duv is the u'v' distance from the white to the colour.
		internal static double Dominant(Measurement* m, out double duv)
		{
			double* p = m->Gamut.P;
			double s = m->X + m->Y + m->Z, x = m->X / s, y = m->Y / s;
			UvPrime(p[6], p[7], out double wu, out double wv);
			UvPrime(x, y, out double u, out double v);
			duv = Math.Sqrt((u - wu) * (u - wu) + (v - wv) * (v - wv));
			double nm = Hit(p[6], p[7], x - p[6], y - p[7]);
			return double.IsNaN(nm) ? -Hit(p[6], p[7], p[6] - x, p[7] - y) : nm;
		}

		// The wavelength where the ray from (wx, wy) along (dx, dy) crosses the locus, or NaN.
		private static double Hit(double wx, double wy, double dx, double dy)
		{
			for (int i = 0; i < Count - 1; i++)
			{
				Row(i, out double ax, out double ay);
				Row(i + 1, out double bx, out double by);
				double ex = bx - ax, ey = by - ay, den = dx * ey - dy * ex;
				double t = ((ax - wx) * ey - (ay - wy) * ex) / den, s = ((ax - wx) * dy - (ay - wy) * dx) / den;
				if (t > 0 && s >= 0 && s <= 1)
				{
					return First + Step * (i + s);
				}
			}
			return double.NaN;
		}

		// The inverse: the white moved duv in u'v' towards the locus at nm (away from it when nm is
		// negative). Lines stay straight between xy and u'v', so this is the same ray.
		internal static void UvPrimeFromNmDuv(GamutSpec* g, double nm, double duv, out double u, out double v)
		{
			Locus((Math.Abs(nm) - First) / Step, out double x, out double y);
			UvPrime(g->P[6], g->P[7], out double wu, out double wv);
			UvPrime(x, y, out double lu, out double lv);
			double n = Math.Sign(nm) * Math.Sqrt((lu - wu) * (lu - wu) + (lv - wv) * (lv - wv));
			u = wu + duv * (lu - wu) / n;
			v = wv + duv * (lv - wv) / n;
		}
	}
}
