/*
 * Code-behind for a recording schedule editor. Pressing on a row's StackPanel starts a paint or
 * erase drag on one DiaryControl, chosen by the radio-button type index. Each step hands that
 * control's InitialPoint and EndPoint to RecordingSettingsViewModel.UpdateDiaryControls. Mouse
 * capture and _selectedStackPanel link the MouseDown, MouseMove and MouseUp handlers, and a true
 * result from the view model ends the drag at once. The cursor shows a brush or an eraser, set by
 * the slot under the pointer or by the mode of the running drag. The window also has a channel
 * select-all drop-down, a numeric input filter, and a tab handler that runs a command on each tab
 * switch.
 */
using ValvoTec.Core.Helpers;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.DeviceSettings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ValvoTec.View.Styles;
using Xceed.Wpf.Toolkit;
using ValvoTec.View.Helpers;
using Xceed.Wpf.Toolkit.Core.Input;

namespace ValvoTec.View.DeviceSettings
{
    public partial class RecordingSettingsView : BaseWindow
    {
        /// <summary>
        /// Null while no drag runs; otherwise it holds the DiaryControl's IsAdding from the latest
        /// move, and it decides between the brush and eraser cursors.
        /// </summary>
        private bool? _isAdding = null;
        /// <summary>
        /// Reset on each press; the first move after a press only sets it, so the drag steps start
        /// from the second move.
        /// </summary>
        private bool _isMoving = false;
        /// <summary>
        /// Position of the DiaryControl to edit among the DiaryControls in each row's StackPanel,
        /// read from the checked radio button's Tag.
        /// </summary>
        private int _typeIndex = 0;
        /// <summary>
        /// The row being dragged in; null when no drag is active, which makes Grid_MouseUp and
        /// Grid_MouseMove do nothing.
        /// </summary>
        private StackPanel _selectedStackPanel;
        /// <summary>
        /// Filled on load with every DiaryControl found under itemsControl.
        /// </summary>
        private List<DiaryControl> _allDiaryControls;
        private List<CheckItem<int>> _bindedDiaryControls = new List<CheckItem<int>>();
        private bool _updateAllCheckBoxes = true;
        private bool _updateCheckBox = true;

        public RecordingSettingsView()
        {
            InitializeComponent();

            // Builds eight entries with values 0 through 7.
            Enumerable.Range(0, 8).ToList().ForEach(o =>
            {
                _bindedDiaryControls.Add(new CheckItem<int>(o, false, true));
            });
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (((RadioButton)sender).IsChecked == true)
            {
                RadioButton radioButton = (RadioButton)sender;
                // Tag must be a string holding an integer; Convert.ToInt32 throws FormatException
                // otherwise, and a null Tag yields 0.
                _typeIndex = Convert.ToInt32((string)radioButton.Tag);
            }
        }
        private void diaryControlContainer_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing to itemsControl keeps move and up events coming while the pointer leaves
            // the pressed row.
            Mouse.Capture(itemsControl);
            _isMoving = false;

