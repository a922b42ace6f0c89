/*
 * Lets the user choose or compose a software calibration target and passes it on to the calibrator
 * connection page. The constructor fills the combo boxes and sets up the sliders from the shared
 * SoftwareCalibrationSetting instance. It then builds the target list from five built-in presets
 * plus customized targets loaded from file, and shows them through a view filtered by the
 * setting's EOTF list. Picking a preset pushes its values into the controls while targetChange is
 * set. After that, any manual edit relabels the target combo as "Customized". Start turns either
 * the selected preset or the current control values into a UserModeTarget, stores it on
 * calibrationData and navigates on. The monitor's task-lock state can disable the whole page.
 */
using Microsoft.Extensions.Logging;
using ZenviVel.CalibrationSetting;
using ZenviVel.CalibrationTarget;
using ZenviVel.CustomComponent;
using ZenviVel.Dialogs;
using ZenviVel.DataType;
using ZenviVel.MessageBroker;
using ZenviVel.ZenviVelCore;
using ZenviVel.Language;
using System.Linq;
using ZenviVel.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Navigation;
using ZenviVel.Models;

namespace ZenviVel.ZenviVelApp.Pages
{
    /// <summary>
    /// Page of settings for software processing flow
    /// </summary>
    public partial class SoftwareCalibrationTargetPage : Page
    {
        /// <summary>
        /// Kept only to hand on to the next page when Start is clicked.
        /// </summary>
        private Microsoft.Extensions.Logging.ILogger logger;
        /// <summary>
        /// Shared with the next page: its UserModeTarget becomes this page's DataContext at
        /// construction and is replaced by GetUserModeTarget when Start is clicked.
        /// </summary>
        private readonly ICalibrationData calibrationData;
        /// <summary>
        /// Target dropdown list of options
        /// </summary>
        public ObservableCollection<UserModeTarget> TargetList
        {
            get { return _targetList; }
        }
        /// <summary>
        /// Holds the built-in presets first, then the accepted customized targets; the combo box
        /// shows it only through the filtered view built in InitTargetList.
        /// </summary>
        private ObservableCollection<UserModeTarget> _targetList;

        /// <summary>
        /// Options Dropdown Box Gamut(Gamut)
        /// </summary>
        public ObservableCollection<ProArtComboBoxItem> GamutList
        {
            get { return _gamutList; }
        }
        private ObservableCollection<ProArtComboBoxItem> _gamutList = new ObservableCollection<ProArtComboBoxItem>
        {
            new ProArtComboBoxItem(){Value=Gamut.sRGB,Text="sRGB"},
            new ProArtComboBoxItem(){Value=Gamut.Adobe_RGB,Text="Adobe RGB"},
            new ProArtComboBoxItem(){Value=Gamut.DCI_P3,Text="DCI-P3"},
            new ProArtComboBoxItem(){Value=Gamut.BT_2020,Text="BT.2020"},
            new ProArtComboBoxItem(){Value=Gamut.EBU, Text="EBU" },
            new ProArtComboBoxItem(){Value=Gamut.SMPTE_C,Text="SMPTE-C"},
        };

        public ObservableCollection<ProArtComboBoxItem> EOTFList
        {
            get { return _eotfList; }
        }
        /// <summary>
        /// Only sRGB and Gamma are offered, which matches the two EOTFs InitTargetList accepts from
        /// customized targets.
        /// </summary>
        private ObservableCollection<ProArtComboBoxItem> _eotfList = new ObservableCollection<ProArtComboBoxItem>
        {
            new ProArtComboBoxItem(){Value=EOTF.sRGB,Text="sRGB"},
            new ProArtComboBoxItem(){Value=EOTF.Gamma,Text="Gamma"},
        };

