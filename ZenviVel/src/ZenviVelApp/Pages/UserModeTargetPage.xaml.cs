/*
 * Lets the user pick or build a hardware calibration target for a display's user mode, then start
 * a calibration or create an appointment from it. The constructor loads the model's limits into
 * `_currentSetting`, which every slider range, brightness clamp and target filter then relies on.
 * Choosing a list entry pushes its values into the controls while `_targetChange` is set; any
 * later manual edit goes through `TargetSettingChanged`, which renames the list text to
 * "Customized". `GetUserModeTarget` reads the controls back into a target, or a copy of the chosen
 * one, clamps brightness to the model's maxima and sets the mode. Lock state is re-evaluated on
 * start-up and whenever status or device events come in through the message center.
 */
using ZenviVel.Appointment;
using ZenviVel.CalibrationSetting;
using ZenviVel.CalibrationTarget;
using ZenviVel.CustomComponent;
using ZenviVel.DataType;
using ZenviVel.Language;
using ZenviVel.MessageBroker;
using ZenviVel.Models;
using ZenviVel.ZenviVelApp.CalibrationSettings;
using ZenviVel.ZenviVelApp.Converter;
using ZenviVel.ZenviVelCore;
using ZenviVel.PelneZa;
using ZenviVel.ViewModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using ZenviVel.Dialogs;
using Microsoft.Extensions.Logging;

namespace ZenviVel.ZenviVelApp.Pages
{
    using PelneZaHelper = ZenviVel.PelneZa.PelneZaHelper;

    /// <summary>
    /// UserModeTargetPage.xaml 的互動邏輯
    /// </summary>
    public partial class UserModeTargetPage : Page
    {
        /// <summary>
        /// Passed on to every page this one navigates to, and used here to log a failed primary
        /// check.
        /// </summary>
        private Microsoft.Extensions.Logging.ILogger _logger;
        /// <summary>
        /// Carries the model name and serial number for the whole page; its `UserModeTarget` is an
        /// empty placeholder until the Start button overwrites it with the target built from the
        /// controls.
        /// </summary>
        private ICalibrationData _calibrationData;
        /// <summary>
        /// Model-specific limits chosen by model name: gamma and colour temperature ranges, the
        /// SDR, HDR and DICOM brightness settings (minimum, maximum, tick labels and converters)
        /// and the EOTF list that filters the targets.
        /// </summary>
        private ICalibrationSetting _currentSetting;

        /// <summary>
        /// True while code, not the user, is writing the controls, so `TargetSettingChanged` leaves
        /// the list text alone. `InitTargetList` sets it and only a completed target selection
        /// clears it, so edits made before any target is chosen do not relabel the list.
        /// </summary>
        private bool _targetChange = false;
        /// <summary>
        /// Text written into the target combo box once the controls no longer match the chosen
        /// entry; it is compared with invariant culture so the write happens only once.
        /// </summary>
        private const string _customizedString = "Customized";

        /// <summary>
        /// Shared channel for device and status events; the page subscribes in the constructor and
        /// on load, and unsubscribes from the device events on unload.
        /// </summary>
        private IProArtMessageCenter _messageCenter;

        /// <summary>
        /// Backs the target combo box through a filtered view: eight fixed targets first, then
        /// hardware targets read from the customized record file.
        /// </summary>
        private ObservableCollection<UserModeTarget> _targetList;

        /// <summary>
        /// Read-only access to the list, used as the source of the filtered view.
        /// </summary>
        public ObservableCollection<UserModeTarget> TargetList
        {
            get { return _targetList; }
        }
        /// <summary>
        /// Gets the gamut list.
        /// </summary>
        public ObservableCollection<ProArtComboBoxItem> GamutList
        {
            get { return _gamutList; }
        }
        /// <summary>
        /// Gets the <see cref="EOTF"/> list.
        /// </summary>
        /// <value>
        /// The <see cref="EOTF"/> list.
        /// </value>
        public ObservableCollection<ProArtComboBoxItem> EOTFList
        {
            get { return _eotfList; }
        }
        /// <summary>
        /// Gets the white point standard list.
        /// </summary>
        public ObservableCollection<ProArtComboBoxItem> WhitePointStandardList
        {
            get { return _whitePointStanadardList; }
        }

        /// <summary>
        /// Maps between the DICOM minimum-brightness slider position and nits, both when a target
        /// is loaded and when one is read back; it is called with invariant culture and an empty
        /// parameter.
        /// </summary>
        private BrightnessMinConverter brightnessMinConverter = new BrightnessMinConverter();

        /// <summary>
        /// Each item pairs a `Gamut` value, which a target's `TargetGamut` selects through
        /// `SelectedValue`, with its display text; several names can share one value, e.g. sRGB and
        /// BT.709 both use `Gamut.sRGB`.
        /// </summary>
        private ObservableCollection<ProArtComboBoxItem> _gamutList = new ObservableCollection<ProArtComboBoxItem>()
        {
            new ProArtComboBoxItem(){Value = Gamut.sRGB, Text = "sRGB/BT. 709"},
            new ProArtComboBoxItem(){Value = Gamut.Adobe_RGB, Text = "Adobe RGB"},
            new ProArtComboBoxItem(){Value = Gamut.DCI_P3, Text = "DCI-P3"},
            new ProArtComboBoxItem(){Value = Gamut.BT_2020, Text = "BT.2020"},
            new ProArtComboBoxItem(){Value = Gamut.EBU, Text = "EBU"},
            new ProArtComboBoxItem(){Value = Gamut.SMPTE_C, Text = "SMPTE-C"}
        };
        /// <summary>
        /// Items for the EOTF combo box; the target filter uses the model's `EOTFList`, not this
        /// list, so an entry here can exist while no target with that EOTF is shown.
        /// </summary>
        private ObservableCollection<ProArtComboBoxItem> _eotfList = new ObservableCollection<ProArtComboBoxItem>()
        {
            new ProArtComboBoxItem(){ Value = EOTF.sRGB, Text = "sRGB"},
            new ProArtComboBoxItem(){ Value = EOTF.Gamma, Text = "Gamma"},
            new ProArtComboBoxItem(){ Value = EOTF.DICOM, Text = "DICOM"},
            new ProArtComboBoxItem(){ Value = EOTF.PQ, Text = "PQ"},
            new ProArtComboBoxItem(){ Value = EOTF.HLG, Text = "HLG"}
        };

        /// <summary>
        /// Display names come from the white-point standard dictionary at field initialisation,
        /// which runs before the constructor body.
        /// </summary>
        private ObservableCollection<ProArtComboBoxItem> _whitePointStanadardList = new ObservableCollection<ProArtComboBoxItem>()
        {
            new ProArtComboBoxItem(){Value = WhitePointStandardValue.D50, Text = WhitePointStandard.WhitePointStandardDict[WhitePointStandardValue.D50].StandardName},
            new ProArtComboBoxItem(){Value = WhitePointStandardValue.D55, Text = WhitePointStandard.WhitePointStandardDict[WhitePointStandardValue.D55].StandardName},
            new ProArtComboBoxItem(){Value = WhitePointStandardValue.D65, Text = WhitePointStandard.WhitePointStandardDict[WhitePointStandardValue.D65].StandardName},
            new ProArtComboBoxItem(){Value = WhitePointStandardValue.DCI_P3, Text = WhitePointStandard.WhitePointStandardDict[WhitePointStandardValue.DCI_P3].StandardName}
        };

