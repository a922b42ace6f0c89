/*
 * Downloads an update package into the update temp folder while showing progress, then checks it
 * and runs it. Window_Loaded drives the whole flow: it cleans the folder, streams the zip through
 * HttpClientExtensions.DownloadAsync with this window as the IProgress<float> sink, and compares
 * the file's SHA-256 with the view model's hash. If that matches, it extracts the zip and checks
 * the installer's signature; if both pass, it starts Setup.exe and shuts the application down. The
 * cancel button only signals the shared CancellationTokenSource, and the load handler checks it
 * after the download returns. Download, cancel, extraction and verification failures each end by
 * setting DialogResult to false.
 */
namespace ZenviVel.Dialogs
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Net.Http;
    using System.Threading;
    using System.Windows;

    using Microsoft.Extensions.Logging;

    using ZenviVel.Extensions;
    using ZenviVel.LiveUpdate;
    using ZenviVel.Models;
    using ZenviVel.Utilities;

    public partial class DownloadUpdateDialog : Window, IProgress<float>
    {
        /// <summary>
        /// This name is appended straight onto FileHelper.UpdateTempPath, so that path needs a
        /// trailing separator for the result to point inside the folder.
        /// </summary>
        private const string _installer = "Setup.exe";
        /// <summary>
        /// Button_Click cancels this source, and Window_Loaded passes its token to the download and
        /// checks it afterwards.
        /// </summary>
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();
        private UpdateViewModel _updateViewModel;
        private ILogger? _logger;

        public DownloadUpdateDialog(UpdateViewModel updateViewModel, ILogger logger)
        {
            this.InitializeComponent();
            if (updateViewModel == null)
            {
                throw new ArgumentNullException(nameof(updateViewModel));
            }

            _updateViewModel = updateViewModel;
            _logger = logger;

            DownloadProgressBar.Value = 0;
        }
        

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string sourceZipFile = Path.Combine(FileHelper.UpdateTempPath, "update.zip");

            // Runs before update.zip is created, because the zip and its extracted files share
            // this folder.
            FileHelper.CleanTempDir(FileHelper.UpdateTempPath, true, _logger);

            // The using block disposes the stream before hashing starts; while FileShare.None is
            // in force, the hash read could not open the file.
            using (var _httpClient = new HttpClient())
            using (FileStream file = new FileStream(sourceZipFile, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                try
                {
                    // Passing this sends fractional progress to Report. A cancellation inside the
                    // copy is swallowed, so this call can return normally after a cancel.
                    await _httpClient.DownloadAsync(_updateViewModel.DownloadLink, file, this, _logger, _cts.Token);
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "Download update failed");
                    DialogResult = false;
                    return;
                }

                // Catches a cancel that the copy swallowed; setting DialogResult closes the
                // dialog.
                if (_cts.IsCancellationRequested)
                {
                    DialogResult = false;
                    return;
                }
            }

            // The download must match the published hash before it is unpacked, and the installer
            // must carry the expected signature before it is started; otherwise the error is shown.
            bool isVerified = string.Equals(FileHelper.GetSHA256(sourceZipFile, _logger), _updateViewModel.SHAHash, StringComparison.OrdinalIgnoreCase);
            // The ordinal ignore-case comparison lets a hex hash match whatever its letter case.
            if (isVerified)
            {
                try
                {
                    System.IO.Compression.ZipFile.ExtractToDirectory(sourceZipFile, FileHelper.UpdateTempPath, overwriteFiles: true);
                }
                catch (Exception ex)
                {
                    _logger?.LogError(ex, "Extract update.zip failed");
                    DialogResult = false;
                    return;
                }
                // The signature check runs only after the hash has matched and extraction has
                // succeeded, and its result replaces isVerified.
                isVerified = LiveUpdateHelper.IsAlreadySigned(FileHelper.UpdateTempPath + _installer, _logger);
            }

            if (isVerified)
            {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = FileHelper.UpdateTempPath + _installer;
                p.StartInfo.WorkingDirectory = FileHelper.UpdateTempPath;
                p.Start();
                Application.Current.Shutdown();
                return;
            }
            _logger?.LogError("Update package failed the hash or signature check");

            MessageDialog dialog = new MessageDialog
            {
                Title = ZenviVel.Language.Resource.string_error,
                Message = ZenviVel.Language.Resource.string_signature_error,
                PositiveText = ZenviVel.Language.Resource.string_ok,
                ButtonType = MessageBoxButton.OK
            };

            // The dialog is modal, so DialogResult is set only after the user dismisses the error.
            dialog.ShowDialog();
            dialog = null;

            this.DialogResult = false;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _logger?.LogInformation("User cancel the download");
            _cts.Cancel();
        }

        public void Report(float value)
        {
            // Scales the 0–1 fraction to the bar's 0–100 range, so 0.25 becomes 25.
            DownloadProgressBar.Value = value * 100;
        }
    }
}