        public ObservableCollection<ProArtComboBoxItem> WhitePointStandardList
        {
            get { return _whitePointStanadardList; }
        }
        /// <summary>
        /// The display names are read from WhitePointStandard.WhitePointStandardDict, so each of
        /// these four keys must exist in that lookup when the page is created.
        /// </summary>
        private ObservableCollection<ProArtComboBoxItem> _whitePointStanadardList = new ObservableCollection<ProArtComboBoxItem>
        {
            new ProArtComboBoxItem(){Value=WhitePointStandardValue.D50,Text=WhitePointStandard.WhitePointStandardDict[WhitePointStandardValue.D50].StandardName},
            new ProArtComboBoxItem(){Value=WhitePointStandardValue.D55,Text=WhitePointStandard.WhitePointStandardDict[WhitePointStandardValue.D55].StandardName},
            new ProArtComboBoxItem(){Value=WhitePointStandardValue.D65,Text=WhitePointStandard.WhitePointStandardDict[WhitePointStandardValue.D65].StandardName},
            new ProArtComboBoxItem(){Value=WhitePointStandardValue.DCI_P3,Text=WhitePointStandard.WhitePointStandardDict[WhitePointStandardValue.DCI_P3].StandardName},
        };

        /// <summary>
        /// The SoftwareCalibrationSetting singleton supplies the slider ranges, the brightness
        /// converter and ticks, the SDR maximum brightness and the EOTF list used to filter
        /// targets.
        /// </summary>
        private ICalibrationSetting currentSetting;

        private ZenviVel.ZenviVelCore.CalibrationControlManager controlManager;

        public SoftwareCalibrationTargetPage(ICalibrationData calibrationData, ZenviVel.ZenviVelCore.CalibrationControlManager controlManager, Microsoft.Extensions.Logging.ILogger logger)
        {
            this.logger = logger;
            this.calibrationData = calibrationData;
            this.controlManager = controlManager;
            this.currentSetting = SoftwareCalibrationSetting.Instance;


            // The named controls below only exist after InitializeComponent, so every control
            // access has to come after this call.
            InitializeComponent();
            // InitTargetList clears this list rather than replacing it, so the TargetList property
            // keeps returning the same collection.
            _targetList = new ObservableCollection<UserModeTarget>();
            EOTFListComboBox.ItemsSource = EOTFList;
            WhitePointStandatdValueListComboBox.ItemsSource = WhitePointStandardList;
            GammaSlider.Maximum = currentSetting.GammaMaximum;
            GammaSlider.Minimum = currentSetting.GammaMinium;
            ColorTemperatureSlider.Maximum = currentSetting.ColorTemperatureMaxium;
            ColorTemperatureSlider.Minimum = currentSetting.ColorTemperatureMinium;

            // The slider works in converter positions, not nits: ConvertBack turns a preset
            // brightness into a slider value, and Convert turns the slider value back into
            // brightness in GetUserModeTarget.
            BrightnessSlider.ValueConverter = currentSetting.SDRBrightnessSettings.BrightnessConverter;
            BrightnessSlider.TickLabels = currentSetting.SDRBrightnessSettings.Ticks;

            // The text box shows the converted brightness. The three-section format prints
            // positive values as rounded digits (120.4 gives "120"), negative values as "MAX" and
            // zero as "MIN".
            Binding tboBind = new Binding("Value");
            tboBind.ElementName = "BrightnessSlider";
            tboBind.Converter = currentSetting.SDRBrightnessSettings.BrightnessConverter;
            tboBind.StringFormat = "{0:#;MAX;MIN}";
            BrightnessValueText.SetBinding(TextBox.TextProperty, tboBind);
            // The object captured here stays the DataContext; replacing
            // calibrationData.UserModeTarget later does not rebind the page.
            this.DataContext = this.calibrationData.UserModeTarget;

            // UpdateLockStatus runs afterwards and returns early only when the serial number is
            // also empty. With a serial number present, it sets these enabled states again from
            // the monitor config.
            if(string.IsNullOrEmpty(calibrationData.ModelName))
            {
                StartButton.IsEnabled = false;
                ContentStackPanel.IsEnabled = false;
            }
            
            // These defaults and the four-decimal format are the same ones
            // ColorCoordinate_LostFocus writes back when it resets or clamps the text.
            ColorCoordinateX.Text = 0.3127.ToString("F4");
            ColorCoordinateY.Text = 0.329.ToString("F4");

            // The target list is built before the lock check, so a locked page still has its
            // presets loaded but disabled.
            InitTargetList();
            UpdateLockStatus();
        }