        /// <summary>
        /// `selectUserMode` asks for mode 1, 2 or 3 and falls back to mode 1 when that mode is
        /// hidden; `targetName`, when given, preselects a list entry. The calls run in a fixed
        /// order: setting lookup, subscriptions, control creation, control setup, mode buttons,
        /// default coordinates, then the target list.
        /// </summary>
        public UserModeTargetPage(string modelName, string serialNumber, IProArtMessageCenter messageCenter, Microsoft.Extensions.Logging.ILogger logger, int selectUserMode = 1, string targetName = null)
        {
            this._logger = logger;

            // A user-mode calibration, so the preset target stays null and the user target starts
            // empty until Start replaces it.
            _calibrationData = new CalibrationData()
            {
                ModelName = modelName,
                SerialNumber = serialNumber,
                UserModeTarget = new UserModeTarget(),
                PresetModeTarget = null
            };
            // Fetched before any control is configured, because the slider ranges, the lock
            // handling and the target filter all read it.
            _currentSetting = CalibrationSettingFactory.GetCalibrationSetting(modelName);

            _messageCenter = messageCenter;
            // `Page_Loaded` subscribes this handler again and `Page_Unloaded` removes it, so
            // device events are handled only while the page is shown.
            _messageCenter.Subscribe<AIOTEventMessage>(AIOTEventHandler);
            // Status updates from the service re-run `UpdateLockStatus`, which decides whether the
            // appointment button is available.
            _messageCenter.Subscribe<PelneZaStatus>(PelneZaStatusUpdate);

            // Creates the named controls; every control access below must come after this call.
            InitializeComponent();

            // 只有PAVXXUXX才有preset mode
            PresetModeRadioButton.IsEnabled = DisplaySupportHelper.IsSupportPresetMode(modelName);

            // Created here so `TargetList` is never null; `InitTargetList` clears and refills it.
            _targetList = new ObservableCollection<UserModeTarget>();

            // Item sources are assigned in code, so each combo's `SelectedValue` is matched
            // against the items' `Value`.
            GamutListComboBox.ItemsSource = GamutList;
            EOTFListComboBox.ItemsSource = EOTFList;
            WhitePointStandatdValueListComboBox.ItemsSource = WhitePointStandardList;

            //初始化GammaSlider的數值
            GammaSlider.Maximum = _currentSetting.GammaMaximum;
            // Gamma range from the model setting; the plus and minus buttons step within it by the
            // slider's tick frequency.
            GammaSlider.Minimum = _currentSetting.GammaMinium;

            // Color Temperature Slider
            ColorTemperatureSlider.Maximum = _currentSetting.ColorTemperatureMaxium;
            ColorTemperatureSlider.Minimum = _currentSetting.ColorTemperatureMinium;
            // Colour temperature range and labels from the model setting; a loaded target's
            // temperature is written to this slider when it is selected.
            ColorTemperatureSlider.TickLabels = _currentSetting.ColorTemperatureTickLabels;

            // XAML bindings resolve against the placeholder target held in `_calibrationData`.
            this.DataContext = _calibrationData.UserModeTarget;

            // How many user-mode radio buttons to show for this model.
            int userModeCount = DisplaySupportHelper.SupportUserModeCount(modelName);
            DisplaySupportHelper.DDCSupportType supportType = DisplaySupportHelper.GetCalibrationSupportType(modelName);
            // These three support types get neither calibration nor appointment, so both buttons
            // are disabled and the lock check is skipped; every other type lets `UpdateLockStatus`
            // decide, based on the stored task lock.
            if (supportType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PAVSeriesSupportDDC ||
                supportType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PAVSeriesNonSupportDDC ||
                supportType == DisplaySupportHelper.DDCSupportType.ThirdParty)
            {
                StartButton.IsEnabled = false;
                AppointmentButton.IsEnabled = false;
            }
            else
            {
                UpdateLockStatus();
            }
 
            // Example: a count of 2 shows modes 1 and 2; any count other than 2 or 3, including 0
            // or 1, shows only mode 1. Hidden buttons keep their layout space.
            switch(userModeCount) 
            {
                case 3:
                    UserMode3RadioButton.Visibility = Visibility.Visible;
                    UserMode2RadioButton.Visibility = Visibility.Visible;
                    UserMode1RadioButton.Visibility = Visibility.Visible;
                    break;
                case 2:
                    UserMode3RadioButton.Visibility = Visibility.Hidden;
                    UserMode2RadioButton.Visibility = Visibility.Visible;
                    UserMode1RadioButton.Visibility = Visibility.Visible;
                    break;
                default:
                    UserMode3RadioButton.Visibility = Visibility.Hidden;
                    UserMode2RadioButton.Visibility = Visibility.Hidden;
                    UserMode1RadioButton.Visibility = Visibility.Visible;
                    break;
            }

            // Must run after the visibility switch because it reads `Visibility`. Example:
            // `selectUserMode` 3 on a model with two user modes checks mode 1, and any value other
            // than 2 or 3 also checks mode 1.
            switch (selectUserMode)
            {
                case 2:
                    if (UserMode2RadioButton.Visibility == Visibility.Visible)
                        UserMode2RadioButton.IsChecked = true;
                    else
                        UserMode1RadioButton.IsChecked = true;
                    break;
                case 3:
                    if (UserMode3RadioButton.Visibility == Visibility.Visible)
                        UserMode3RadioButton.IsChecked = true;
                    else
                        UserMode1RadioButton.IsChecked = true;
                    break;

                default:
                    UserMode1RadioButton.IsChecked = true;
                    break;
            }

            // Starting coordinates, formatted to four decimals; they are the same values the
            // lost-focus handlers fall back to when a box cannot be parsed.
            ColorCoordinateX.Text = 0.3127.ToString("F4");
            ColorCoordinateY.Text = 0.329.ToString("F4");
            RedColorCoordinateX.Text = 0.64.ToString("F4");
            RedColorCoordinateY.Text = 0.33.ToString("F4");
            GreenColorCoordinateX.Text = 0.3.ToString("F4");
            GreenColorCoordinateY.Text = 0.6.ToString("F4");
            BlueColorCoordinateX.Text = 0.15.ToString("F4");
            BlueColorCoordinateY.Text = 0.06.ToString("F4");

            // Built after the control setup above, so the filter can read `_currentSetting` and
            // selecting a target finds the sliders already configured.
            InitTargetList();

            if (targetName != null)
            {
                // Selection is by value, so a name that matches no entry leaves nothing selected
                // and the controls keep their defaults.
                TargetListComboBox.SelectedValue = targetName;
            }

            // Runs last so that, with no model name, it overrides the preset button enabled
            // earlier and disables the whole settings area.
            if (String.IsNullOrEmpty(modelName))
            {
                ContentStackPanel.IsEnabled = false;
                PresetModeRadioButton.IsEnabled = false;
            }
        }

