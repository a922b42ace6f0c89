using System;
using KClmtrBase.KClmtrNative;
using KClmtrBase.KClmtrWrapper;
using Xunit;

namespace KClmtrBase.Tests
{
	public unsafe class KClmtrBaseTests
	{
		[Fact]
		public void GamutSpecFromCodeOrPrimariesReadsBackAndChanges()
		{
			double x, y, Y;
			using wGamutSpec rec709 = wGamutSpec.fromCode(GamutCode.REC709, 100.0);
			rec709.getRed(&x, &y, &Y);
			Assert.Equal((0.64, 0.33, 21.26), (x, y, Math.Round(Y, 2)));
			rec709.getGreen(&x, &y, &Y);
			Assert.Equal(71.52, Y, 2);
			rec709.getBlue(&x, &y, &Y);
			Assert.Equal(7.22, Y, 2);
			rec709.getWhite(&x, &y, &Y);
			Assert.Equal((0.3127, 0.329, 100.0), (x, y, Y));
			Assert.Equal(GamutCode.REC709, rec709.getCodeSpec());

			using wGamutSpec own = new wGamutSpec(0.708, 0.292, 0.17, 0.797, 0.131, 0.046, 0.3127, 0.329, 50.0);
			own.setBlue(0.15, 0.06);
			own.getBlue(&x, &y, &Y);
			Assert.Equal((0.15, 0.06), (x, y));
			own.setWhite(0.314, 0.351, 48.0);
			own.getWhite(&x, &y, &Y);
			Assert.Equal((0.314, 0.351, 48.0), (x, y, Y));
			Assert.Equal(GamutCode.USER_DEFINE, own.getCodeSpec());
		}

		[Fact]
		public void MeasurementReadsAColourAndEveryFormGivesItBack()
		{
			// Rec. 709 red at full drive: the published chromaticity, u'v', L*a*b* and LCh of it.
			using wGamutSpec rec709 = wGamutSpec.fromCode(GamutCode.REC709, 100.0);
			using wMeasurement red = wMeasurement.fromRGB(1, 0, 0, rec709);
			Assert.Equal((0.64, 0.33, 21.26), (Math.Round(red.CIE1931_x, 4), Math.Round(red.CIE1931_y, 4), Math.Round(red.BigY, 2)));
			Assert.Equal((0.4507, 0.5229), (Math.Round(red.CIE1974_u, 4), Math.Round(red.CIE1974_v, 4)));
			Assert.Equal((53.24, 80.09, 67.2), (Math.Round(red.Lab_L, 2), Math.Round(red.Lab_a, 2), Math.Round(red.LAB_b, 2)));
			Assert.Equal((104.55, 40.0), (Math.Round(red.LCh_C, 2), Math.Round(red.LCh_h, 1)));
			Assert.Equal((1.0, 0.0, 0.0, 0.0, 1.0, 1.0), (Math.Round(red.RGB_Red, 9), Math.Round(red.RGB_Green, 9), Math.Round(red.RGB_Blue, 9),
				Math.Round(red.hue, 9), Math.Round(red.saturation, 9), Math.Round(red.value, 9)));

			// A warm colour read in each form comes back from that form (default gamut: Rec. 709 at 100).
			using wMeasurement c = wMeasurement.fromXYZ(48.0, 42.0, 20.0);
			foreach (wMeasurement m in new[]
			{
				wMeasurement.fromxyY(c.CIE1931_x, c.CIE1931_y, c.BigY),
				wMeasurement.fromuvprimeY(c.CIE1974_u, c.CIE1974_v, c.BigY),
				wMeasurement.fromTempduvY(c.ColorTemputure_K, c.ColorTemputure_duv, c.BigY),
				wMeasurement.fromnmduvY(c.Wavelength_nm, c.Wavelength_duv, c.BigY),
				wMeasurement.fromRGB(c.RGB_Red, c.RGB_Green, c.RGB_Blue),
			})
			{
				using (m)
				{
					Assert.Equal((48.0, 42.0, 20.0), (Math.Round(m.BigX, 6), Math.Round(m.BigY, 6), Math.Round(m.BigZ, 6)));
				}
			}
		}

		[Fact]
		public void NitsAndFootLambertsConvertBothWays()
		{
			Assert.Equal(3.42626, wMeasurement.toNits(1.0), 5);
			Assert.Equal(7.0, wMeasurement.toFootLamberts(wMeasurement.toNits(7.0)), 12);
		}

		[Fact]
		public void FlickerSettingsCorrectionsResultAndMatrix()
		{
			using wFlickerSetting.wRangeCorrecionArray correction = new wFlickerSetting.wRangeCorrecionArray();
			correction.mode = (CorrectionMode)2;
			using wFlickerSetting.wRange hz = correction.rangeOfHz;
			Assert.Equal((0, 100, 101, (CorrectionMode)2), (hz.start, hz.end, hz.numbers(), correction.mode));
			wFlickerSetting settings = new wFlickerSetting { samples = 1024, corrections = new[] { correction } };
			settings.Dispose();

			Flicker raw = default;
			using wFlicker flicker = new wFlicker(&raw);
			Assert.Equal((0.0, 0), (flicker.BigY, flicker.ErrorCode));

			bp matrix = new bp { Row = 3, Column = 4 };
			using gt g = new gt(&matrix);
			Assert.Equal((3, 4), (g.Row, g.Column));
		}

		[Fact]
		public void D65HasItsPublishedColourTemperature()
		{
			using wMeasurement d65 = wMeasurement.fromxyY(0.31272, 0.32903, 100.0);
			Assert.Equal(6504.0, d65.ColorTemputure_K, 1.0);
			Assert.Equal(0.0032, d65.ColorTemputure_duv, 0.0001);
		}

		[Fact]
		public void Rec709RedHasItsDominantWavelength()
		{
			using wMeasurement red = wMeasurement.fromxyY(0.64, 0.33, 21.26);
			Assert.Equal(611.4, red.Wavelength_nm, 0.1);
		}

		[Fact]
		public void RangeSetIntoACorrectionArrayReadsBack()
		{
			FlickerSetting.RangeCorrecionArray native;
			using (wFlickerSetting.wRange range = new wFlickerSetting.wRange(20, 80))
			{
				range.getNative((FlickerSetting.Range*)&native);
			}
			using wFlickerSetting.wRangeCorrecionArray array = new wFlickerSetting.wRangeCorrecionArray(&native);
			using wFlickerSetting.wRange back = array.rangeOfHz;
			Assert.Equal((20, 80, 61), (back.start, back.end, back.numbers()));
		}
	}
}
