/*
 * Builds a two-page calibration report from one CalibrationResult and can save both pages as PNG
 * images. The constructor first fills the target and measured header text and the primary and
 * white coordinates. It then draws the xy gamut chart and takes one branch by the target's EOTF:
 * DICOM gets a JND table and JND curve, PQ and HLG get an absolute-luminance curve, and any other
 * EOTF gets a normalized gamma curve. Every branch then adds grayscale tracking, uniformity and a
 * summary. The table builders fill deltaEList, which UpdateSummary reduces to a pass/fail
 * sentence, so the table step must run before the summary. The drawing methods place shapes on
 * named canvases, mostly in a 140-unit square with the vertical axis flipped.
 */
using ZenviVel;
using ZenviVel.CalibrationTarget;
using ZenviVel.DataType;
using ZenviVel.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace ZenviVel.Report
{
    /// <summary>
    /// ReportPage.xaml 的互動邏輯
    /// </summary>
    public partial class ReportPage : Page
    {
        /// <summary>
        /// CIE xy chromaticity primaries of four reference gamuts. Only UpdateSummary reads them,
        /// to compute the software-calibration coverage figures. DrawGamutChart and InitailData
        /// repeat the same coordinates as literals, so a change here must be matched in those
        /// places.
        /// </summary>
        private static readonly Point sRGBRed = new Point(0.64, 0.33);
        private static readonly Point sRGBGreen = new Point(0.3, 0.6);
        private static readonly Point sRGBBlue = new Point(0.15, 0.06);
        private static readonly Point AdobeRGBRed = new Point(0.64, 0.33);
        private static readonly Point AdobeRGBGreen = new Point(0.21, 0.71);
        private static readonly Point AdobeRGBBlue = new Point(0.15, 0.06);
        private static readonly Point DCIP3Red = new Point(0.68, 0.32);
        private static readonly Point DCIP3Green = new Point(0.265, 0.69);
        private static readonly Point DCIP3Blue = new Point(0.15, 0.06);
        private static readonly Point BT2020Red = new Point(0.708, 0.292);
        private static readonly Point BT2020Green = new Point(0.17, 0.797);
        private static readonly Point BT2020Blue = new Point(0.131, 0.046);
        /// <summary>
        /// Source of every value shown. The constructor stores it before any other step, and it
        /// becomes the page's DataContext at the end.
        /// </summary>
        private CalibrationResult mCalibrationResult;
        /// <summary>
        /// Orange stroke for target outlines: the hardware target triangle and the dashed Adobe RGB
        /// outline. mMeasuredBrush strokes the measured triangle.
        /// </summary>
        private SolidColorBrush mTargetBrush;
        private SolidColorBrush mMeasuredBrush;

        /// <summary>
        /// Target primaries in xy, set by InitailData from the custom gamut or the chosen standard,
        /// and left at (0, 0) for a native target. DrawGamutChart and the coverage figure read
        /// them, so InitailData must run first.
        /// </summary>
        private Point TargetRed;
        private Point TargetGreen;
        private Point TargetBlue;
        private Point TargetWhite;

        /// <summary>
        /// Measured xy of the red, green, blue and white patches, taken from GamutVerifyData
        /// entries 0 to 3 in that order.
        /// </summary>
        private Point MeasureRed;
        private Point MeasureGreen;
        private Point MeasureBlue;
        private Point MeasureWhite;

        /// <summary>
        /// Per-row error values gathered by UpdateColorDifference (ΔE) or by UpdateDICOMJNDData
        /// (JND error in percent), each of which clears it first. UpdateSummary takes their average
        /// or maximum.
        /// </summary>
        private List<double> deltaEList;

        public ReportPage(CalibrationResult result)
        {
            InitializeComponent();
            mCalibrationResult = result;
            mTargetBrush = new SolidColorBrush(Color.FromRgb(255, 158, 0));
            mMeasuredBrush = new SolidColorBrush(Colors.Red);
            deltaEList = new List<double>();
            // InitailData must come before DrawGamutChart because it sets the Measure and Target
            // points the chart plots. Until then those points are (0, 0).
            InitailData();

            DrawGamutChart();
            // Every branch ends with UpdateSummary, because the summary reads deltaEList. PQ and
            // HLG share one path with an absolute-luminance curve, while every other non-DICOM
            // EOTF falls to the normalized gamma curve.
            switch (mCalibrationResult.ColorTarget.EOTF)
            {
                // For DICOM the JND table replaces the ΔE table and fills deltaEList with percent
                // errors, which UpdateSummary then compares against 10 and 20.
                case EOTF.DICOM:
                    UpdateDICOMJNDData();

                    DrawGrayscaleTracking();
                    UpdateUniformityData();
                    DrawDICOMCurve();
                    UpdateSummary();
                    break;
                case EOTF.PQ:
                case EOTF.HLG:
                    DrawEOTFCurve();

                    DrawGrayscaleTracking();
                    UpdateUniformityData();
                    UpdateColorDifference();
                    UpdateSummary();
                    break;
                default:
                    DrawGammaCurve();

                    DrawGrayscaleTracking();
                    UpdateUniformityData();
                    UpdateColorDifference();
                    UpdateSummary();
                    break;
            }

            // Set last, so any XAML bindings on the page resolve against the result after all
            // code-set text is in place.
            DataContext = mCalibrationResult;
        }

        /// <summary>
        /// Writes the target and measured header values and the gamut coverage figure, and sets the
        /// Target and Measure points that the drawing methods use. GamutVerifyData must hold at
        /// least four entries: red, green, blue and white, in that order. The minimum-brightness
        /// line also needs a first entry in DICOMVerifyData or in GammaVerifyData, depending on the
        /// EOTF.
        /// </summary>
        private void InitailData()
        {
            // Set only by the default case of the gamut switch. It replaces the target primaries
            // and the coverage with "-", which would otherwise be computed against a triangle
            // collapsed at (0, 0).
            bool bIsNativeGamut = false;

            // A customized gamut takes precedence over TargetGamut, whatever TargetGamut holds.
            if (mCalibrationResult.ColorTarget.IsCustomizedGamut)
            {
                TextBlock_TargetGamut.Text = "Manual";
                TargetRed = mCalibrationResult.ColorTarget.CustomizedRed;
                TargetGreen = mCalibrationResult.ColorTarget.CustomizedGreen;
                TargetBlue = mCalibrationResult.ColorTarget.CustomizedBlue;
            }
            else
            {
                switch (mCalibrationResult.ColorTarget.TargetGamut)
                {
                    case Gamut.Adobe_RGB:
                        TextBlock_TargetGamut.Text = "Adobe RGB";
                        TargetRed = new Point(0.64, 0.33);
                        TargetGreen = new Point(0.21, 0.71);
                        TargetBlue = new Point(0.15, 0.06);

                        break;
                    case Gamut.DCI_P3:
                        TextBlock_TargetGamut.Text = "DCI-P3";
                        TargetRed = new Point(0.68, 0.32);
                        TargetGreen = new Point(0.265, 0.69);
                        TargetBlue = new Point(0.15, 0.06);
                        break;
                    case Gamut.BT_2020:
                        TextBlock_TargetGamut.Text = "BT.2020";
                        TargetRed = new Point(0.708, 0.292);
                        TargetGreen = new Point(0.17, 0.797);
                        TargetBlue = new Point(0.131, 0.046);
                        break;
                    // sRGB and Rec. 709 share primaries, so both map to one label and one
                    // triangle.
                    case Gamut.sRGB:
                    case Gamut.Rec_709:
                        TextBlock_TargetGamut.Text = "sRGB/BT. 709";
                        TargetRed = new Point(0.64, 0.33);
                        TargetGreen = new Point(0.3, 0.6);
                        TargetBlue = new Point(0.15, 0.06);
                        break;
                    case Gamut.EBU:
                        TextBlock_TargetGamut.Text = "EBU";
                        TargetRed = new Point(0.64, 0.33);
                        TargetGreen = new Point(0.29, 0.6);
                        TargetBlue = new Point(0.15, 0.06);
                        break;
                    case Gamut.SMPTE_C:
                        TextBlock_TargetGamut.Text = "SMPTE-C";
                        TargetRed = new Point(0.630, 0.340);
                        TargetGreen = new Point(0.310, 0.595);
                        TargetBlue = new Point(0.155, 0.070);
                        break;
                    // Any other Gamut value has no triangle. Its points stay at (0, 0), and the
                    // flag switches the later text to "-".
                    default:
                        TextBlock_TargetGamut.Text = "Native";
                        TargetRed = new Point(0, 0);
                        TargetGreen = new Point(0, 0);
                        TargetBlue = new Point(0, 0);
                        bIsNativeGamut = true;
                        break;
                }
            }
            // Index 3 of GamutVerifyData is the measured white. A WhitePointType outside the three
            // cases leaves both colour-temperature texts as they were.
            switch (mCalibrationResult.ColorTarget.WhitePointType)
            {
                case WhitePointTargetType.StanardValue:
                    // The indexer throws KeyNotFoundException if WhiteStandard has no entry in the
                    // dictionary. Example: a standard named D65 at (0.3127, 0.3290) shows as
                    // "D65(0.3127, 0.3290)".
                    WhitePointStandard whitePointStandard = WhitePointStandard.WhitePointStandardDict[mCalibrationResult.ColorTarget.WhiteStandard];
                    TextBlock_TargetColorTemperature.Text = $"{whitePointStandard.StandardName}({whitePointStandard.ColorCoordinate.X.ToString("F4")}, {whitePointStandard.ColorCoordinate.Y.ToString("F4")})";
                    TextBlock_ResultColorTemperature.Text = $"({mCalibrationResult.GamutVerifyData[3].MeasureData.x.ToString("F4")}, {mCalibrationResult.GamutVerifyData[3].MeasureData.y.ToString("F4")})";
                    break;
                case WhitePointTargetType.ColorCoordinate:
                    TextBlock_TargetColorTemperature.Text = $"({mCalibrationResult.ColorTarget.CustomizedColorTarget.X.ToString("F4")}, {mCalibrationResult.ColorTarget.CustomizedColorTarget.Y.ToString("F4")})";
                    TextBlock_ResultColorTemperature.Text = $"({mCalibrationResult.GamutVerifyData[3].MeasureData.x.ToString("F4")}, {mCalibrationResult.GamutVerifyData[3].MeasureData.y.ToString("F4")})";
                    break;
                // Temperature targets are compared in kelvin. CT.Value throws
                // InvalidOperationException if the white measurement has no CT, and F0 rounds it,
                // so 6498.6 shows as "6499K".
                case WhitePointTargetType.ColorTemperature:
                    TextBlock_TargetColorTemperature.Text = $"{mCalibrationResult.ColorTarget.ColorTemperature}K";
                    TextBlock_ResultColorTemperature.Text = $"{((double)mCalibrationResult.GamutVerifyData[3].MeasureData.CT.Value).ToString("F0")}K";
                    break;
            }
            // Target primaries show two decimals, while the measured primaries below show four.
            if (!bIsNativeGamut)
            {
                TextBlock_TargetRed.Text = $"({TargetRed.X.ToString("F2")}, {TargetRed.Y.ToString("F2")})";
                TextBlock_TargetGreen.Text = $"({TargetGreen.X.ToString("F2")}, {TargetGreen.Y.ToString("F2")})";
                TextBlock_TargetBlue.Text = $"({TargetBlue.X.ToString("F2")}, {TargetBlue.Y.ToString("F2")})";
            }
            else
            {
                TextBlock_TargetGamutArea.Text = "-";
                TextBlock_TargetRed.Text = "-";
                TextBlock_TargetGreen.Text = "-";
                TextBlock_TargetBlue.Text = "-";
            }

            // A brightness below zero means the maximum target. Exactly zero writes nothing, which
            // leaves the text as set in XAML.
            if (mCalibrationResult.ColorTarget.Brightness < 0)
            {
                TextBlock_TargetBrightness.Text = "Max";
            }
            else if (mCalibrationResult.ColorTarget.Brightness != 0)
            {
                // ModifyBrightness is cast to int, which truncates: a target of 120 with 118.7
                // shows as "120(118) cd/㎡".
                if (mCalibrationResult.ModifyBrightness != null)
                {
                    int modifyBrightness = (int)mCalibrationResult.ModifyBrightness;
                    this.TextBlock_TargetBrightness.Text = $"{mCalibrationResult.ColorTarget.Brightness}({modifyBrightness}) cd/㎡";
                }
                else
                {
                    this.TextBlock_TargetBrightness.Text = $"{mCalibrationResult.ColorTarget.Brightness} cd/㎡";
                }
            }

            // These points feed DrawGamutChart and the coverage calls. They use the lowercase x
            // and y of MeasureData, while capital Y is luminance and is used for brightness below.
            this.MeasureRed = new Point(mCalibrationResult.GamutVerifyData[0].MeasureData.x, mCalibrationResult.GamutVerifyData[0].MeasureData.y);
            this.MeasureGreen = new Point(mCalibrationResult.GamutVerifyData[1].MeasureData.x, mCalibrationResult.GamutVerifyData[1].MeasureData.y);
            this.MeasureBlue = new Point(mCalibrationResult.GamutVerifyData[2].MeasureData.x, mCalibrationResult.GamutVerifyData[2].MeasureData.y);
            this.MeasureWhite = new Point(mCalibrationResult.GamutVerifyData[3].MeasureData.x, mCalibrationResult.GamutVerifyData[3].MeasureData.y);

            TextBlock_ResultRed.Text = $"({MeasureRed.X.ToString("F4")}, {MeasureRed.Y.ToString("F4")})";
            TextBlock_ResultGreen.Text = $"({MeasureGreen.X.ToString("F4")}, {MeasureGreen.Y.ToString("F4")})";
            TextBlock_ResultBlue.Text = $"({MeasureBlue.X.ToString("F4")}, {MeasureBlue.Y.ToString("F4")})";
            // Measured peak brightness is the luminance of the white patch, not of the last gamma
            // step.
            TextBlock_ResultBrightness.Text = $"{mCalibrationResult.GamutVerifyData[3].MeasureData.Y.ToString("F2")} cd/㎡";
            // Minimum brightness comes from the first DICOM step for DICOM and from the first
            // gamma step otherwise. Only DICOM writes a target minimum here.
            switch (this.mCalibrationResult.ColorTarget.EOTF)
            {
                case EOTF.DICOM:
                    // A Limited minimum shows just "Min"; any other type shows the numeric target.
                    if (mCalibrationResult.ColorTarget.MinBrightnessType == BrightnessType.Limited)
                    {
                        TextBlock_TargetMinBrightness.Text = "Min";
                    }
                    else
                    {
                        TextBlock_TargetMinBrightness.Text = $"{mCalibrationResult.ColorTarget.MinBrightness} cd/㎡";
                    }
                    TextBlock_ResultMinBrightness.Text = $"{mCalibrationResult.DICOMVerifyData[0].MeasureData.Y.ToString("F2")} cd/㎡";
                    break;
                default:
                    TextBlock_ResultMinBrightness.Text = $"{mCalibrationResult.GammaVerifyData[0].MeasureData.Y.ToString("F2")} cd/㎡";
                    break;
            }
            // GetAreaCoverage receives the target triangle first and the measured triangle second,
            // and its result is shown as a percentage with two decimals. For software calibration,
            // UpdateSummary later hides this row and shows coverage against four fixed standards
            // instead.
            if (!bIsNativeGamut)
            {
                double measuredGamutPercentage = GamutCoverage.GetAreaCoverage(TargetRed, TargetGreen, TargetBlue, MeasureRed, MeasureGreen, MeasureBlue);

                TextBlock_ResultGamutArea.Text = $"{measuredGamutPercentage.ToString("F2")}%";
            }
            else
            {
                TextBlock_ResultGamutArea.Text = "-";
            }

            // Each identity value is written to two controls: the unsuffixed one and the one
            // ending in 2.
            TextBlock_CreateDate.Text = mCalibrationResult.CreateDateString;
            TextBlock_CreateDate2.Text = mCalibrationResult.CreateDateString;
            TextBlock_Calibrator.Text = mCalibrationResult.Calibrator;
            TextBlock_Calibrator2.Text = mCalibrationResult.Calibrator;
            TextBlock_ModelName.Text = mCalibrationResult.ModelName;
            TextBlock_ModelName2.Text = mCalibrationResult.ModelName;
            TextBlock_SerialNumber.Text = mCalibrationResult.SerialNumber;
            TextBlock_SerialNumber2.Text = mCalibrationResult.SerialNumber;
            TextBlock_TargetName.Text = mCalibrationResult.TargetName;
            TextBlock_TargetSummary.Text = mCalibrationResult.TargetSummaryString;
        }

        /// <summary>
        /// Fills the contrast ratio, the pass/fail sentence and the EOTF text. For software
        /// calibration it also swaps the gamut rows for coverage against four standards. It reads
        /// deltaEList, so the table method of the active branch must already have run.
        /// GammaVerifyData must be non-empty in every branch, DICOM included.
        /// </summary>
        private void UpdateSummary()
        {
            double minGray = mCalibrationResult.GammaVerifyData[0].MeasureData.Y;
            double whiteLevel = mCalibrationResult.GammaVerifyData[(mCalibrationResult.GammaVerifyData.Count - 1)].MeasureData.Y;

            // Contrast is the last gamma luminance over the first. Example: 250 / 0.25 gives 1000,
            // shown as "1000:1". A zero black level makes the ratio infinite, which is shown as ">
            // 1000000:1", the same text used for any ratio above one million.
            double ratio = whiteLevel / minGray;
            if (double.IsInfinity(ratio) || ratio > 1000000)
            {
                TextBlock_ResultContrastRatio.Text = $"> 1000000:1";
            }
            else
            {
                TextBlock_ResultContrastRatio.Text = $"{ratio.ToString("F0")}:1";
            }

            if (mCalibrationResult.ColorTarget.EOTF == EOTF.DICOM)
            {
                // Max throws InvalidOperationException when deltaEList is empty, which happens if
                // no DICOM step had a usable error. The values are percentages, so 10 means 10%.
                double maxValue = deltaEList.Max();
                Grid_DICOMReminds.Visibility = Visibility.Visible;
                // Example: errors of 4.2, 12.5 and 8.0 give a maximum of 12.5, which falls in the
                // second band and selects the modality sentence.
                if (maxValue <= 10)
                {
                    TextBlock_SummaryDesc.Text = "The max ΔJND/GL error <= 10%, your monitor quality meets the standard for diagnostic displays.";
                }
                else if (maxValue <= 20)
                {
                    TextBlock_SummaryDesc.Text = "The max ΔJND/GL error <= 20%, your monitor quality meets the standard for modality, clinical specialist and EHR displays.";
                }
                else
                {
                    TextBlock_SummaryDesc.Text = "The max ΔJND/GL error > 20%, suggest to calibrate your monitor again.";
                }
            }
            else
            {
                double averageValue = 0;
                // Hardware averages every ΔE row. Software keeps only the first eight, which
                // matches the eight rows UpdateColorDifference builds in that mode. GetRange(0, 8)
                // throws ArgumentException if fewer than eight values exist.
                if (this.mCalibrationResult.CalibrationType == CalibrationType.Hardware)
                {
                    averageValue = deltaEList.Average();
                }
                else
                {
                    List<double> colorList = deltaEList.GetRange(0, 8);
                    averageValue = colorList.Average();
                }

                // The threshold 2 matches the top of the green 0-2 band in the table. The test
                // uses the unrounded value: an average of 1.734 prints "1.73" and passes, while
                // 2.004 prints "2.00" but takes the recalibrate sentence.
                if (averageValue <= 2)
                {
                    TextBlock_SummaryDesc.Text = $"The average Δ E result is {averageValue.ToString("F2")}, your monitor quality meets the standard.";
                }
                else
                {
                    TextBlock_SummaryDesc.Text = $"The average Δ E result is {averageValue.ToString("F2")}, suggest to calibrate your monitor again.";
                }
            }

            // Named curves print the enum name and leave the result EOTF text unchanged. Any other
            // EOTF is a power gamma, shown with the target to one decimal and the measured average
            // to two, e.g. "Gamma 2.2" against "2.18".
            switch (this.mCalibrationResult.ColorTarget.EOTF)
            {
                case EOTF.PQ:
                case EOTF.HLG:
                case EOTF.sRGB:
                case EOTF.DICOM:
                    TextBlock_TargetEOTF.Text = mCalibrationResult.ColorTarget.EOTF.ToString();
                    break;
                default:
                    TextBlock_TargetEOTF.Text = "Gamma " + mCalibrationResult.TargetGamma.ToString("F1");
                    TextBlock_ResultEOTF.Text = mCalibrationResult.AverageGamma.ToString("F2");
                    break;
            }
            // Software calibration has no hardware target gamut. The target rows are hidden, and
            // the primaries text that InitailData set is overwritten with "-". Each coverage call
            // takes a standard triangle first and the measured triangle second, as in InitailData.
            if (mCalibrationResult.CalibrationType == CalibrationType.Software)
            {
                SummaryGamut.Visibility = Visibility.Collapsed;
                SummaryGamutCoverage.Visibility = Visibility.Collapsed;
                SummarySoftwareGamutCoverage.Visibility = Visibility.Visible;

                TextBlock_TargetRed.Text = "-";
                TextBlock_TargetGreen.Text = "-";
                TextBlock_TargetBlue.Text = "-";

                double targetSRGBPercentage = GamutCoverage.GetAreaCoverage(sRGBRed, sRGBGreen, sRGBBlue, MeasureRed, MeasureGreen, MeasureBlue);
                double targetAdobePercentage = GamutCoverage.GetAreaCoverage(AdobeRGBRed, AdobeRGBGreen, AdobeRGBBlue, MeasureRed, MeasureGreen, MeasureBlue);
                double targetDCIP3Percentage = GamutCoverage.GetAreaCoverage(DCIP3Red, DCIP3Green, DCIP3Blue, MeasureRed, MeasureGreen, MeasureBlue);
                double targetBT2020Percentage = GamutCoverage.GetAreaCoverage(BT2020Red, BT2020Green, BT2020Blue, MeasureRed, MeasureGreen, MeasureBlue);

                TextBlock_sRGBCoverage.Text = targetSRGBPercentage.ToString("F2") + "%";
                TextBlock_AdobeRGBCoverage.Text = targetAdobePercentage.ToString("F2") + "%";
                TextBlock_DCIP3Coverage.Text = targetDCIP3Percentage.ToString("F2") + "%";
                TextBlock_BT2020Coverage.Text = targetBT2020Percentage.ToString("F2") + "%";
            }
        }

        /// <summary>
        /// Plots one blue dot for each gray step that has a colour temperature, at gray level 32
        /// and above; lower steps are skipped. It runs in every branch and needs only
        /// GammaVerifyData.
        /// </summary>
        public void DrawGrayscaleTracking()
        {
            for (int i = 0; i < mCalibrationResult.GammaVerifyData.Count; i++)
            {
                if (mCalibrationResult.GammaVerifyData[i].PatternData.G >= 32)
                {
                    if (mCalibrationResult.GammaVerifyData[i].MeasureData.CT != null)
                    {
                        // Horizontal position is 0.6 units per code value, so code 255 lands at
                        // 153. Vertical position drops 1 unit per 100 K below 12000 K, so 6500 K
                        // gives 120 - 65 = 55. Canvas.SetLeft and SetTop place the dot's top-left
                        // corner, not its centre.
                        double x = mCalibrationResult.GammaVerifyData[i].PatternData.G * 30.0 / 50.0;
                        double y = 120 - ((double)mCalibrationResult.GammaVerifyData[i].MeasureData.CT / 100);
                        Ellipse tempPoint = new Ellipse();
                        tempPoint.Width = 5;
                        tempPoint.Height = 5;
                        tempPoint.Fill = System.Windows.Media.Brushes.Blue;
                        Canvas.SetLeft(tempPoint, x);
                        Canvas.SetTop(tempPoint, y);
                        Canvas_GrayScaleTracking.Children.Add(tempPoint);
                    }
                }
            }
        }
        /// <summary>
        /// Draws the CIE xy chart. The measured triangle is always drawn. Hardware calibration adds
        /// the target triangle, and software calibration adds four dashed reference outlines. The
        /// measured polygon is added last so it sits on top of the others.
        /// </summary>
        private void DrawGamutChart()
        {
            // The measured primaries come from fields set by InitailData; if this ran before it,
            // all three corners would be (0, 0).
            List<Point> targetPoints = new List<Point>() { GetGamutPoint(MeasureRed.X, MeasureRed.Y),
                                                     GetGamutPoint(MeasureGreen.X, MeasureGreen.Y),
                                                     GetGamutPoint(MeasureBlue.X, MeasureBlue.Y) };
            Polygon polygon = new Polygon()
            {
                Points = new PointCollection(targetPoints),
                Stroke = mMeasuredBrush,
                StrokeThickness = 1
            };

            // Hardware shows the target legend group and draws the target triangle. Software shows
            // the reference-gamut legend group instead.
            if (this.mCalibrationResult.CalibrationType == CalibrationType.Hardware)
            {
                NormalTargetGamut.Visibility = Visibility.Visible;
                SoftwareCalGamut.Visibility = Visibility.Collapsed;

                // For a native target all three corners are (0, 0), so this triangle collapses to
                // the chart's bottom-left point, (0, 140).
                List<Point> circlePoints = new List<Point>() { GetGamutPoint(TargetRed.X, TargetRed.Y),
                                                     GetGamutPoint(TargetGreen.X, TargetGreen.Y),
                                                     GetGamutPoint(TargetBlue.X, TargetBlue.Y) };
                Polygon circlePolygon = new Polygon()
                {
                    Points = new PointCollection(circlePoints),
                    Stroke = mTargetBrush,
                    StrokeThickness = 1
                };
                Canvas_Gamut.Children.Add(circlePolygon);
            }
            else
            {
                NormalTargetGamut.Visibility = Visibility.Collapsed;
                SoftwareCalGamut.Visibility = Visibility.Visible;
                // These literals equal the static BT2020, DCIP3, AdobeRGB and sRGB fields that
                // UpdateSummary uses for coverage. The outlines and the coverage figures agree
                // only while both copies match.
                List<Point> targetPoints2020 = new List<Point>() { GetGamutPoint(0.708, 0.292),
                                                     GetGamutPoint(0.17, 0.797),
                                                     GetGamutPoint(0.131, 0.046) };
                List<Point> targetDCIP3 = new List<Point>() { GetGamutPoint(0.68, 0.32),
                                                     GetGamutPoint(0.265, 0.69),
                                                     GetGamutPoint(0.15, 0.06) };
                List<Point> targetAdobe = new List<Point>() { GetGamutPoint(0.64, 0.33),
                                                     GetGamutPoint(0.21, 0.71),
                                                     GetGamutPoint(0.15, 0.06) };
                List<Point> targetsRGB = new List<Point>() { GetGamutPoint(0.64, 0.33),
                                                     GetGamutPoint(0.3, 0.6),
                                                     GetGamutPoint(0.15, 0.06) };
                Polygon polygon2020 = new Polygon()
                {
                    Points = new PointCollection(targetPoints2020),
                    Stroke = new SolidColorBrush(Colors.Gray),
                };
                // The 3, 1 dash pattern is in multiples of stroke thickness, so with thickness 1
                // it draws dashes of 3 units and gaps of 1.
                polygon2020.StrokeDashArray.Add(3);
                polygon2020.StrokeDashArray.Add(1);
                polygon2020.StrokeThickness = 1;
                Polygon polygonDCIP3 = new Polygon()
                {
                    Points = new PointCollection(targetDCIP3),
                    Stroke = new SolidColorBrush(Colors.Magenta),
                };
                polygonDCIP3.StrokeDashArray.Add(3);
                polygonDCIP3.StrokeDashArray.Add(1);
                polygonDCIP3.StrokeThickness = 1;
                Polygon polygonAdobe = new Polygon()
                {
                    Points = new PointCollection(targetAdobe),
                    Stroke = mTargetBrush,
                };
                polygonAdobe.StrokeDashArray.Add(3);
                polygonAdobe.StrokeDashArray.Add(1);
                polygonAdobe.StrokeThickness = 1;
                Polygon polygonsRGB = new Polygon()
                {
                    Points = new PointCollection(targetsRGB),
                    Stroke = new SolidColorBrush(Colors.Blue),
                };
                polygonsRGB.StrokeDashArray.Add(3);
                polygonsRGB.StrokeDashArray.Add(1);
                polygonsRGB.StrokeThickness = 1;
                
                // The largest gamut is added first. Later children draw above earlier ones where
                // the outlines overlap, such as at the shared blue corner.
                Canvas_Gamut.Children.Add(polygon2020);
                Canvas_Gamut.Children.Add(polygonDCIP3);
                Canvas_Gamut.Children.Add(polygonAdobe);
                Canvas_Gamut.Children.Add(polygonsRGB);
            }

            Canvas_Gamut.Children.Add(polygon);
        }
        /// <summary>
        /// Draws target and measured relative-luminance curves over gray level for power-gamma
        /// EOTFs. Each curve subtracts its own first luminance and divides by its own last
        /// luminance, so both start at the bottom of the 140-unit plot regardless of black level.
        /// </summary>
        private void DrawGammaCurve()
        {
            Grid_Gamma.Visibility = Visibility.Visible;
            double end = mCalibrationResult.GammaVerifyData[(mCalibrationResult.GammaVerifyData.Count - 1)].MeasureData.Y;
            double targetEnd = mCalibrationResult.GammaVerifyData[(mCalibrationResult.GammaVerifyData.Count - 1)].TargetData.Y;
            double start = mCalibrationResult.GammaVerifyData[0].MeasureData.Y;
            double targetStart = mCalibrationResult.GammaVerifyData[0].TargetData.Y;

            List<Point> targetPoints = new List<Point>();
            List<Point> measuredPoints = new List<Point>();
            foreach (var data in mCalibrationResult.GammaVerifyData)
            {
                // Gray code over 255, spread across 140 units, so code 128 lands at about 70.3.
                float tempGray = (float)data.PatternData.G / 255;
                // Example: a target that starts at 0.2 and ends at 100, at a step of 21.6, gives
                // (21.6 - 0.2) / 100 = 0.214, plotted at 140 × 0.786 = 110.0.
                float tempTargetLevel = (float)((data.TargetData.Y - targetStart) / targetEnd);
                float tempMeasureLevel = (float)((data.MeasureData.Y - start) / end);
                // The vertical axis is flipped because canvas Y grows downward: level 0 sits at
                // 140 and level 1 at 0.
                targetPoints.Add(new Point(tempGray * 140, 140 * (1 - tempTargetLevel)));
                measuredPoints.Add(new Point(tempGray * 140, 140 * (1 - tempMeasureLevel)));
            }
            Polyline targetPolyline = new Polyline();
            targetPolyline.StrokeThickness = 1;
            targetPolyline.Points = new PointCollection(targetPoints);
            targetPolyline.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 158, 0));
            Canvas_Gamma.Children.Add(targetPolyline);

            Polyline measuredPolyline = new Polyline();
            measuredPolyline.StrokeThickness = 1;
            measuredPolyline.Points = new PointCollection(measuredPoints);
            measuredPolyline.Stroke = System.Windows.Media.Brushes.Red;
            Canvas_Gamma.Children.Add(measuredPolyline);
        }

        /// <summary>
        /// Draws target and measured absolute luminance for PQ and HLG. The vertical scale is set
        /// by the brighter of the last target and last measured step, rounded up, and ten axis
        /// labels are rewritten to match it.
        /// </summary>
        private void DrawEOTFCurve()
        {
            Grid_EOTF.Visibility = Visibility.Visible;

            // maxLuminance is replaced below. blackLevel stays 0, so measured luminance is plotted
            // without any offset.
            double maxLuminance = 1500;
            double blackLevel = 0;

            List<Point> targetPoints = new List<Point>();
            List<Point> measuredPoints = new List<Point>();

            // 取最後一點目標與量測亮度的較大值，並向上取整為 50 的倍數
            maxLuminance = Math.Max(mCalibrationResult.GammaVerifyData[(mCalibrationResult.GammaVerifyData.Count - 1)].TargetData.Y,
                mCalibrationResult.GammaVerifyData[(mCalibrationResult.GammaVerifyData.Count - 1)].MeasureData.Y);

            // Example: a last target of 1000 and a last measured 1012 give 1012; 1012 / 50 =
            // 20.24, the ceiling is 21, and the scale becomes 1050. The labels then read 105, 210,
            // …, 1050. A value already on a multiple of 50 is kept, so 1000 stays 1000.
            maxLuminance = Math.Ceiling(maxLuminance / 50) * 50;

            TextBlock_EOTF10.Text = (maxLuminance / 10).ToString("F0");
            TextBlock_EOTF20.Text = ((maxLuminance / 10) * 2).ToString("F0");
            TextBlock_EOTF30.Text = ((maxLuminance / 10) * 3).ToString("F0");
            TextBlock_EOTF40.Text = ((maxLuminance / 10) * 4).ToString("F0");
            TextBlock_EOTF50.Text = ((maxLuminance / 10) * 5).ToString("F0");
            TextBlock_EOTF60.Text = ((maxLuminance / 10) * 6).ToString("F0");
            TextBlock_EOTF70.Text = ((maxLuminance / 10) * 7).ToString("F0");
            TextBlock_EOTF80.Text = ((maxLuminance / 10) * 8).ToString("F0");
            TextBlock_EOTF90.Text = ((maxLuminance / 10) * 9).ToString("F0");
            TextBlock_EOTF100.Text = maxLuminance.ToString("F0");
            // 遍歷數據列表
            foreach (var data in mCalibrationResult.GammaVerifyData)
            {
                // A step brighter than the scale gives a level above 1 and a negative Y, which
                // plots above the canvas top.
                double tempGray = (double)data.PatternData.G / 255;
                double tempTargetLevel = data.TargetData.Y / maxLuminance;
                double tempMeasureLevel = (data.MeasureData.Y - blackLevel) / maxLuminance;
                targetPoints.Add(new Point(tempGray * 140, 140 * (1 - tempTargetLevel)));
                measuredPoints.Add(new Point(tempGray * 140, 140 * (1 - tempMeasureLevel)));
            }
            // 检查最后两个点是否处于同一垂直线上且最后一点较低，如果是，则将它们互换位置
            if (measuredPoints[measuredPoints.Count - 1].X == measuredPoints[measuredPoints.Count - 2].X)
            {
                if (measuredPoints[measuredPoints.Count - 1].Y > measuredPoints[measuredPoints.Count - 2].Y)
                {
                    Point tempPoint = measuredPoints[measuredPoints.Count - 1];
                    measuredPoints[measuredPoints.Count - 1] = measuredPoints[measuredPoints.Count - 2];
                    measuredPoints[measuredPoints.Count - 2] = tempPoint;
                }
            }
            // Same reordering for the target curve. Both checks index the last two entries, so
            // GammaVerifyData needs at least two steps or these lines throw
            // ArgumentOutOfRangeException.
            if (targetPoints[targetPoints.Count - 1].X == targetPoints[targetPoints.Count - 2].X)
            {
                if (targetPoints[targetPoints.Count - 1].Y > targetPoints[targetPoints.Count - 2].Y)
                {
                    Point tempPoint = targetPoints[targetPoints.Count - 1];
                    targetPoints[targetPoints.Count - 1] = targetPoints[targetPoints.Count - 2];
                    targetPoints[targetPoints.Count - 2] = tempPoint;
                }
            }

            // Target is orange and measured is red, the same colours as in DrawGammaCurve.
            Polyline targetPolyline = new Polyline();
            targetPolyline.StrokeThickness = 1;
            targetPolyline.Points = new PointCollection(targetPoints);
            targetPolyline.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 158, 0));
            Canvas_EOTF.Children.Add(targetPolyline);

            Polyline measuredPolyline = new Polyline();
            measuredPolyline.StrokeThickness = 1;
            measuredPolyline.Points = new PointCollection(measuredPoints);
            measuredPolyline.Stroke = System.Windows.Media.Brushes.Red;
            Canvas_EOTF.Children.Add(measuredPolyline);

        }
        /// <summary>
        /// Draws the DICOM chart: the measured dL/L per JND at each step, plotted against bands at
        /// ±10% and ±20% of the standard value. The top of the axis is derived from the largest
        /// standard value, and eleven labels are rewritten to match.
        /// </summary>
        private void DrawDICOMCurve()
        {
            var deltaGL = new List<double>();
            Grid_DICOM.Visibility = Visibility.Visible;

            // A step without a standard value (the first has no previous step) is left out, as in
            // the plot below.
            foreach (var t in mCalibrationResult.DICOMVerifyData)
            {
                if (t.DLLStandard.HasValue)
                    deltaGL.Add(t.DLLStandard.Value);
            }
            // Takes 20% headroom above the largest standard value. Max throws
            // InvalidOperationException if no step has a standard value.
            var maxGL = deltaGL.Max() * 1.2;
            // Rounds to three decimals with ToEven so the F3 labels print exact multiples.
            // Example: a largest standard of 0.02 gives maxGL 0.024, and 0.024 / 9 = 0.002667
            // rounds to 0.003.
            var JNDPMDivider = Math.Round((maxGL / 9), 3, MidpointRounding.ToEven);
            // Full scale is ten dividers, not the nine used to derive the divider. Example: a
            // divider of 0.003 gives 0.030, so maxGL 0.024 sits at 0.8 of the height.
            var allJND = JNDPMDivider * 10;

            List<Point> targetPoints = new List<Point>();
            List<Point> targetP10Points = new List<Point>();
            List<Point> targetP9Points = new List<Point>();
            List<Point> targetP8Points = new List<Point>();
            List<Point> targetPM1Points = new List<Point>();

            // Labels run from ten dividers at the top down to zero, one divider per step. With a
            // divider of 0.003 they read 0.030, 0.027, …, 0.003, 0.
            TextBlock_JNDP10.Text = (JNDPMDivider * 10).ToString("F3");
            TextBlock_JNDP8.Text = (JNDPMDivider * 9).ToString("F3");
            TextBlock_JNDP6.Text = (JNDPMDivider * 8).ToString("F3");
            TextBlock_JNDP4.Text = (JNDPMDivider * 7).ToString("F3");
            TextBlock_JNDP2.Text = (JNDPMDivider * 6).ToString("F3");
            TextBlock_JNDStandard.Text = (JNDPMDivider * 5).ToString("F3");
            TextBlock_JNDM2.Text = (JNDPMDivider * 4).ToString("F3");
            TextBlock_JNDM4.Text = (JNDPMDivider * 3).ToString("F3");
            TextBlock_JNDM6.Text = (JNDPMDivider * 2).ToString("F3");
            TextBlock_JNDM8.Text = JNDPMDivider.ToString("F3");
            TextBlock_JNDM10.Text = $"0";


            // Starts at index 1, because the first step has no previous step to compare against.
            // Steps are skipped when their measured or standard value is missing, so the curve
            // joins the neighbouring valid steps.
            for (int i = 1; i < this.mCalibrationResult.DICOMVerifyData.Count; i++)
            {
                // Equals treats NaN as equal to NaN, unlike ==, so these checks catch NaN values
                // as well as nulls.
                if (mCalibrationResult.DICOMVerifyData[i].DLL == null || mCalibrationResult.DICOMVerifyData[i].DLL.Equals(double.NaN)
                    || mCalibrationResult.DICOMVerifyData[i].DLLStandard == null || mCalibrationResult.DICOMVerifyData[i].DLLStandard.Equals(double.NaN))
                {
                    continue;
                }
                double tempGray = (double)mCalibrationResult.DICOMVerifyData[i].PatternData.G / 255;
                // Each level is a value divided by the full scale. The multipliers 1.1, 0.9, 1.2
                // and 0.8 mark ±10% and ±20% of the standard. Example: a standard of 0.02 on a
                // scale of 0.030 puts the bands at 0.733, 0.600, 0.800 and 0.533 of the height,
                // and a measured 0.021 sits at 0.700.
                double tempTargetLevel = (double)(mCalibrationResult.DICOMVerifyData[i].DLL / allJND);
                double temptargetP10 = (double)(mCalibrationResult.DICOMVerifyData[i].DLLStandard * 1.1 / allJND);
                double temptargetP9 = (double)(mCalibrationResult.DICOMVerifyData[i].DLLStandard * 0.9 / allJND);
                double temptargetP8 = (double)(mCalibrationResult.DICOMVerifyData[i].DLLStandard * 1.2 / allJND);
                double temptargetPM1 = (double)(mCalibrationResult.DICOMVerifyData[i].DLLStandard * 0.8 / allJND);

                targetPoints.Add(new Point(tempGray * 140, 140 * (1 - tempTargetLevel)));
                targetP10Points.Add(new Point(tempGray * 140, 140 * (1 - temptargetP10)));
                targetP9Points.Add(new Point(tempGray * 140, 140 * (1 - temptargetP9)));
                targetP8Points.Add(new Point(tempGray * 140, 140 * (1 - temptargetP8)));
                targetPM1Points.Add(new Point(tempGray * 140, 140 * (1 - temptargetPM1)));
            }

            // The measured curve is green. The dashed lines are the bands: orange at ±10% and red
            // at ±20%. Go by the points list each polyline takes: targetP7PolyLine draws the 1.1
            // band, targetPM1PolyLine the 0.9 band, targetP10PolyLine the 1.2 band and
            // targetPM2PolyLine the 0.8 band.
            Polyline targetPolyline = new Polyline();
            targetPolyline.StrokeThickness = 1;
            targetPolyline.Points = new PointCollection(targetPoints);
            targetPolyline.Stroke = new SolidColorBrush(Colors.Green);

            Polyline targetP7PolyLine = new Polyline();
            targetP7PolyLine.StrokeThickness = 1;
            targetP7PolyLine.Points = new PointCollection(targetP10Points);
            targetP7PolyLine.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 158, 0));
            targetP7PolyLine.StrokeDashArray = new DoubleCollection(new double[] { 6, 3 });

            Polyline targetPM1PolyLine = new Polyline();
            targetPM1PolyLine.StrokeThickness = 1;
            targetPM1PolyLine.Points = new PointCollection(targetP9Points);
            targetPM1PolyLine.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 158, 0));
            targetPM1PolyLine.StrokeDashArray = new DoubleCollection(new double[] { 6, 3 });

            Polyline targetP10PolyLine = new Polyline();
            targetP10PolyLine.StrokeThickness = 1;
            targetP10PolyLine.Points = new PointCollection(targetP8Points);
            targetP10PolyLine.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
            targetP10PolyLine.StrokeDashArray = new DoubleCollection(new double[] { 6, 3 });

            Polyline targetPM2PolyLine = new Polyline();
            targetPM2PolyLine.StrokeThickness = 1;
            targetPM2PolyLine.Points = new PointCollection(targetPM1Points);
            targetPM2PolyLine.Stroke = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));
            targetPM2PolyLine.StrokeDashArray = new DoubleCollection(new double[] { 6, 3 });

            // A single Path holding a GeometryGroup of circles with a 2-unit radius marks the
            // measured steps. It covers every point in targetPoints except the last.
            System.Windows.Shapes.Path dataCircle = new System.Windows.Shapes.Path();
            dataCircle.Stroke = new SolidColorBrush(Colors.Green);
            dataCircle.Fill = new SolidColorBrush(Colors.Green);
            dataCircle.StrokeThickness = 1;
            GeometryGroup group = new GeometryGroup();
            for (int i = 0; i < targetPoints.Count - 1; i++)
            {
                group.Children.Add(new EllipseGeometry(targetPoints[i], 2, 2));
            }
            dataCircle.Data = group;

            // The bands are added first and the measured line and dots last, so the measured data
            // draws on top.
            Canvas_DICOM.Children.Add(targetPM1PolyLine);
            Canvas_DICOM.Children.Add(targetP7PolyLine);
            Canvas_DICOM.Children.Add(targetPM2PolyLine);
            Canvas_DICOM.Children.Add(targetP10PolyLine);
            Canvas_DICOM.Children.Add(targetPolyline);
            Canvas_DICOM.Children.Add(dataCircle);
        }

        /// <summary>
        /// Fills the uniformity grid with each zone's luminance as a percentage of the centre zone,
        /// for a 3×3 or 5×5 layout. UnifomityVerifyData is read row by row at index row × size +
        /// column, so it must hold 9 or 25 entries in that order.
        /// </summary>
        private void UpdateUniformityData()
        {
            // With no uniformity data the method returns before touching Grid_UniformityTitle, so
            // its XAML visibility stands. Only an unsupported layout collapses the title.
            if (mCalibrationResult.UnifomityVerifyData == null)
                return;
            switch (mCalibrationResult.UniformityTarget)
            {
                case UniformityConfig.Uniformity_3x3:
                    Grid_UniformityTitle.Visibility = Visibility.Visible;
                    // Clearing the children and definitions first rebuilds the grid from scratch,
                    // so calling the method again does not stack cells.
                    Grid_Uniformity.Children.Clear();
                    Grid_Uniformity.RowDefinitions.Clear();
                    Grid_Uniformity.ColumnDefinitions.Clear();
                    // The grid is square, so one loop adds both a row and a column on each pass.
                    for (int column = 0; column < 3; column++)
                    {
                        Grid_Uniformity.RowDefinitions.Add(new RowDefinition());
                        Grid_Uniformity.ColumnDefinitions.Add(new ColumnDefinition());
                    }
                    for (int row = 0; row < 3; row++)
                    {
                        for (int column = 0; column < 3; column++)
                        {
                            Grid grid = new Grid();
                            Grid.SetRow(grid, row);
                            Grid.SetColumn(grid, column);
                            grid.Background = new SolidColorBrush(Color.FromRgb(147, 149, 152));
                            // A 1-unit margin on inner edges and 0 on outer edges leaves a 2-unit
                            // gap between neighbouring cells, while the cells stay flush with the
                            // outer border.
                            Thickness thickness = new Thickness(1, 1, 1, 1);
                            if (row == 0)
                            {
                                thickness.Top = 0;
                            }
                            else if (row == 2)
                            {
                                thickness.Bottom = 0;
                            }
                            if (column == 0)
                            {
                                thickness.Left = 0;
                            }
                            else if (column == 2)
                            {
                                thickness.Right = 0;
                            }
                            grid.Margin = thickness;

                            TextBlock tbr = new TextBlock();
                            tbr.FontFamily = new FontFamily("Arial");
                            tbr.FontSize = 8;
                            tbr.TextAlignment = TextAlignment.Center;
                            tbr.VerticalAlignment = VerticalAlignment.Center;
                            // Index 4 is the centre of a 3×3 grid. Example: a zone at 212 cd/㎡
                            // over a centre of 240 gives 88.33%, and the centre itself shows
                            // 100.00%.
                            double percent = this.mCalibrationResult.UnifomityVerifyData[row * 3 + column].Data.MeasureData.Y / this.mCalibrationResult.UnifomityVerifyData[4].Data.MeasureData.Y * 100;
                            tbr.Text = percent.ToString("F2") + "%";
                            grid.Children.Add(tbr);

                            Grid_Uniformity.Children.Add(grid);
                        }
                    }
                    break;
                case UniformityConfig.Uniformity_5x5:
                    Grid_UniformityTitle.Visibility = Visibility.Visible;
                    Grid_Uniformity.Children.Clear();
                    Grid_Uniformity.RowDefinitions.Clear();
                    Grid_Uniformity.ColumnDefinitions.Clear();
                    for (int column = 0; column < 5; column++)
                    {
                        Grid_Uniformity.RowDefinitions.Add(new RowDefinition());
                        Grid_Uniformity.ColumnDefinitions.Add(new ColumnDefinition());
                    }
                    for (int row = 0; row < 5; row++)
                    {
                        for (int column = 0; column < 5; column++)
                        {
                            Grid grid = new Grid();
                            Grid.SetRow(grid, row);
                            Grid.SetColumn(grid, column);
                            grid.Background = new SolidColorBrush(Color.FromRgb(147, 149, 152));
                            Thickness thickness = new Thickness(1, 1, 1, 1);
                            if (row == 0)
                            {
                                thickness.Top = 0;
                            }
                            else if (row == 4)
                            {
                                thickness.Bottom = 0;
                            }
                            if (column == 0)
                            {
                                thickness.Left = 0;
                            }
                            else if (column == 4)
                            {
                                thickness.Right = 0;
                            }
                            grid.Margin = thickness;

                            TextBlock tbr = new TextBlock();
                            tbr.FontFamily = new FontFamily("Arial");
                            tbr.FontSize = 8;
                            tbr.TextAlignment = TextAlignment.Center;
                            tbr.VerticalAlignment = VerticalAlignment.Center;
                            // Index 12 is the centre of a 5×5 grid, so the percentages are
                            // relative to it, as in the 3×3 case.
                            double percent = this.mCalibrationResult.UnifomityVerifyData[row * 5 + column].Data.MeasureData.Y / this.mCalibrationResult.UnifomityVerifyData[12].Data.MeasureData.Y * 100;
                            tbr.Text = percent.ToString("F2") + "%";
                            grid.Children.Add(tbr);
                            Grid_Uniformity.Children.Add(grid);
                        }
                    }
                    break;
                // Any other layout hides the section title.
                default:
                    Grid_UniformityTitle.Visibility = Visibility.Collapsed;
                    break;
            }
        }
        /// <summary>
        /// Builds the colour-patch table (swatch, R G B, a* b* L, ΔE) and refills deltaEList with
        /// each row's ΔE for UpdateSummary. Row 0 is a header, and data row n shows
        /// ColorVerifyData[n - 1]. Content goes only into columns 0, 2, 4 and 6. The grid's rows
        /// are cleared here, but its columns are left as they are.
        /// </summary>
        private void UpdateColorDifference()
        {
            // The legend ranges match the colour thresholds below: up to 2 is green, up to 4 is
            // orange, and above 4 is red.
            TextBlock_Good.Text = "0-2";
            TextBlock_Normal.Text = "2-4";
            TextBlock_Bad.Text = "4-10";
            // The children and rows are cleared because UpdateDICOMJNDData builds into the same
            // grid.
            this.Grid_ColorChecker.Children.Clear();
            Grid_ColorChecker.RowDefinitions.Clear();
            SolidColorBrush backgroundBrush = new SolidColorBrush(Color.FromArgb(26, 35, 31, 32));
            SolidColorBrush goodBrush = new SolidColorBrush(Color.FromRgb(57, 181, 74));
            SolidColorBrush normalBrush = new SolidColorBrush(Color.FromRgb(247, 148, 29));
            SolidColorBrush badBrush = new SolidColorBrush(Color.FromRgb(237, 28, 36));

            Grid_ColorChecker.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(18) });
            Grid gridRGBTitle = new Grid();
            Grid gridLabTitle = new Grid();
            // The header sub-grids split their cell into three equal columns, so the titles line
            // up with the per-row value sub-grids built the same way below.
            for (int column = 0; column < 3; column++)
            {
                gridRGBTitle.ColumnDefinitions.Add(new ColumnDefinition());
                gridLabTitle.ColumnDefinitions.Add(new ColumnDefinition());
            }

            Grid.SetRow(gridRGBTitle, 0);
            Grid.SetColumn(gridRGBTitle, 2);
            Grid.SetRow(gridLabTitle, 0);
            Grid.SetColumn(gridLabTitle, 4);

            TextBlock tbR = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = "R" };
            Grid.SetColumn(tbR, 0);
            gridRGBTitle.Children.Add(tbR);

            TextBlock tbG = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = "G" };
            Grid.SetColumn(tbG, 1);
            gridRGBTitle.Children.Add(tbG);

            TextBlock tbB = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = "B" };
            Grid.SetColumn(tbB, 2);
            gridRGBTitle.Children.Add(tbB);
            Grid_ColorChecker.Children.Add(gridRGBTitle);

            TextBlock tba = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = "a*" };
            Grid.SetColumn(tba, 0);
            gridLabTitle.Children.Add(tba);

            TextBlock tbb = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = "b*" };
            Grid.SetColumn(tbb, 1);
            gridLabTitle.Children.Add(tbb);

            TextBlock tbL = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = "L" };
            Grid.SetColumn(tbL, 2);
            gridLabTitle.Children.Add(tbL);
            Grid_ColorChecker.Children.Add(gridLabTitle);

            TextBlock tbDeltaETitle = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = "ΔE*" };
            Grid.SetRow(tbDeltaETitle, 0);
            Grid.SetColumn(tbDeltaETitle, 6);
            Grid_ColorChecker.Children.Add(tbDeltaETitle);

            // Cleared before filling so the list holds only this table's values.
            this.deltaEList.Clear();
            int totalCount = mCalibrationResult.ColorVerifyData.Count;

            // Software calibration shows only the first eight patches. ColorVerifyData must then
            // hold at least eight entries, or the indexer throws ArgumentOutOfRangeException.
            if (mCalibrationResult.CalibrationType == CalibrationType.Software)
            {
                totalCount = 8;
            }
            // Adds one 18-unit row per patch, after the header row added above.
            for (int i = 0; i < totalCount; i++)
            {
                Grid_ColorChecker.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(18) });
            }

            for (int rowIndex = 1; rowIndex <= totalCount; rowIndex++)
            {
                VerifyDataSet verifyResult = mCalibrationResult.ColorVerifyData[rowIndex - 1];
                LabData labData = verifyResult.LabData;
                // DeltaE.Value throws InvalidOperationException when a patch has no ΔE, which
                // stops the whole page build.
                double deltaE = (double)verifyResult.DeltaE.Value;

                Border borderColorChecker = new Border() { Background = new SolidColorBrush(Color.FromRgb((byte)verifyResult.PatternData.R, (byte)verifyResult.PatternData.G, (byte)verifyResult.PatternData.B)), BorderThickness = new Thickness(0), BorderBrush = new SolidColorBrush(Color.FromRgb(231, 232, 233)) };
                // The pattern components are cast to byte for the swatch. Only pure white (255,
                // 255, 255) gets a 1-unit light-gray border, so its edge is drawn.
                if (verifyResult.PatternData.R == 255 && verifyResult.PatternData.G == 255 && verifyResult.PatternData.B == 255)
                {
                    borderColorChecker.BorderThickness = new Thickness(1);
                }
                Grid.SetColumn(borderColorChecker, 0);
                Grid.SetRow(borderColorChecker, rowIndex);
                Grid_ColorChecker.Children.Add(borderColorChecker);

                Grid gridRGBRow = new Grid();
                Grid gridLabRow = new Grid();
                Grid gridDeltaERow = new Grid();

                for (int columnIndex = 0; columnIndex < 3; columnIndex++)
                {
                    gridRGBRow.ColumnDefinitions.Add(new ColumnDefinition());
                    gridLabRow.ColumnDefinitions.Add(new ColumnDefinition());
                }

                Grid.SetRow(gridRGBRow, rowIndex);
                Grid.SetColumn(gridRGBRow, 2);
                Grid.SetRow(gridLabRow, rowIndex);
                Grid.SetColumn(gridLabRow, 4);
                Grid.SetRow(gridDeltaERow, rowIndex);
                Grid.SetColumn(gridDeltaERow, 6);

                // Odd data rows (1, 3, 5, …) get faint shading, which produces alternating
                // stripes.
                if (rowIndex % 2 != 0)
                {
                    gridRGBRow.Background = backgroundBrush;
                    gridLabRow.Background = backgroundBrush;
                    gridDeltaERow.Background = backgroundBrush;
                }

                TextBlock tempR = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = verifyResult.PatternData.R.ToString() };
                Grid.SetColumn(tempR, 0);
                gridRGBRow.Children.Add(tempR);

                TextBlock tempG = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = verifyResult.PatternData.G.ToString() };
                Grid.SetColumn(tempG, 1);
                gridRGBRow.Children.Add(tempG);

                TextBlock tempB = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = verifyResult.PatternData.B.ToString() };
                Grid.SetColumn(tempB, 2);
                gridRGBRow.Children.Add(tempB);
                Grid_ColorChecker.Children.Add(gridRGBRow);

                // Lab values print in a*, b*, L order to match the header above; each is cast to
                // double and shown to two decimals.
                TextBlock tempa = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = ((double)labData.a).ToString("F2") };
                Grid.SetColumn(tempa, 0);
                gridLabRow.Children.Add(tempa);

                TextBlock tempb = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = ((double)labData.b).ToString("F2") };
                Grid.SetColumn(tempb, 1);
                gridLabRow.Children.Add(tempb);

                TextBlock tempL = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = ((double)labData.L).ToString("F2") };
                Grid.SetColumn(tempL, 2);
                gridLabRow.Children.Add(tempL);
                Grid_ColorChecker.Children.Add(gridLabRow);

                TextBlock tempDeltaE = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = deltaE.ToString("F2") };
                // A ΔE of exactly 2 counts as good and exactly 4 as normal. For example, 3.1 is
                // orange and 4.01 is red.
                if (deltaE <= 2)
                {
                    tempDeltaE.Foreground = goodBrush;
                }
                else if (deltaE <= 4)
                {
                    tempDeltaE.Foreground = normalBrush;
                }
                else
                {
                    tempDeltaE.Foreground = badBrush;
                }
                // The unrounded ΔE is stored, so UpdateSummary averages full-precision values.
                this.deltaEList.Add(deltaE);
                gridDeltaERow.Children.Add(tempDeltaE);
                Grid_ColorChecker.Children.Add(gridDeltaERow);
            }
        }
        /// <summary>
        /// Builds the DICOM table for every DICOMVerifyData step: swatch, R G B, luminance,
        /// measured dL/L per JND, and the absolute error as a percentage. It clears and refills
        /// deltaEList with those percentages for UpdateSummary's maximum test. It reuses the grid
        /// and column positions of the ΔE table.
        /// </summary>
        private void UpdateDICOMJNDData()
        {
            Grid_ColorChecker.Children.Clear();
            Grid_ColorChecker.RowDefinitions.Clear();
            // The legend ranges are percentages, while the colouring below compares fractions (0.1
            // and 0.2); these are the same limits.
            TextBlock_Good.Text = "<= 10%";
            TextBlock_Normal.Text = "<= 20%";
            TextBlock_Bad.Text = "> 20%";
            SolidColorBrush backgroundBrush = new SolidColorBrush(Color.FromArgb(26, 35, 31, 32));
            SolidColorBrush goodBrush = new SolidColorBrush(Color.FromRgb(57, 181, 74));
            SolidColorBrush normalBrush = new SolidColorBrush(Color.FromRgb(247, 148, 29));
            SolidColorBrush badBrush = new SolidColorBrush(Color.FromRgb(237, 28, 36));

            // MinHeight, rather than a fixed Height, lets the header row grow when the wrapped
            // titles below need two lines.
            Grid_ColorChecker.RowDefinitions.Add(new RowDefinition() { MinHeight = 18 });
            Grid gridRGBTitle = new Grid();
            for (int column = 0; column < 3; column++)
            {
                gridRGBTitle.ColumnDefinitions.Add(new ColumnDefinition());
            }
            Grid gridLabTitle = new Grid();
            gridLabTitle.ColumnDefinitions.Add(new ColumnDefinition());
            gridLabTitle.ColumnDefinitions.Add(new ColumnDefinition());

            Grid.SetRow(gridRGBTitle, 0);
            Grid.SetColumn(gridRGBTitle, 2);
            Grid.SetRow(gridLabTitle, 0);
            Grid.SetColumn(gridLabTitle, 4);

            TextBlock tbR = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = "R" };
            Grid.SetColumn(tbR, 0);
            gridRGBTitle.Children.Add(tbR);

            TextBlock tbG = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = "G" };
            Grid.SetColumn(tbG, 1);
            gridRGBTitle.Children.Add(tbG);

            TextBlock tbB = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = "B" };
            Grid.SetColumn(tbB, 2);
            gridRGBTitle.Children.Add(tbB);
            Grid_ColorChecker.Children.Add(gridRGBTitle);

            // These two titles sit in a two-column sub-grid and wrap, because they are longer than
            // the a*, b* and L titles of the ΔE table.
            TextBlock tba = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, TextAlignment = TextAlignment.Center, TextWrapping = TextWrapping.Wrap, Text = "Luminance" };
            Grid.SetColumn(tba, 0);
            gridLabTitle.Children.Add(tba);

            TextBlock tbb = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, TextAlignment = TextAlignment.Center, TextWrapping = TextWrapping.Wrap, Text = "Meas. dL/L per JND" };
            Grid.SetColumn(tbb, 1);
            gridLabTitle.Children.Add(tbb);
            Grid_ColorChecker.Children.Add(gridLabTitle);

            TextBlock tbDeltaETitle = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, TextAlignment = TextAlignment.Center, TextWrapping = TextWrapping.Wrap, Text = "dL/L per JND error" };
            Grid.SetRow(tbDeltaETitle, 0);
            Grid.SetColumn(tbDeltaETitle, 6);
            Grid_ColorChecker.Children.Add(tbDeltaETitle);
            this.deltaEList.Clear();
            int totalCount = mCalibrationResult.DICOMVerifyData.Count;
            for (int i = 0; i < totalCount; i++)
            {
                Grid_ColorChecker.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(18) });
            }

            for (int rowIndex = 1; rowIndex <= totalCount; rowIndex++)
            {
                VerifyDataSet verifyResult = mCalibrationResult.DICOMVerifyData[rowIndex - 1];

                Border borderColorChecker = new Border() { Background = new SolidColorBrush(Color.FromRgb((byte)verifyResult.PatternData.R, (byte)verifyResult.PatternData.G, (byte)verifyResult.PatternData.B)), BorderThickness = new Thickness(0), BorderBrush = new SolidColorBrush(Color.FromRgb(231, 232, 233)) };
                if (verifyResult.PatternData.R == 255 && verifyResult.PatternData.G == 255 && verifyResult.PatternData.B == 255)
                {
                    borderColorChecker.BorderThickness = new Thickness(1);
                }
                Grid.SetColumn(borderColorChecker, 0);
                Grid.SetRow(borderColorChecker, rowIndex);
                Grid_ColorChecker.Children.Add(borderColorChecker);

                Grid gridRGBRow = new Grid();
                Grid gridLabRow = new Grid();
                Grid gridDeltaERow = new Grid();

                for (int columnIndex = 0; columnIndex < 3; columnIndex++)
                {
                    gridRGBRow.ColumnDefinitions.Add(new ColumnDefinition());
                }
                gridLabRow.ColumnDefinitions.Add(new ColumnDefinition());
                gridLabRow.ColumnDefinitions.Add(new ColumnDefinition());

                Grid.SetRow(gridRGBRow, rowIndex);
                Grid.SetColumn(gridRGBRow, 2);
                Grid.SetRow(gridLabRow, rowIndex);
                Grid.SetColumn(gridLabRow, 4);
                Grid.SetRow(gridDeltaERow, rowIndex);
                Grid.SetColumn(gridDeltaERow, 6);

                if (rowIndex % 2 != 0)
                {
                    gridRGBRow.Background = backgroundBrush;
                    gridLabRow.Background = backgroundBrush;
                    gridDeltaERow.Background = backgroundBrush;
                }

                TextBlock tempR = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = verifyResult.PatternData.R.ToString() };
                Grid.SetColumn(tempR, 0);
                gridRGBRow.Children.Add(tempR);

                TextBlock tempG = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = verifyResult.PatternData.G.ToString() };
                Grid.SetColumn(tempG, 1);
                gridRGBRow.Children.Add(tempG);

                TextBlock tempB = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = verifyResult.PatternData.B.ToString() };
                Grid.SetColumn(tempB, 2);
                gridRGBRow.Children.Add(tempB);
                Grid_ColorChecker.Children.Add(gridRGBRow);

                TextBlock tempa = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = ((double)verifyResult.MeasureData.Y).ToString("F2") };
                Grid.SetColumn(tempa, 0);
                gridLabRow.Children.Add(tempa);

                // A missing value prints as 0.0000 rather than "-"; only the error column below
                // uses "-".
                TextBlock tempb = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = verifyResult.DLL.GetValueOrDefault(0).ToString("F4") };
                Grid.SetColumn(tempb, 1);
                gridLabRow.Children.Add(tempb);
                Grid_ColorChecker.Children.Add(gridLabRow);
                string dicomErrorString = "";
                // Null or NaN errors show "-" and are kept out of deltaEList, so they do not
                // affect the summary's maximum. Equals is used because it treats NaN as equal to
                // NaN.
                if (verifyResult.DICOMError == null || verifyResult.DICOMError.Equals(double.NaN))
                {
                    dicomErrorString = "-";
                }
                else
                {
                    // Errors are stored as absolute percentages. Example: -0.153 becomes 15.3,
                    // displayed as "15.30", and UpdateSummary compares it against 10 and 20.
                    dicomErrorString = (Math.Abs((double)verifyResult.DICOMError.Value) * 100).ToString("F2");
                    deltaEList.Add(Math.Abs((double)verifyResult.DICOMError.Value) * 100);
                }
                    
                TextBlock tempDeltaE = new TextBlock() { FontFamily = new FontFamily("Arial"), FontSize = 10, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, Text = dicomErrorString };
                // The colour depends on the absolute fraction. For -0.153 that is 0.153, which is
                // above 0.1 but not above 0.2, so the text is orange. A null error leaves the
                // default foreground.
                if (verifyResult.DICOMError != null)
                {
                    double deltaE = Math.Abs((double)verifyResult.DICOMError.Value);
                    if (deltaE <= 0.1)
                    {
                        tempDeltaE.Foreground = goodBrush;
                    }
                    else if (deltaE <= 0.2)
                    {
                        tempDeltaE.Foreground = normalBrush;
                    }
                    else
                    {
                        tempDeltaE.Foreground = badBrush;
                    }
                }
                
                gridDeltaERow.Children.Add(tempDeltaE);
                Grid_ColorChecker.Children.Add(gridDeltaERow);

            }
        }
        /// <summary>
        /// Renders the two report pages to PNG files in the report temp folder, named report_1_ and
        /// report_2_ followed by reportName, and returns both full paths. A failed write returns an
        /// empty list instead of throwing. A path outside the temp folder throws
        /// UnauthorizedAccessException. Both view boxes are resized for rendering and set back once
        /// both files are written.
        /// </summary>
        public List<string> RenderToFile(string reportName)
        {
            // Full paths are resolved before the containment check, so segments such as ".." in
            // reportName are collapsed before the result is compared with the base folder.
            string tempFilePath = System.IO.Path.GetFullPath(FileHelper.ReportTempPath);
            string fileName1 = System.IO.Path.GetFullPath(System.IO.Path.Combine(tempFilePath, "report_1_" + reportName + ".png"));
            string fileName2 = System.IO.Path.GetFullPath(System.IO.Path.Combine(tempFilePath, "report_2_" + reportName + ".png"));

            /* Step 1 */
            //Store Origin Size
            double originalHeight1 = ViewBox_Page1.Height;
            double originalWidth1 = ViewBox_Page1.Width;

            // Define the size we want to render as PNG
            ViewBox_Page1.Height = 4210;
            // At 96 dpi one device-independent unit is one pixel, so each bitmap is 2975 × 4210
            // pixels. At 4 bytes per Pbgra32 pixel, that is about 50 MB per page.
            ViewBox_Page1.Width = 2975;

            // Render UIElement to Bitmap
            RenderTargetBitmap renderTargetBitmap1 = new RenderTargetBitmap((int)ViewBox_Page1.Width, (int)ViewBox_Page1.Height, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
            // Measure and Arrange at the new size must run before Render; without them the bitmap
            // would capture the layout from before the resize.
            ViewBox_Page1.Measure(new System.Windows.Size((int)ViewBox_Page1.Width, (int)ViewBox_Page1.Height));
            ViewBox_Page1.Arrange(new System.Windows.Rect(new System.Windows.Size((int)ViewBox_Page1.Width, (int)ViewBox_Page1.Height)));
            renderTargetBitmap1.Render(this.ViewBox_Page1);

            // PngBitmapEncoder is used to create encoder and add bitmap
            PngBitmapEncoder pngImage1 = new PngBitmapEncoder();
            pngImage1.Frames.Add(BitmapFrame.Create(renderTargetBitmap1));

            // The containment check runs after page 1 is rendered but before any file is created,
            // so a rejected name leaves no file behind.
            if (!FileHelper.IsPathContainedInBase(tempFilePath, fileName1) || !FileHelper.IsPathContainedInBase(tempFilePath, fileName2))
            {
                throw new UnauthorizedAccessException("Invalid path detected.");
            }
            // Create stream for image

            try
            {
                // File.Create overwrites an existing file of the same name, so repeated renders
                // with one reportName replace the earlier images.
                using (FileStream fileStream1 = File.Create(fileName1))
                {
                    pngImage1.Save(fileStream1);
                    fileStream1.Close();
                }
            }
            catch (Exception)
            {
                // Any write failure yields an empty list, so callers tell failure from success by
                // the count: two paths or none.
                return new List<string>();
            }

            // 釋放内存
            renderTargetBitmap1 = null;
            // Dropping the references and forcing a full collection, with pending finalizers run
            // in between, frees the large page-1 bitmap before page 2 allocates another of the
            // same size.
            pngImage1 = null;

            GC.Collect(); // 强制垃圾回收
            GC.WaitForPendingFinalizers(); // 等待终结器完成
            GC.Collect(); // 再次强制垃圾回收

            /* Step 2 */
            // Define the size we want to render as PNG
            ViewBox_Page2.Height = 4210;
            ViewBox_Page2.Width = 2975;

            // Render UIElement to Bitmap
            RenderTargetBitmap renderTargetBitmap2 = new RenderTargetBitmap((int)ViewBox_Page2.Width, (int)ViewBox_Page2.Height, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
            // Same Measure, Arrange and Render sequence as page 1.
            ViewBox_Page2.Measure(new System.Windows.Size((int)ViewBox_Page2.Width, (int)ViewBox_Page2.Height));
            ViewBox_Page2.Arrange(new System.Windows.Rect(new System.Windows.Size((int)ViewBox_Page2.Width, (int)ViewBox_Page2.Height)));
            renderTargetBitmap2.Render(this.ViewBox_Page2);

            // PngBitmapEncoder is used to create encoder and add bitmap
            PngBitmapEncoder pngImage2 = new PngBitmapEncoder();
            pngImage2.Frames.Add(BitmapFrame.Create(renderTargetBitmap2));

            // Create stream for image
            try
            {
                // If page 2 fails to write, page 1's file has already been created and stays on
                // disk, even though the returned list is empty.
                using (FileStream fileStream2 = File.Create(fileName2))
                {
                    pngImage2.Save(fileStream2);
                    fileStream2.Close();
                }
            }
            catch (Exception)
            {
                return new List<string>();
            }


            // Restore the Original Size of the UIElement
            ViewBox_Page1.Height = originalHeight1;
            // Restores the sizes saved in step 1 so the on-screen layout is as it was before
            // rendering.
            ViewBox_Page1.Width = originalWidth1;
            ViewBox_Page2.Height = originalHeight1;
            ViewBox_Page2.Width = originalWidth1;

            // 釋放内存
            renderTargetBitmap2 = null;
            pngImage2 = null;

            GC.Collect(); // 强制垃圾回收
            GC.WaitForPendingFinalizers(); // 等待终结器完成
            GC.Collect(); // 再次强制垃圾回收

            // The paths are returned in page order.
            return new List<string>() { fileName1, fileName2 };
        }

        /// <summary>
        /// Approximates the xy chromaticity of daylight at a colour temperature in kelvin, using
        /// the CIE daylight-locus polynomials. One x formula covers the lower range and another the
        /// upper range, and y is then derived from x by a quadratic. Example: 6500 K gives t = 6.5,
        /// x ≈ 0.3128 and y ≈ 0.3292.
        /// </summary>
        private Point GetWhitePoint(int colorTemperature)
        {
            double newTemperature = colorTemperature / 1000.0;

            colorTemperature = Math.Max(4000, colorTemperature);
            colorTemperature = Math.Min(colorTemperature, 25000);

            double xValue;
            // The boundary value 7000 K goes to the second formula, while 6999 K uses the first.
            if (4000 <= colorTemperature && colorTemperature < 7000)
            {
                xValue = -4.607 / Math.Pow(newTemperature, 3) + 2.9678 / Math.Pow(newTemperature, 2) + 0.09911 / newTemperature + 0.244063;
            }
            else
            {
                xValue = -2.0064 / Math.Pow(newTemperature, 3) + 1.9018 / Math.Pow(newTemperature, 2) + 0.24748 / newTemperature + 0.23704;
            }
            // y depends only on x: with x = 0.3128, -3x² + 2.87x - 0.275 ≈ 0.3292.
            double yValue = -3 * Math.Pow(xValue, 2) + 2.87 * xValue - 0.275;
            return new Point(xValue, yValue);
        }

        /// <summary>
        /// Maps an xy chromaticity onto the 140-unit gamut canvas. x scales directly, and y is
        /// flipped because canvas Y grows downward. Example: red at (0.64, 0.33) lands at (89.6,
        /// 93.8).
        /// </summary>
        private Point GetGamutPoint(double x, double y)
        {
            double tempx = x * 140;
            double tempy = 140 * (1 - y);
            return new Point(tempx, tempy);
        }
    }
}