        /// <summary>
        /// Rebuilds the target list and the filtered view the combo box shows; it works whether
        /// `_targetList` is null or already filled.
        /// </summary>
        private void InitTargetList()
        {
            if (_targetList == null)
            {
                _targetList = new ObservableCollection<UserModeTarget>();
            }
            else
            {
                _targetList.Clear();
            }
            // Each built-in target fixes gamut, EOTF, peak brightness in nits, minimum brightness,
            // gamma and white point; the selection handler copies these into the controls.
            _targetList.Add(new UserModeTarget()
            {
                TargetName = "sRGB",
                TargetGamut = Gamut.sRGB,
                Brightness = 80,
                MinBrightness = 1.2,
                Gamma = 2.2,
                WhitePointType = WhitePointTargetType.ColorTemperature,
                ColorTemperature = 6500,
                MaxBrightnessType = BrightnessType.Nits,
                EOTF = EOTF.sRGB
            });
            _targetList.Add(new UserModeTarget()
            {
                TargetName = "Adobe RGB",
                TargetGamut = Gamut.Adobe_RGB,
                Brightness = 160,
                MinBrightness = 1.2,
                Gamma = 2.2,
                WhitePointType = WhitePointTargetType.ColorTemperature,
                ColorTemperature = 6500,
                MaxBrightnessType = BrightnessType.Nits,
                EOTF = EOTF.Gamma
            });
            _targetList.Add(new UserModeTarget()
            {
                TargetName = "BT.709",
                TargetGamut = Gamut.sRGB,
                Brightness = 100,
                MinBrightness = 1.2,
                Gamma = 2.4,
                WhitePointType = WhitePointTargetType.ColorTemperature,
                ColorTemperature = 6500,
                MaxBrightnessType = BrightnessType.Nits,
                EOTF = EOTF.Gamma
            });
            // The only built-in that uses a white-point standard instead of a colour temperature,
            // so selecting it switches the white-point radio to the standard list.
            _targetList.Add(new UserModeTarget()
            {
                TargetName = "DCI-P3",
                TargetGamut = Gamut.DCI_P3,
                Brightness = 48,
                MinBrightness = 1.2,
                Gamma = 2.6,
                WhitePointType = WhitePointTargetType.StanardValue,
                WhiteStandard = WhitePointStandardValue.DCI_P3,
                MaxBrightnessType = BrightnessType.Nits,
                EOTF = EOTF.Gamma
            });
            _targetList.Add(new UserModeTarget()
            {
                TargetName = "BT.2020",
                TargetGamut = Gamut.BT_2020,
                Brightness = 100,
                MinBrightness = 1.2,
                Gamma = 2.4,
                WhitePointType = WhitePointTargetType.ColorTemperature,
                ColorTemperature = 6500,
                MaxBrightnessType = BrightnessType.Nits,
                EOTF = EOTF.Gamma
            });
            // 500 nits with the DICOM EOTF; on selection this value is checked against the model's
            // DICOM maximum and a notice is shown if it is higher.
            _targetList.Add(new UserModeTarget()
            {
                TargetName = "DICOM",
                TargetGamut = Gamut.sRGB,
                Brightness = 500,
                MinBrightness = 1.2,
                Gamma = 2.4,
                WhitePointType = WhitePointTargetType.ColorTemperature,
                ColorTemperature = 6500,
                MaxBrightnessType = BrightnessType.Nits,
                EOTF = EOTF.DICOM
            });
            // A brightness of -1 marks an HDR peak with no nits value, so the over-maximum notice
            // never fires for it. `GetUserModeTarget` keeps it Limited when the model's last HDR
            // tick is not a number, and otherwise replaces it with the HDR maximum in nits.
            _targetList.Add(new UserModeTarget()
            {
                TargetName = "HDR DCI-P3",
                TargetGamut = Gamut.DCI_P3,
                Brightness = -1,
                MinBrightness = 1.2,
                Gamma = 2.2,
                WhitePointType = WhitePointTargetType.ColorTemperature,
                ColorTemperature = 6500,
                MaxBrightnessType = BrightnessType.Limited,
                EOTF = EOTF.PQ
            });
            _targetList.Add(new UserModeTarget()
            {
                TargetName = "HDR BT.2020",
                TargetGamut = Gamut.BT_2020,
                Brightness = -1,
                MinBrightness = 1.2,
                Gamma = 2.2,
                WhitePointType = WhitePointTargetType.ColorTemperature,
                ColorTemperature = 6500,
                MaxBrightnessType = BrightnessType.Limited,
                EOTF = EOTF.PQ
            });

            // 整個Customized record檔裡面的target，轉存成UserModeTarget
            List<CustomizedTarget> customizedTargetList = CustomizedTargetHelper.LoadFromFile();
            // Only hardware-calibration records become list entries; other target types in the
            // file are skipped, and entries are added even if their names repeat those above.
            foreach (CustomizedTarget customizedTarget in customizedTargetList)
            {
                if (customizedTarget.TargetType == CalibrationTargetType.HardwareCalibration)
                {
                    _targetList.Add(customizedTarget.ConvertToUserModeTarget());
                }
            }

            // The filtered view hides targets whose EOTF the model does not list, e.g. both HDR
            // targets when the model's EOTF list has no PQ; the combo box's `ItemsSource` keeps
            // the view alive after this method returns.
            CollectionViewSource filter = new CollectionViewSource();
            filter.Source = TargetList;
            filter.Filter += TargetListFilter;

            // Set before the view is attached, so selection or text changes caused by the binding
            // do not relabel the list as Customized.
            _targetChange = true;
            this.TargetListComboBox.ItemsSource = filter.View;
        }

        /// <summary>
        /// Copies the chosen target into the controls: gamut, EOTF, white point, then brightness.
        /// The whole update runs with `_targetChange` set, so the change events it triggers do not
        /// mark the target as Customized.
        /// </summary>
        private void TargetListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UserModeTarget selectItem = (UserModeTarget)TargetListComboBox.SelectedItem;

            // Nothing to copy when the selection is cleared.
            if (selectItem == null)
                return;

            _targetChange = true;
            // A customized gamut fills all six primary boxes from the target; a standard gamut
            // selects the matching entry in the gamut combo box and leaves the primary boxes as
            // they were.
            if (selectItem.IsCustomizedGamut)
            {
                GamutManualRadioButton.IsChecked = true;
                RedColorCoordinateX.Text = selectItem.CustomizedRed.X.ToString("F4");
                RedColorCoordinateY.Text = selectItem.CustomizedRed.Y.ToString("F4");
                GreenColorCoordinateX.Text = selectItem.CustomizedGreen.X.ToString("F4");
                GreenColorCoordinateY.Text = selectItem.CustomizedGreen.Y.ToString("F4");
                BlueColorCoordinateX.Text = selectItem.CustomizedBlue.X.ToString("F4");
                BlueColorCoordinateY.Text = selectItem.CustomizedBlue.Y.ToString("F4");
            }
            else
            {
                GamutStandardValueRadioButton.IsChecked = true;
                GamutListComboBox.SelectedValue = selectItem.TargetGamut;
            }

