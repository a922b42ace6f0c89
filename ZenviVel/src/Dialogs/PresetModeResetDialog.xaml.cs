/*
 * Shows one check box for each preset mode of the monitor's model that is marked selectable in the
 * app, all starting unchecked, and closes with DialogResult true or false from the two buttons.
 * The caller reads the chosen modes from PresetModeList, whose IsSelected flags the check boxes
 * update.
 */
using ZenviVel.CalibrationTarget;
using ZenviVel.Models;
using ZenviVel.ViewModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ZenviVel.Dialogs
{
    /// <summary>
    /// Interaction logic for PresetModeResetDialog.xaml
    /// </summary>
    public partial class PresetModeResetDialog : Window
    {
        public ObservableCollection<PresetModeItemViewModel> PresetModeList { get; } = new ObservableCollection<PresetModeItemViewModel>();

        private DisplayConfigSetting _setting;

        public PresetModeResetDialog(DisplayConfigSetting setting)
        {
            InitializeComponent();

            this._setting = setting;

            // A model with no entry in the dictionary gets an empty list and no check boxes.
            if (PresetModeHelper.PresetModeDictionary.ContainsKey(setting.ModelName))
            {
                foreach (var mode in PresetModeHelper.PresetModeDictionary[this._setting.ModelName])
                {
                    if (mode.SelectableInApp)
                    {
                        PresetModeList.Add(new PresetModeItemViewModel()
                        {
                            IsSelected = false,
                            ViewModel = mode
                        });
                    }
                }

                foreach (var mode in PresetModeList)
                {
                    var checkboxItem = new CheckBox()
                    {
                        Content = mode.ViewModel.PresetModeName,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Margin = new Thickness(100, 4, 100, 4),
                    };

                    // Set as a resource reference rather than a one-time lookup, so the style
                    // follows resource changes at run time.
                    checkboxItem.SetResourceReference(StyleProperty, "CheckBoxStyle");
                    // IsChecked binds two-way by default, so ticking a box writes straight back to
                    // the item's IsSelected.
                    checkboxItem.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSelected") { Source = mode });

                    ContentStackPanel.Children.Add(checkboxItem);
                }
            }
        }

        private void PositiveButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void NegativeButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
