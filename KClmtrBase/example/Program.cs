// Builds a Rec. 709 gamut, converts a warm white given as x, y, Y through it and prints what
// comes back.
using System;
using KClmtrBase;
using KClmtrBase.KClmtrWrapper;

// The unsafe block lets the gamut getters write through the addresses of local doubles, and the
// using declarations dispose the gamut and the measurement when the block ends.
unsafe
{
	using wGamutSpec gamut = wGamutSpec.fromCode(GamutCode.REC709, 100.0);
	double x, y, Y;
	// getRed fills x, y and Y through the pointers, and the same three locals are then reused for
	// the white point.
	gamut.getRed(&x, &y, &Y);
	Console.WriteLine($"gamut {gamut.getCodeSpec()}: red x {x:F4} y {y:F4} Y {Y:F2}");
	gamut.getWhite(&x, &y, &Y);
	Console.WriteLine($"white x {x:F4} y {y:F4} Y {Y:F2}");

	using wMeasurement m = wMeasurement.fromxyY(0.4476, 0.4074, 50.0, gamut);
	// The measurement is built from the xyY values, read against this gamut, and each property
	// gives that colour in another form.
	Console.WriteLine($"XYZ {m.BigX:F3} {m.BigY:F3} {m.BigZ:F3}   u'v' {m.CIE1974_u:F4} {m.CIE1974_v:F4}");
	Console.WriteLine($"CCT {m.ColorTemputure_K:F0} K, duv {m.ColorTemputure_duv:F4}");
	Console.WriteLine($"dominant {m.Wavelength_nm:F1} nm, duv {m.Wavelength_duv:F4}");
	Console.WriteLine($"Lab {m.Lab_L:F2} {m.Lab_a:F2} {m.LAB_b:F2}   LCh C {m.LCh_C:F2} h {m.LCh_h:F1}");
	Console.WriteLine($"RGB {m.RGB_Red:F3} {m.RGB_Green:F3} {m.RGB_Blue:F3}   HSV {m.hue:F1} {m.saturation:F3} {m.value:F3}");
	// toFootLamberts turns the luminance BigY, printed here without formatting, into
	// foot-lamberts.
	Console.WriteLine($"{m.BigY} nits = {wMeasurement.toFootLamberts(m.BigY):F3} fL");
}