        /// <summary>
        /// Initialize the target list
        /// </summary>
        private void InitTargetList()
        {
            // The null check lets the method be called again: the existing collection is cleared
            // instead of replaced, so the property keeps pointing at it.
            if (_targetList == null)
            {
                _targetList = new ObservableCollection<UserModeTarget>();
            }
            else
            {
                _targetList.Clear();
            }

            // The first preset sets no WhitePointType and keeps UserModeTarget's default. DCI-P3
            // uses a standard white point; the other three presets use a 6500 color temperature.
            _targetList.Add(new UserModeTarget() { TargetName = "sRGB", TargetGamut = Gamut.sRGB, Brightness = 80, MinBrightness = 1.2, Gamma = 2.2, ColorTemperature = 6500, MaxBrightnessType = BrightnessType.Nits, EOTF = EOTF.sRGB });
            _targetList.Add(new UserModeTarget() { TargetName = "Adobe RGB", TargetGamut = Gamut.Adobe_RGB, Brightness = 160, MinBrightness = 1.2, Gamma = 2.2, WhitePointType = WhitePointTargetType.ColorTemperature, ColorTemperature = 6500, MaxBrightnessType = BrightnessType.Nits, EOTF = EOTF.Gamma });
            _targetList.Add(new UserModeTarget() { TargetName = "BT.709", TargetGamut = Gamut.sRGB, Brightness = 100, MinBrightness = 1.2, Gamma = 2.4, WhitePointType = WhitePointTargetType.ColorTemperature, ColorTemperature = 6500, MaxBrightnessType = BrightnessType.Nits, EOTF = EOTF.Gamma });
            _targetList.Add(new UserModeTarget() { TargetName = "DCI-P3", TargetGamut = Gamut.DCI_P3, Brightness = 48, MinBrightness = 1.2, Gamma = 2.6, WhitePointType = WhitePointTargetType.StanardValue, WhiteStandard = WhitePointStandardValue.DCI_P3, MaxBrightnessType = BrightnessType.Nits, EOTF = EOTF.Gamma });
            _targetList.Add(new UserModeTarget() { TargetName = "BT.2020", TargetGamut = Gamut.BT_2020, Brightness = 100, MinBrightness = 1.2, Gamma = 2.4, WhitePointType = WhitePointTargetType.ColorTemperature, ColorTemperature = 6500, MaxBrightnessType = BrightnessType.Nits, EOTF = EOTF.Gamma });

            // A customized target is kept only when it is a software calibration target whose EOTF
            // is sRGB or Gamma; it is converted into a UserModeTarget before being added.
            var customizedTargetList = CustomizedTargetHelper.LoadFromFile();
            foreach(var target in customizedTargetList)
            {
                if (target.TargetType == CalibrationTargetType.SwoftwareCalibration && (target.EOTF == EOTF.sRGB || target.EOTF == EOTF.Gamma))
                {
                    _targetList.Add(target.ConvertToUserModeTarget());
                }
            }

            // The view filters without changing the list. Targets whose EOTF is absent from
            // currentSetting.EOTFList stay in TargetList but are hidden from the combo box.
            var targetdataview = new System.Windows.Data.CollectionViewSource();
            targetdataview.Source = TargetList;
            targetdataview.Filter += TargetListFilter;
            // targetChange stays true until the first non-null selection completes in
            // TargetListComboBox_SelectionChanged, so edits before any preset is picked do not
            // relabel the combo as "Customized".
            this.targetChange = true;
            TargetListComboBox.ItemsSource = targetdataview.View;
        }