            // Set before the brightness sliders below, so the EOTF change handler has already
            // applied this EOTF's range and labels when their values are written.
            EOTFListComboBox.SelectedValue = selectItem.EOTF;
            // Only the chosen white-point kind's controls are updated; the controls for the other
            // two kinds keep their previous values.
            switch (selectItem.WhitePointType)
            {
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

            // Each EOTF family warns when the target's peak exceeds the model's maximum for that
            // family, then converts nits to a slider position with that family's converter. When
            // the converter is null, the slider keeps its old value.
            switch (selectItem.EOTF)
            {
                case EOTF.PQ:
                case EOTF.HLG:
                    // The upper bound keeps values of 10000 and above from raising the notice.
                    // Example with an HDR maximum of 1000: 1600 warns, 10000 does not, and -1 does
                    // not.
                    if (selectItem.Brightness > _currentSetting.HDRBrightnessSettings.Max &&
                        selectItem.Brightness < 10000)
                    {
                        MessageDialog dialog = new MessageDialog(false)
                        {
                            Title = Resource.string_notice,
                            ButtonType = MessageBoxButton.OK,
                            Message = Resource.string_over_max_brightness,
                            Owner = Window.GetWindow(this)
                        };
                        dialog.ShowDialog();
                    }
                    if (_currentSetting.HDRBrightnessSettings.BrightnessConverter != null)
                    {
                        // `ConvertBack` turns nits into a slider position; the cast requires the
                        // converter to return a double.
                        BrightnessSlider.Value = (double)_currentSetting.HDRBrightnessSettings.BrightnessConverter.ConvertBack(selectItem.Brightness, typeof(double), null, null);
                    }
                    break;
                case EOTF.DICOM:
                    if (selectItem.Brightness > _currentSetting.DICOMBrightnessSettings.Max)
                    {
                        MessageDialog dialog = new MessageDialog(false)
                        {
                            Title = Resource.string_notice,
                            ButtonType = MessageBoxButton.OK,
                            Message = Resource.string_over_max_brightness,
                            Owner = Window.GetWindow(this)
                        };
                        dialog.ShowDialog();
                    }
                    if (_currentSetting.DICOMBrightnessSettings.BrightnessConverter != null)
                    {
                        BrightnessMaxSlider.Value = (double)_currentSetting.DICOMBrightnessSettings.BrightnessConverter.ConvertBack(selectItem.Brightness, typeof(double), null, null);
                    }
                    // A Limited minimum maps to slider position 0, the same position
                    // `GetUserModeTarget` reads back as Limited.
                    if (selectItem.MinBrightnessType == BrightnessType.Limited)
                    {
                        BrightnessMinSlider.Value = 0;
                    }
                    else
                    {
                        // Nits to slider position with the shared minimum converter, in invariant
                        // culture.
                        BrightnessMinSlider.Value = (double)brightnessMinConverter.ConvertBack(selectItem.MinBrightness, typeof(double), "", System.Globalization.CultureInfo.InvariantCulture);
                    }
                    break;
                case EOTF.Gamma:
                    if (selectItem.Brightness > _currentSetting.SDRBrightnessSettings.Max)
                    {
                        MessageDialog dialog = new MessageDialog(false)
                        {
                            Title = Resource.string_notice,
                            ButtonType = MessageBoxButton.OK,
                            Message = Resource.string_over_max_brightness,
                            Owner = Window.GetWindow(this)
                        };
                        dialog.ShowDialog();
                    }
                    if (_currentSetting.SDRBrightnessSettings.BrightnessConverter != null)
                    {
                        BrightnessSlider.Value = (double)_currentSetting.SDRBrightnessSettings.BrightnessConverter.ConvertBack(selectItem.Brightness, typeof(double), null, null);
                    }
                    // Gamma is restored only for the Gamma EOTF; for other EOTFs the gamma slider
                    // keeps its current value.
                    GammaSlider.Value = selectItem.Gamma;
                    break;
                // Covers sRGB and any EOTF not listed above, using the SDR limits and leaving
                // gamma untouched.
                default:
                    if (selectItem.Brightness > _currentSetting.SDRBrightnessSettings.Max)
                    {
                        MessageDialog dialog = new MessageDialog(false)
                        {
                            Title = Resource.string_notice,
                            ButtonType = MessageBoxButton.OK,
                            Message = Resource.string_over_max_brightness,
                            Owner = Window.GetWindow(this)
                        };
                        dialog.ShowDialog();
                    }
                    if (_currentSetting.SDRBrightnessSettings.BrightnessConverter != null)
                    {
                        BrightnessSlider.Value = (double)_currentSetting.SDRBrightnessSettings.BrightnessConverter.ConvertBack(selectItem.Brightness, typeof(double), null, null);
                    }
                    break;
            }
            // From here on, user edits to any control mark the target as Customized.
            _targetChange = false;
        }

        /// <summary>
        /// Marks the target as changed, then shows the brightness panels for the new EOTF and
        /// reapplies the slider range. Only the PQ and HLG case sets the colour temperature panel;
        /// the other cases leave it as it was.
        /// </summary>
        private void EOTFListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TargetSettingChanged();

            // Unboxes the selected `Value` of the chosen EOTF item.
            EOTF eotf = (EOTF)EOTFListComboBox.SelectedValue;
            switch (eotf)
            {
                case EOTF.PQ:
                case EOTF.HLG:
                    BrightnessConfig.Visibility = Visibility.Visible;
                    BrightnessMaxConfig.Visibility = Visibility.Hidden;
                    BrightnessMinConfig.Visibility = Visibility.Hidden;
                    GammaConfig.Visibility = Visibility.Hidden;
                    ColorTemperatureConfig.Visibility = Visibility.Visible;
                    UpdateBrightnessSliderBar(eotf);
                    break;
                case EOTF.sRGB:
                    BrightnessConfig.Visibility = Visibility.Visible;
                    BrightnessMaxConfig.Visibility = Visibility.Hidden;
                    BrightnessMinConfig.Visibility = Visibility.Hidden;
                    GammaConfig.Visibility = Visibility.Hidden;
                    UpdateBrightnessSliderBar(eotf);
                    break;
                case EOTF.DICOM:
                    BrightnessConfig.Visibility = Visibility.Hidden;
                    BrightnessMaxConfig.Visibility = Visibility.Visible;
                    BrightnessMinConfig.Visibility = Visibility.Visible;
                    GammaConfig.Visibility = Visibility.Hidden;
                    UpdateBrightnessSliderBar(eotf);
                    break;
                default:
                    BrightnessConfig.Visibility = Visibility.Visible;
                    BrightnessMaxConfig.Visibility = Visibility.Hidden;
                    BrightnessMinConfig.Visibility = Visibility.Hidden;
                    GammaConfig.Visibility = Visibility.Visible;
                    UpdateBrightnessSliderBar(eotf);
                    break;
            }
        }

        /// <summary>
        /// 依EOTF種類調整顯示的亮度標籤
        /// </summary>
        /// <param name="eotf"></param>
        private void UpdateBrightnessSliderBar(EOTF eotf)
        {
            // With no model setting there are no ranges to apply.
            if (_currentSetting == null)
                return;
            switch (eotf)
            {
                case EOTF.PQ:
                case EOTF.HLG:
                    {
                        BrightnessSlider.TickLabels = _currentSetting.HDRBrightnessSettings.Ticks;
                        BrightnessSlider.Minimum = _currentSetting.HDRBrightnessSettings.Min;
                        BrightnessSlider.Maximum = _currentSetting.HDRBrightnessSettings.Max;
                        Binding enhancedSliderValueToTextBindingConvert = new Binding("Value")
                        {
                            ElementName = "BrightnessSlider",
                            Converter = _currentSetting.HDRBrightnessSettings.BrightnessConverter,
                            StringFormat = "{0:#;MAX;MIN}"
                        };
                        BrightnessValueText.SetBinding(TextBox.TextProperty, enhancedSliderValueToTextBindingConvert);
                    }
                    break;
                case EOTF.Gamma:
                case EOTF.sRGB:
                default:
                    {
                        // A known model uses its SDR range and also sets the slider's own
                        // `ValueConverter`, which the HDR and DICOM cases do not. With no model
                        // name, the range is fixed at 0 to 600 with labels from a fixed settings
                        // instance, while the text still uses this model's SDR converter.
                        if (!String.IsNullOrEmpty(_calibrationData.ModelName))
                        {
                            BrightnessSlider.TickLabels = _currentSetting.SDRBrightnessSettings.Ticks;
                            BrightnessSlider.Minimum = _currentSetting.SDRBrightnessSettings.Min;
                            BrightnessSlider.Maximum = _currentSetting.SDRBrightnessSettings.Max;
                            BrightnessSlider.ValueConverter = _currentSetting.SDRBrightnessSettings.BrightnessConverter;
                            Binding enhancedSliderValueToTextBindingConvert = new Binding("Value")
                            {
                                ElementName = "BrightnessSlider",
                                Converter = _currentSetting.SDRBrightnessSettings.BrightnessConverter,
                                StringFormat = "{0:#;MAX;MIN}"
                            };
                            BrightnessValueText.SetBinding(TextBox.TextProperty, enhancedSliderValueToTextBindingConvert);
                        }
                        else
                        {
                            //Default
                            BrightnessSlider.TickLabels = PA32UCXSetting.Instance.SDRBrightnessSettings.Ticks;
                            BrightnessSlider.Minimum = 0;
                            BrightnessSlider.Maximum = 600;
                            Binding enhancedSliderValueToTextBindingConvert = new Binding("Value")
                            {
                                ElementName = "BrightnessSlider",
                                Converter = _currentSetting.SDRBrightnessSettings.BrightnessConverter,
                                StringFormat = "{0:#;MAX;MIN}"
                            };
                            BrightnessValueText.SetBinding(TextBox.TextProperty, enhancedSliderValueToTextBindingConvert);
                        }
                    }
                    break;
                // DICOM configures only the maximum slider and its text box; the minimum slider's
                // range is left as it is.
                case EOTF.DICOM:
                    {
                        BrightnessMaxSlider.TickLabels = _currentSetting.DICOMBrightnessSettings.Ticks;
                        BrightnessMaxSlider.Minimum = _currentSetting.DICOMBrightnessSettings.Min;
                        BrightnessMaxSlider.Maximum = _currentSetting.DICOMBrightnessSettings.Max;
                        Binding enhancedSliderValueToTextBindingConvert = new Binding("Value")
                        {
                            ElementName = "BrightnessMaxSlider",
                            Converter = _currentSetting.DICOMBrightnessSettings.BrightnessConverter,
                            StringFormat = "{0:#;MAX;MIN}"
                        };
                        BrightnessValueMaxText.SetBinding(TextBox.TextProperty, enhancedSliderValueToTextBindingConvert);
                    } break;
            }
        }

