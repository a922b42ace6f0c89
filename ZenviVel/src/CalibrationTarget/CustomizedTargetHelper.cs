/*
 * Keeps the list of customized calibration targets in one JSON file under the target path, reading
 * it with LoadFromFile and overwriting it with SaveToFile. LoadFromFile looks at the Version of
 * the first array element through GetCurrentVersion to choose a format. Older files are read as V1
 * records, converted, sorted and written straight back in the current format. Current files are
 * sorted and have unusable MinBrightness values reset. Both public methods share a static logger
 * that is replaced whenever a non-null one is passed, and any failure ends in an empty list rather
 * than an exception.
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

namespace ZenviVel.CalibrationTarget
{
    public static class CustomizedTargetHelper
    {
        /// <summary>
        /// file that stores the customized targets
        /// </summary>
        private static readonly string mTargetFileName = FileHelper.TargetPath + "\\target.json";
        /// <summary>
        /// Kept across calls, so a later call without a logger still logs to the last one given.
        /// GetCurrentVersion has no logger parameter and relies on an earlier LoadFromFile or
        /// SaveToFile having set this.
        /// </summary>
        private static ILogger? _logger = null;

        /// <summary>
        /// read file in target path
        /// If doesn't exist, a new file will be created automatically
        /// </summary>
        /// <returns></returns>
        public static List<CustomizedTarget> LoadFromFile(ILogger? logger = null)
        {
            try
            {
                if (logger != null)
                {
                    _logger = logger;
                }

                if (File.Exists(mTargetFileName))
                {
                    string jsonString = File.ReadAllText(mTargetFileName, Encoding.UTF8);
                    try
                    {
                        // An empty file, such as the one created below on first run, makes
                        // JArray.Parse fail inside GetCurrentVersion. That failure reaches this
                        // method as InvalidCastException, so the result is an empty list.
                        Version? fileVersion = GetCurrentVersion(jsonString);

                        if (fileVersion == null)
                        {
                            return new List<CustomizedTarget>();
                        }

                        // A first element without a Version key comes back as 0.0.0, so it takes
                        // this conversion path whenever the current version is above that. Only
                        // the first element is inspected, and the whole file is assumed to share
                        // its format.
                        if (fileVersion < CustomizedTarget.CURRENT_VERISON)
                        {
                            //convert format 
                            List<CustomizedTargetV1>? targetsv1 =
                                JsonConvert.DeserializeObject<List<CustomizedTargetV1>>(jsonString);

                            List<CustomizedTarget> targets = new List<CustomizedTarget>();

                            if (targetsv1 != null)
                            {
                                foreach (CustomizedTargetV1 v1 in targetsv1)
                                {
                                    targets.Add(CustomizedTarget.ConvertFromV1(v1));
                                }
                                targets.Sort();
                                // Writing the converted list back means the next load finds the
                                // current format and skips this conversion. If the V1 data
                                // deserializes to null, control leaves this branch and reaches the
                                // empty list at the end.
                                SaveToFile(targets, _logger);
                                return targets;
                            }
                        }//low version
                        else
                        {
                            List<CustomizedTarget>? targets = 
                                JsonConvert.DeserializeObject<List<CustomizedTarget>>(jsonString);
                            if (targets != null)
                            {
                                // Order comes from CustomizedTarget's own comparison, and every
                                // load and save path in these files sorts before handing the list
                                // on.
                                targets.Sort();
                                foreach (CustomizedTarget target in targets)
                                {
                                    // A NaN or infinite minimum brightness is replaced with 0 in
                                    // memory only; the file is not rewritten here.
                                    if (double.IsNaN(target.MinBrightness) || double.IsInfinity(target.MinBrightness))
                                    {
                                        target.MinBrightness  = 0;
                                    }
                                }

                                return targets;
                            }

                            return new List<CustomizedTarget>();
                        }//current version 
                    }
                    catch (InvalidCastException ice)
                    {
                        _logger?.LogError(ice, "Parsing failed");
                        return new List<CustomizedTarget>();
                    }
                }//file exists
                else
                {
                    // Close releases the handle returned by File.Create at once, so a later
                    // SaveToFile can open the same file for writing.
                    File.Create(mTargetFileName).Close();
                }
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Customized target loadFromFile Failed.");
                Console.WriteLine(ex.Message);
            }
            return new List<CustomizedTarget>();
        }

        public static bool SaveToFile(List<CustomizedTarget> lists, ILogger? logger = null)
        {
            try
            {
                if (logger != null)
                {
                    _logger = logger;
                }

                // The whole list is serialized and replaces the file contents without merging with
                // what is on disk, so callers must pass the complete list.
                string json = JsonConvert.SerializeObject(lists);
                File.WriteAllText(mTargetFileName, json, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Customized target saveToFile Failed.");
                Console.WriteLine(ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the Version string of the first array element parsed as a Version, e.g.
        /// "Version": "2.0.0" gives 2.0.0, or 0.0.0 when that element has no Version key. Several
        /// inputs throw: a non-array document, an empty array, a first element that is not an
        /// object, or an unparsable version string. The catch below logs each of these and rethrows
        /// it as InvalidCastException, the one exception type LoadFromFile handles on its own.
        /// </summary>
        private static Version? GetCurrentVersion(string json)
        {
            try
            {
                JArray targets = JArray.Parse(json);

                if (targets.HasValues)
                {
                    JObject firstTarget = (JObject)targets[0];
                    if (firstTarget.ContainsKey("Version"))
                    {
                        if (Version.TryParse(firstTarget["Version"].Value<string>(), out Version? result) &&
                            result != null)
                        {
                            return result;
                        }
                        else
                        {
                            throw new InvalidCastException("Json file is wrong format");
                        }
                    }//has Version key 

                    return new Version(0, 0, 0);
                }
                else
                {
                    throw new InvalidCastException("Json file is wrong format");
                }        
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Parsing json failed");
                throw new InvalidCastException("Json file is wrong format");
            }
        }

    }//CustomizedTargetHelper
}//ZenviVel.CalibrationTarget