        private void TargetListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectItem = (UserModeTarget)this.TargetListComboBox.SelectedItem;

            // A null selection leaves every control and the targetChange flag as they were.
            if (selectItem == null)
                return;

            // Each control assignment below raises its own change handler, and those handlers call
            // TargetSettingChanged; the flag stops them from overwriting the preset name with
            // "Customized".
            targetChange = true;
            // The EOTF is set first, so its handler toggles the gamma panel before the brightness
            // and gamma values are filled in.
            EOTFListComboBox.SelectedValue = selectItem.EOTF;
            switch (selectItem.WhitePointType)
            {
                // Writing the coordinate text raises TextChanged, which the flag suppresses, and
                // skips LostFocus clamping, so preset coordinates are shown as stored.
                case WhitePointTargetType.ColorCoordinate:
                    ColorCoordinateRadioButton.IsChecked = true;
                    ColorCoordinateX.Text = selectItem.CustomizedColorTarget.X.ToString("F4");
                    ColorCoordinateY.Text = selectItem.CustomizedColorTarget.Y.ToString("F4");
                    break;
                case WhitePointTargetType.ColorTemperature:
                    ColorTemperatureRadioButton.IsChecked = true;
                    ColorTemperatureSlider.Value = selectItem.ColorTemperature;
                    break;
                case WhitePointTargetType.StanardValue:
                    ColorStandardValueRadioButton.IsChecked = true;
                    WhitePointStandatdValueListComboBox.SelectedValue = selectItem.WhiteStandard;
                    break;
            }
            // Both branches warn when the preset brightness exceeds the SDR maximum and then move
            // the slider through ConvertBack; only the Gamma branch also applies the preset's
            // gamma. For example, a 160-nit preset with a maximum of 150 shows the notice, then
            // still sets the slider from ConvertBack(160).
            switch (selectItem.EOTF)
            {
                case EOTF.Gamma:
                    if (selectItem.Brightness > currentSetting.SDRBrightnessSettings.Max)
                    {
                        MessageDialog msgDlg = new MessageDialog(false, null);
                        msgDlg.Title = Resource.string_notice;
                        msgDlg.ButtonType = MessageBoxButton.OK;
                        msgDlg.Message = Resource.string_over_max_brightness;
                        msgDlg.Owner = Window.GetWindow(this);
                        msgDlg.ShowDialog();
                    }

                    // Without a converter, the slider keeps its previous position.
                    if (currentSetting.SDRBrightnessSettings.BrightnessConverter != null)
                    {
                        BrightnessSlider.Value = (double)currentSetting.SDRBrightnessSettings.BrightnessConverter.ConvertBack(selectItem.Brightness, typeof(double), null, null);
                    }

                    GammaSlider.Value = selectItem.Gamma;
                    break;
                default:
                    if (selectItem.Brightness > currentSetting.SDRBrightnessSettings.Max)
                    {
                        MessageDialog msgDlg = new MessageDialog(false, null);
                        msgDlg.Title = Resource.string_notice;
                        msgDlg.ButtonType = MessageBoxButton.OK;
                        msgDlg.Message = Resource.string_over_max_brightness;
                        msgDlg.Owner = Window.GetWindow(this);
                        msgDlg.ShowDialog();
                    }

                    if (currentSetting.SDRBrightnessSettings.BrightnessConverter != null)
                    {
                        BrightnessSlider.Value = (double)currentSetting.SDRBrightnessSettings.BrightnessConverter.ConvertBack(selectItem.Brightness, typeof(double), null, null);
                    }
                    break;
            }
            // Cleared so that later user edits relabel the target as "Customized".
            targetChange = false;
        }

