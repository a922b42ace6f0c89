/*
 * A step-by-step dialog collects one measurement CSV per correlation step and stores the parsed
 * results in the ICorrelationData it is given. On construction, a background worker checks that
 * the calibration control supports correlation, loads the step list for the model name and sets
 * the device environment for step 0. When that worker finishes, TotalStep is set and the loading
 * overlay hides. Next and Back store or restore the path for each step in _csvFileList, and a
 * second worker sets the environment for the new step. On the last step, every stored file is
 * parsed and sorted into UC-off and UC-on lists.
 */
using Microsoft.Win32;
using ZenviVel.CalibrationTarget;
using ZenviVel.CustomComponent;
using ZenviVel.DataType;
using ZenviVel.Language;
using ZenviVel.ZenviVelCore;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Input;
using static ZenviVel.ZenviVelCore.CalibrationControlManager;
using static System.Net.Mime.MediaTypeNames;

namespace ZenviVel.Dialogs
{
    /// <summary>
    /// UploadCSVDialog.xaml 的互動邏輯
    /// </summary>
    /// 
    public partial class UploadCSVDialog : Window
    {
        /// <summary>
        /// Both step counters are dependency properties, so bindings through DataContext = this
        /// refresh when they change; each starts at 0.
        /// </summary>
        private static readonly DependencyProperty CurrentStepProperty = DependencyProperty.Register("CurrentStep", typeof(int), typeof(UploadCSVDialog), new PropertyMetadata(0));
        private static readonly DependencyProperty TotalStepProperty = DependencyProperty.Register("TotalStep", typeof(int), typeof(UploadCSVDialog), new PropertyMetadata(0));

        public int TotalStep
        {
            get { return (int)GetValue(TotalStepProperty); }
            set { SetValue(TotalStepProperty, value); }
        }

        public int CurrentStep
        {
            get { return (int)GetValue(CurrentStepProperty); }
            set { SetValue(CurrentStepProperty, value); }
        }
        /// <summary>
        /// Runs the support check and step-list load only once, from the constructor.
        /// </summary>
        private BackgroundWorker? _worker;
        /// <summary>
        /// Reused for every step change. RunWorkerAsync throws InvalidOperationException while a
        /// run is still busy, so the Next and Back handlers return early while IsBusy is true.
        /// </summary>
        private BackgroundWorker? _enviromentWorker;
        private CalibrationControlManager _controlManager;

        private ICorrelationData _correlationData;

        /// <summary>
        /// Holds one chosen path per step, indexed by CurrentStep; it has room for four steps.
        /// </summary>
        private string[] _csvFileList = new string[4];
        /// <summary>
        /// Stays null until initialWorker_DoWork assigns it, so every reader checks it for null
        /// first.
        /// </summary>
        private List<CorrelationPatternData>? _correlationPatternDataList = null;
        public UploadCSVDialog(CalibrationControlManager controlManager, ICorrelationData correlationData)
        {
            InitializeComponent();
            DataContext = this;
            _controlManager = controlManager;
            _correlationData = correlationData;

            _enviromentWorker = new BackgroundWorker();
            _enviromentWorker.DoWork += enviromentWorker_DoWork;
            _enviromentWorker.RunWorkerCompleted += enviromentWorker_RunWorkerCompleted;

            _worker = new BackgroundWorker();
            _worker.DoWork += initialWorker_DoWork;
            _worker.RunWorkerCompleted += initialWorker_RunWorkerCompleted;

            // The overlay stays visible until initialWorker_RunWorkerCompleted hides it or the
            // dialog closes.
            LoadingFilter.Visibility = Visibility.Visible;
            _worker.RunWorkerAsync();

        }

        private void enviromentWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            // Reading e.Result when e.Error is set throws, so Error is checked first. A null
            // result, which SettingCorrelationEnv gives through ?. when CalibrationControl is
            // null, counts as failure.
            bool? result = e.Error == null ? e.Result as bool? : null;
            LoadingFilter.Visibility = Visibility.Hidden;
            if (result == null || !(bool)result)
            {
                MessageDialog dialog = new MessageDialog(false)
                {
                    Title = Resource.string_error,
                    Message = Resource.string_init_environment_failed,
                    ButtonType = MessageBoxButton.OK,
                    PositiveText = Resource.string_ok,
                    Owner = Window.GetWindow(this)
                };
                dialog.ShowDialog();
                // Setting DialogResult closes the dialog after the user dismisses the error.
                DialogResult = false;
            }
        }