        /// <summary>
        /// Snaps the slider across the gap before an automatic-maximum stop. When the last tick
        /// label is not a number, the one before it is read as the boost-high value, and the span
        /// from there to `Maximum` is split at its midpoint. This assumes at least two tick labels
        /// in that case.
        /// </summary>
        private void BrightnessSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            EnhancedSliderBar brightnessSlider = sender as EnhancedSliderBar;
            if (brightnessSlider == null)
                return;
  
            if (brightnessSlider.TickLabels == null) {
                return;
            }

            // 超過最大值表示auto max，則判斷是否在boostHigh的範圍內
            string[] brightnessSliderTicks = brightnessSlider.TickLabels.ToArray();
            if (!double.TryParse(brightnessSliderTicks[brightnessSliderTicks.Length - 1], out _))
            { 
                if (double.TryParse(brightnessSliderTicks[brightnessSliderTicks.Length - 2], out double boostHighValue))
                {
                    // Example: boost-high 1000 and maximum 1200 give a midpoint of 1100, so
                    // dragging to 1150 snaps to 1200 and dragging to 1050 snaps back to 1000. Each
                    // snap raises this event again, but the re-entered call leaves the value
                    // unchanged, so the recursion stops.
                    double tempSliderMaximm = (boostHighValue + brightnessSlider.Maximum) / 2;
                    if (e.NewValue >= tempSliderMaximm &&
                        (Math.Abs(e.NewValue - boostHighValue) > Single.Epsilon))
                    {
                        brightnessSlider.Value = brightnessSlider.Maximum;
                    }
                    else if (e.NewValue > boostHighValue &&
                            e.NewValue < tempSliderMaximm)
                    {
                        brightnessSlider.Value = boostHighValue;
                    }
                }
            }