            _selectedStackPanel = (StackPanel)sender;
            DiaryControl temp = _selectedStackPanel.Children.OfType<DiaryControl>().ElementAtOrDefault(_typeIndex);
            // The DiaryControl's Tag holds the row index passed to the view model.
            int tempIndex = (int)temp.Tag;
            temp.timeline_MouseDown(sender, null);
            // A true result ends the drag at once through Grid_MouseUp, called with null event
            // args.
            if ((DataContext as RecordingSettingsViewModel).UpdateDiaryControls(tempIndex, _typeIndex, temp.InitialPoint, temp.EndPoint))
            {
                Grid_MouseUp(sender, null);
            }
        }
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isMoving)
            {
                if (_selectedStackPanel != null)
                {
                    // Detaching the handler while the update runs keeps a MouseMove raised during
                    // it from re-entering this method; it is attached again after the update.
                    mainGrid.MouseMove -= Grid_MouseMove;
                    DiaryControl temp = _selectedStackPanel.Children.OfType<DiaryControl>().ElementAtOrDefault(_typeIndex);
                    temp.timeline_MouseMove(sender, null);
                    int tempIndex = (int)temp.Tag;
                    _isAdding = temp.IsAdding;
                    if ((DataContext as RecordingSettingsViewModel).UpdateDiaryControls(tempIndex, _typeIndex, temp.InitialPoint, temp.EndPoint))
                    {
                        Grid_MouseUp(sender, null);
                    }
                    mainGrid.MouseMove += Grid_MouseMove;
                }
            }
            else
            {
                _isMoving = true;
            }
        }
        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Called with null args from the other mouse handlers as well, so e is not read here.
            Mouse.Capture(null);
            if (_selectedStackPanel != null)
            {
                // Lets the DiaryControl finish its gesture; then clearing _isAdding puts the
                // cursor logic back into hover mode.
                _selectedStackPanel.Children.OfType<DiaryControl>().ElementAtOrDefault(_typeIndex).timeline_MouseUp(sender, null);
                _selectedStackPanel = null;
                _isAdding = null;
            }
        }

        /// <summary>
        /// Depth-first walk of the visual tree that also searches inside each DiaryControl it
        /// finds. The tree is only there after loading, hence the call from BaseWindow_Loaded.
        /// </summary>
        private List<DiaryControl> AllDiaryControl(DependencyObject parent)
        {
            List<DiaryControl> children = new List<DiaryControl>();
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is DiaryControl)
                {
                    children.Add(child as DiaryControl);
                }
                children.AddRange(AllDiaryControl(child));
            }
            return children;
        }

        private DiaryDateTime GetClickedDiaryDateTime(DiaryControl child)
        {
            Point point = Mouse.GetPosition(child);
            // Each timeline item gets an equal share of the width. With ActualWidth 960 and 96
            // items, each slot is 10 px: X 235 gives slot 23, X -4 is clamped to 0, and X 965 is
            // clamped to 95.
            double quarterWidth = child.ActualWidth / child.timeline.Items.Count;

            int hour = (int)Math.Floor(point.X / quarterWidth);
            if (hour < 0)
            {
                hour = 0;
            }
            else if (hour >= child.timeline.Items.Count)
            {
                hour = child.timeline.Items.Count - 1;
            }
            // The cast gives null if the item is not a DiaryDateTime.
            return (child.timeline.Items[hour] as DiaryDateTime);
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _allDiaryControls = this.AllDiaryControl(itemsControl);
        }

        private void diaryControlContainer_MouseMove(object sender, MouseEventArgs e)
        {
            DiaryControl temp = ((StackPanel)sender).Children.OfType<DiaryControl>().ElementAtOrDefault(_typeIndex);
            var clickedTime = GetClickedDiaryDateTime(temp);

            // When hovering without a drag, a slot already in any of the five period kinds shows
            // the eraser and an empty slot shows the brush.
            if (!_isAdding.HasValue)
            {
                if (clickedTime.IsNormalPeriod || clickedTime.IsMotionDetectionPeriod || clickedTime.IsAlarmPeriod || clickedTime.IsMotionDetectionAndAlarmPeriod || clickedTime.IsIntelligentPeriod)
                {
                    itemsControl.Cursor = FindResource("EraserCursor") as Cursor;
                }
                else
                {
                    itemsControl.Cursor = FindResource("BrushCursor") as Cursor;
                }
            }
            else
            {
                // During a drag, the drag's mode sets the cursor whatever slot is under the
                // pointer.
                if (_isAdding == true)
                {
                    itemsControl.Cursor = FindResource("BrushCursor") as Cursor;
                }
                else
                {
                    itemsControl.Cursor = FindResource("EraserCursor") as Cursor;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // CheckBox derives from ToggleButton, so check boxes placed directly in the container
            // are cleared too; nested ones are not.
            var checkBoxes = ToggleButtonContainer.Children.OfType<ToggleButton>().ToList();
            for (int i = 0; i < checkBoxes.Count(); i++)
            {
                checkBoxes[i].IsChecked = false;
            }
        }

        /// <summary>
        /// Setting the index back to 0 keeps the first entry shown, whatever entry the user picks.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((ComboBox)sender).SelectedIndex = 0;
        }
        private void SetComboBoxText(string text)
        {
            Binding dataBinding = new Binding();
            dataBinding.Source = text;
            dataBinding.Converter = (IValueConverter)this.Resources["CopyComboBoxConverter"];
            ComboBoxText.SetBinding(ContentProperty, dataBinding);
        }

        private void SelectAllCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // False only right after CheckBox_Checked changed SelectAllCheckBox; this call then
            // just re-arms the flag instead of overwriting every channel.
            if (_updateAllCheckBoxes)
            {
                CheckBox mainCheckBox = (CheckBox)sender;

                foreach (var item in ChannelComboBox.Items)
                {
                    if (item.GetType() == typeof(CheckItem<Channel>))
                    {
                        var currentCheckbox = (CheckItem<Channel>)item;
                        // Suppresses CheckBox_Checked while each item is written, so the label is
                        // set once below.
                        _updateCheckBox = false;
                        currentCheckbox.IsChecked = mainCheckBox.IsChecked == true;
                    }
                }
                _updateCheckBox = true;

                SetComboBoxText(mainCheckBox.IsChecked == true ? "AllChannels" : "NoChannels");
            }
            else
            {
                _updateAllCheckBoxes = true;
            }
        }

        /// <summary>
        /// The label shows the first checked name, plus ", ..." when a second one is checked. It
        /// reads AllChannels when no channel is unchecked, and NoChannels when none is checked.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (_updateCheckBox)
            {
                int check = 0;
                string text = "";
                bool foundHeadChannel = false;
                bool allChannels = true;
                foreach (var item in ChannelComboBox.Items)
                {
                    if (item.GetType() == typeof(CheckItem<Channel>))
                    {
                        var x = (CheckItem<Channel>)item;
                        if (foundHeadChannel && x.IsChecked && check == 1)
                        {
                            // This takes the name just stored in text before adding ", ...".
                            text = text + ", ...";
                            check++;
                        }
                        else if (x.IsChecked && check == 0)
                        {
                            text = x.Content.Name;
                            check++;
                            foundHeadChannel = true;
                        }
                        else if (!x.IsChecked)
                        {
                            allChannels = false;
                        }
                    }
                }

                if (allChannels)
                {
                    text = "AllChannels";
                }
                else if (!foundHeadChannel)
                {
                    text = "NoChannels";
                }
                SetComboBoxText(text);

                // Assigning an unchanged IsChecked raises no event, so the flag is cleared only
                // when a handler call will actually come and reset it.
                if (SelectAllCheckBox.IsChecked != allChannels)
                {
                    _updateAllCheckBoxes = false;
                }
                SelectAllCheckBox.IsChecked = allChannels;
            }
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also bubbles up from nested selectors such as combo boxes, so only
            // events raised by a TabControl are acted on.
            if (e.Source is TabControl && TabControlButton.Command != null)
            {
                TabControl tabControl = (TabControl)e.Source;
                var selectedIndex = tabControl.SelectedIndex;
                // The handler is detached while the command runs and the index is restored, so
                // putting back the picked tab does not run the command a second time.
                tabControl.SelectionChanged -= Selector_OnSelectionChanged;;
                TabControlButton.Command.Execute(null);
                // Puts back the index read before the command ran, so the tab the user chose stays
                // selected even if the command moved the selection.
                tabControl.SelectedIndex = selectedIndex;
                tabControl.SelectionChanged += Selector_OnSelectionChanged;
            }
        }

        private void Integer_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int textLength = 0;
            if (sender is IntegerUpDown)
            {
                textLength = ((IntegerUpDown)sender).Text.Length + e.Text.Length;
            }

            // Same filter as in the PTZ dialog: rejects disallowed text or a total length over 15,
            // e.g. 15 existing characters plus 1 typed.
            e.Handled = !NumericHelper.IsTextAllowed(e.Text) || textLength > 15;
        }
    }
}