        private void enviromentWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            // The argument is the CurrentStep value at the moment the worker was started, so a
            // later change to CurrentStep does not affect this run.
            var index = (int)e.Argument;
            var correlationPatternData = _correlationPatternDataList?[index];
            if (correlationPatternData != null)
            {
                e.Result = _controlManager.CalibrationControl?.SettingCorrelationEnv(correlationPatternData.IsUCOn, correlationPatternData.IsLowLight);
            }
            else
            {
                e.Result = false;
            }
        }

        /// <summary>
        /// Any failure closes the dialog with no message. On success, the step count comes from the
        /// loaded list and the wizard starts at step 0.
        /// </summary>
        private void initialWorker_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null || e.Result == null)
            {
                DialogResult = false;
            }
            else
            {
                if (_correlationPatternDataList == null)
                {
                    DialogResult = false;
                    return;
                }
                TotalStep = _correlationPatternDataList.Count;
                CurrentStep = 0;
                LoadingFilter.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Each check sets Result to null and stops at the first failure. Result becomes true only
        /// when correlation is supported, a step list exists and step 0's environment was applied.
        /// </summary>
        private void initialWorker_DoWork(object? sender, DoWorkEventArgs e)
        {
            bool isSupport = false;
            bool lowLigetSupport = false;
            if (_controlManager.CalibrationControl == null)
            {
                e.Result = null;
                return;
            }

            if (_controlManager.CalibrationControl.GetCorrelationSupportStatus(ref isSupport, ref lowLigetSupport) == false)
            {
                e.Result = null;
                return;
            }

            if (!isSupport)
            {
                e.Result = null;
                return;
            }

            _correlationPatternDataList = CorrelationPatternHelper.GetCorrelationPattern(_controlManager.ModelName);
            if(_correlationPatternDataList == null)
            {
                e.Result = null;
                return;
            }
            // An empty list throws here; the exception arrives as e.Error and closes the dialog.
            if (!_controlManager.CalibrationControl.SettingCorrelationEnv(_correlationPatternDataList[0].IsUCOn, _correlationPatternDataList[0].IsLowLight))
            {
                e.Result = null;
                return;
            }
            e.Result = true;
        }


        /// <summary>
        /// Pressing on the grid lets the user drag the window.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (_enviromentWorker?.IsBusy == true)
                return;
            // The current path is saved before the step changes, so Back can restore it later.
            _csvFileList[CurrentStep] = UserCSVText.Text; //保存目前的路徑
            UserCSVText.Text = Resource.string_upload_csv_hint; //清除路徑
            // With TotalStep 3, the steps are 0 to 2: pressing Next on step 1 moves to 2 and
            // relabels the button, and pressing it again on step 2 parses all files.
            if (CurrentStep == TotalStep - 1)
            {
                if (UpdateCorrelationData())
                {
                    this.DialogResult = true;
                }
                else
                {
                    MessageDialog dialog = new MessageDialog(false)
                    {
                        Title = Resource.string_error,
                        Message = "Can't parse the csv file.",
                        ButtonType = MessageBoxButton.OK,
                        PositiveText = Resource.string_ok,
                        Owner = Window.GetWindow(this)
                    };
                    dialog.ShowDialog();
                }
            }
            else
            {
                // Next stays disabled until FindCSVButton_Click accepts a valid file for the new
                // step.
                NextButton.IsEnabled = false;
                CurrentStep++;
                if (CurrentStep == TotalStep - 1)
                {
                    NextButton.Content = Resource.string_complete;
                }
                //載入規格
                BackButton.Visibility = Visibility.Visible;
                // The overlay blocks input until enviromentWorker_RunWorkerCompleted hides it.
                LoadingFilter.Visibility = Visibility.Visible;
                _enviromentWorker.RunWorkerAsync(CurrentStep);
            }
        }

        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            if (_enviromentWorker?.IsBusy == true)
                return;
            if (CurrentStep != 0)
            {
                NextButton.Content = Resource.string_next;
                CurrentStep--;

                // The earlier step's path is restored and Next is re-enabled, because that step
                // already had an accepted file.
                _enviromentWorker.RunWorkerAsync(CurrentStep);
                UserCSVText.Text = _csvFileList[CurrentStep];
                NextButton.IsEnabled = true;
            }
            // Back is hidden on step 0, since there is no earlier step to go to.
            if (CurrentStep == 0) BackButton.Visibility = Visibility.Hidden;
        }

        private void FindCSVButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "*.csv|*.csv";
            if (openFileDialog.ShowDialog() == true)
            {
                // A file that fails validation is silently ignored, and the text box keeps its
                // previous content.
                if (CheckCSVFile(openFileDialog.FileName))
                {
                    UserCSVText.Text = openFileDialog.FileName;
                    NextButton.IsEnabled = true;
                }
            }
        }

        private void DownloadCSVButton_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "*.csv|*.csv";
            // The step number in the file name is 1-based, so step index 0 gives "_step1.csv".
            saveFileDialog.FileName = $"{_controlManager.ModelName}_Correlation_step{CurrentStep + 1}.csv";
            if (saveFileDialog.ShowDialog() == true)
            {
                string _comma = ",";
                // When the culture uses a comma as its decimal mark, fields are separated by
                // semicolons instead, so measured decimals do not split into extra fields.
                // CheckCSVFile and ReadDataFromCSV choose the separator the same way.
                if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Equals(_comma))
                {
                    _comma = ";";
                }

                try
                {
                    if (_correlationPatternDataList == null)
                    {
                        MessageDialog dialog = new MessageDialog(false)
                        {
                            Title = Resource.string_error,
                            Message = "Can't save the csv file.",
                            ButtonType = MessageBoxButton.OK,
                            PositiveText = Resource.string_ok,
                            Owner = Window.GetWindow(this)
                        };
                        dialog.ShowDialog();
                        return;
                    }

                    var correlationPatternDataList = _correlationPatternDataList[CurrentStep].Patterns;
                    if (correlationPatternDataList == null)
                    {
                        MessageDialog dialog = new MessageDialog(false)
                        {
                            Title = Resource.string_error,
                            Message = "Can't save the csv file.",
                            ButtonType = MessageBoxButton.OK,
                            PositiveText = Resource.string_ok,
                            Owner = Window.GetWindow(this)
                        };
                        dialog.ShowDialog();
                        return;
                    }
                    // The false argument overwrites any existing file instead of appending to it.
                    using (StreamWriter writer = new StreamWriter(saveFileDialog.FileName, false))
                    {
                        // 写入标题行
                        writer.WriteLine($"Pattern_R{_comma}Pattern_G{_comma}Pattern_B{_comma}Measured_X{_comma}Measured_Y{_comma}Measured_Z");
                        // 写入数据行
                        foreach (var pattern in correlationPatternDataList)
                        {
                            // Measured X, Y and Z are written as 0, for the user to replace with
                            // real readings.
                            writer.WriteLine($"{pattern.R}{_comma}{pattern.G}{_comma}{pattern.B}{_comma}0{_comma}0{_comma}0");
                        }
                    }
                }
                catch (Exception)
                {
                    MessageDialog dialog = new MessageDialog(false)
                    {
                        Title = Resource.string_error,
                        Message = "Can't save the csv file.",
                        ButtonType = MessageBoxButton.OK,
                        PositiveText = Resource.string_ok,
                        Owner = Window.GetWindow(this)
                    };
                    dialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Checks a file against the current step's patterns. After the header, each expected
        /// pattern must appear in order as a row of six fields whose first three integers equal R,
        /// G and B and whose last three parse as doubles. For patterns (255,0,0) and (0,255,0), the
        /// rows "255,0,0,41.2,21.3,1.9" and "0,255,0,35.8,71.5,11.9" pass under a culture that uses
        /// a period as its decimal mark. Rows beyond the expected count are ignored, and a short
        /// file fails.
        /// </summary>
        private bool CheckCSVFile(string filePath)
        {
            if (_correlationPatternDataList == null)
                return false;

            var correlationPatternDataList = _correlationPatternDataList[CurrentStep].Patterns;
            if (correlationPatternDataList == null)
            {
                return false;
            }

            string _comma = ",";
            if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Equals(_comma))
            {
                _comma = ";";
            }

            if (!File.Exists(filePath))
                return false;

            try
            {
            using (StreamReader reader = new StreamReader(filePath))
            {
                // Only the header's presence is required; its fields are not compared.
                string? line = reader.ReadLine();
                if (line == null)
                    return false;

                string[] items = line.Split(_comma);
                // 確認每行格式

                for (int i = 0; i < correlationPatternDataList.Count; ++i)
                {
                    line = reader.ReadLine();
                    if (line == null)
                        return false;
                    items = line.Split(_comma);
                    if (items.Length != 6)
                        return false;
                    if (!Int32.TryParse(items[0], out int number))
                        return false;
                    if (number != correlationPatternDataList[i].R)
                        return false;
                    if (!Int32.TryParse(items[1], out number))
                        return false;
                    if (number != correlationPatternDataList[i].G)
                        return false;
                    if (!Int32.TryParse(items[2], out number))
                        return false;
                    if (number != correlationPatternDataList[i].B)
                        return false;
                    // Double.TryParse uses the current culture, which matches how the separator
                    // was chosen.
                    if (!Double.TryParse(items[3], out double doubleNumber))
                        return false;
                    if (!Double.TryParse(items[4], out doubleNumber))
                        return false;
                    if (!Double.TryParse(items[5], out doubleNumber))
                        return false;

                }
            }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return false;
            }
            return true;

        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog without touching _correlationData.
            this.DialogResult = false;
        }

        /// <summary>
        /// Parses the stored file of every step in step order and appends its rows to the UC-on or
        /// UC-off list, according to that step's IsUCOn flag. Any file that cannot be read aborts
        /// before _correlationData is changed.
        /// </summary>
        private bool UpdateCorrelationData()
        {
            if (_correlationPatternDataList == null)
            {
                return false;
            }

            List<CorrelationDataSet> UCOffData = new List<CorrelationDataSet>();
            List<CorrelationDataSet> UCOnData = new List<CorrelationDataSet>();
            for (int i = 0; i < TotalStep; ++i)
            {
                if (_correlationPatternDataList[i].IsUCOn == false)
                {
                    var cccc = ReadDataFromCSV(_csvFileList[i]);
                    if (cccc == null)
                    {
                        return false;
                    }
                    UCOffData.AddRange(cccc);
                }
                else
                {
                    var ccc = ReadDataFromCSV(_csvFileList[i]);
                    if (ccc == null)
                    {
                        return false;
                    }
                    UCOnData.AddRange(ccc);
                }
            }

            // The UC-off data is always replaced, even when empty; the UC-on data is replaced only
            // when the target supports UC.
            _correlationData.UcOffCorrelationData = UCOffData;
            if(_correlationData.IsSupportUC)
                _correlationData.UcOnCorrelationData = UCOnData;
            return true;
        }

        /// <summary>
        /// Unlike CheckCSVFile, this does not compare RGB values with the step's patterns, and it
        /// skips malformed rows instead of failing. It returns null only for a missing or empty
        /// file, so a file with just a header yields an empty list.
        /// </summary>
        private List<CorrelationDataSet>? ReadDataFromCSV(string filePath)
        {

            List<CorrelationDataSet> resultData = new List<CorrelationDataSet>();
            string _comma = ",";
            if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Equals(_comma))
            {
                _comma = ";";
            }

            if (!File.Exists(filePath))
                return null;

            using (StreamReader reader = new StreamReader(filePath))
            {
                string? line = reader.ReadLine();
                if (line == null)
                    return null;
                // Loops until the stream ends after the header; a row with a wrong field count or
                // an unparsable number is skipped with continue.
                while (!reader.EndOfStream)
                {
                    line = reader.ReadLine();
                    if (line == null)
                    {
                        break;
                    }

                    string[] items = line.Split(_comma);

                    items = line.Split(_comma);
                    if (items.Length != 6)
                    {
                        continue;
                    }
                    if (!Int32.TryParse(items[0], out int R))
                    {
                        continue;
                    }
                    if (!Int32.TryParse(items[1], out int G))
                    {
                        continue;
                    }
                    if (!Int32.TryParse(items[2], out int B))
                    {
                        continue;
                    }
                    if (!Double.TryParse(items[3], out double X))
                    {
                        continue;
                    }
                    if (!Double.TryParse(items[4], out double Y))
                    {
                        continue;
                    }
                    if (!Double.TryParse(items[5], out double Z))
                    {
                        continue;
                    }
                    // R, G and B are set through the initializer after PatternData's constructor
                    // defaults them to 0; MeasureData's CT keeps its default of 0.
                    resultData.Add(new CorrelationDataSet()
                    {
                        PattenData = new PatternData { R = R, G = G, B = B },
                        ColorData = new MeasureData() { X = X, Y = Y, Z = Z }
                    });
                }
            }
            return resultData;
        }
    }
}
