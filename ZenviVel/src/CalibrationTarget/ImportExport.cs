/*
 * Moves customized calibration targets in and out of a portable JSON package. ImportExportTarget
 * is the flat exchange form of one target, mapping the internal EOTF and gamut values to its own
 * enums and back. ImportExportPackage wraps a list of them with a format version. ExportTargets
 * loads the stored list, wraps each target and writes the package to a chosen path. ImportTargets
 * reads a package, converts each entry, merges the result into the stored list by name and saves
 * it through CustomizedTargetHelper.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZenviVel.DataType;
using ZenviVel.Language;
using ZenviVel.Utilities;
using System.IO;
using System.Text;
using System.Windows;
using static ZenviVel.CalibrationTarget.CustomizedTarget;

namespace ZenviVel.CalibrationTarget
{
    /// <summary>
    /// The defaults describe an sRGB target with gamma 2.2, an 80-nit peak, a 1.2-nit minimum and a
    /// 6500 K / D65 white. Any value that the constructor or the imported JSON leaves untouched
    /// keeps them.
    /// </summary>
    public class ImportExportTarget
    {
        public string TargetName { get; set; } = string.Empty;
        public CalibrationTargetType TargetType { get; set; } = CalibrationTargetType.HardwareCalibration;
        public ColorCoordinateSystem ColorCoordinate { get; set; } = ColorCoordinateSystem.CIE_1931;
        /// <summary>
        /// CustomizeGamut is read only when this is Customized. Its six values are red x, y, green
        /// x, y, blue x, y in that order, which matches indices 0 to 5 in
        /// ConvertToCustomizedTarget.
        /// </summary>
        public GamutType Gamut { get; set; } = GamutType.sRGB;
        /// <summary>
        /// ++++++RGB++++++
        /// ++ 0.64,0.33++
        /// ++ 0.30,0.60++
        /// ++ 0.16,0.06++
        /// ++++++++++++++
        /// </summary>
        public double[] CustomizeGamut { get; set; } = new double[] { 0.64, 0.33, 0.3, 0.6, 0.16, 0.06 };
        public EOTFType EOTF { get; set; } = EOTFType.sRGB;
        public double Gamma { get; set; } = 2.2;
        /// <summary>
        /// target brightness value
        /// </summary>
        public double Brightness { get; set; } = 80;
        public BrightnessType MaxBrightnessType { get; set; } = BrightnessType.Nits;

        /// <summary>
        /// min brightness target
        /// </summary>
        public double MinBrightness { get; set; } = 1.2;
        public BrightnessType MinBrightnessType { get; set; } = BrightnessType.Nits;

        public WhitePointTargetType WhitePointType { get; set; } = WhitePointTargetType.ColorTemperature;
        public int ColorTemperature { get; set; } = 6500;
        /// <summary>
        /// white point chromaticity xy
        /// </summary>
        public double[] WhitePointCoordinate { get; set; } = new double[] { 0.3127,0.3290 };
        public WhitePointStandardValue WhitePointStandard { get; set; } = WhitePointStandardValue.D65;

        /// <summary>
        /// Json.NET builds this type through this constructor during import because it has no
        /// parameterless one. With no "target" property in the file it passes null, the early
        /// return keeps the defaults, and the JSON values are then assigned through the setters.
        /// </summary>
        public ImportExportTarget(CustomizedTarget target)
        {
            if (target == null)
                return;
            TargetName = target.Name;
            TargetType = target.TargetType;
            // EOTF values without a case here leave the sRGB default.
            switch (target.EOTF)
            {
                case DataType.EOTF.sRGB:
                    EOTF = EOTFType.sRGB;
                    break;
                case DataType.EOTF.Gamma:
                    EOTF = EOTFType.Gamma;
                    break;
                case DataType.EOTF.DICOM:
                    EOTF = EOTFType.DICOM;
                    break;
                case DataType.EOTF.PQ:
                    EOTF = EOTFType.PQ;
                    break;
                case DataType.EOTF.HLG:
                    EOTF = EOTFType.HLG;
                    break;
            }//EOTF
            Gamma = target.Gamma;

            // A customized gamut is exported as its three primaries, and the internal Gamut value
            // is not carried over in that case.
            if (target.IsCustomizedGamut)
            {
                Gamut = GamutType.Customized;
                CustomizeGamut = new double[]
                {
                    target.CustomizedRed.X, target.CustomizedRed.Y,
                    target.CustomizedGreen.X, target.CustomizedGreen.Y,
                    target.CustomizedBlue.X, target.CustomizedBlue.Y
                };
            }
            else
            {
                // Rec_709 is exported as sRGB, so after an import it comes back as sRGB; gamuts
                // with no case here keep the sRGB default.
                switch (target.Gamut)
                {
                    case DataType.Gamut.sRGB:
                    case DataType.Gamut.Rec_709:
                        Gamut = GamutType.sRGB;
                        break;
                    case DataType.Gamut.Adobe_RGB:
                        Gamut = GamutType.AdobeRGB;
                        break;
                    case DataType.Gamut.DCI_P3:
                        Gamut = GamutType.DCI;
                        break;
                    case DataType.Gamut.EBU:
                        Gamut = GamutType.EBU;
                        break;
                    case DataType.Gamut.BT_2020:
                        Gamut = GamutType.Rec2020;
                        break;
                    case DataType.Gamut.SMPTE_C:
                        Gamut = GamutType.SMPTE_C;
                        break;
                    case DataType.Gamut.Panel_Native:
                        Gamut = GamutType.PanelNative;
                        break;
                }//Gamut
            }//gamut
            MaxBrightnessType = target.MaxBrightnessType;
            Brightness = target.Brightness;
            MinBrightnessType = target.MinBrightnessType;
            // NaN or infinity is written as 0, the same rule LoadFromFile applies, so the exported
            // minimum is a finite number.
            if (double.IsNaN(target.MinBrightness) || double.IsInfinity(target.MinBrightness))
            {
                MinBrightness = 0;
            }
            else
            {
                MinBrightness = target.MinBrightness;
            }
            WhitePointType = target.WhitePointType;
            ColorTemperature = target.ColorTemperature;
            WhitePointStandard = target.WhiteStandard;
            // The white point coordinate is copied whatever WhitePointType is, so the xy pair
            // survives a round trip even when a colour temperature or a standard is the active
            // choice.
            WhitePointCoordinate = new double[] { target.CustomizedColorTarget.X, target.CustomizedColorTarget.Y };
        }//constructer

        /// <summary>
        /// Builds a new internal target from the exchange values, stamping it with the given
        /// package version and the current time. It indexes WhitePointCoordinate[0] and [1] and,
        /// for a customized gamut, CustomizeGamut[0] to [5]. Shorter or missing arrays in the JSON
        /// therefore throw, and ImportTargets catches that per entry and skips the target.
        /// </summary>
        public CustomizedTarget ConvertToCustomizedTarget(Version version)
        {
            CustomizedTarget target = new CustomizedTarget()
            {
                CreatedDate = DateTimeOffset.Now,
                Version = version,
                Name = this.TargetName,
                TargetType = this.TargetType,
                Gamma = this.Gamma,
                MaxBrightnessType = this.MaxBrightnessType,
                Brightness = this.Brightness,
                MinBrightnessType = this.MinBrightnessType,
                MinBrightness = this.MinBrightness,
                WhitePointType = this.WhitePointType,
                ColorTemperature = this.ColorTemperature,
                WhiteStandard = this.WhitePointStandard,
                CustomizedColorTarget = new Point(this.WhitePointCoordinate[0], this.WhitePointCoordinate[1]),
                IsCustomizedGamut = false,
            };

            // EOTFType values without a case leave whatever EOTF a new CustomizedTarget starts
            // with.
            switch (this.EOTF)
            {
                case EOTFType.sRGB:
                    target.EOTF = DataType.EOTF.sRGB;
                    break;
                case EOTFType.Gamma:
                    target.EOTF = DataType.EOTF.Gamma;
                    break;
                case EOTFType.DICOM:
                    target.EOTF = DataType.EOTF.DICOM;
                    break;
                case EOTFType.PQ:
                    target.EOTF = DataType.EOTF.PQ;
                    break;
                case EOTFType.HLG:
                    target.EOTF = DataType.EOTF.HLG;
                    break;
            }//EOTF

            // Gamut values without a case leave the gamut a new CustomizedTarget starts with, and
            // IsCustomizedGamut stays false.
            switch (this.Gamut)
            {
                case GamutType.sRGB:
                    target.Gamut = DataType.Gamut.sRGB;
                    break;
                case GamutType.AdobeRGB:
                    target.Gamut = DataType.Gamut.Adobe_RGB;
                    break;
                case GamutType.DCI:
                    target.Gamut = DataType.Gamut.DCI_P3;
                    break;
                case GamutType.PanelNative:
                    target.Gamut = DataType.Gamut.Panel_Native;
                    break;
                case GamutType.Rec2020:
                    target.Gamut = DataType.Gamut.BT_2020;
                    break;
                case GamutType.EBU:
                    target.Gamut = DataType.Gamut.EBU;
                    break;
                case GamutType.SMPTE_C:
                    target.Gamut = DataType.Gamut.SMPTE_C;
                    break;
                // A customized gamut is stored as sRGB plus IsCustomizedGamut and the three
                // primaries. The constructor recognises this shape through IsCustomizedGamut and
                // turns it back into Customized on export.
                case GamutType.Customized:
                    target.Gamut = DataType.Gamut.sRGB;
                    target.IsCustomizedGamut = true;
                    target.CustomizedRed = new Point(CustomizeGamut[0], CustomizeGamut[1]);
                    target.CustomizedGreen = new Point(CustomizeGamut[2], CustomizeGamut[3]);
                    target.CustomizedBlue = new Point(CustomizeGamut[4], CustomizeGamut[5]);
                    break;

            }//Gamut

            return target;
        }//convert to customizedtarget

    }//ImportExportTarget

    public class ImportExportPackage
    {
        /// <summary>
        /// New packages, including every export, carry 1.0.0. An imported package holds whatever
        /// version its JSON gives, and ImportTargets stamps that on each converted target.
        /// </summary>
        private static Version _version = new Version(1, 0, 0);
        public Version version {  get; set; } = _version;
        public List<ImportExportTarget> targets { get; set; } = new List<ImportExportTarget>();
    }//ImportExportPackage

    public static class ImportExportHelper
    {
        /// <summary>
        /// Merges the targets from a package file into the stored list and saves the result.
        /// Returns false when the file cannot be read or parsed, or when anything outside the
        /// per-target loop throws.
        /// </summary>
        public static bool ImportTargets(string file, ILogger logger)
        {
            try
            {
                // load file
                List<CustomizedTarget> currentLists = CustomizedTargetHelper.LoadFromFile(logger);
                string json = File.ReadAllText(file, Encoding.UTF8);

                ImportExportPackage package = JsonConvert.DeserializeObject<ImportExportPackage>(json);

                if (package == null)
                {
                    logger.LogError("Deserialize json file failed");
                    return false;
                }

                // Keyed by name, so duplicate names already in the stored list make ToDictionary
                // throw. The outer catch then returns false and nothing is saved.
                var current = currentLists.ToDictionary(x => x.Name, x => x);

                foreach (ImportExportTarget target in package.targets)
                {
                    try
                    {
                        var newTarget = target.ConvertToCustomizedTarget(package.version);
                        // Entries with the same name are replaced rather than duplicated: stored A
                        // and B plus imported B and C give A, the imported B, and C. Within one
                        // package, a later entry with a repeated name wins.
                        current[newTarget.Name] = newTarget;
                    }
                    catch (Exception ex)
                    {
                        // A bad entry is logged and skipped, and the remaining entries are still
                        // merged.
                        logger.LogError(ex, "Parsing import taget failed");
                    }
                }//foreach

                // Dictionary order carries no meaning, so the merged list is sorted before saving,
                // like every other save path here.
                currentLists = current.Values.ToList();
                currentLists.Sort();
                CustomizedTargetHelper.SaveToFile(currentLists, logger);

                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Import targets failed");
                return false;
            }
        }

        /// <summary>
        /// Writes every stored target to filePath as a version 1.0.0 package, replacing any file
        /// already there. The stored list is left alone apart from what LoadFromFile does on its
        /// own: it creates target.json if missing and rewrites an old-format file.
        /// </summary>
        public static bool ExportTargets(string filePath, ILogger logger)
        {
            try
            {
                // load file
                List<CustomizedTarget> currentLists = CustomizedTargetHelper.LoadFromFile(logger);
                ImportExportPackage package = new ImportExportPackage();

                foreach (CustomizedTarget target in currentLists)
                {
                    package.targets.Add(new ImportExportTarget(target));
                }

                string json = JsonConvert.SerializeObject(package);
                File.WriteAllText(filePath, json, Encoding.UTF8);

                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Export targets failed");
                return false;
            }
        }
    }//ImportExportHelper
}//ZenviVel.CalibrationTarget
