/*
 * Reads a semicolon-separated verification result file into this object and derives report strings
 * from the color target it holds. The second line gives summary figures, found by label or at
 * fixed columns; each line from the fourth on gives one measured pattern. Those rows are then
 * split into gamut, gamma, color and DICOM lists at fixed row positions. The layout depends on
 * whether the summary has an "HDR" field or ColorTarget.EOTF is DICOM, so ColorTarget should hold
 * the calibration's target before the import. The two ParseValue overloads turn text fields into
 * numbers with the invariant culture.
 */
using Newtonsoft.Json;
using ZenviVel.DataType;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ZenviVel.CalibrationTarget
{
    public class CalibrationResult
    {
        /// <summary>
        /// The file needs at least four lines, and enough pattern rows for the chosen layout: 36
        /// for HDR, 21 for DICOM and 40 for SDR. When overwriteTargetBrightness is true, summary
        /// columns 7 and 8 replace ColorTarget.Brightness and MinBrightness.
        /// </summary>
        public void ImportFromResultFile(string filePath, bool overwriteTargetBrightness = true)
        {
            using (StreamReader reader = new StreamReader(filePath))
            {
                // The first line is read and dropped; the second, read next, is the summary that
                // the rest of the method uses.
                string text = reader.ReadLine();
                text = reader.ReadLine();
                var summary = text.Split(';');

                // Each label field is followed by its value, so ++i reads the value and the loop
                // then steps past it. For example, "Avg_deltaE;1.35" sets AverageDeltaE to 1.35,
                // and "Avg_deltaE;n/a" sets it to NaN.
                for (int i = 0; i < summary.Count(); i++)
                {
                    if (summary[i].Equals("Avg_deltaE"))
                    {
                        double d = 0;
                        // On failure TryParse leaves d at 0, so NaN is set explicitly to keep an
                        // unreadable value apart from a real zero.
                        if (!double.TryParse(summary[++i], NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                        {
                            d = double.NaN;
                        }
                        AverageDeltaE = d;
                    }
                    else if (summary[i].Equals("Gamma"))
                    {

                        double d = 0;
                        if (!double.TryParse(summary[++i], NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                        {
                            d = double.NaN;
                        }
                        AverageGamma = d;
                    }
                    else if (summary[i].Equals("TypDeltaJNDDivGL"))
                    {
                        double d = 0;
                        if (!double.TryParse(summary[++i], NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                        {
                            d = double.NaN;
                        }
                        DeltaJND = d;
                    }
                }

                // These two values come from fixed positions rather than labels. If a field does
                // not parse, the current ColorTarget value is kept.
                if (overwriteTargetBrightness)
                {
                    double targetBrightness = 0;
                    double minTargetBrithness = 0;
                    if (double.TryParse(summary[7], NumberStyles.Float, CultureInfo.InvariantCulture, out targetBrightness))
                    {
                        ColorTarget.Brightness = targetBrightness;
                    }
                    if (double.TryParse(summary[8], NumberStyles.Float, CultureInfo.InvariantCulture, out minTargetBrithness))
                    {
                        ColorTarget.MinBrightness = minTargetBrithness;
                    }
                }

                // The third line is read and not used; pattern rows start on the next line.
                text = reader.ReadLine();
                List<VerifyDataSet> VerifyData = new List<VerifyDataSet>();
                double? dE;
                // Each pass reads one row, and the loop stops once Peek reports the end of the
                // stream. Field 0 is not read. Fields 1–3 are pattern RGB, 4–6 measured XYZ, 7
                // target Y, 8 deltaE, 9 CT, 10–12 Lab a, b, L, and 13–15 the DLL, DLL standard and
                // DICOM error values.
                do
                {
                    text = reader.ReadLine();
                    var arr = text.Split(';');
                    PatternData pd = new PatternData(0, 0, 0);
                    MeasureData md = new MeasureData();
                    MeasureData td = new MeasureData();
                    LabData ld = new LabData();

                    // These are reset for every row, so a value from an earlier row never carries
                    // over.
                    dE = 0;
                    double? dLL = 0;
                    double? dLL_Standard = 0;
                    double? DICOMError = 0;

                    // Pattern and measured fields fall back to -1 and Lab fields to 0, while the
                    // nullable fields become null. For example, an empty field 8 gives DeltaE
                    // null, and an empty field 4 gives X = -1.
                    pd.R = (int)ParseValue(arr[1], -1);
                    pd.G = (int)ParseValue(arr[2], -1);
                    pd.B = (int)ParseValue(arr[3], -1);

                    md.X = ParseValue(arr[4], -1);
                    md.Y = ParseValue(arr[5], -1);
                    md.Z = ParseValue(arr[6], -1);

                    td.Y = ParseValue(arr[7], -1);

                    dE = ParseValue(arr[8]);

                    md.CT = ParseValue(arr[9]);
                    ld.a = ParseValue(arr[10], 0);
                    ld.b = ParseValue(arr[11], 0);
                    ld.L = ParseValue(arr[12], 0);
                    dLL = ParseValue(arr[13]);
                    dLL_Standard = ParseValue(arr[14]);
                    DICOMError = ParseValue(arr[15]);

                    VerifyData.Add(new VerifyDataSet
                    {
                        PatternData = pd,
                        MeasureData = md,
                        TargetData = td,
                        LabData = ld,
                        DeltaE = dE,
                        DLL = dLL,
                        DLLStandard = dLL_Standard,
                        DICOMError = DICOMError
                    });


                } while (reader.Peek() >= 0);

                // Enumerable.Contains on the split array matches a whole field, so only a field
                // that is exactly "HDR" selects this layout.
                if (summary.Contains("HDR")) // HDR
                {
                    // All four lists are cleared so a repeated import does not add to old rows.
                    // MaxDeltaE is not reset, so it ends as the larger of its earlier value and
                    // this file's rows.
                    GammaVerifyData.Clear();
                    GamutVerifyData.Clear();
                    ColorVerifyData.Clear();
                    DICOMVerifyData.Clear();

                    // In the HDR layout, rows 0–2 and row 35 make up the gamut set.
                    GamutVerifyData.Add(VerifyData[0]);
                    GamutVerifyData.Add(VerifyData[1]);
                    GamutVerifyData.Add(VerifyData[2]);
                    GamutVerifyData.Add(VerifyData[35]);

                    // Every row from 3 on goes to gamma, then the list is put in order by
                    // VerifyDataSet's default comparer.
                    for (int i = 3; i < VerifyData.Count; i++)
                    {
                        GammaVerifyData.Add(VerifyData[i]);
                    }
                    GammaVerifyData.Sort();

                    // Color rows start at 4, one later than the gamma rows, and only rows that
                    // have a DeltaE are kept.
                    for (int i = 4; i < VerifyData.Count; i++)
                    {
                        if (VerifyData[i].DeltaE != null)
                        {
                            ColorVerifyData.Add(VerifyData[i]);

                            // Record the max DeltaE data
                            {
                                dE = VerifyData[i].DeltaE;
                                // A lifted comparison with null is false, so null rows never
                                // change the maximum. For example, starting from 0, DeltaE values
                                // 1.5, null and 0.8 leave MaxDeltaE at 1.5.
                                if (dE > MaxDeltaE && dE != null)
                                {
                                    dE = VerifyData[i].DeltaE;
                                    MaxDeltaE = (double)dE;
                                }
                            }
                        }
                    }

                    ColorVerifyData.Sort();
                }
                else if (ColorTarget.EOTF == EOTF.DICOM)
                {
                    // In the DICOM layout, the color list stays empty and MaxDeltaE keeps its
                    // value.
                    GammaVerifyData.Clear();
                    GamutVerifyData.Clear();
                    ColorVerifyData.Clear();
                    DICOMVerifyData.Clear();

                    // Gamut takes rows 0–2 plus row 20, which is also the last DICOM row.
                    GamutVerifyData.Add(VerifyData[0]);
                    GamutVerifyData.Add(VerifyData[1]);
                    GamutVerifyData.Add(VerifyData[2]);
                    GamutVerifyData.Add(VerifyData[20]);

                    // The bound is inclusive, so rows 3 to 20 (18 rows) go into both the DICOM
                    // list and the gamma list, in file order and unsorted.
                    for (int i = 3; i <= 20; i++)
                    {
                        DICOMVerifyData.Add(VerifyData[i]);
                        GammaVerifyData.Add(VerifyData[i]);
                    }
                }
                else // SDR
                {
                    // In the SDR layout, 40 rows are read by index, with row 39 the highest.
                    GammaVerifyData.Clear();
                    GamutVerifyData.Clear();
                    ColorVerifyData.Clear();
                    DICOMVerifyData.Clear();

                    // Rows 0–7 are interleaved with rows 32–39 to build 16 gamma points, with row
                    // 39 placed first. This order is kept, since the list is not sorted
                    // afterwards.
                    GammaVerifyData.Add(VerifyData[39]);
                    GammaVerifyData.Add(VerifyData[0]);
                    GammaVerifyData.Add(VerifyData[32]);
                    GammaVerifyData.Add(VerifyData[1]);
                    GammaVerifyData.Add(VerifyData[33]);
                    GammaVerifyData.Add(VerifyData[2]);
                    GammaVerifyData.Add(VerifyData[34]);
                    GammaVerifyData.Add(VerifyData[3]);
                    GammaVerifyData.Add(VerifyData[35]);
                    GammaVerifyData.Add(VerifyData[4]);
                    GammaVerifyData.Add(VerifyData[36]);
                    GammaVerifyData.Add(VerifyData[5]);
                    GammaVerifyData.Add(VerifyData[37]);
                    GammaVerifyData.Add(VerifyData[6]);
                    GammaVerifyData.Add(VerifyData[38]);
                    GammaVerifyData.Add(VerifyData[7]);

                    // Gamut uses rows 10, 14, 18 and 7; row 7 also appears in the gamma list.
                    GamutVerifyData.Add(VerifyData[10]);
                    GamutVerifyData.Add(VerifyData[14]);
                    GamutVerifyData.Add(VerifyData[18]);
                    GamutVerifyData.Add(VerifyData[7]);

                    // Rows 0–31 all go to the color list, including rows with a null DeltaE,
                    // unlike the HDR layout; null rows only skip the maximum check.
                    for (int i = 0; i < 32; i++)
                    {
                        ColorVerifyData.Add(VerifyData[i]);

                        // Record the max DeltaE data
                        {
                            dE = VerifyData[i].DeltaE;
                            if (dE > MaxDeltaE && dE != null)
                            {
                                dE = VerifyData[i].DeltaE;
                                MaxDeltaE = (double)dE;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the text does not parse or parses to NaN. With the invariant culture,
        /// "NaN" parses, so it still gives null, and "1.5" gives 1.5.
        /// </summary>
        private static double? ParseValue(string value)
        {
            double? result;
            double d = 0;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                result = null;
            }
            else
            {
                if (double.IsNaN(d))
                    result = null;
                else
                    result = d;
            }
            return result;
        }

        /// <summary>
        /// Works like the nullable overload but returns defValue instead of null. For example,
        /// ("x", -1) gives -1 and ("2e3", -1) gives 2000, since NumberStyles.Float allows
        /// exponents.
        /// </summary>
        private static double ParseValue(string value, double defValue)
        {
            double result;
            double d = 0;
            if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                result = defValue;
            }
            else
            {
                if (double.IsNaN(d) == true)
                    result = defValue;
                else
                    result = d;
            }
            return result;
        }

        /// <summary>
        /// return Target Name
        /// </summary>
        [JsonIgnore]
        public string TargetName => ColorTarget.TargetName;

        /// <summary>
        /// Return the Gamut String, for order Scheme, REC709
        /// </summary>
        [JsonIgnore]
        public string TargetGamutString
        {
            get
            {
                // Any Gamut value not listed below gives "Unknow"; sRGB and Rec_709 share one
                // label.
                string gamut = "Unknow";
                switch (ColorTarget.TargetGamut)
                {
                    case Gamut.sRGB: gamut = "sRGB/BT. 709"; break;
                    case Gamut.Adobe_RGB: gamut = "Adobe RGB"; break;
                    case Gamut.Rec_709: gamut = "sRGB/BT. 709"; break;
                    case Gamut.DCI_P3: gamut = "DCI-P3"; break;
                    case Gamut.BT_2020: gamut = "BT. 2020"; break;
                    case Gamut.Panel_Native: gamut = "Native"; break;
                    case Gamut.EBU: gamut = "EBU"; break;
                    case Gamut.SMPTE_C: gamut = "SMPTE-C"; break;
                }
                return gamut;
            }
        }

        /// <summary>
        /// Return the Gamma Value, for order Scheme, REC709
        /// </summary>
        [JsonIgnore]
        public double TargetGamma => ColorTarget.Gamma;

        /// <summary>
        /// Return the White Point String, for order Scheme, D65
        /// </summary>
        [JsonIgnore]
        public string WhitePointString => "D" + (ColorTarget.ColorTemperature / 100).ToString("F0");

        /// <summary>
        /// return the CreateDate String, for order Scheme, REC709
        /// </summary>
        [JsonIgnore]
        public string CreateDateString => CreateDate.ToString("yyyy/MM/dd");

        /// <summary>
        /// return the CreateDate String, for Save File
        /// </summary>
        [JsonIgnore]
        public string CreateDateSaveString => CreateDate.ToString("yyyyMMddHHmm");

        /// <summary>
        /// return the Target Info String, for Report generation
        /// </summary>
        [JsonIgnore]
        public string TargetSummaryString
        {
            // Parts are joined in a fixed order: the range, the gamut, the EOTF, the gamma value
            // (only when the EOTF is Gamma), then the white point. For example, SDR, sRGB, gamma
            // 2.2 and a 6500 temperature give "SDR;TargetGamut:sRGB/BT. 709EOTF:Gamma;
            // 2.2WhitePoint:6500K".
            get
            {
                StringBuilder ts = new StringBuilder();
                if (ColorTarget.IsHDR)
                {
                    ts.Append("HDR;");
                }
                else
                {
                    ts.Append("SDR;");
                }
                ts.Append($"TargetGamut:{TargetGamutString}");
                ts.Append($"EOTF:{ColorTarget.EOTF};");
                if (ColorTarget.EOTF == EOTF.Gamma)
                {
                    ts.Append($" {TargetGamma.ToString("F1")}");
                }
                // The white point text comes from the custom coordinate, the standard table, or
                // otherwise the color temperature in kelvin, depending on WhitePointType.
                if (ColorTarget.WhitePointType == WhitePointTargetType.ColorCoordinate)
                {
                    ts.Append($"WhitePoint:{ColorTarget.CustomizedColorTarget}");
                }
                else if (ColorTarget.WhitePointType == WhitePointTargetType.StanardValue)
                {
                    // WhiteStandard must have an entry in WhitePointStandardDict, or the indexer
                    // throws KeyNotFoundException.
                    ts.Append($"WhitePoint:{WhitePointStandard.WhitePointStandardDict[ColorTarget.WhiteStandard]}");
                }
                else
                {
                    ts.Append($"WhitePoint:{ColorTarget.ColorTemperature}K");
                }
                return ts.ToString();
            }

        }

        /// <summary>
        /// Current Calibration Color Target Setting
        /// </summary>
        public UserModeTarget ColorTarget { get; set; } = new UserModeTarget();

        /// <summary>
        /// Calibration Gamut Verify Data
        /// </summary>
        public List<VerifyDataSet> GamutVerifyData { get; set; } = new List<VerifyDataSet>();

        /// <summary>
        /// Calibration Gamma Verify Data
        /// </summary>
        public List<VerifyDataSet> GammaVerifyData { get; set; } = new List<VerifyDataSet>();

        /// <summary>
        /// Calibration Color Verify Data
        /// </summary>
        public List<VerifyDataSet> ColorVerifyData { get; set; } = new List<VerifyDataSet> ();

        /// <summary>
        /// Calibration DICOM Verify Data
        /// </summary>
        public List<VerifyDataSet> DICOMVerifyData { get; set; } = new List<VerifyDataSet>();

        /// <summary>
        /// Uniformity Target
        /// </summary>
        public UniformityConfig UniformityTarget { get; set; } = UniformityConfig.Uniformity_Off;

        /// <summary>
        /// Uniformity Verify Data
        /// </summary>
        public List<UniformityBlockData> UnifomityVerifyData { get; set; } = null;

        /// <summary>
        /// OSD Brightness Level
        /// </summary>
        public int OSDBrightness { get; set; } = 10;

        /// <summary>
        /// Modify Brightness, Brightness(cd/m2)
        /// </summary>
        public double? ModifyBrightness = null;

        /// <summary>
        /// Device ModelName
        /// </summary>
        public string ModelName { get; set; } = "";

        /// <summary>
        /// Device SerialNumber
        /// </summary>
        public string SerialNumber { get; set; } = "";

        /// <summary>
        /// Calibration Type
        /// </summary>
        public CalibrationType CalibrationType { get; set; } = CalibrationType.Hardware;

        /// <summary>
        /// Calibration Source, Local or Cloud
        /// </summary>
        public AppointmentSource Source { get; set; } = AppointmentSource.Local;

        /// <summary>
        /// Calibrator Used
        /// </summary>
        public string Calibrator { get; set; } = "";

        /// <summary>
        /// Calibration Create Date
        /// </summary>
        public DateTimeOffset CreateDate { get; set; } = DateTimeOffset.Now;

        /// <summary>
        /// Calibration Average Gamma, for Verify
        /// </summary>
        public double AverageGamma { get; set; } = 2.2;

        /// <summary>
        /// Calibration Average DeltaE
        /// </summary>
        public double AverageDeltaE { get; set; } = 0;

        /// <summary>
        /// Calibration Max DeltaE
        /// </summary>
        public double MaxDeltaE { get; set; } = 0;

        /// <summary>
        /// Calibration DeltaJND
        /// </summary>
        public double DeltaJND { get; set; } = 0;
    }
}
