/*
 * Lists calibration history for one monitor in three bound collections (local, cloud and SelfK),
 * all rebuilt from the monitor's DisplayConfigSetting.HistoryList. Users can view a report, delete
 * checked local entries (which removes each one's folder and saves the setting), or import
 * self-calibration reports from the monitor. An import runs in three steps: the click handler
 * creates and initializes a CalibrationControlManager, a BackgroundWorker connects and writes each
 * report into its own history folder, and the completion handler shows any error, releases the
 * manager and refreshes the lists. While the page is loaded, AIOT device-twin updates also refresh
 * the lists.
 */
using ZenviVel.CalibrationTarget;
using ZenviVel.CustomComponent;
using ZenviVel.DataType;
using ZenviVel.Dialogs;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.ZenviVelApp;
using ZenviVel.ZenviVelCore;
using ZenviVel.Report;
using ZenviVel.ViewModel;
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.IO;
using ZenviVel.Language;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Linq;
using ZenviVel.Utilities;
using System.ComponentModel;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// HistoryPage.xaml 的互動邏輯
    /// </summary>
    public partial class HistoryPage : Page
    {
        private ILogger logger;
        /// <summary>
        /// Supplies the model name and serial number used for the setting lookup, folder paths, the
        /// monitor connection and preset-mode lookups.
        /// </summary>
        private IDisplayModel currentModel;
        /// <summary>
        /// Loaded once in the constructor. Its HistoryList feeds all three collections, and both
        /// the import worker and the delete handler change it and save it.
        /// </summary>
        private DisplayConfigSetting setting;
        private IProArtMessageCenter messageCenter;
        /// <summary>
        /// The three collections are bound through DataContext and cleared and refilled by
        /// UpdateHistoryList, so their view models and IsChecked flags are recreated on every
        /// refresh.
        /// </summary>
        public ObservableCollection<HistoryViewModel> LocalHistoryList { get; private set; } = new ObservableCollection<HistoryViewModel>();
        public ObservableCollection<HistoryViewModel> CloudHistoryList { get; private set; } = new ObservableCollection<HistoryViewModel>();
        public ObservableCollection<HistoryViewModel> SelfKHistoryList { get; private set; } = new ObservableCollection<HistoryViewModel>();
        /// <summary>
        /// Created once and reused for every import. RunWorkerAsync throws if the worker is still
        /// busy, so the import button stays disabled from click to completion.
        /// </summary>
        private BackgroundWorker importReportWorker;
        /// <summary>
        /// Non-null only from the import click until the manager is released on failed init or in
        /// the completion handler. The worker reads it from its own thread.
        /// </summary>
        private CalibrationControlManager controlManager;

        /// <summary>
        /// Carries the import outcome to the UI thread. Stage 1 selects the busy message, 2 the
        /// connection message and 3 the import-failed message; stage 0 matches no case, so no
        /// dialog is shown.
        /// </summary>
        private class ImportResult
        {
            /// <summary>
            /// Null when no device error code is available, and then the dialog shows no code line.
            /// </summary>
            public int? error { get; set;}
            public int stage { get; set; } = 0;
        }

        public HistoryPage(IDisplayModel displayMode, IProArtMessageCenter messageCenter, ILogger logger)
        {
            InitializeComponent();
            // Pointing DataContext at the page lets the XAML bind directly to LocalHistoryList,
            // CloudHistoryList and SelfKHistoryList.
            DataContext = this;
            currentModel = displayMode;
            this.logger = logger;
            this.messageCenter = messageCenter;
            setting = DisplayConfigSetting.GetMonitorSetting(currentModel.ModelName, currentModel.SerialNumber, null);
            // The SelfK tab is shown only for models that support exporting self-calibration
            // reports. The SelfK list is still filled either way.
            if (DisplaySupportHelper.IsSupportExportSelfKReport(currentModel.ModelName))
            {
                SelfKReportTab.Visibility = Visibility.Visible;
            }
            else
            {
                SelfKReportTab.Visibility = Visibility.Collapsed;
            }
            // Handlers are attached once here, so repeated imports do not stack duplicate
            // handlers.
            importReportWorker = new BackgroundWorker();
            importReportWorker.DoWork += ImportReportWorker_DoWork;
            importReportWorker.RunWorkerCompleted += ImportReportWorker_RunWorkerCompleted;
            UpdateHistoryList();
        }

        /// <summary>
        /// Runs on the UI thread after DoWork. The worker sets e.Result only on failure, so a
        /// successful import or an early return with no manager falls through without any dialog.
        /// </summary>
        private void ImportReportWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if(e.Result is ImportResult result)
            {
                switch(result.stage)
                {
                    case 1:
                        MessageDialog dialog = new MessageDialog(false)
                        {
                            Title = ZenviVel.Language.Resource.string_error,
                            Message = ZenviVel.Language.Resource.string_system_busy,
                            ButtonType = MessageBoxButton.OK,
                            PositiveText = ZenviVel.Language.Resource.string_ok,
                            Owner = Window.GetWindow(this),
                        };
                        dialog.ShowDialog();
                        break;
                    case 2:
                        MessageDialog dialog1 = new MessageDialog(false)
                        {
                            Title = ZenviVel.Language.Resource.string_error,
                            Message = ZenviVel.Language.Resource.string_make_sure_connection + (result.error != null ? $"\nError code : {result.error}" : ""),
                            ButtonType = MessageBoxButton.OK,
                            PositiveText = ZenviVel.Language.Resource.string_ok,
                            Owner = Window.GetWindow(this),
                        };
                        dialog1.ShowDialog();
                        break;
                    case 3:
                        MessageDialog dialog2 = new MessageDialog(false)
                        {
                            Title = ZenviVel.Language.Resource.string_error,
                            Message = ZenviVel.Language.Resource.string_import_self_report_failed + (result.error != null ? $"\nError code : {result.error}" : ""),
                            ButtonType = MessageBoxButton.OK,
                            PositiveText = ZenviVel.Language.Resource.string_ok,
                            Owner = Window.GetWindow(this),
                        };
                        dialog2.ShowDialog();
                        break;
                }
            }
            // When the worker ran, the manager is released here, so it must stay alive until the
            // worker has finished with it.
            if(controlManager != null)
            {
                controlManager.ReleaseResource();
                controlManager = null;
            }
            // Counterpart of the DialogFilterMessage published with true when the import started.
            // It runs after both success and failure.
            messageCenter.Publish(this, new DialogFilterMessage(false, null, false));
            // Refreshes the lists so newly imported SelfK entries appear. Previously checked local
            // rows come back unchecked.
            UpdateHistoryList();
            ImportKHistoryButton.IsEnabled = true;
        }

        /// <summary>
        /// Runs on a thread-pool thread. Every exception inside the try is caught and turned into
        /// stage 3, so the completion handler never sees a worker exception.
        /// </summary>
        private void ImportReportWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ImportResult result = new ImportResult();
            try
            {
                if (controlManager == null)
                {
                    return;
                }

                //check connect
                var isConnect = controlManager.CalibrationControl?.ConnectMonitor(currentModel.ModelName, currentModel.SerialNumber, true);
                if (isConnect != true)
                {
                    result.stage = 2;
                    result.error = controlManager.CalibrationControl?.LastError;
                    e.Result = result;
                    return;
                }

                //import
                var error = controlManager.CalibrationControl?.ImportSelfKReport();
                // A code of 0 means success. If CalibrationControl is null, error is null, null !=
                // 0 is true, and stage 2 is reported with no code.
                if (error != 0)
                {
                    result.stage = 2;
                    result.error = error;
                    e.Result = result;
                    return;
                }

                var settingPath = FileHelper.GetMonitorSettingPath(currentModel.ModelName, currentModel.SerialNumber);
                // Every file in the temp folder is treated as a report. Its name splits on '_',
                // with the second part as the preset mode index and the third as a yyyyMMddHHmm
                // timestamp.
                var reports = Directory.GetFiles(FileHelper.SelfKReportTempPath);
                foreach (var report in reports)
                {
                    var reportFileName = Path.GetFileNameWithoutExtension(report);
                    var reportTags = reportFileName.Split('_');
                    // Files whose second part is not an integer are skipped. A name with fewer
                    // parts makes the indexing or ParseExact throw, which ends the loop as stage
                    // 3.
                    if (int.TryParse(reportTags[1], out int modeIndex))
                    {
                        var calResult = new CalibrationResult();
                        calResult.Calibrator = Calibrator.EmbeddedConfig.CalibratorName;
                        // A null target means the model has no preset mode with this index. The
                        // throw stops the remaining files and reports stage 3; reports already
                        // saved are kept.
                        var defaultTarget = PresetModeHelper.GetPresetModeTarget(currentModel.ModelName, modeIndex)?.GetDefaultTarget();
                        if(defaultTarget == null)
                        {
                            throw new InvalidOperationException($"Can't find Preset Mode index {modeIndex} at {currentModel.ModelName}");
                        }
                        calResult.ColorTarget = defaultTarget;
                        calResult.ModelName = currentModel.ModelName;
                        calResult.SerialNumber = currentModel.SerialNumber;
                        calResult.ImportFromResultFile(report, true);
                        var date = DateTimeOffset.ParseExact(reportTags[2], "yyyyMMddHHmm", System.Globalization.CultureInfo.InvariantCulture);
                        // The history name comes only from the mode and timestamp, so importing
                        // the same report again gives the same name and folder.
                        var histroyModel = InitSelfKHistory(modeIndex, date);
                        var historyPath = Path.Combine(settingPath, histroyModel.HistoryName);
                        var resultPath = Path.Combine(historyPath, "result.json");
                        Directory.CreateDirectory(historyPath);
                        //report
                        FileHelper.CleanTempDir(historyPath, true, null);
                        // File.Copy without overwrite throws if the target file exists, so
                        // re-importing relies on the cleanup call just above running first.
                        File.Copy(report, Path.Combine(historyPath, FileHelper.HITCalibrationReport));
                        //result
                        var calResultString = JsonConvert.SerializeObject(calResult);
                        File.WriteAllText(resultPath, calResultString);
                        //history model
                        var existingHistory = setting.HistoryList.FirstOrDefault(data => data.HistoryName.Equals(histroyModel.HistoryName));
                        if (existingHistory != null)
                        {
                            setting.HistoryList.Remove(existingHistory);
                        }
                        setting.HistoryList.Add(histroyModel);
                        // Saved after each report, so a failure on a later file does not lose the
                        // earlier ones.
                        setting.SaveMonitorModel();
                    }
                }
            }
            catch (Exception ex)
            {
                // LastError is read after the failure. It stays null when the manager or its
                // control is gone, and then the dialog shows no code.
                logger.LogError(ex, "Import Self K Report failed");
                result.stage = 3;
                result.error = controlManager?.CalibrationControl?.LastError;
                e.Result = result;
            }
        }

        /// <summary>
        /// Subscribed in Page_Loaded and unsubscribed in Page_Unloaded. Messages this page
        /// published itself are ignored.
        /// </summary>
        private void AIOTEventHandler(ProArtMessage<AIOTEventMessage> message)
        {
            if (message.Source == this)
                return;
            // Dispatcher.Invoke moves the refresh onto the UI thread because the collections are
            // bound to UI controls. Only DeviceTwinsUpdate events trigger it.
            Dispatcher.Invoke(() =>
            {
                switch (message.Message.Event)
                {
                    case AIOTEventMessage.AIOTEvent.DeviceTwinsUpdate:
                        UpdateHistoryList();
                        break;
                    default:
                        break;
                }
                return;
            });
        }

        private void ViewReport_Click(object sender, RoutedEventArgs e)
        {
            ZenviVelMainWindow mainWindow = Window.GetWindow(this) as ZenviVelMainWindow;
            if (sender is not Button button)
                return;

            // Each row's button has that row's HistoryViewModel as its DataContext.
            var historyViewModel = (HistoryViewModel)button.DataContext;
            if (historyViewModel == null)
                return;

            // The overlay is hidden on success; if the viewer throws, the error dialog is shown
            // first and the overlay is hidden after it closes.
            mainWindow.ShowCalibratingFilter(true, string.Empty);
            try
            {
                var historyReportViewer = new ReportViewerDialog(historyViewModel.History, logger);
                historyReportViewer.Owner = Window.GetWindow(this);
                historyReportViewer.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                historyReportViewer.ShowDialog();
                mainWindow.ShowCalibratingFilter(false, string.Empty);
            }
            catch (Exception ex)
            {
                MessageDialog dialog = new MessageDialog(false)
                {
                    Title = ZenviVel.Language.Resource.string_error,
                    Message = ex.Message,
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = ZenviVel.Language.Resource.string_yes,
                    Owner = Window.GetWindow(this),
                };
                dialog.ShowDialog();
                mainWindow.ShowCalibratingFilter(false, string.Empty);
            }
        }

        private void Part_CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Checking any one row is enough to enable delete.
            DeleteHistoryButton.IsEnabled = true;
        }

        private void Part_CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Only LocalHistoryList is scanned, because only local entries can be deleted. The
            // button is disabled only when no row is still checked.
            foreach (var historyInfo in LocalHistoryList)
            {
                if (historyInfo.IsChecked)
                {
                    return;
                }
            }
            DeleteHistoryButton.IsEnabled = false;
        }

        private void DeleteHistoryButton_Click(object sender, RoutedEventArgs e)
        {
            ZenviVelMainWindow mainWindow = Window.GetWindow(this) as ZenviVelMainWindow;
            var dialog = new MessageDialog(false, messageCenter)
            {
                Title = ZenviVel.Language.Resource.string_delete_confirm,
                Message = ZenviVel.Language.Resource.string_confirm_delete_history,
                ButtonType = MessageBoxButton.OKCancel,
                PositiveText = ZenviVel.Language.Resource.string_delete,
                NegativeText = ZenviVel.Language.Resource.string_cancel,
                Owner = Window.GetWindow(this),
            };
            // The overlay is hidden at the end whatever the user answers.
            mainWindow.ShowCalibratingFilter(true, string.Empty);
            dialog.ShowDialog();
            if (dialog.DialogResult == true)
            {
                this.Cursor = Cursors.Wait;
                var settingPath = FileHelper.GetMonitorSettingPath(currentModel.ModelName, currentModel.SerialNumber);
                // Iterates over a snapshot because LocalHistoryList.Remove runs inside the loop,
                // and removing from the live collection would break its enumerator.
                foreach (var historyViewModel in LocalHistoryList.ToArray())
                {
                    if (historyViewModel.IsChecked)
                    {
                        //Reset History of UserMode1/2
                        if (setting.UserMode1.Equals(historyViewModel.History.HistoryName))
                        {
                            setting.UserMode1 = string.Empty;
                        }
                        if (setting.UserMode2.Equals(historyViewModel.History.HistoryName))
                        {
                            setting.UserMode2 = string.Empty;
                        }
                        //Delete History
                        try
                        {
                            // The entry leaves the setting and the list before its folder is
                            // deleted. If the delete throws, the entry is already gone, the error
                            // is logged and the loop moves on.
                            setting.HistoryList.Remove(historyViewModel.History);
                            LocalHistoryList.Remove(historyViewModel);
                            var targetHistoryPath = Path.Combine(settingPath, historyViewModel.History.HistoryName);
                            if (Directory.Exists(targetHistoryPath))
                            {
                                Directory.Delete(targetHistoryPath, true);
                            }
                        }
                        catch (Exception err)
                        {
                            logger.LogError("Delete History failed. " + err.Message);
                            logger.LogError(err.StackTrace);
                        }
                    }
                }
                //Save file
                setting.SaveMonitorModel(logger);
                this.Cursor = Cursors.Arrow;
            }
            mainWindow.ShowCalibratingFilter(false, string.Empty);
        }

        private void UpdateHistoryList()
        {
            LocalHistoryList.Clear();
            CloudHistoryList.Clear();
            SelfKHistoryList.Clear();
            // Entries that are neither Local nor SelfK go to the cloud list only when the device
            // is IOT-activated or migrated; otherwise they are not shown at all.
            bool isAIOTActivate = setting.BindState == DeviceBindState.IOTActivated || setting.BindState == DeviceBindState.IOTMigrated;
            foreach (var historyModel in setting.HistoryList)
            {
                if (historyModel.Source == AppointmentSource.Local)
                {
                    // IsChecked always starts false, but the delete button's state is not touched
                    // here.
                    LocalHistoryList.Add(new HistoryViewModel() { IsChecked = false, History = historyModel });
                }
                else if (AppointmentSource.SelfK == historyModel.Source)
                {
                    SelfKHistoryList.Add(new HistoryViewModel() { IsChecked = false, History = historyModel });
                }
                else
                {
                    if (isAIOTActivate)
                    {
                        CloudHistoryList.Add(new HistoryViewModel() { IsChecked = false, History = historyModel });
                    }
                }
            }
        }

        private void SelectAllCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Checks every local row and enables delete, even when the list is empty.
            foreach (var part in LocalHistoryList)
            {
                part.IsChecked = true;
            }
            DeleteHistoryButton.IsEnabled = true;
        }

        private void SelectAllCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var part in LocalHistoryList)
            {
                // Unchecks every local row and disables delete without rescanning, since nothing
                // can stay checked.
                part.IsChecked = false;
            }
            DeleteHistoryButton.IsEnabled = false;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // The subscription is paired with the Unsubscribe in Page_Unloaded, so events arrive
            // only while the page is loaded.
            messageCenter.Subscribe<AIOTEventMessage>(AIOTEventHandler, true);
            var localHistoryView = (CollectionView)CollectionViewSource.GetDefaultView(ListView_LocalHistory.ItemsSource);
            if (localHistoryView != null)
            {
                // Local rows are ordered by History.NameDateString and cloud rows by
                // History.CreatedDate, both newest first. The SelfK list gets no sort description
                // here.
                localHistoryView.SortDescriptions.Add(new SortDescription("History.NameDateString", ListSortDirection.Descending));
            }
            var cloudHistoryView = (CollectionView)CollectionViewSource.GetDefaultView(ListView_CloudHistory.ItemsSource);
            if (cloudHistoryView != null)
            {
                cloudHistoryView.SortDescriptions.Add(new SortDescription("History.CreatedDate", ListSortDirection.Descending));
            }
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            messageCenter.Unsubscribe<AIOTEventMessage>(AIOTEventHandler);
        }

        private async void ImportKHistoryButton_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled first so a second click cannot reach RunWorkerAsync while the
            // worker is busy.
            ImportKHistoryButton.IsEnabled = false;
            messageCenter.Publish(this, new DialogFilterMessage(true, null, true));
            controlManager = new CalibrationControlManager(messageCenter);
            var isInit = await controlManager.InitialCalibrateControl(currentModel, logger, 5000, false, false, CalibrationControlManager.CaptureCallerContext(1));
            // On success, cleanup is left to ImportReportWorker_RunWorkerCompleted. On failure,
            // the else branch does the same cleanup here: it releases the manager, hides the
            // overlay and re-enables the button.
            if (isInit)
            {
                importReportWorker.RunWorkerAsync();
            }
            else
            {
                MessageDialog dialog = new MessageDialog(false)
                {
                    Title = ZenviVel.Language.Resource.string_error,
                    Message = ZenviVel.Language.Resource.string_system_busy,
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = ZenviVel.Language.Resource.string_ok,
                    Owner = Window.GetWindow(this),
                };
                dialog.ShowDialog();
                controlManager.ReleaseResource();
                controlManager = null;
                messageCenter.Publish(this, new DialogFilterMessage(false, null, false));
                ImportKHistoryButton.IsEnabled = true;
            }
        }

        /// <summary>
        /// Builds the SelfK HistoryModel for one imported report. Its HistoryName is also the
        /// folder name under the monitor setting path, which DoWork uses for the folder and the
        /// duplicate check.
        /// </summary>
        private HistoryModel InitSelfKHistory(int modeIndex, DateTimeOffset createDate)
        {
            HistoryModel historyModel = new HistoryModel();

            historyModel.ModelName = currentModel.ModelName;
            historyModel.SerialNumber = currentModel.SerialNumber;
            historyModel.CreatedDate = createDate;
            // HDR covers preset indexes 10 to 13 inclusive; for example, 11 gives true and 14
            // gives false.
            historyModel.IsHDR = modeIndex >= 10 && modeIndex <= 13;
            historyModel.IsPresetMode = true;
            historyModel.PresetModeIndex = modeIndex;
            historyModel.Source = AppointmentSource.SelfK;
            historyModel.TaskId = "";
            historyModel.CalibrationType = CalibrationType.Hardware;

            StringBuilder strBuilder = new StringBuilder();
            // IsPresetMode was just set to true, so this branch always runs. The name is the
            // preset name, "_" and the timestamp, while ModeName appends " Mode" to the preset
            // name.
            if (historyModel.IsPresetMode)
            {
                historyModel.ModeName = PresetModeHelper.PresetModeDict[modeIndex] + " Mode";
                strBuilder.Append(PresetModeHelper.PresetModeDict[modeIndex]);
                strBuilder.Append("_");
                strBuilder.Append(createDate.ToString("yyyyMMddHHmm"));
            }
            historyModel.HistoryName = strBuilder.ToString();

            return historyModel;
        }
    }
}
