/*
 * Fetches an XML update list over HTTP and picks the highest critical and highest optional update
 * whose code exceeds the running assembly's. It also checks Authenticode signatures through
 * PowerShell. The shared instance keeps its results in CriticalUpdate and OptionalUpdate across
 * calls, and records the check time both on itself and in AppConfigHelper. Version codes are
 * dotted versions with the dots removed, and CompareVersionCode compares them as digit strings.
 * IsAlreadySigned is static and does not touch the update state.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.Models;
using ZenviVel.Utilities;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Xml.Linq;
using System.Runtime.CompilerServices;
using System.Management.Automation.Runspaces;
using System.Management.Automation;

namespace ZenviVel.LiveUpdate
{
    public class LiveUpdateHelper
    {
        private ILogger _logger;
        private static readonly string DefaultUpdateVersionXMLPath = "https://downloads.example/pub/monitors/calibration-tool/update.xml";
        private string UpdateVersionXMLPath { get; set; } = DefaultUpdateVersionXMLPath;
        public UpdateViewModel CriticalUpdate { get; set; } = null;
        public UpdateViewModel OptionalUpdate { get; set; } = null;
        public string LastCheckTime = "--";
        private string _currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString().Replace(".", string.Empty);

        /// <summary>
        /// The lazy singleton calls the constructor with no logger, so Instance never logs, and its
        /// failures show only as a false result.
        /// </summary>
        private static readonly Lazy<LiveUpdateHelper> lazy = new Lazy<LiveUpdateHelper>(() => new LiveUpdateHelper());
        public static LiveUpdateHelper Instance
        {
            get { return lazy.Value; }
        }

        private LiveUpdateHelper(ILogger logger = null)
        {
            this._logger = logger;
        }

        public async Task<bool> CheckUpdate()
        {
            try
            {
                // With default credentials, the handler answers server authentication challenges
                // as the current Windows user.
                HttpClientHandler httpClientHandler = new HttpClientHandler
                {
                    UseDefaultCredentials = true
                };
                HttpClient client = new HttpClient(httpClientHandler);

                using (var response = await client.GetAsync(UpdateVersionXMLPath))
                using (var responseStream = await response.Content.ReadAsStreamAsync())
                using (var streamReader = new StreamReader(responseStream))
                {
                    // The time is taken once the response arrives and before parsing. GetAsync
                    // does not throw on an error status, so a rejected or unparsable check still
                    // updates the recorded time. The / and : in the format become the current
                    // culture's separators.
                    LastCheckTime = DateTime.Now.ToString("yyyy/MM/dd.HH:mm:ss");
                    AppConfigHelper.LastCheckUpdateDate = LastCheckTime;
                    string xmlData = streamReader.ReadToEnd();
                    XDocument? xmlDocument = XDocument.Parse(xmlData); ;
                    if (xmlDocument == null) return false;
                    if (xmlDocument.Root == null) return false;
                    // Only the first ZenviVel child of the root is read, and a feed without one
                    // gives false.
                    var updateNode = xmlDocument.Root.Element("ZenviVel");
                    if (updateNode == null) return false;
                    foreach (var node in updateNode.Elements())
                    {
                        if (node.Name.LocalName.Equals("Update"))
                        {
                            var versionName = node.Element("versionName")?.Value;
                            var version = node.Element("versionCode")?.Value;
                            var versionNote = node.Element("versionNote")?.Value;
                            var updateLevel = node.Element("updateLevel")?.Value;
                            var fileSize = node.Element("sizeBytes")?.Value;
                            var downloadLink = node.Element("downloadLink")?.Value;
                            var shaHash = node.Element("shaHash")?.Value;
                            // An Update entry missing any of the seven fields is skipped, not
                            // treated as an error.
                            if (versionName == null || version == null
                                || versionNote == null || updateLevel == null
                                || fileSize == null || downloadLink == null || shaHash == null)
                            {
                                continue;
                            }

                            // Codes are compared as numbers: "1000" ranks above "999".
                            if (CompareVersionCode(version, _currentVersion) > 0)
                            {
                                UpdateViewModel newUpdate;
                                // Level "0" fills the critical slot, "1" fills the optional slot,
                                // and any other level is ignored. Each slot keeps the highest code
                                // seen, and an equal code replaces the stored entry. Slots are not
                                // cleared first, so an update found by an earlier call stays until
                                // a higher one arrives.
                                switch (updateLevel)
                                { 
                                    case "0":
                                        newUpdate = new UpdateViewModel
                                        {
                                            Version = versionName,
                                            VersionCode = version,
                                            ChangeLog = versionNote,
                                            UpdateLevel = UpdateLevel.Critical,
                                            FileSize = long.Parse(fileSize),
                                            DownloadLink = downloadLink,
                                            SHAHash = shaHash
                                        };
                                        if (CriticalUpdate != null && CompareVersionCode(CriticalUpdate.VersionCode, newUpdate.VersionCode) > 0) { continue; }
                                        else { CriticalUpdate = newUpdate; }
                                        break;
                                    case "1":
                                        newUpdate = new UpdateViewModel
                                        {
                                            Version = versionName,
                                            VersionCode = version,
                                            ChangeLog = versionNote,
                                            UpdateLevel = UpdateLevel.Optional,
                                            FileSize = long.Parse(fileSize),
                                            DownloadLink = downloadLink,
                                            SHAHash = shaHash
                                        };
                                        if (OptionalUpdate != null && CompareVersionCode(OptionalUpdate.VersionCode, newUpdate.VersionCode) > 0) { continue; }
                                        else { OptionalUpdate = newUpdate; }
                                        break;
                                    default:
                                        continue;
                                }
                            }
                        }
                    }
                }
                // True means the feed was parsed, whether or not any update was found.
                return true;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Exception : " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Strips leading zeros, then ranks the longer string higher and compares equal lengths
        /// ordinally, which matches numeric order for digit-only codes. Example: "0450" against
        /// "1200" becomes "450" against "1200"; length 3 is below 4, so the result is negative.
        /// </summary>
        private static int CompareVersionCode(string a, string b)
        {
            a = a.TrimStart('0');
            b = b.TrimStart('0');
            if (a.Length != b.Length) return a.Length.CompareTo(b.Length);
            return string.CompareOrdinal(a, b);
        }

        public static bool IsAlreadySigned(string file, ILogger? logger = null)
        {
            try
            {
                // Each call builds and opens its own runspace for a single
                // Get-AuthenticodeSignature run.
                var initialState = InitialSessionState.CreateDefault();
                var runSpace = RunspaceFactory.CreateRunspace(initialState);
                runSpace.Open();
                var pipeline = runSpace.CreatePipeline();
                var command = new Command("Get-AuthenticodeSignature");
                command.Parameters.Add("FilePath", file);
                pipeline.Commands.Add(command);
                var psObject = pipeline.Invoke();
                runSpace.Close();
                // An empty pipeline result throws here and ends in the catch as false. True needs
                // a valid status and a signer subject containing the expected common name and
                // organization text.
                var signature = psObject[0].BaseObject as Signature;
                if (signature != null && signature.Status == SignatureStatus.Valid && signature.SignerCertificate != null && signature.SignerCertificate.Subject.Contains("CN=ObroDor Computer Inc, O=ObroDor Computer Inc"))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex) {
                logger?.LogError(ex, "Exception : " + ex.Message);
                return false;
            }
        }
    }
}