        private void EOTFListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Relabeling happens before the cast, and the cast expects SelectedValue to hold an
            // EOTF value.
            TargetSettingChanged();
            EOTF eotf = (EOTF)EOTFListComboBox.SelectedValue;

            switch (eotf)
            {
                // PQ and HLG also show the color-temperature panel. The other cases change only
                // the gamma panel, which is visible just for Gamma and any unlisted EOTF.
                case EOTF.PQ:
                case EOTF.HLG:
                    GammaConfig.Visibility = Visibility.Hidden;
                    ColorTemperatureConfig.Visibility = Visibility.Visible;
                    UpdateBrightnessSliderBar(eotf);
                    break;
                case EOTF.sRGB:
                    GammaConfig.Visibility = Visibility.Hidden;
                    UpdateBrightnessSliderBar(eotf);
                    break;
                case EOTF.DICOM:
                    GammaConfig.Visibility = Visibility.Hidden;
                    UpdateBrightnessSliderBar(eotf);
                    break;
                default:
                    GammaConfig.Visibility = Visibility.Visible;
                    UpdateBrightnessSliderBar(eotf);
                    break;
            }
        }

        private void UpdateBrightnessSliderBar(EOTF eotf)
        {
            if (this.currentSetting == null)
                return;
        }

        /// <summary>
        /// When the slider shows end text, values between the last two ticks snap to one of them.
        /// With last ticks 400 and 500 the midpoint is 450, so 470 snaps to 500 and 430 snaps to
        /// 400. Setting Value raises this handler again, but the new value sits exactly on a tick
        /// and matches neither branch, so the recursion stops. At least two ticks are required.
        /// </summary>
        private void BrightnessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ProArtSlider? selectBar = sender as ProArtSlider;

            if(selectBar?.ShowEndText == true)
            {
                var maxValue = selectBar.Ticks[selectBar.Ticks.Count - 1];
                var nextMaxValue = selectBar.Ticks[selectBar.Ticks.Count - 2];
                var half = (maxValue + nextMaxValue) / 2 ;
                if(e.NewValue >= half && Math.Abs(e.NewValue - maxValue) > float.Epsilon)
                {
                    selectBar.Value = maxValue;
                }
                else if(e.NewValue > nextMaxValue && e.NewValue < half)
                {
                    selectBar.Value = nextMaxValue;
                }
            }

            TargetSettingChanged();
        }

        /// <summary>
        /// Scans the items linearly and returns true when any item's Value is a boxed EOTF equal to
        /// the test value. Items holding other types are skipped, and an empty list gives false.
        /// </summary>
        private static bool EotfFilter(EOTF test, IList<ProArtComboBoxItem> patterns)
        {
            foreach (var value in patterns)
            {
                if (value.Value is EOTF eotf && test == eotf)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Set while the page writes preset values into the controls, so TargetSettingChanged
        /// leaves the combo text alone.
        /// </summary>
        private bool targetChange = false;
        /// <summary>
        /// Shown in the target combo box once any control differs from the chosen preset. The
        /// comparison in TargetSettingChanged is culture-invariant and case-sensitive.
        /// </summary>
        private const string _customizedString = "Customized";

        /// <summary>
        /// Runs once per item of the CollectionViewSource. A UserModeTarget is shown only when its
        /// EOTF appears in currentSetting.EOTFList.
        /// </summary>
        private void TargetListFilter(object sender, FilterEventArgs e)
        {
            if (e.Item is UserModeTarget target)
            {
                e.Accepted = true;
                bool found = false;

                found = EotfFilter(target.EOTF, this.currentSetting.EOTFList);

                if (!found)
                {
                    e.Accepted = false;

                }
            }
        }

        private void SliderRepeatButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is RepeatButton))
                return;

            // Dispatches on the control name, so these strings must match the button names in the
            // page markup.
            switch ((sender as RepeatButton).Name)
            {
                case "BrightnessPlusButton":
                    // A numeric last tick label means the brightness scale has no text end, so the
                    // value steps by one. Otherwise the second-to-last label is the last numeric
                    // threshold. For example, with labels "100", "200", "MAX", plus at 200 or
                    // above jumps to Maximum, and minus above 200 drops back to 200. A non-numeric
                    // last label needs at least two labels.
                    if (int.TryParse(this.BrightnessSlider.TickLabels.LastOrDefault(""), out int brightmax))
                    {
                        this.BrightnessSlider.Value++;
                    }
                    else
                    {
                        var brightRange = this.BrightnessSlider.TickLabels.ToArray();
                        if (int.TryParse(brightRange[brightRange.Length - 2], out int nextMaxBrightness))
                        {
                            if (this.BrightnessSlider.Value >= nextMaxBrightness)
                            {
                                this.BrightnessSlider.Value = this.BrightnessSlider.Maximum;
                            }
                            else
                            {
                                this.BrightnessSlider.Value++;
                            }
                        }
                        else
                        {
                            this.BrightnessSlider.Value++;
                        }
                    }
                    break;
                case "BrightnessMinusButton":
                    if (int.TryParse(this.BrightnessSlider.TickLabels.LastOrDefault(""), out int brightmin))
                    {
                        this.BrightnessSlider.Value--;
                    }
                    else
                    {
                        var brightRange = this.BrightnessSlider.TickLabels.ToArray();
                        if (int.TryParse(brightRange[brightRange.Length - 2], out int nextMaxBrightness))
                        {
                            if (this.BrightnessSlider.Value > nextMaxBrightness)
                            {
                                this.BrightnessSlider.Value = nextMaxBrightness;
                            }
                            else
                            {
                                this.BrightnessSlider.Value--;
                            }
                        }
                        else
                        {
                            this.BrightnessSlider.Value--;
                        }
                    }
                    break;
                case "GammaPlusButton":
                    // Plus steps by the slider's TickFrequency and stops at Maximum.
                    this.GammaSlider.Value = Math.Min(this.GammaSlider.Maximum, this.GammaSlider.Value + this.GammaSlider.TickFrequency);
                    break;
                case "GammaMinusButton":
                    this.GammaSlider.Value = Math.Min(this.GammaSlider.Maximum, this.GammaSlider.Value - this.GammaSlider.TickFrequency);
                    break;
                case "ColorTemperaturePlusButton":
                    this.ColorTemperatureSlider.Value = Math.Min(ColorTemperatureSlider.Maximum, ColorTemperatureSlider.Value + ColorTemperatureSlider.TickFrequency);
                    break;
                case "ColorTemperatureMinusButton":
                    this.ColorTemperatureSlider.Value = Math.Min(ColorTemperatureSlider.Maximum, ColorTemperatureSlider.Value - ColorTemperatureSlider.TickFrequency);
                    break;
            }
            // Every repeat click, including one that leaves the value unchanged, relabels the
            // target as "Customized" unless a preset is being applied.
            TargetSettingChanged();
        }

        private static double FindNextTick(DoubleCollection ticks, double currentValue, bool isBackward)
        {
            // Find the current index of the tick
            for (int i = 0; i < ticks.Count; i++)
            {
                if (Math.Abs(ticks[i] - currentValue) < float.Epsilon)
                {
                    // If moving backward, return the previous tick value
                    if (isBackward)
                    {
                        return i > 0 ? ticks[i - 1] : ticks[0];
                    }
                    // If moving forward, return the next tick value
                    else
                    {
                        return i < ticks.Count - 1 ? ticks[i + 1] : ticks[ticks.Count - 1];
                    }
                }
            }
            return currentValue; // If no tick found, return current value unchanged
        }

        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // The target is stored before navigating, so the next page receives it through the
            // same calibrationData instance.
            this.calibrationData.UserModeTarget = GetUserModeTarget();
            var filter = new DialogFilterMessage(true, "", true);
            // A DialogFilterMessage is published through the manager's message center with this
            // page as the source before the page is left.
            controlManager.MessageCenter.Publish(this, filter);
            this.NavigationService.Navigate(new SoftwareConnectCalibratorPage(1, this.calibrationData, controlManager, this.logger));
        }

        /// <summary>
        /// Works in two modes. With a preset selected, the result is a deep copy of that preset, so
        /// later changes never alter the list entry, and the control values are not read. With no
        /// selection, the target is assembled from the controls. In both modes the gamut becomes
        /// Panel_Native and the brightness clamp below applies.
        /// </summary>
        private UserModeTarget GetUserModeTarget()
        {
            var target = new UserModeTarget();
            if (this.TargetListComboBox.SelectedItem is not null)
            {
                target = ((UserModeTarget)this.TargetListComboBox.SelectedItem).DeepCopy();
                target.TargetGamut = Gamut.Panel_Native;
            }
            else
            {
                // double.Parse throws on text that is not a number; ColorCoordinate_LostFocus
                // normally rewrites both boxes into valid four-decimal numbers first.
                double x = double.Parse(this.ColorCoordinateX.Text), y = double.Parse(this.ColorCoordinateY.Text);
                target = new UserModeTarget()
                {
                    TargetGamut = Gamut.Panel_Native,
                    TargetName = string.Empty,
                    EOTF = (EOTF)EOTFListComboBox.SelectedValue,
                    Gamma = GammaSlider.Value,
                    WhitePointType = WhitePointTargetType.ColorTemperature,
                    ColorTemperature = (int)ColorTemperatureSlider.Value,
                };
                if (ColorCoordinateRadioButton.IsChecked.GetValueOrDefault())
                {
                    target.WhitePointType = WhitePointTargetType.ColorCoordinate;
                    target.CustomizedColorTarget = new Point(x, y);
                }

                // The radio checks run in order, so a checked standard-value button overrides the
                // coordinate white point, which itself overrides the color-temperature default.
                if (ColorStandardValueRadioButton.IsChecked.GetValueOrDefault())
                {
                    target.WhitePointType = WhitePointTargetType.StanardValue;
                    target.WhiteStandard = (WhitePointStandardValue)WhitePointStandatdValueListComboBox.SelectedValue;
                }

                // Only Gamma and sRGB convert the slider position into nits, rounded to an integer
                // (a converted 119.6 becomes 120). Any other EOTF keeps UserModeTarget's default
                // brightness.
                switch (target.EOTF)
                {
                    case EOTF.Gamma:
                    case EOTF.sRGB:
                        target.Brightness = (int)Math.Round((double)currentSetting.SDRBrightnessSettings.BrightnessConverter.Convert(this.BrightnessSlider.Value, typeof(double), null, null), 0);
                        break;
                }
            }

            // Brightness at or above the SDR maximum is capped to it and marked as Nits; for
            // example, 180 with a maximum of 150 becomes 150.
            if (target.Brightness >= currentSetting.SDRBrightnessSettings.Max)
            {
                target.Brightness = currentSetting.SDRBrightnessSettings.Max;
                target.MaxBrightnessType = BrightnessType.Nits;
            }

            // Checked after the cap, so Fixed replaces the Nits type even when the brightness was
            // just capped.
            if (KeepBrightnessCheckBox.IsChecked.GetValueOrDefault())
            {
                target.MaxBrightnessType = BrightnessType.Fixed;
            }

            return target;
        }

        /// <summary>
        /// On leaving a coordinate box, unparsable text resets to the default and a parsed value is
        /// clamped: X to 0.27–0.47, Y to 0.27–0.45. For example, "0.5" in X becomes 0.4700 and
        /// "abc" becomes 0.3127. Parsing follows the current culture, and rewriting the text raises
        /// TextChanged. Any other sender is ignored.
        /// </summary>
        private void ColorCoordinate_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox checkBox = sender as TextBox;
            double defaultValue = 0;
            double max = 0;
            double min = 0;
            double value = 0;

            if (checkBox == ColorCoordinateX)
            {
                defaultValue = 0.3127;
                max = 0.47;
                min = 0.27;
                if (!double.TryParse(checkBox.Text, out value))
                {
                    value = defaultValue;
                }
                else
                {
                    value = Math.Max(value, min);
                    value = Math.Min(value, max);
                }

                ColorCoordinateX.Text = value.ToString("F4");
            }
            else if (checkBox == ColorCoordinateY)
            {
                defaultValue = 0.329;
                max = 0.45;
                min = 0.27;
                if (!double.TryParse(checkBox.Text, out value))
                {
                    value = defaultValue;
                }
                else
                {
                    value = Math.Max(value, min);
                    value = Math.Min(value, max);
                }

                ColorCoordinateY.Text = value.ToString("F4");
            }
        }

        /// <summary>
        /// Enter moves focus to the next element, which raises LostFocus and so normalizes the
        /// entered coordinate.
        /// </summary>
        private void ColorCoordinate_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                ((UIElement)sender).MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
            }
        }
        private void GamutListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TargetSettingChanged();
        }

        /// <summary>
        /// Sets the label only when no preset is being applied and the text is not already
        /// "Customized".
        /// </summary>
        private void TargetSettingChanged()
        {
            if (!targetChange && !TargetListComboBox.Text.Equals(_customizedString, StringComparison.InvariantCulture))
            {
                TargetListComboBox.Text = _customizedString;
            }
        }

        private void ColorCoordinate_TextChanged(object sender, TextChangedEventArgs e)
        {
            TargetSettingChanged();
        }

        /// <summary>
        /// Returns early only when both model name and serial number are empty. Otherwise the
        /// monitor's TaskLock flag decides whether the start button and content are disabled, with
        /// the locked dialog shown, or all enabled again.
        /// </summary>
        private void UpdateLockStatus()
        {
            if (string.IsNullOrEmpty(calibrationData.ModelName) &&
                string.IsNullOrEmpty(calibrationData.SerialNumber))
            {
                return;
            }

            var monitorConfig = DisplayConfigSetting.GetMonitorSetting(calibrationData.ModelName, calibrationData.SerialNumber);
            if (monitorConfig.TaskLock)
            {
                StartButton.IsEnabled = false;
                StartButton.IsLocked = true;
                ContentStackPanel.IsEnabled = false;
                LockedMessageDialog.ShowFloatingDialog();
            }
            else
            {
                StartButton.IsEnabled = true;
                StartButton.IsLocked = false;
                ContentStackPanel.IsEnabled = true;
            }
        }

        /// <summary>
        /// Re-evaluates the lock directly in the calling thread; unlike AIOTEventHandler, it does
        /// not switch to the dispatcher.
        /// </summary>
        private void PelneZaStatusUpdate(ProArtMessage<PelneZaStatus> message)
        {
            UpdateLockStatus();
        }

        /// <summary>
        /// Ignores messages this page published and events for other serial numbers. Of the events,
        /// only DeviceTwinsUpdate is handled, and it re-runs the lock check synchronously on the UI
        /// thread, where the controls can be changed.
        /// </summary>
        private void AIOTEventHandler(ProArtMessage<AIOTEventMessage> message)
        {
            if (message.Source == this)
                return;

            if (!message.Message.SerialNumber.Equals(calibrationData.SerialNumber))
                return;

            this.Dispatcher.Invoke(() =>
            {
                switch (message.Message.Event)
                {
                    case AIOTEventMessage.AIOTEvent.DeviceTwinsUpdate:
                        UpdateLockStatus();
                        break;
                }
            });
        }

        /// <summary>
        /// The preview event fires before the button handles the press, so the target is relabeled
        /// "Customized" before any settings change takes place.
        /// </summary>
        private void SettingButton_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TargetSettingChanged();
        }
    }
}
