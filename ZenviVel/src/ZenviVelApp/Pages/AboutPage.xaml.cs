/*
 * Backs the about page: it shows the running assembly's version, opens support and product web
 * pages, shows modal dialogs for the licence, privacy policy and sensor tutorial, imports and
 * exports calibration targets as JSON files, and checks for updates through the shared live-update
 * singleton. Log archiving runs on a BackgroundWorker. The click handler disables the button and
 * publishes a DialogFilterMessage with true flags. The worker then zips the logs to the desktop
 * off the UI thread. The completion handler reports the outcome, publishes the matching false
 * message and re-enables the button. Update checks share RefreshUpdate, which runs on load to set
 * the button's notification flag and on click to offer a download.
 */
using ZenviVel.CalibrationTarget;
using ZenviVel.CustomComponent;
using ZenviVel.Dialogs;
using ZenviVel.Language;
using ZenviVel.Logger;
using ZenviVel.Models;
using ZenviVel.MessageBroker;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using ZenviVel.LiveUpdate;
using ZenviVel.Utilities;
using System.Threading.Tasks;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// AboutPage.xaml 的互動邏輯
    /// </summary>
    public partial class AboutPage : Page
    {
        private ILogger logger;
        private IProArtMessageCenter messageCenter;
        /// <summary>
        /// Display the page was opened for, and it may stay null; without it, product info opens
        /// the generic series page and the sensor tutorial button does nothing.
        /// </summary>
        private IDisplayModel currentDisplay;
        /// <summary>
        /// Created once and reused for every archive request. RunWorkerAsync throws while the
        /// worker is busy, so the archive button stays disabled until the completion handler runs.
        /// </summary>
        private BackgroundWorker exportLogWorker;
        /// <summary>
        /// Inserted into the localized "get more products" text in the constructor.
        /// </summary>
        public static string ProductSeries { get; } = "ProArt";
        public static string AppName { get; } = "ProArt Calibration";

        public AboutPage(IProArtMessageCenter messageCenter, ILogger logger, IDisplayModel currentDisplay = null)
        {
            InitializeComponent();
            this.logger = logger;
            this.messageCenter = messageCenter;
            this.currentDisplay = currentDisplay;
            SoftwareText.Text = "Version " + Assembly.GetExecutingAssembly()?.GetName()?.Version?.ToString(3);
            GetMoreProductsText.Text = string.Format(Resource.string_get_more_proart_products, ProductSeries);

            // Handlers are attached once here, so repeated exports never stack duplicate
            // subscriptions.
            exportLogWorker = new BackgroundWorker();
            exportLogWorker.DoWork += ExportLogWorker_DoWork;
            exportLogWorker.RunWorkerCompleted += ExportLogWorker_RunWorkerCompleted;
        }

        private void ExportLogWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown in DoWork arrives as e.Error, and reading e.Result would then
            // throw. The error case is therefore mapped to null and reported the same way as a
            // false return from the archiver.
            var exportResult = e.Error == null ? e.Result as string : null;
            if (!string.IsNullOrEmpty(exportResult))
            {
                var messageDialog = new MessageDialog(false, messageCenter)
                {
                    Title = Resource.string_notice,
                    Message = $"Export log: {exportResult}",
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = Resource.string_ok,
                    Owner = Window.GetWindow(this)
                };
                messageDialog.ShowDialog();
            }
            else
            {
                var messageDialog = new MessageDialog(false, messageCenter)
                {
                    Title = Resource.string_error,
                    Message = $"Export log failed.",
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = Resource.string_ok,
                    Owner = Window.GetWindow(this)
                };
                messageDialog.ShowDialog();
            }
            // Undoes the DialogFilterMessage published when the export started; it runs on both
            // branches, so the filter is not left on after a failure.
            messageCenter.Publish(this, new DialogFilterMessage(false, string.Empty, false));
            ArchiveLogButton.IsEnabled = true;
        }

        private void ExportLogWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread and touches no UI elements. The zip name carries a timestamp
            // down to the second, so each export normally gets a fresh file name on the desktop.
            var exportPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), "archivedLog_" + DateTimeOffset.Now.ToString("yyyyMMddHHmmss") + ".zip");
            // A false return becomes a null result, which the completion handler treats as
            // failure.
            var result = SystemInfoLogger.AchieveLog(exportPath, logger);
            if (result)
            {
                e.Result = exportPath;
            }
            else
            {
                e.Result = null;
            }
        }

        private void ArchiveLogButton_Click(object sender, RoutedEventArgs e)
        {
            // The button is disabled and the filter message is published before the worker starts,
            // so a second click cannot reach RunWorkerAsync while a run is in progress.
            ArchiveLogButton.IsEnabled = false;
            messageCenter.Publish(this, new DialogFilterMessage(true, string.Empty, true));
            exportLogWorker.RunWorkerAsync();
        }

        private void CalibrationSetupAndOperation_Click(object sender, RoutedEventArgs e)
        {
            var url = "https://www.vendor.example/support/FAQ/1043733/";
            // Starts the URL through cmd's start command with no console window, which hands it to
            // the default handler.
            Process.Start(new ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
        }

        private async void CheckUpdateButton_Click(object sender, RoutedEventArgs e)
        {
            // The clicked button stays disabled for the whole async check, so checks cannot
            // overlap. The awaits resume on the UI thread, so the dialogs and the re-enabling run
            // there.
            var button = sender as Button;
            if (button != null)
            {
                button.IsEnabled = false;
            }

            var haveUpdate = await RefreshUpdate();
            // False covers both a failed check and having no pending update, so both show the
            // up-to-date notice.
            if (!haveUpdate)
            {
                var dialog = new MessageDialog(false, messageCenter)
                {
                    Title = Resource.string_notice,
                    Message = Resource.string_have_lastest_version,
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = Resource.string_ok,
                    Owner = Window.GetWindow(this)
                };
                dialog.ShowDialog();
            }
            else
            {
                // Read again from the singleton and null-checked before use, even though
                // RefreshUpdate returned true only when it was non-null.
                var updateInstance = LiveUpdateHelper.Instance.CriticalUpdate;
                if (updateInstance != null)
                {
                    var dialog = new MessageDialog(false, messageCenter)
                    {
                        Title = $"{updateInstance.Version} is available",
                        Message = updateInstance.ChangeLog,
                        ButtonType = MessageBoxButton.YesNo,
                        PositiveText = Resource.string_update_now,
                        NegativeText = Resource.string_no,
                        Owner = Window.GetWindow(this)
                    };
                    // Only a true dialog result opens the download dialog; false or null leaves
                    // the update pending.
                    if (dialog.ShowDialog() == true)
                    {
                        var updateDialog = new DownloadUpdateDialog(updateInstance, logger);
                        updateDialog.ShowDialog();
                    }
                }
            }

            if (button != null)
            {
                button.IsEnabled = true;
            }
        }

        private void ContactBriveria_Click(object sender, RoutedEventArgs e)
        {
            var url = "https://www.vendor.example/support/CallUs/";
            Process.Start(new ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
        }

        private void EULAButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                button.IsEnabled = false;
            }

            var dialog = new EulaDialog() { Owner = Window.GetWindow(this) };
            dialog.ShowDialog();

            if (button != null)
            {
                button.IsEnabled = true;
            }
        }

        private void ImportTargetButton_Click(object sender, RoutedEventArgs e)
        {
            // The sender is cast to EnhancedButton. If the cast fails, the button state is simply
            // left alone.
            var button = sender as EnhancedButton;
            if (button != null)
            {
                button.IsEnabled = false;
            }
            // The filter pairs a label with a pattern, so the dialog lists only .json files.
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                Filter = "*.json|*.json"
            };
            if (fileDialog.ShowDialog() == true)
            {
                // The boolean result only chooses which notice to show. A cancelled file dialog
                // shows nothing, and the button is still re-enabled below.
                if (ImportExportHelper.ImportTargets(fileDialog.FileName, logger))
                {
                    // These notices are created without the message center, unlike the log-export
                    // dialogs.
                    var messageDialog = new MessageDialog(false, null)
                    {
                        Title = Resource.string_notice,
                        Message = Resource.string_import_target_success,
                        ButtonType = MessageBoxButton.OK,
                        PositiveText = Resource.string_ok,
                        Owner = Window.GetWindow(this)
                    };
                    messageDialog.ShowDialog();
                }
                else
                {
                    var messageDialog = new MessageDialog(false, null)
                    {
                        Title = Resource.string_notice,
                        Message = Resource.string_import_target_failed,
                        ButtonType = MessageBoxButton.OK,
                        PositiveText = Resource.string_ok,
                        Owner = Window.GetWindow(this)
                    };
                    messageDialog.ShowDialog();
                }
            }
            if (button != null)
            {
                button.IsEnabled = true;
            }
        }

        private void ExportTargetButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as EnhancedButton;
            if (button != null)
            {
                button.IsEnabled = false;
            }
            SaveFileDialog fileDialog = new SaveFileDialog
            {
                Filter = "*.json|*.json"
            };
            if (fileDialog.ShowDialog() == true)
            {
                // Writes the current targets to the chosen path. Cancelling the save dialog skips
                // both the export and any notice.
                if (ImportExportHelper.ExportTargets(fileDialog.FileName, logger))
                {
                    var messageDialog = new MessageDialog(false, null)
                    {
                        Title = Resource.string_notice,
                        Message = Resource.string_export_target_success,
                        ButtonType = MessageBoxButton.OK,
                        PositiveText = Resource.string_ok,
                        Owner = Window.GetWindow(this)
                    };
                    messageDialog.ShowDialog();
                }
                else
                {
                    var messageDialog = new MessageDialog(false, null)
                    {
                        Title = Resource.string_notice,
                        Message = Resource.string_export_target_failed,
                        ButtonType = MessageBoxButton.OK,
                        PositiveText = Resource.string_ok,
                        Owner = Window.GetWindow(this)
                    };
                    messageDialog.ShowDialog();
                }
            }
            if (button != null)
            {
                button.IsEnabled = true;
            }
        }

        private void GetProductsButton_Click(object sender, RoutedEventArgs e)
        {
            var url = "https://www.vendor.example/displays-desktops/monitors/proart/";
            Process.Start(new ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
        }

        private void HowToUseProArtColorCenter_Click(object sender, RoutedEventArgs e)
        {
            var url = "https://www.vendor.example/support/FAQ/1049325/";
            Process.Start(new ProcessStartInfo("cmd", $"/c start {url}") { CreateNoWindow = true });
        }

        private void PrivacyPolicy_Button_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                button.IsEnabled = false;
            }
            var dialog = new PrivacyPolicyDialog(messageCenter, logger)
            {
                Owner = Window.GetWindow(this)
            };
            dialog.ShowDialog();
            if (button != null)
            {
                button.IsEnabled = true;
            }
        }

        private void ProductInfoButton_Click(object sender, RoutedEventArgs e)
        {
            var url = "https://www.vendor.example/displays-desktops/monitors/proart/";
            // Builds the URL from the display's model name, and OLED panels get their own path
            // prefix. UseShellExecute below passes the URL straight to the default browser.
            if (currentDisplay != null)
            {
                // 依據螢幕不同前往不同規格介紹的頁面
                if (DisplaySupportHelper.GetPanelType(currentDisplay.ModelName) == DisplaySupportHelper.PanelType.OLED)
                {
                    url = "https://www.vendor.example/displays-desktops/monitors/proart/proart-display-oled-" + currentDisplay.ModelName;
                }
                else
                {
                    url = "https://www.vendor.example/displays-desktops/monitors/proart/proart-display-" + currentDisplay.ModelName;
                }
            }
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }

        private void SensorTutorialButton_Click(object sender, RoutedEventArgs e)
        {
            // The tutorial window needs a display, so nothing opens without one.
            if (currentDisplay != null)
            {
                var dialog = new SensorTutorialWindow(currentDisplay, null, logger);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// Reduces the live-update check to one flag. A failed check is logged as a warning and
        /// counts as no update; a successful check returns true only when the helper then holds a
        /// CriticalUpdate. Callers cannot tell a failure apart from being up to date.
        /// </summary>
        private async Task<bool> RefreshUpdate()
        {
            var liveUpdateHelper = LiveUpdateHelper.Instance;
            Task<bool> checkUpdateTask = liveUpdateHelper.CheckUpdate();
            bool check_update_result = await checkUpdateTask;
            if (!check_update_result)
            {
                logger.LogWarning("Check update failed");
                return false;
            }

            if (liveUpdateHelper.CriticalUpdate != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs on every Loaded event, so the check repeats each time the page is put back into the
        /// visual tree.
        /// </summary>
        private async void Page_Loaded(object sender, RoutedEventArgs e)
        {
            var haveUpdate = await RefreshUpdate();

            // IsNotified marks the update button whenever a critical update is pending.
            await Dispatcher.InvokeAsync(() =>
            {
                UpdateButton.IsNotified = haveUpdate;
            });
        }
    }
}