            // Marks the target as changed after any snap has been applied.
            TargetSettingChanged();
        }

        /// <summary>
        /// 過濾Target，只顯示當前EOTF支援的Target
        /// </summary>
        /// <param name="test"></param>
        /// <param name="patterns"></param>
        /// <returns></returns>
        private static bool EotfFilter(EOTF test, IList<ProArtComboBoxItem> patterns)
        {
            // Linear scan over the model's EOTF items: items whose `Value` is not an `EOTF` are
            // skipped, and an empty list hides every target.
            foreach (ProArtComboBoxItem pattern in patterns)
            {
                //Type checking impl.
                if (pattern.Value is EOTF eotf && test == eotf)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Items that are not `UserModeTarget` keep the view's default acceptance; targets stay
        /// visible only if the model's `EOTFList` contains their EOTF.
        /// </summary>
        private void TargetListFilter(object sender, FilterEventArgs e)
        {
            UserModeTarget tg = e.Item as UserModeTarget;
            if (tg != null)
            {
                e.Accepted = true;

                //Filter Target 1. by EOTF
                bool isShowTarget = false;
                isShowTarget = EotfFilter(tg.EOTF, _currentSetting.EOTFList);
                if (!isShowTarget)
                {
                    e.Accepted = false;
                }
            }
        }

        /// <summary>
        /// Dispatches on the repeat button's `Name`. The brightness buttons step by one but jump
        /// across the automatic-maximum gap, while gamma and colour temperature step by their
        /// slider's tick frequency. Every press ends by marking the target as changed.
        /// </summary>
        private void SliderRepeatButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is RepeatButton)) { return; }
            switch ((sender as RepeatButton)!.Name)
            {
                case "BrightnessPlusButton":
                    // A numeric last label means there is no automatic-maximum stop, so a plain
                    // step of one applies.
                    if (Int32.TryParse(BrightnessSlider.TickLabels.LastOrDefault(""), out _))
                    {
                        BrightnessSlider.Value++;
                    }
                    else
                    {
                        string[] brightnessSliderTicks = BrightnessSlider.TickLabels.ToArray();
                        if (Int32.TryParse(brightnessSliderTicks[brightnessSliderTicks.Length - 2], out int boostHighValue))
                        {
                            // Example: boost-high 1000 and maximum 1200; plus at 1000 jumps to
                            // 1200, while plus at 999 goes to 1000. Labels here must parse as
                            // whole numbers, otherwise the plain step is used.
                            if (BrightnessSlider.Value >= boostHighValue)
                            {
                                BrightnessSlider.Value = BrightnessSlider.Maximum;
                            }
                            else
                            {
                                BrightnessSlider.Value++;
                            }
                        }
                        else
                        {
                            BrightnessSlider.Value++;
                        }
                    }
                    break;
                case "BrightnessMinusButton":
                    if (Int32.TryParse(BrightnessSlider.TickLabels.LastOrDefault(""), out _))
                    {
                        BrightnessSlider.Value--;
                    }
                    else
                    {
                        string[] brightnessSliderTicks = BrightnessSlider.TickLabels.ToArray();
                        if (Int32.TryParse(brightnessSliderTicks[brightnessSliderTicks.Length - 2], out int boostHighValue))
                        {
                            // Example: minus at 1200 drops straight to boost-high 1000 instead of
                            // 1199.
                            if (BrightnessSlider.Value > boostHighValue)
                            {
                                BrightnessSlider.Value = boostHighValue;
                            }
                            else
                            {
                                BrightnessSlider.Value--;
                            }
                        }
                        else
                        {
                            BrightnessSlider.Value--;
                        }
                    }
                    break;
                case "BrightnessMaxPlusButton":
                    if (Int32.TryParse(BrightnessMaxSlider.TickLabels.LastOrDefault(""), out _))
                    {
                        BrightnessMaxSlider.Value++;
                    }
                    else
                    {
                        string[] brightnessMaxSliderTicks = BrightnessMaxSlider.TickLabels.ToArray();
                        if (Int32.TryParse(brightnessMaxSliderTicks[brightnessMaxSliderTicks.Length - 2], out int boostHighValue))
                        {
                            // Same jump rule as the brightness plus button, applied to the DICOM
                            // maximum slider.
                            if (BrightnessMaxSlider.Value >= boostHighValue)
                            {
                                BrightnessMaxSlider.Value = BrightnessMaxSlider.Maximum;
                            }
                            else
                            {
                                BrightnessMaxSlider.Value++;
                            }
                        }
                        else
                        {
                            BrightnessMaxSlider.Value++;
                        }
                    }
                    break;
                case "BrightnessMaxMinusButton":
                    if (Int32.TryParse(BrightnessMaxSlider.TickLabels.LastOrDefault(""), out _))
                    {
                        BrightnessMaxSlider.Value--;
                    }
                    else
                    {
                        string[] brightnessMaxSliderTicks = BrightnessMaxSlider.TickLabels.ToArray();
                        if (Int32.TryParse(brightnessMaxSliderTicks[brightnessMaxSliderTicks.Length - 2], out int boostHighValue))
                        {
                            // Same fall-back-to-boost-high rule as the brightness minus button,
                            // for the DICOM maximum slider.
                            if (BrightnessMaxSlider.Value > boostHighValue)
                            {
                                BrightnessMaxSlider.Value = boostHighValue;
                            }
                            else
                            {
                                BrightnessMaxSlider.Value--;
                            }
                        }
                        else
                        {
                            BrightnessMaxSlider.Value--;
                        }
                    }
                    break;
                // The minimum slider has no automatic stop and just steps by one.
                case "BrightnessMinPlusButton":
                    BrightnessMinSlider.Value++;
                    break;
                case "BrightnessMinMinusButton":
                    BrightnessMinSlider.Value--;
                    break;
                case "GammaPlusButton":
                    // The result is capped at the slider maximum, e.g. maximum 2.6, value 2.55 and
                    // frequency 0.1 give 2.6.
                    GammaSlider.Value = Math.Min(GammaSlider.Maximum, GammaSlider.Value + GammaSlider.TickFrequency);
                    break;
                case "GammaMinusButton":
                    GammaSlider.Value = Math.Min(GammaSlider.Maximum, GammaSlider.Value - GammaSlider.TickFrequency);
                    break;
                case "ColorTemperaturePlusButton":
                    // Capped at the slider maximum, e.g. maximum 10000 with value 9900 and
                    // frequency 500 gives 10000.
                    ColorTemperatureSlider.Value = Math.Min(ColorTemperatureSlider.Maximum, ColorTemperatureSlider.Value + ColorTemperatureSlider.TickFrequency);
                    break;
                case "ColorTemperatureMinusButton":
                    ColorTemperatureSlider.Value = Math.Min(ColorTemperatureSlider.Maximum, ColorTemperatureSlider.Value - ColorTemperatureSlider.TickFrequency);
                    break;
            }
            TargetSettingChanged();
        }

        /// <summary>
        /// Finds the next tick.
        /// </summary>
        /// <param name="ticks">The ticks.</param>
        /// <param name="currentValue">The current value.</param>
        /// <param name="isBackward">if set to <c>true</c> [is backward].</param>
        /// <returns></returns>
        private static double FindNextTick(System.Windows.Media.DoubleCollection ticks, double currentValue, bool isBackward)
        {
            int i;
            // Returns the neighbour of the tick equal to `currentValue`, held at either end.
            // Example with ticks 0, 100, 200: 100 backward gives 0, 100 forward gives 200, 200
            // forward stays 200. A value that is not a tick, such as 150, is returned as is. The
            // `Single.Epsilon` tolerance amounts to exact equality.
            for (i = 0; i < ticks.Count; i++)
            {
                if (Math.Abs(ticks[i] - currentValue) < Single.Epsilon)
                {
                    if (isBackward)
                    {
                        if (i >= 1)
                            return ticks[i - 1]; // If result is negative, return the smallest tick
                        else
                            return ticks[0];
                    }
                    else
                    {
                        if (i < ticks.Count - 1)
                            return ticks[i + 1];
                        else
                            return ticks[ticks.Count - 1]; // If result is overlimited, return the biggerst tick
                    }
                }
            }
            return currentValue; // If input is not a number of tick, return original
        }

        /// <summary>
        /// Handles the Click event of the AppointmentButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void AppointmentButton_Click(object sender, RoutedEventArgs e)
        {
            // 產生Appointment檔案，包含一個CalibrationData
            AppointmentData appointmentData = new AppointmentData()
            {
                ID = AppointmentHelper.GetNewID(),
                UserModeTarget = GetUserModeTarget(),
                ModelName = _calibrationData.ModelName,
                SerialNumber = _calibrationData.SerialNumber
            };

            // Published with this page as source before navigating away, while this page is still
            // current.
            _messageCenter.Publish<DialogFilterMessage>(this, new DialogFilterMessage(true, "", true));
            // 導引到AppointmentProcedurePage
            NavigationService.Navigate(new AppointmentProcedurePage(appointmentData: appointmentData, _messageCenter, _logger));
        }

        /// <summary>
        /// Handles the Click event of the StartButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the placeholder with the target read from the controls or the list; the
            // same `_calibrationData` object is handed to the next page.
            _calibrationData.UserModeTarget = GetUserModeTarget();

            if (_calibrationData.UserModeTarget.IsCustomizedGamut)
            {
                try
                {
                    // A customized gamut is checked before anything else: a non-zero entry in the
                    // returned array rejects the primaries and stops here with an error dialog.
                    int[] primaryArray = HITCalibrationControl.CheckPrimaryXy(_calibrationData.UserModeTarget);
                    if (primaryArray.Any(x => x != 0))
                    {
                        MessageDialog dialog = new MessageDialog(false)
                        {
                            Title = Resource.string_error,
                            Message = $"The primary color coordinate of customized gamut is invalid. Please Check again",
                            ButtonType = MessageBoxButton.OK,
                            PositiveText = Resource.string_ok
                        };

                        dialog.ShowDialog();
                        return;
                    }
                }
                catch (InvalidOperationException ex)
                {
                    // An `InvalidOperationException` from the check is only logged and the start
                    // is abandoned without a message; other exceptions are not caught here.
                    _logger.LogError(ex, "Check primary xy failed");
                    return;
                }
            }

            // The uniformity step is listed only for models that support it and only for SDR
            // targets; HDR targets get the three-step list.
            if (DisplaySupportHelper.IsSupportUniformity(_calibrationData.ModelName) &&
                !_calibrationData.UserModeTarget.IsHDR)
            {
                _calibrationData.Steps = new List<string>()
                {
                    Resource.string_connect_usb,
                    Resource.string_connect_calibrator,
                    Resource.string_adjust_uniformity,
                    Resource.string_warm_up_display
                };
            }
            else
            {
                _calibrationData.Steps = new List<string>()
                {
                    Resource.string_connect_usb,
                    Resource.string_connect_calibrator,
                    Resource.string_warm_up_display
                };
            }

            // Navigation carries the model, serial, chosen target and step list to the calibration
            // procedure.
            NavigationService.Navigate(new CalibrationProcedurePage(_calibrationData, _messageCenter, _logger));
        }

        /// <summary>
        /// 取得使用者介面選擇的設定
        /// </summary>
        /// <returns></returns>
        private UserModeTarget GetUserModeTarget()
        {
            // TargetListComboBox有選目標就直接以選項填入target
            // 沒有選到就直接用控件上的值填入target
            UserModeTarget result = new UserModeTarget();
            if (TargetListComboBox.SelectedItem != null)
            {
                result = ((UserModeTarget)TargetListComboBox.SelectedItem).DeepCopy();
            }
            else
            {
                // All eight boxes are parsed with `Double.Parse` even when unused, so any
                // non-numeric text throws here; the lost-focus handlers normally rewrite them as
                // four-decimal numbers first.
                double x = Double.Parse(ColorCoordinateX.Text);
                double y = Double.Parse(ColorCoordinateY.Text);
                double redX = Double.Parse(RedColorCoordinateX.Text);
                double redY = Double.Parse(RedColorCoordinateY.Text);
                double greenX = Double.Parse(GreenColorCoordinateX.Text);
                double greenY = Double.Parse(GreenColorCoordinateY.Text);
                double blueX = Double.Parse(BlueColorCoordinateX.Text);
                double blueY = Double.Parse(BlueColorCoordinateY.Text);

                // A target built from the controls has an empty name.
                result = new UserModeTarget()
                {
                    TargetName = string.Empty,
                    TargetGamut = (Gamut)GamutListComboBox.SelectedValue,
                    EOTF = (EOTF)EOTFListComboBox.SelectedValue,
                    Gamma = GammaSlider.Value,
                    IsCustomizedGamut = GamutManualRadioButton.IsChecked ?? false
                };

                // With none of the three white-point radios checked, the white-point fields keep
                // the new target's defaults.
                if (ColorCoordinateRadioButton.IsChecked ?? false)
                {
                    result.WhitePointType = WhitePointTargetType.ColorCoordinate;
                    result.CustomizedColorTarget = new System.Windows.Point(x, y);
                }
                else if (ColorStandardValueRadioButton.IsChecked ?? false)
                {
                    result.WhitePointType = WhitePointTargetType.StanardValue;
                    result.WhiteStandard = (WhitePointStandardValue)WhitePointStandatdValueListComboBox.SelectedValue;
                }
                else if (ColorTemperatureRadioButton.IsChecked ?? false)
                {
                    result.WhitePointType = WhitePointTargetType.ColorTemperature;
                    result.ColorTemperature = (int)ColorTemperatureSlider.Value;
                }

                // Primary coordinates are stored only for a customized gamut.
                if (result.IsCustomizedGamut)
                {
                    result.CustomizedRed = new System.Windows.Point(redX, redY);
                    result.CustomizedGreen = new System.Windows.Point(greenX, greenY);
                    result.CustomizedBlue = new System.Windows.Point(blueX, blueY);
                }

                // Slider position to nits through each family's converter, rounded to a whole
                // number, e.g. 159.6 gives 160. An EOTF not listed keeps the default brightness.
                switch (result.EOTF)
                {
                    case EOTF.Gamma:
                    case EOTF.sRGB:
                        result.Brightness = (int)Math.Round((double)_currentSetting.SDRBrightnessSettings.BrightnessConverter.Convert(BrightnessSlider.Value, typeof(double), null, null), 0);
                        break;
                    case EOTF.DICOM:
                        result.Brightness = (int)Math.Round((double)_currentSetting.DICOMBrightnessSettings.BrightnessConverter.Convert(BrightnessMaxSlider.Value, typeof(double), null, null), 0);
                        // A minimum slider that rounds to 0, e.g. 0.4, means Limited, which is how
                        // the selection handler encodes a Limited minimum; any other position is
                        // converted to nits.
                        int brightnessMin = (int)Math.Round(BrightnessMinSlider.Value, 0);
                        if (brightnessMin == 0)
                        {
                            result.MinBrightnessType = BrightnessType.Limited;
                        }
                        else
                        {
                            result.MinBrightnessType = BrightnessType.Nits;
                            result.MinBrightness = (double)brightnessMinConverter.Convert(BrightnessMinSlider.Value, typeof(double), "", System.Globalization.CultureInfo.InvariantCulture);
                        }
                        break;
                    case EOTF.PQ:
                    case EOTF.HLG:
                        result.Brightness = (int)Math.Round((double)_currentSetting.HDRBrightnessSettings.BrightnessConverter.Convert(BrightnessSlider.Value, typeof(double), null, null), 0);
                        break;
                }
            }

            // Applies to both paths. A negative peak means automatic: it stays Limited when the
            // family's last tick label is not a number and becomes the family maximum in nits
            // otherwise. Example with an HDR maximum of 1000: a peak of 1600 becomes 1000 nits.
            // SDR has no negative case and is only capped.
            switch (result.EOTF)
            {
                case EOTF.PQ:
                case EOTF.HLG:
                    if (result.Brightness < 0)
                    {
                        if (!(Double.TryParse(_currentSetting.HDRBrightnessSettings.Ticks.Last(), out double _)))
                        {
                            result.MaxBrightnessType = BrightnessType.Limited;
                        }
                        else
                        {
                            result.Brightness = _currentSetting.HDRBrightnessSettings.Max;
                            result.MaxBrightnessType = BrightnessType.Nits;
                        }
                    } else if (result.Brightness >= _currentSetting.HDRBrightnessSettings.Max)
                    {
                        result.Brightness = _currentSetting.HDRBrightnessSettings.Max;
                        result.MaxBrightnessType = BrightnessType.Nits;
                    }
                    break;
                case EOTF.DICOM:
                    if (result.Brightness < 0)
                    {
                        if (!(Double.TryParse(_currentSetting.DICOMBrightnessSettings.Ticks.Last(), out double _)))
                        {
                            result.MaxBrightnessType = BrightnessType.Limited;
                        }
                        else
                        {
                            result.Brightness = _currentSetting.DICOMBrightnessSettings.Max;
                            result.MaxBrightnessType = BrightnessType.Nits;
                        }
                    }
                    else if (result.Brightness >= _currentSetting.DICOMBrightnessSettings.Max)
                    {
                        result.Brightness = _currentSetting.DICOMBrightnessSettings.Max;
                        result.MaxBrightnessType = BrightnessType.Nits;
                    }
                    break;
                default:
                    if (result.Brightness >= _currentSetting.SDRBrightnessSettings.Max)
                    {
                        result.Brightness = _currentSetting.SDRBrightnessSettings.Max;
                        result.MaxBrightnessType = BrightnessType.Nits;
                    }
                    break;
            }

            // Maps the checked radio to the stored mode: 1, 2, and 20 for the third button. With
            // none checked, the mode is left as it was.
            if (UserMode1RadioButton.IsChecked ?? false)
            {
                result.Mode = 1;
            }
            else if (UserMode2RadioButton.IsChecked ?? false)
            {
                result.Mode = 2;
            }
            else if (UserMode3RadioButton.IsChecked ?? false)
            {
                result.Mode = 20;
            }

            return result;
        }

        /// <summary>
        /// Normalises the white-point x or y box when it loses focus: unparsable text resets to the
        /// default, and numbers are clamped to the range and written with four decimals. Example
        /// for x: "0.5" becomes "0.4700" and "abc" becomes "0.3127"; y is clamped to 0.27–0.45.
        /// Other senders are ignored.
        /// </summary>
        private void ColorCoordinate_LostFocus(object sender, RoutedEventArgs e)
        {
            var colorTextBox = sender as TextBox;
            double defaultValue = 0;
            double maxValue = 0;
            double minValue = 0;
            double userInput = 0;
            if (colorTextBox == ColorCoordinateX)
            {
                defaultValue = 0.3127;
                maxValue = 0.47;
                minValue = 0.27;
                if (!Double.TryParse(colorTextBox!.Text, out userInput))
                    userInput = defaultValue;
                else
                {
                    userInput = Math.Max(userInput, minValue);
                    userInput = Math.Min(userInput, maxValue);
                }
                ColorCoordinateX.Text = userInput.ToString("F4");
            }
            else if(colorTextBox == ColorCoordinateY)
            {
                defaultValue = 0.329;
                maxValue = 0.45;
                minValue = 0.27;
                if (!Double.TryParse(colorTextBox!.Text, out userInput))
                    userInput = defaultValue;
                else
                {
                    userInput = Math.Max(userInput, minValue);
                    userInput = Math.Min(userInput, maxValue);
                }
                ColorCoordinateY.Text = userInput.ToString("F4");
            }
        }

        private void ColorCoordinate_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus to the next control, which triggers the same lost-focus
            // normalisation as tabbing away.
            if (e.Key == Key.Enter)
                (sender as UIElement)!.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        private void PresetModeRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // Moves to the preset-mode page with the same model, serial, message center and
            // logger; nothing chosen on this page is carried over.
            NavigationService.Navigate(new PresetModeTargetPage(_calibrationData.ModelName, _calibrationData.SerialNumber, _messageCenter, _logger));
        }

        /// <summary>
        /// Handles the SelectionChanged event of the GamutListComboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void GamutListComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any gamut change marks the target as Customized unless it came from loading a list
            // entry.
            TargetSettingChanged();
        }

        private void TargetSettingChanged()
        {
            // Only edits made outside a target load rename the list, and only when the text is not
            // already "Customized", so repeated edits write it once.
            if (!_targetChange && !TargetListComboBox.Text.Equals(_customizedString, StringComparison.InvariantCulture))
            {
                TargetListComboBox.Text = _customizedString;
            }
        }

        private void ColorCoordinate_TextChanged(object sender, TextChangedEventArgs e)
        {
            TargetSettingChanged();
        }

        private void UpdateLockStatus()
        {
            // With neither a model name nor a serial number there is no stored lock to read, so
            // the buttons keep their state.
            if (String.IsNullOrEmpty(_calibrationData.ModelName) &&
                String.IsNullOrEmpty(_calibrationData.SerialNumber))
            {
                return;
            }

            DisplaySupportHelper.DDCSupportType supportType = DisplaySupportHelper.GetCalibrationSupportType(_calibrationData.ModelName);
            // Repeats the constructor's support-type check because status and device events also
            // call this method, and these types must stay disabled.
            if (supportType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PAVSeriesSupportDDC ||
                supportType == DisplaySupportHelper.DDCSupportType.BRIVERIA_PAVSeriesNonSupportDDC ||
                supportType == DisplaySupportHelper.DDCSupportType.ThirdParty)
            {
                return;
            }

            DisplayConfigSetting monitorSetting = DisplayConfigSetting.GetMonitorSetting(_calibrationData.ModelName, _calibrationData.SerialNumber);
            // A task lock disables both actions and the settings area and shows the floating lock
            // notice. When unlocked, calibration is allowed, but an appointment also needs the
            // service to be online or the app to have admin rights.
            if (monitorSetting.TaskLock)
            {
                AppointmentButton.IsLocked = true;
                AppointmentButton.IsEnabled = false;
                StartButton.IsEnabled = false;
                StartButton.IsLocked = true;
                ContentStackPanel.IsEnabled = false;
                LockedMessageDialog.ShowFloatingDialog();
            }
            else
            {
                AppointmentButton.IsLocked = false;
                AppointmentButton.IsEnabled = PelneZaHelper.Instance.IsServiceOnline || PelneZaHelper.Instance.IsAppHasAdmin;
                StartButton.IsEnabled = true;
                StartButton.IsLocked = false;
                ContentStackPanel.IsEnabled = true;
            }
        }

        private void PelneZaStatusUpdate(ZenviVel.MessageBroker.ProArtMessage<ZenviVel.MessageBroker.PelneZaStatus> message)
        {
            // Events can arrive off the UI thread; `Invoke` runs the update on the dispatcher
            // thread and blocks the caller until it finishes.
            Dispatcher.Invoke(() =>
            {
                UpdateLockStatus();
            });
        }

        private void AIOTEventHandler(ZenviVel.MessageBroker.ProArtMessage<ZenviVel.MessageBroker.AIOTEventMessage> message)
        {
            // Skips events this page published itself and events for other serial numbers; only a
            // device-twins update triggers a lock re-check.
            if (message.Source == this)
                return;
            if (!message.Message.SerialNumber.Equals(_calibrationData.SerialNumber))
                return;

            Dispatcher.Invoke(() =>
            {
                switch (message.Message.Event)
                {
                    case AIOTEventMessage.AIOTEvent.DeviceTwinsUpdate:
                        UpdateLockStatus();
                        break;
                }
            });
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Resubscribes whenever the page is shown again, pairing with the unsubscribe in
            // `Page_Unloaded`.
            _messageCenter.Subscribe<AIOTEventMessage>(AIOTEventHandler);
        }

        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            _messageCenter.Unsubscribe<AIOTEventMessage>(AIOTEventHandler);
        }

        private void SettingButton_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Preview mouse-down fires on press, before the control acts, so the target is marked
            // as changed as soon as a setting control is pressed.
            TargetSettingChanged();
        }

        /// <summary>
        /// Same normalisation as the white-point boxes, for the six primary coordinates, each with
        /// its own default and range. Example: red x "0.8" becomes "0.7080", blue y "0.01" becomes
        /// "0.0460", and unparsable green y becomes "0.6000". Other senders are ignored.
        /// </summary>
        private void GamutCoordinate_LostFocus(object sender, RoutedEventArgs e)
        {
            var colorTextBox = sender as TextBox;
            double defaultValue = 0;
            double maxValue = 0;
            double minValue = 0;
            double userInput = 0;
            if (colorTextBox == RedColorCoordinateX)
            {
                defaultValue = 0.64;
                maxValue = 0.708;
                minValue = 0.55;
                if (!Double.TryParse(colorTextBox!.Text, out userInput))
                    userInput = defaultValue;
                else
                {
                    userInput = Math.Max(userInput, minValue);
                    userInput = Math.Min(userInput, maxValue);
                }
                colorTextBox.Text = userInput.ToString("F4");
            }
            else if (colorTextBox == RedColorCoordinateY)
            {
                defaultValue = 0.33;
                maxValue = 0.4;
                minValue = 0.25;
                if (!Double.TryParse(colorTextBox!.Text, out userInput))
                    userInput = defaultValue;
                else
                {
                    userInput = Math.Max(userInput, minValue);
                    userInput = Math.Min(userInput, maxValue);
                }
                colorTextBox.Text = userInput.ToString("F4");
            }
            else if (colorTextBox == GreenColorCoordinateX)
            {
                defaultValue = 0.3;
                maxValue = 0.4;
                minValue = 0.15;
                if (!Double.TryParse(colorTextBox!.Text, out userInput))
                    userInput = defaultValue;
                else
                {
                    userInput = Math.Max(userInput, minValue);
                    userInput = Math.Min(userInput, maxValue);
                }
                colorTextBox.Text = userInput.ToString("F4");
            }
            else if (colorTextBox == GreenColorCoordinateY)
            {
                defaultValue = 0.6;
                maxValue = 0.797;
                minValue = 0.5;
                if (!Double.TryParse(colorTextBox!.Text, out userInput))
                    userInput = defaultValue;
                else
                {
                    userInput = Math.Max(userInput, minValue);
                    userInput = Math.Min(userInput, maxValue);
                }
                colorTextBox.Text = userInput.ToString("F4");
            }
            else if (colorTextBox == BlueColorCoordinateX)
            {
                defaultValue = 0.15;
                maxValue = 0.2;
                minValue = 0.131;
                if (!Double.TryParse(colorTextBox!.Text, out userInput))
                    userInput = defaultValue;
                else
                {
                    userInput = Math.Max(userInput, minValue);
                    userInput = Math.Min(userInput, maxValue);
                }
                colorTextBox.Text = userInput.ToString("F4");
            }
            else if (colorTextBox == BlueColorCoordinateY)
            {
                defaultValue = 0.06;
                maxValue = 0.17;
                minValue = 0.046;
                if (!Double.TryParse(colorTextBox!.Text, out userInput))
                    userInput = defaultValue;
                else
                {
                    userInput = Math.Max(userInput, minValue);
                    userInput = Math.Min(userInput, maxValue);
                }
                colorTextBox.Text = userInput.ToString("F4");
            }
        }
    }
}
