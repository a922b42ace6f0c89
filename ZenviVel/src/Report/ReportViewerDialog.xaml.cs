/*
 * Shows rendered calibration report pages in a WPF dialog and lets the user apply the calibration,
 * export the report as PDF, export ICC profiles, or cancel. One constructor takes fresh
 * calibration results, builds a HistoryModel for each, renders its pages and gathers ICC profiles
 * from the temp folders. The other reads a saved result JSON from a history folder and opens
 * read-only. Apply runs on a BackgroundWorker that copies temp calibration data into per-history
 * folders, registers the history with the monitor model and applies the mode or installs the ICC
 * profile. PDF export runs on a second worker.
 */
using Newtonsoft.Json;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Microsoft.Extensions.Logging;
using ZenviVel.CalibrationTarget;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.Utilities;
using PelneZaHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZenviVel.Report
{
    /// <summary>
    /// Interaction logic for ReportViewerDialog.xaml
    /// </summary>
    public partial class ReportViewerDialog : Window
    {
        /// <summary>
        /// Codes that ApplyWorker_DoWork stores in e.Result; ApplyWorker_RunWorkerCompleted treats
        /// Success as the only good outcome and anything else as failure.
        /// </summary>
        public enum ApplyErrorCode
        {
            Success = 0,
            CopyDatasFailed = -1,
            ApplyModeFailed = -2
        }

        /// <summary>
        /// Calibration results in the order received. Entry i pairs with HistoryList[i], because
        /// the first constructor appends one HistoryModel per result in the same loop; the apply
        /// worker and the cloud upload export index both lists together. Empty in history-view
        /// mode.
        /// </summary>
        private List<CalibrationResult> _reportList;
        private BackgroundWorker _applyWorker;
        private BackgroundWorker _exportWorker;
        private bool _isViewMode;
        /// <summary>
        /// Paths of the rendered report page images in page order, filled by either constructor;
        /// both the PDF export worker and the cloud upload PDF draw one page per entry.
        /// </summary>
        private List<string> _reportImagePath;
        private ILogger _logger;
        private MessageBroker.IProArtMessageCenter? _messageCenter;
        private string _viewHistoryName = "";
        /// <summary>
        /// ICC profile paths found for the shown results; the count enables ExportIccButton and
        /// makes ExportIccButton_Click choose between a single-file save and a folder export.
        /// </summary>
        private List<string> _iccProfiles = new List<string>();

        /// <summary>
        /// One HistoryModel per report. In calibration mode it is built from _reportList; in view
        /// mode it holds just the history that was passed in.
        /// </summary>
        public List<HistoryModel> HistoryList { get; private set; } = new List<HistoryModel>();
        /// <summary>
        /// Argument handed to _exportWorker: the PDF target path and the image files to place one
        /// per page, in list order.
        /// </summary>
        internal class ExportReportData
        {
            public string SaveFilePath { get; set; } = string.Empty;
            public List<string> ExportFiles { get; set; } = new List<string>();
        }

        private ZenviVelCore.ICalibrationControl? _calibrationControl = null;
        /// <summary>
        /// Set by a constructor when rendering produced no page; Window_Loaded then closes the
        /// dialog, because WPF does not allow DialogResult to be set before the window is shown.
        /// </summary>
        private bool _isError = false;
        /// <summary>
        /// When true, Window_Loaded starts the apply step on its own and ApplyButton_Click skips
        /// the naming prompt.
        /// </summary>
        private bool _autoStart = false;
        public ApplyErrorCode ErrorCode = ApplyErrorCode.Success;
        /// <summary>
        /// Defaults to a fresh instance when no metadata is passed; its Source and TaskID are
        /// copied into every HistoryModel, and a Cloud source makes the apply completion write
        /// upload files.
        /// </summary>
        private Appointment.ColorCenterMetaData _colorCenterMetaData = new Appointment.ColorCenterMetaData();

        //For Calibration
        public ReportViewerDialog(List<CalibrationResult> resultList, ZenviVelCore.ICalibrationControl calibrationControl, ILogger logger, bool autoStart = false, MessageBroker.IProArtMessageCenter? messgeCenter = null, Appointment.ColorCenterMetaData? colorCenterMetaData = null)
        {
            // Calibration-mode setup: for each result it builds the HistoryModel, collects ICC
            // profiles, renders the report pages and adds one image per page to ReportPanel. If
            // any result renders no page, it stops at that result and flags the error.
            InitializeComponent();
            _iccProfiles.Clear();
            _logger = logger;
            _calibrationControl = calibrationControl;
            _autoStart = autoStart;
            if (colorCenterMetaData != null) _colorCenterMetaData = colorCenterMetaData;
            // Both workers are wired the same way in both constructors; their DoWork handlers run
            // off the UI thread and hand results back through e.Result.
            _applyWorker = new BackgroundWorker();
            _applyWorker.DoWork += ApplyWorker_DoWork;
            _applyWorker.RunWorkerCompleted += ApplyWorker_RunWorkerCompleted;
            _exportWorker = new BackgroundWorker();
            _exportWorker.DoWork += ExportWorker_DoWork;
            _exportWorker.RunWorkerCompleted += ExportWorker_RunWorkerCompleted;
            _isViewMode = false;
            _reportList = resultList;
            _reportImagePath = new List<string>();
            _messageCenter = messgeCenter;
            //For 24.6V4 PresetMode repoprt (During calibration)
            foreach (var result in _reportList)
            {
                //Initial HistoryModel
                var history = InitialHistoryModel(result);
                // The folder searched follows the same mode split as InitialHistoryModel: hardware
                // modes 1, 2 and 20 are handled as user modes and read UserTempPath, other
                // hardware modes read PresetTempPath, and software calibration reads
                // SoftwareCalTempPath.
                if (result.CalibrationType == DataType.CalibrationType.Hardware)
                {
                    if (result.ColorTarget.Mode == 1 || result.ColorTarget.Mode == 2 || result.ColorTarget.Mode == 20)
                    {
                        _iccProfiles.AddRange(FindIccProfile(FileHelper.UserTempPath));
                    }
                    else
                    {
                        _iccProfiles.AddRange(FindIccProfile(FileHelper.PresetTempPath));
                    }
                }
                else
                {
                    _iccProfiles.AddRange(FindIccProfile(FileHelper.SoftwareCalTempPath));
                }
                HistoryList.Add(history);
                var reportPage = new ReportPage(result);
                // The image base name joins the history name and the creation time in
                // yyyyMMdd_HHmmss form, for example "<HistoryName>_" followed by 8 date digits, an
                // underscore and 6 time digits.
                var createFileTime = history.CreatedDate.ToString("yyyyMMdd_HHmmss");
                var fileName = history.HistoryName + "_" + createFileTime;
                // RenderToFile returns the paths of the page images it wrote; an empty list is the
                // only failure signal checked here.
                var reportImages = reportPage.RenderToFile(fileName);
                //Error while report images is 0
                if (reportImages.Count == 0)
                {
                    // The error box is shown from the constructor, before this window exists; the
                    // return skips the remaining results and the ICC button setup, and
                    // Window_Loaded later closes the dialog because _isError is set.
                    MessageDialog info = new MessageDialog(false)
                    {
                        Title = Resource.string_error,
                        Message = "Create report failed.",
                        ButtonType = MessageBoxButton.OK,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Topmost = true
                    };
                    info.ShowDialog();
                    _isError = true;
                    return;
                }
                foreach (var releatedPath in reportImages)
                {
                    _reportImagePath.Add(releatedPath);
                    var bitmapImg = new BitmapImage();
                    bitmapImg.BeginInit();
                    // OnLoad reads the whole file during EndInit so the image file is not held
                    // open afterwards, and Freeze makes the bitmap immutable so WPF can share it
                    // without change tracking.
                    bitmapImg.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImg.UriSource = new Uri(releatedPath);
                    // Only the width is given, so the image is decoded at 910 pixels wide with the
                    // height scaled by the same factor, which keeps memory lower than decoding the
                    // full-size page.
                    bitmapImg.DecodePixelWidth = 910;
                    bitmapImg.EndInit();
                    bitmapImg.Freeze();
                    // 595 by 842 is the A4 page size in points, so every page is laid out at A4
                    // proportions whatever the decoded pixel size.
                    var reportImg = new System.Windows.Controls.Image
                    {
                        Source = bitmapImg,
                        Width = 595,
                        Height = 842,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Top
                    };
                    ReportPanel.Children.Add(reportImg);
                }
            }
            // The button is enabled only when at least one .icm file was found across all results.
            if (_iccProfiles.Count > 0)
            {
                ExportIccButton.IsEnabled = true;
            }
            else
            {
                ExportIccButton.IsEnabled = false;
            }
        }

        //For Apply History
        public ReportViewerDialog(HistoryModel history, ILogger logger)
        {
            // History-view setup: locates the saved result JSON for one history, renders its
            // report and searches the history folder for ICC profiles. Any missing folder file,
            // unreadable text or failed deserialization returns early with an empty panel.
            InitializeComponent();
            _logger = logger;
            _applyWorker = new BackgroundWorker();
            _applyWorker.DoWork += ApplyWorker_DoWork;
            _applyWorker.RunWorkerCompleted += ApplyWorker_RunWorkerCompleted;
            _exportWorker = new BackgroundWorker();
            _exportWorker.DoWork += ExportWorker_DoWork;
            _exportWorker.RunWorkerCompleted += ExportWorker_RunWorkerCompleted;
            // View mode makes Cancel close without confirmation and makes the PDF file name use
            // _viewHistoryName.
            _isViewMode = true;
            _reportList = new List<CalibrationResult>();
            HistoryList = new List<HistoryModel>() { history };
            _viewHistoryName = history.HistoryName;
            _reportImagePath = new List<string>();
            //For 24.6V4 PresetMode repoprt (History Log)
            ApplyButton.Visibility = Visibility.Collapsed;
            CancelButton.Content = Resource.string_ok;
            var historyFolder = Path.GetFullPath(Path.Combine(FileHelper.GetMonitorSettingPath(history.ModelName, history.SerialNumber), history.HistoryName));
            var resultFilePath = string.Empty;
            // The result file is taken from the history folder itself when present; otherwise the
            // first immediate subfolder that contains it is used, in the order
            // Directory.GetDirectories returns them.
            if (File.Exists(Path.Combine(historyFolder, FileHelper.CalibrationResultFile)))
            {
                resultFilePath = Path.GetFullPath(historyFolder);
            }
            else
            {
                var allHistoryFolders = Directory.GetDirectories(historyFolder);
                var resultPath = allHistoryFolders.FirstOrDefault(dir => File.Exists(Path.Combine(dir, FileHelper.CalibrationResultFile)));
                if(!string.IsNullOrEmpty(resultPath))
                {
                    resultFilePath = Path.GetFullPath(resultPath);
                }
            }
            // No result file found in the folder or any direct subfolder, so nothing is rendered.
            if(string.IsNullOrEmpty(resultFilePath))
            {
                return;
            }
            // A null return from SafeReadAllText means the file could not be read; the dialog then
            // stays open with no pages.
            string? fileContent = FileHelper.SafeReadAllText(resultFilePath, FileHelper.CalibrationResultFile, null);
            if(fileContent == null)
            {
                return;
            }
            var result = JsonConvert.DeserializeObject<CalibrationResult>(fileContent);
            if (result == null)
            {
                return;
            }
            var reportPage = new ReportPage(result);
            var createFileTime = history.CreatedDate.ToString("yyyyMMdd_HHmmss");
            var fileName = history.HistoryName + "_" + createFileTime;
            var reportImages = reportPage.RenderToFile(fileName);
            if(reportImages.Count == 0)
            {
                MessageDialog info = new MessageDialog(false)
                {
                    Title = Resource.string_error,
                    Message = "Create report failed.",
                    ButtonType = MessageBoxButton.OK,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Topmost = true
                };
                info.ShowDialog();
                _isError = true;
                return;
            }
            foreach (var releatedPath in reportImages)
            {
                _reportImagePath.Add(releatedPath);
                var bitmapImg = new BitmapImage();
                bitmapImg.BeginInit();
                bitmapImg.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImg.UriSource = new Uri(releatedPath);
                bitmapImg.DecodePixelWidth = 910;
                bitmapImg.EndInit();
                bitmapImg.Freeze();
                // Unlike the calibration-mode constructor, no fixed size is set, so each page uses
                // the decoded bitmap's own size.
                var reportImg = new System.Windows.Controls.Image { Source = bitmapImg };
                ReportPanel.Children.Add(reportImg);
            }
            // The null-coalescing keeps Path.Combine from receiving null; the recursive search in
            // FindIccProfile also finds profiles in subfolders such as the one the result file may
            // have come from.
            var historyPath = Path.Combine(FileHelper.GetMonitorSettingPath(history.ModelName, history.SerialNumber), history.HistoryName ?? "");
            _iccProfiles.AddRange(FindIccProfile(historyPath));
            if (_iccProfiles.Count > 0)
            {
                ExportIccButton.IsEnabled = true;
            }
            else
            {
                ExportIccButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Runs on the UI thread after the PDF export. Anything other than a boxed true, including
        /// null, counts as failure and shows an error box owned by this window; the overlay is
        /// hidden either way.
        /// </summary>
        private void ExportWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool? result = e.Result as bool?;
            this.Cursor = Cursors.Arrow;
            if (!result.GetValueOrDefault())
            {
                _ = new MessageDialog(false)
                {
                    Title = Resource.string_error,
                    Message = Resource.string_save_report_failed,
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = Resource.string_ok,
                    Owner = this
                }.ShowDialog();
            }
            UserControl_ShowDialog.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Builds the PDF on the worker thread. The first image becomes a new one-page document
        /// saved to SaveFilePath, then each further image reopens that file, appends an A4 page and
        /// saves again.
        /// </summary>
        private void ExportWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // A missing or wrong-typed argument yields false without touching any file.
            var argument = e.Argument as ExportReportData;
            if (argument == null)
            {
                e.Result = false;
                return;
            }
            try
            {
                //Create First report page
                using (PdfDocument document = new PdfDocument())
                {
                    document.Info.Title = "BRIVERIA ProArt Calibration report";
                    PdfPage page = document.AddPage();
                    page.Size = PdfSharp.PageSize.A4;
                    XGraphics gfx = XGraphics.FromPdfPage(page);
                    // With an empty ExportFiles list this index throws, and the catch below turns
                    // that into a false result.
                    XImage image = XImage.FromFile(argument.ExportFiles[0]);
                    // The image is stretched to 596 by 843 points from the top-left corner, so it
                    // fills the whole A4 page regardless of its pixel size.
                    gfx.DrawImage(image, 0, 0, 596, 843);
                    gfx.Dispose();
                    image.Dispose();
                    document.Save(argument.SaveFilePath);
                    document.Close();
                    // Passing true makes GetTotalMemory force a full collection before it returns,
                    // so the first document's objects are gone before the file is reopened.
                    GC.GetTotalMemory(true);
                }
                //Update report and save
                for (int i = 1; i < argument.ExportFiles.Count; i++)
                {
                    // Example: with three page images the file is created with page 1, then opened
                    // twice in Modify mode, growing to 2 and then 3 pages, and saved after each
                    // step.
                    using (PdfDocument outputDoc = PdfReader.Open(argument.SaveFilePath, PdfDocumentOpenMode.Modify))
                    {
                        PdfPage page = outputDoc.AddPage();
                        page.Size = PdfSharp.PageSize.A4;
                        XGraphics gfx = XGraphics.FromPdfPage(page);
                        XImage image = XImage.FromFile(argument.ExportFiles[i]);
                        gfx.DrawImage(image, 0, 0, 596, 843);
                        gfx.Dispose();
                        image.Dispose();
                        outputDoc.Save(argument.SaveFilePath);
                        outputDoc.Close();
                        GC.Collect();
                    }
                }
                e.Result = true;
            }
            catch (Exception ex)
            {
                // Any exception, including a missing image or locked target file, is logged and
                // reported as false; a partly written PDF may already be on disk.
                _logger.LogError("Export report failed. " + ex.Message);
                _logger.LogError(ex.StackTrace);
                e.Result = false;
            }
        }

        /// <summary>
        /// Runs on the UI thread after the apply worker. It always hides the overlay and publishes
        /// DisplaySettingChanged with true, the counterpart of the false published in
        /// ApplyButton_Click, before deciding the dialog result.
        /// </summary>
        private void ApplyWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            UserControl_ShowDialog.Visibility = Visibility.Hidden;
            _messageCenter?.Publish(this, new EventHandlerControlMessage(EventHandlerControlMessage.EventTrigger.DisplaySettingChanged, true));
            this.Cursor = Cursors.Arrow;
            //Error occured
            if (e.Result == null)
            {
                this.DialogResult = false;
                return;
            }
            // e.Result holds a boxed ApplyErrorCode, so Equals compares the enum value rather than
            // a reference.
            if (e.Result.Equals(ApplyErrorCode.Success))
            {
                this.DialogResult = true;
                var now = DateTime.Now;
                var last = AppConfigHelper.LastCalibrateTime;
                // The gap since the previous calibration is sent in whole weeks: 10 days gives 10
                // / 7 = 1.43, rounded to 1; 11 days gives 1.57, rounded to 2.
                var timeSpaned = now.Subtract(last);
                AppConfigHelper.LastCalibrateTime = DateTime.Now;
                AppEventManager.Instance.SendLastCalibrationEvent((int)Math.Round(timeSpaned.TotalDays / 7));

                // DialogResult is already true, so upload-file failures in this block are only
                // logged and do not change the outcome.
                if (_colorCenterMetaData.Source == DataType.AppointmentSource.Cloud) //如果是雲端作業報告需要重新製作一份報告檔案
                {
                    FileHelper.CleanTempDir(FileHelper.UploadTempPath, true, null);
                    string resultFileName = "";
                    // Only HistoryList[0] decides the prefix, so a batch of preset results gets
                    // "Preset_" and a single user-mode result "User_", followed by TriggerTime as
                    // yyyyMMddHHmm.
                    if (HistoryList[0].IsPresetMode)
                    {
                        resultFileName = "Preset_" + _colorCenterMetaData.TriggerTime.ToString("yyyyMMddHHmm");
                    }
                    else
                    {
                        resultFileName = "User_" + _colorCenterMetaData.TriggerTime.ToString("yyyyMMddHHmm");
                    }
                    try
                    {
                        // Unlike the export worker, all pages go into one in-memory document that
                        // is saved once into the upload temp folder.
                        PdfDocument outputDoc = new PdfDocument();
                        outputDoc.Info.Title = "BRIVERIA ProArt Calibration report";
                        foreach(var reportFilePath in _reportImagePath)
                        {
                            PdfPage page = outputDoc.AddPage();
                            page.Size = PdfSharp.PageSize.A4;
                            XGraphics gfx = XGraphics.FromPdfPage(page);
                            XImage image = XImage.FromFile(reportFilePath);
                            gfx.DrawImage(image, 0, 0, 596, 843);
                        }
                        outputDoc.Save(Path.Combine(FileHelper.UploadTempPath, resultFileName + ".pdf"));
                        // One indented JSON file per result, named after the matching HistoryList
                        // entry, relying on the two lists sharing the same index order.
                        for (int i = 0; i < _reportList.Count; i ++)
                        {
                            var itemResult = JsonConvert.SerializeObject(_reportList[i], Formatting.Indented);
                            File.WriteAllText(Path.Combine(FileHelper.UploadTempPath, "result_" + HistoryList[i].HistoryName + ".json"), itemResult);
                        }
                    }
                    catch(Exception ex) 
                    {
                        _logger.LogError(ex, "Export report file failed!");
                    }
                }
            }
            else
            {
                this.DialogResult = false;
            }
        }

        /// <summary>
        /// Applies the calibration off the UI thread. Copy, clean and folder-check failures are
        /// only logged; a failed mode apply, ICC step, final model save or any exception ends with
        /// ApplyModeFailed, and reaching the end gives Success.
        /// </summary>
        private void ApplyWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var result = false;
                // Without a calibration control no mode can be applied, so the worker fails before
                // touching any file.
                if (_calibrationControl == null)
                {
                    e.Result = ApplyErrorCode.ApplyModeFailed;
                    return;
                }
                var monitor = DisplayConfigSetting.GetMonitorSetting(HistoryList[0].ModelName, HistoryList[0].SerialNumber);
                // The first result's mode chooses the branch for the whole batch: modes above 2
                // other than 20 go through preset handling for every history, anything else
                // through the single user-mode path.
                if (_reportList[0].ColorTarget.Mode > 2 && _reportList[0].ColorTarget.Mode != 20)
                {
                    _logger.LogInformation("Apply Calibration Result");
                    for (int i = 0; i < HistoryList.Count; i++)
                    {
                        var item = HistoryList[i];
                        var presetTarget = PresetModeHelper.GetPresetModeTarget(item.ModelName, item.PresetModeIndex);
                        // A history whose preset target cannot be resolved is skipped here without
                        // a log, but it still goes through ApplyPresetMode and
                        // PresetModeSettingList below.
                        if (presetTarget != null)
                        {
                            // The preset's calibration data is expected in a subfolder of
                            // PresetTempPath named after the preset mode.
                            var src = Path.Combine(FileHelper.PresetTempPath, presetTarget.PresetModeName);
                            var HistoryDataPath = Path.Combine(FileHelper.GetMonitorSettingPath(item.ModelName, item.SerialNumber), item.HistoryName ?? "");
                            var resultPath = Path.Combine(HistoryDataPath, FileHelper.CalibrationResultFile);
                            if (!FileHelper.CheckMonitorSettingPath(item.ModelName, item.SerialNumber, _logger))
                            {
                                _logger.LogError($"Check monitor setting folder failed. [{item.ModeName}-{item.SerialNumber}]");
                            }
                            if (!Directory.Exists(HistoryDataPath))
                            {
                                Directory.CreateDirectory(HistoryDataPath);
                            }
                            // The history folder is emptied before the copy so that no files from
                            // an earlier run with the same name remain; failure is logged and the
                            // copy still runs.
                            if (!FileHelper.CleanTempDir(HistoryDataPath, true, null))
                            {
                                _logger.LogError("Clean history data folder failed. [" + HistoryDataPath + "]");
                            }
                            if (!FileHelper.DirectoryCopy(src, HistoryDataPath, true, null))
                            {
                                _logger.LogError($"Copy calibration datas failed. src:[{src}] dest:[{HistoryDataPath}]");
                            }
                            _logger.LogInformation($"Copy calibration datas. src:[{src}] dest:[{HistoryDataPath}]");
                            // _reportList[i] is the result whose HistoryModel is HistoryList[i],
                            // so the JSON lands in that history's own folder.
                            var resultJson = JsonConvert.SerializeObject(_reportList[i], Formatting.Indented);
                            try
                            {
                                File.WriteAllText(resultPath, resultJson, System.Text.Encoding.UTF8);
                                _logger.LogInformation("Save calibration result at [" + resultPath + "]");
                            }
                            catch (IOException ex)
                            {
                                _logger.LogError("Save calibration result failed. " + ex.Message);
                                _logger.LogError(ex.StackTrace);
                            }
                            monitor.HistoryList.Add(item);
                            // The model is saved after each added history, so the list on disk
                            // grows entry by entry even if a later step fails.
                            if (!monitor.SaveMonitorModel(_logger))
                            {
                                _logger.LogError($"Add [{item.HistoryName}] to [{monitor.ModelName}-{monitor.SerialNumber}] faield");
                            }
                            _logger.LogInformation($"Add [{item.HistoryName}] to [{monitor.ModelName}-{monitor.SerialNumber}] History List");
                        }
                    }
                    for (int i = 0; i < HistoryList.Count; i++)
                    {
                        // Only the last apply call is asked to save the model; with three presets,
                        // indexes 0 and 1 pass false and index 2 passes true. Any failed apply
                        // stops the loop and returns ApplyModeFailed.
                        var bSaveModel = (i == HistoryList.Count - 1);
                        _logger.LogDebug($"Applying preset mode {HistoryList[i].PresetModeIndex} with {HistoryList[i].HistoryName}");
                        result = monitor.ApplyPresetMode(HistoryList[i].PresetModeIndex, HistoryList[i].HistoryName, _calibrationControl, _logger, bSaveModel);
                        if (!result)
                        {
                            e.Result = ApplyErrorCode.ApplyModeFailed;
                            return;
                        }
                    }
                    for (int i = 0; i < HistoryList.Count; i++)
                    {
                        // Records which history each preset slot now holds, keyed by the preset
                        // mode index.
                        monitor.PresetModeSettingList[HistoryList[i].PresetModeIndex] = HistoryList[i].HistoryName;
                    }
                    monitor.SaveMonitorModel();
                }
                //User mode write wcs
                else
                {
                    // The user-mode path handles only the first history and result; hardware
                    // results are written through the monitor's user mode, software results
                    // through a Windows color profile.
                    var history = HistoryList[0];
                    var reportResult = _reportList[0];
                    var HistoryDataPath = Path.Combine(FileHelper.GetMonitorSettingPath(history.ModelName, history.SerialNumber), history.HistoryName ?? "");
                    //Copy user mode calibration datas                   
                    if (reportResult.CalibrationType == DataType.CalibrationType.Hardware)
                    {
                        var src = FileHelper.UserTempPath;
                        var resultPath = Path.Combine(HistoryDataPath, FileHelper.CalibrationResultFile);
                        if (!FileHelper.CheckMonitorSettingPath(history.ModelName, history.SerialNumber, _logger))
                        {
                            _logger.LogError($"Check monitor setting folder failed. [{history.ModeName}-{history.SerialNumber}]");
                        }
                        if (!FileHelper.CleanTempDir(HistoryDataPath, true, null))
                        {
                            _logger.LogError("Clean history data folder failed. [" + HistoryDataPath + "]");
                        }
                        if (!FileHelper.DirectoryCopy(src, HistoryDataPath, true, null))
                        {
                            _logger.LogError($"Copy calibration datas failed. src:[{src}] dest:[{HistoryDataPath}]");
                        }
                        _logger.LogInformation($"Copy calibration datas. src:[{src}] dest:[{HistoryDataPath}]");
                        var resultJson = JsonConvert.SerializeObject(_reportList[0], Formatting.Indented);
                        try
                        {
                            File.WriteAllText(resultPath, resultJson, System.Text.Encoding.UTF8);
                            _logger.LogInformation("Save calibration result at [" + resultPath + "]");
                        }
                        catch (IOException ex)
                        {
                            _logger.LogError("Save calibration result failed. " + ex.Message);
                            _logger.LogError(ex.StackTrace);
                        }
                        monitor.HistoryList.Add(history);
                        if (!monitor.SaveMonitorModel())
                        {
                            _logger.LogError($"Add [{history.HistoryName}] to [{monitor.ModelName}-{monitor.SerialNumber}] faield");
                        }
                        _logger.LogInformation($"Add [{history.HistoryName}] to [{monitor.ModelName}-{monitor.SerialNumber}]");
                        // The color target mode selects which user mode slot the monitor applies;
                        // a failure here returns before the slot name is stored.
                        result = monitor.ApplyUserMode(reportResult.ColorTarget.Mode, history.HistoryName, _calibrationControl, _logger);
                        if (!result)
                        {
                            e.Result = ApplyErrorCode.ApplyModeFailed;
                            return;
                        }
                        // Modes 1, 2 and 20 map to UserMode1, UserMode2 and UserMode3; any other
                        // mode leaves all three untouched.
                        if (reportResult.ColorTarget.Mode == 1)
                        {
                            monitor.UserMode1 = history.HistoryName;
                        }
                        else if (reportResult.ColorTarget.Mode == 2)
                        {
                            monitor.UserMode2 = history.HistoryName;
                        }
                        else if (reportResult.ColorTarget.Mode == 20)
                        {
                            monitor.UserMode3 = history.HistoryName;
                        }
                    }
                    else
                    {
                        var src = FileHelper.SoftwareCalTempPath;
                        var resultPath = Path.Combine(HistoryDataPath, FileHelper.CalibrationResultFile);
                        if (!FileHelper.CheckMonitorSettingPath(history.ModelName, history.SerialNumber, _logger))
                        {
                            _logger.LogError("Check monitor setting folder failed. [{ModelName}-{SN}]", [history.ModeName, history.SerialNumber]);
                        }
                        if (!FileHelper.CleanTempDir(HistoryDataPath, true, null))
                        {
                            _logger.LogError("Clean history data folder failed. [{HistoryDataPath}]", [HistoryDataPath]);
                        }
                        if (!FileHelper.DirectoryCopy(src, HistoryDataPath, true, null))
                        {
                            _logger.LogError("Copy calibration datas failed. src:[{Source}] dest:[{Dest}]", [src, HistoryDataPath]);
                        }
                        // Software calibration writes a fixed iccProfile.icm; renaming it after
                        // the history makes each history's profile distinct. File.Move throws if
                        // the source is missing or the target exists, which the outer catch turns
                        // into ApplyModeFailed.
                        var oldFilePath = Path.Combine(HistoryDataPath, "iccProfile.icm");
                        var newFilePath = Path.Combine(HistoryDataPath, history.HistoryName + ".icm");
                        File.Move(oldFilePath, newFilePath);
                        var resultJson = JsonConvert.SerializeObject(_reportList[0], Formatting.Indented);
                        try
                        {
                            File.WriteAllText(resultPath, resultJson, System.Text.Encoding.UTF8);
                            _logger.LogInformation("Save calibration result at [{ResultPath}]", [resultPath]);
                        }
                        catch (IOException ex)
                        {
                            _logger.LogError(ex, "Save calibration result failed.");
                            _logger.LogError(ex.StackTrace);
                        }
                        monitor.HistoryList.Add(history);
                        if (!monitor.SaveMonitorModel())
                        {
                            _logger.LogError("Add [{HistoryName}] to [{ModelName}-{SN}] faield", [history.HistoryName, history.ModeName, history.SerialNumber]);
                        }
                        else
                        {
                            _logger.LogInformation("Add [{HistoryName}] to [{ModelName}-{SN}]", [history.HistoryName, history.ModeName, history.SerialNumber]);
                        }
                        var iccName = Path.Combine(FileHelper.SoftwareCalTempPath, "iccProfile.icm");
                        // The fixed temp profile name is detached from the current display and
                        // uninstalled before the renamed copy is installed and attached, so the
                        // display ends up bound only to the history's profile. Each failing step
                        // logs the last Win32 error code and stops.
                        WcsHelper.RemoveAssociateDisplay("iccProfile.icm", _calibrationControl.CurrentDisplay.DeviceName);
                        if (!WcsHelper.UnInstallIccProfile("iccProfile.icm"))
                        {
                            int errCode = Marshal.GetLastWin32Error();
                            _logger.LogError("Uninstall Icc Profile failed. ErrorCode: {ErrorCode}", [errCode]);
                            e.Result = ApplyErrorCode.ApplyModeFailed;
                            return;
                        }
                        if (!WcsHelper.InstallIccProfile(newFilePath))
                        {
                            int errCode = Marshal.GetLastWin32Error();
                            _logger.LogError("Install Icc Profile failed. ErrorCode: {ErrorCode}", [errCode]);
                            e.Result = ApplyErrorCode.ApplyModeFailed;
                            return;
                        }
                        if (!WcsHelper.AssociateDisplay(history.HistoryName + ".icm", _calibrationControl.CurrentDisplay.DeviceName))
                        {
                            int errCode = Marshal.GetLastWin32Error();
                            _logger.LogError("Accociate Icc Profile failed. ErrorCode: {ErrorCode}", [errCode]);
                            e.Result = ApplyErrorCode.ApplyModeFailed;
                            return;
                        }
                    }
                }
                // A last save of the monitor model; for the preset path this follows the save
                // already made after PresetModeSettingList was updated.
                _logger?.LogDebug("Save monitor mode settings");
                if (!monitor.SaveMonitorModel(_logger))
                {
                    _logger?.LogError("Save monitor mode settings failed");
                    e.Result = ApplyErrorCode.ApplyModeFailed;
                    return;
                }
                e.Result = ApplyErrorCode.Success;
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, "Apply calibration result failed");
                e.Result = ApplyErrorCode.ApplyModeFailed;
            }
        }

        /// <summary>
        /// Forces collection twice around the finalizer wait so the decoded page bitmaps released
        /// in Window_Closing and their finalizable resources are reclaimed when the dialog closes.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// Removing the page images drops the panel's references to the bitmaps before the window
        /// goes away.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            ReportPanel.Children.Clear();
        }

        /// <summary>
        /// Shrinks the window to fit the monitor's working area in device-independent units.
        /// Example: a 1000 by 900 window on a 1920 by 1040 working area at 150% scale sees 1280 by
        /// 693.3; min(1.28, 0.770) rounds to 0.8, giving 800 by 720.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var self = this;
            var source = PresentationSource.FromVisual(this);
            var dpiScale = source.CompositionTarget.TransformToDevice;
            var dpiValue = dpiScale.M11;
            var wih = new System.Windows.Interop.WindowInteropHelper(self);
            var curScreen = System.Windows.Forms.Screen.FromHandle(wih.Handle);
            var screenW = curScreen.WorkingArea.Width / dpiValue;
            var screenH = curScreen.WorkingArea.Height / dpiValue;
            if (screenH < this.Height || screenW < this.Width)
            {
                var scaleRatio = Math.Round(Math.Min(screenW / this.Width, screenH / this.Height), 1);
                this.Height *= scaleRatio;
                this.Width *= scaleRatio;
            }
            // Closing here, after load, is what lets a constructor-time render failure end the
            // dialog.
            if (_isError)
            {
                this.DialogResult = false;
            }
            else if(_autoStart)
            {
                // The sender here is the window, not a Button, so ApplyButton_Click skips
                // disabling the button.
                ApplyButton_Click(sender, e);
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Clicks on a report page image drag the window; marking the event handled keeps the
        /// ScrollViewer from acting on that press.
        /// </summary>
        private void ScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is System.Windows.Controls.Image)
            {
                this.DragMove();
                e.Handled = true;
            }
        }

        #region UI Event

        /// <summary>
        /// Starts the apply step: disables the clicked button, tells listeners through the message
        /// center that display settings are about to change, shows the busy overlay and runs
        /// _applyWorker. It reads _reportList[0], so it needs at least one calibration result.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            //Avoid to reclick
            if (sender is Button btn)
            {
                // The button stays disabled; it is not re-enabled here or in the completion
                // handler, which closes the dialog.
                btn.IsEnabled = false;
            }
            //Trigger popup dialog close
            _messageCenter?.Publish(this, new EventHandlerControlMessage(EventHandlerControlMessage.EventTrigger.DisplaySettingChanged, false));
            UserControl_ShowDialog.Visibility = Visibility.Visible;
            // Only user-mode targets (1, 2, 20) without a name get the naming prompt, and only
            // when the apply was started by the user.
            if (_reportList[0].ColorTarget.Mode == 1 || _reportList[0].ColorTarget.Mode == 2 || _reportList[0].ColorTarget.Mode == 20)
            {
                if (!_autoStart)
                {
                    //Popup naming dialog
                    if (string.IsNullOrEmpty(_reportList[0].ColorTarget.TargetName))
                    {
                        // If the naming dialog is cancelled, TargetName stays empty and the apply
                        // still goes ahead.
                        var dlgSave = new SaveCustomizedTargetDialog(_reportList[0].ColorTarget, _logger)
                        {
                            Owner = Window.GetWindow(this)
                        };
                        dlgSave.ShowDialog();
                        if (dlgSave.DialogResult.GetValueOrDefault())
                        {
                            _reportList[0].ColorTarget.TargetName = dlgSave.SaveTargetName;
                        }
                    }
                }
            }
            this.Cursor = Cursors.Wait;
            // The IsBusy check keeps a second start from throwing while a previous apply is still
            // running.
            if(!_applyWorker.IsBusy) _applyWorker.RunWorkerAsync();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // In view mode nothing was applied, so the dialog closes at once; otherwise the user
            // must confirm discarding the calibration.
            if (_isViewMode)
            {
                this.DialogResult = false;
            }
            else
            {
                MessageDialog dlg = new MessageDialog(false)
                {
                    Title = Resource.string_warning,
                    Message = Resource.string_confirm_cancel,
                    ButtonType = MessageBoxButton.YesNo,
                    PositiveText = Resource.string_yes,
                    NegativeText = Resource.string_no,
                    Owner = this
                };
                if (dlg.ShowDialog().GetValueOrDefault())
                {
                    this.DialogResult = false;
                }
            }
        }

        private void ExportReportButton_Click(object sender, RoutedEventArgs e)
        {
            // Suggests a PDF name and, after the user confirms a path, starts the export worker
            // with the rendered page list; the worker reports back through
            // ExportWorker_RunWorkerCompleted.
            var dlg = new System.Windows.Forms.SaveFileDialog()
            {
                Filter = "*.pdf|*.pdf",
                InitialDirectory = FileHelper.ReportDefaultPath
            };

            //Show dialog
            var model = HistoryList[0].ModelName;
            var sn = HistoryList[0].SerialNumber;
            // View mode names the file model_serial_historyName; several calibration results use
            // the first result's CreateDateSaveString; a single result uses its history name.
            if (_isViewMode)
            {
                dlg.FileName = $"{model}_{sn}_{_viewHistoryName}.pdf";
            }
            else
            {
                if(_reportList.Count > 1)
                {
                    dlg.FileName = $"{_reportList[0].ModelName}_{_reportList[0].SerialNumber}_{_reportList[0].CreateDateSaveString}.pdf";
                }
                else
                {
                    dlg.FileName = $"{_reportList[0].ModelName}_{_reportList[0].SerialNumber}_{HistoryList[0].HistoryName}.pdf";
                }               
            }           
            var result = dlg.ShowDialog();
            if (System.Windows.Forms.DialogResult.OK == result)
            {
                UserControl_ShowDialog.Visibility = Visibility.Visible;
                this.Cursor = Cursors.Wait;
                var saveFileName = dlg.FileName;
                // The page list itself is passed, so the worker reads the same list that the
                // constructors filled.
                _exportWorker.RunWorkerAsync(new ExportReportData()
                {
                    SaveFilePath = saveFileName,
                    ExportFiles = _reportImagePath,
                });
            }
        }

        /// <summary>
        /// Starts the loading storyboard whenever the loading image becomes visible and stops it
        /// when hidden.
        /// </summary>
        private void LoadingImage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                (this.Resources["LoadingAnime"] as System.Windows.Media.Animation.Storyboard).Begin();
            }
            else
            {
                (this.Resources["LoadingAnime"] as System.Windows.Media.Animation.Storyboard).Stop();
            }
        }
        #endregion
        /// <summary>
        /// Builds the HistoryModel for a fresh result. Mode decides IsPresetMode, and the history
        /// name is composed from target, gamut and date for hardware results, or read from the ICC
        /// profile description for software results.
        /// </summary>
        private HistoryModel InitialHistoryModel(CalibrationResult result)
        {
            //Initial HistoryModel
            var history = new HistoryModel();
            history.ModelName = result.ModelName;
            history.SerialNumber = result.SerialNumber;
            history.CreatedDate = result.CreateDate;
            history.IsHDR = result.ColorTarget.IsHDR;
            // Modes above 2 count as preset modes except 20, which joins 1 and 2 as a user mode,
            // the same split used by the apply worker.
            history.IsPresetMode = result.ColorTarget.Mode > 2 && result.ColorTarget.Mode != 20;
            // The mode number is stored as the preset index; the apply worker uses it to pick the
            // preset slot.
            history.PresetModeIndex = (result.ColorTarget.Mode);
            history.Source = _colorCenterMetaData.Source;
            history.TaskId = _colorCenterMetaData.TaskID;
            history.CalibrationType = result.CalibrationType;
            if (result.CalibrationType == DataType.CalibrationType.Hardware)
            {
                StringBuilder strBuilder = new StringBuilder();
                // Local results name presets as "<TargetName>_<date>" and user modes as an
                // optional "HDR_", a gamut tag and the date; for example HDR with DCI_P3 gives
                // "HDR_DCIP3_" followed by CreateDateSaveString.
                if (result.Source == DataType.AppointmentSource.Local)
                {
                    if (history.IsPresetMode)
                    {
                        history.ModeName = result.TargetName + " Mode";
                        strBuilder.Append(result.TargetName);
                        strBuilder.Append("_");
                        strBuilder.Append(result.CreateDateSaveString);
                    }
                    else
                    {
                        if (result.ColorTarget.IsHDR)
                        {
                            strBuilder.Append("HDR_");
                        }
                        switch (result.ColorTarget.TargetGamut)
                        {
                            case DataType.Gamut.sRGB:
                                strBuilder.Append("sRGB_");
                                break;
                            case DataType.Gamut.Adobe_RGB:
                                strBuilder.Append("AdobeRGB_");
                                break;
                            case DataType.Gamut.Rec_709:
                                strBuilder.Append("Rec709_");
                                break;
                            case DataType.Gamut.DCI_P3:
                                strBuilder.Append("DCIP3_");
                                break;
                            case DataType.Gamut.BT_2020:
                                strBuilder.Append("BT2020_");
                                break;
                            case DataType.Gamut.Panel_Native:
                                strBuilder.Append("Native_");
                                break;
                            case DataType.Gamut.EBU:
                                strBuilder.Append("EBU_");
                                break;
                            case DataType.Gamut.SMPTE_C:
                                strBuilder.Append("SMPTE-C_");
                                break;
                            default:
                                strBuilder.Append("Unknow_");
                                break;
                        }
                        strBuilder.Append(result.CreateDateSaveString);
                    }
                }
                else
                {
                    // Non-local results put the date before the target, such as
                    // "Preset_<date>_<TargetName>" or "User_<date>_sRGB". This check uses only
                    // Mode > 2, so mode 20 takes the Preset form here even though IsPresetMode is
                    // false for it.
                    if (result.ColorTarget.Mode > 2)
                    {
                        strBuilder.Append("Preset_");
                        strBuilder.Append(result.CreateDateSaveString);
                        strBuilder.Append("_");
                        strBuilder.Append(result.TargetName);
                    }
                    else
                    {
                        strBuilder.Append("User_");
                        strBuilder.Append(result.CreateDateSaveString);
                        strBuilder.Append("_");
                        switch (result.ColorTarget.TargetGamut)
                        {
                            case DataType.Gamut.sRGB:
                                strBuilder.Append("sRGB");
                                break;
                            case DataType.Gamut.Adobe_RGB:
                                strBuilder.Append("AdobeRGB");
                                break;
                            case DataType.Gamut.Rec_709:
                                strBuilder.Append("Rec709");
                                break;
                            case DataType.Gamut.DCI_P3:
                                strBuilder.Append("DCIP3");
                                break;
                            case DataType.Gamut.BT_2020:
                                strBuilder.Append("BT2020");
                                break;
                            case DataType.Gamut.Panel_Native:
                                strBuilder.Append("Native");
                                break;
                            case DataType.Gamut.EBU:
                                strBuilder.Append("EBU");
                                break;
                            case DataType.Gamut.SMPTE_C:
                                strBuilder.Append("SMPTE-C");
                                break;
                            default:
                                strBuilder.Append("Unknow");
                                break;
                        }
                    }
                }
                history.HistoryName = strBuilder.ToString();
            }
            else
            {
                // Software calibration takes its name from the English description stored in the
                // temp ICC profile, which therefore must exist when a software result is passed
                // in; Profile.Open throws otherwise.
                var iccName = Path.Combine(FileHelper.SoftwareCalTempPath, "iccProfile.icm");
                using (var iccProfile = lcmsNET.Profile.Open(iccName, "r"))
                {
                    history.HistoryName = iccProfile.GetProfileInfoASCII(lcmsNET.InfoType.Description, "en", "us");
                }
            }
            return history;
        }
        /// <summary>
        /// Returns every .icm file under the folder, subfolders included, or an empty array when
        /// the folder does not exist.
        /// </summary>
        private static string[] FindIccProfile(string path)
        {
            if (Directory.Exists(path))
            {
                var iccProfiles = Directory.GetFiles(path, "*.icm", SearchOption.AllDirectories);
                if (iccProfiles != null)
                {
                    return iccProfiles;
                }
            }
            return Array.Empty<string>();
        }
        /// <summary>
        /// Exports the collected ICC profiles: with one profile the user picks a file name, with
        /// several a folder, where each profile is copied into ExportIcc under a subfolder named
        /// after its preset mode directory.
        /// </summary>
        private void ExportIccButton_Click(object sender, RoutedEventArgs e)
        {
            if (_iccProfiles.Count == 0)
            {
                return;
            }
            else if (_iccProfiles.Count == 1)
            {
                //Show dialog
                var dlg = new System.Windows.Forms.SaveFileDialog()
                {
                    FileName = Path.GetFileName(_iccProfiles[0]),
                    Filter = "*.icm|*.icm",
                    InitialDirectory = FileHelper.ReportDefaultPath
                };
                var result = dlg.ShowDialog();
                if (System.Windows.Forms.DialogResult.OK == result)
                {
                    try
                    {
                        // Overwriting is allowed, so picking an existing file replaces it; any
                        // copy error is logged and shown in an error box.
                        File.Copy(_iccProfiles[0], dlg.FileName, true);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Export icc profile failed.");
                        MessageDialog info = new MessageDialog(false)
                        {
                            Title = Resource.string_error,
                            Message = "Export icc profile failed.",
                            ButtonType = MessageBoxButton.OK,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            Topmost = true
                        };
                        info.ShowDialog();
                    }
                }
            }
            else
            {
                var dlg = new System.Windows.Forms.FolderBrowserDialog()
                {
                    InitialDirectory = FileHelper.ReportDefaultPath,
                    ShowNewFolderButton = true
                };
                var result = dlg.ShowDialog();
                if (System.Windows.Forms.DialogResult.OK == result)
                {
                    var path = dlg.SelectedPath;
                    // All profiles go under an ExportIcc subfolder of the chosen folder, which is
                    // created if needed and reused if it exists.
                    var iccDir = Path.Combine(path, "ExportIcc");
                    try
                    {
                        Directory.CreateDirectory(iccDir);
                        foreach (var iccFile in _iccProfiles)
                        {                            
                            // The subfolder name comes from the profile's own path; the same name
                            // for two profiles puts them together, and identical file names
                            // overwrite each other.
                            string lastFolder = FileHelper.GetPesetModeDirectoryName(iccFile);
                            if (string.IsNullOrEmpty(lastFolder))
                            {
                                // A profile without a resolvable mode folder aborts the loop
                                // through the catch below; profiles copied before it stay in
                                // place.
                                throw new FileNotFoundException("Get Mode Name Failed");
                            }
                            var iccModeDir = Path.Combine(iccDir, lastFolder);
                            Directory.CreateDirectory(iccModeDir);
                            File.Copy(iccFile, Path.Combine(iccModeDir,Path.GetFileName(iccFile)), true);
                        }
                        MessageDialog info = new MessageDialog(false)
                        {
                            Title = Resource.string_notice,
                            Message = "Export ICC Profiles success",
                            ButtonType = MessageBoxButton.OK,
                            Owner = this
                        };
                        info.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Export icc profile failed.");
                        MessageDialog info = new MessageDialog(false)
                        {
                            Title = Resource.string_error,
                            Message = "Export icc profile failed.",
                            ButtonType = MessageBoxButton.OK,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            Topmost = true
                        };
                        info.ShowDialog();
                    }
                }
            }
        }
    }
}
