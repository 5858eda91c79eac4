/*
 * Code-behind for a smart search window that lists channel names beside their timelines. The two
 * list views and a separate scrollbar are kept on the same top row through a shared row index. The
 * timeline zooms and drags like the other playback timelines, with the zoom anchored at the
 * viewport centre, at the mouse, or at the left edge after a resize. It also hides the filter
 * controls when the window is narrow and switches the play button tooltip. It passes a chosen face
 * image path to the view model, sizes the region selector to the camera image and limits date
 * picker input to allowed text of at most 30 characters.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Quartz.Util;
using ValvoTec.Core.ViewModel;
using ValvoTec.View.Helpers;
using ValvoTec.View.Styles;
using Xceed.Wpf.Toolkit;
using Cursors = System.Windows.Input.Cursors;

namespace ValvoTec.View.Playback
{
    /// <summary>
    /// Interaction logic for SmartSearchRegularView.xaml
    /// </summary>
    /// 
    public partial class SmartSearchRegularView : BaseWindow
    {
        public int Index { get; set; }

        private bool _isDraggingOnTimegrid = false;
        private Point _startPoint;
        private double _horizontalOffset;
        /// <summary>
        /// Index of the top visible row, shared by ScrollChanged and the scrollbar handler;
        /// comparing against it stops the lists and scrollbar from endlessly re-triggering each
        /// other.
        /// </summary>
        private int _verticalIndex;

        public SmartSearchRegularView()
        {
            InitializeComponent();
            TimeGrid.AddHandler(MouseLeaveEvent, new MouseEventHandler(TimeGrid_MouseLeave), true);
            TimeGrid.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(TimeGrid_MouseUp), true);
            TimeGrid.AddHandler(PreviewMouseMoveEvent, new MouseEventHandler(TimeGrid_MouseMove), true);
            TimeGrid.AddHandler(PreviewMouseDownEvent, new MouseButtonEventHandler(TimeGrid_MouseDown), true);
            Activate();
        }


        public override void EndInit()
        {
            base.EndInit();
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
        }

        private void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Treats the vertical offset as a row index. When ScrollIntoView moves the other list
            // to the same row, that list's ScrollChanged arrives with an equal offset and returns
            // here.
            if (_verticalIndex == (int)e.VerticalOffset)
                return;

            _verticalIndex = (int)e.VerticalOffset;
            ListviewScrollbar.Value = _verticalIndex;

            var scrollTarget = _verticalIndex;
            // ScrollIntoView scrolls only as far as needed, so scrolling down targets the last
            // visible row. Example: offset 10 with 8 rows in view targets row 17, bringing rows 10
            // to 17 into view; scrolling up targets the top row itself.
            if (e.VerticalChange > 0)
                scrollTarget = (_verticalIndex) + (int)e.ViewportHeight - 1;

            if (sender == ChannelNamesListView)
                TimelineListView.ScrollIntoView(TimelineListView.Items[scrollTarget]);
            else
                ChannelNamesListView.ScrollIntoView(ChannelNamesListView.Items[scrollTarget]);
        }

        private void ListviewScrollbar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Skips values equal to the current row, such as the one ScrollChanged just wrote, and
            // does nothing while the timeline list is empty.
            if ((int)e.NewValue != _verticalIndex && TimelineListView.Items.Count > 0)
            {
                // Values past the end are clamped to the last timeline row.
                if (e.NewValue < TimelineListView.Items.Count)
                    _verticalIndex = (int)e.NewValue;
                else
                    _verticalIndex = TimelineListView.Items.Count - 1;

                TimelineListView.ScrollIntoView(TimelineListView.Items[_verticalIndex]);
                // The bound comes from the timeline list, so the channel list must hold at least
                // as many rows.
                ChannelNamesListView.ScrollIntoView(ChannelNamesListView.Items[_verticalIndex]);
            }
        }

        private void Slider_Scale_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetTimelineGridWidth(false);
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Below 1224 px wide the six filter controls collapse; at 1224 or more they show.
            if (((SmartSearchRegularView)sender).ActualWidth < 1224)
            {
                All.Visibility = Visibility.Collapsed;
                Alarm.Visibility = Visibility.Collapsed;
                Regular.Visibility = Visibility.Collapsed;
                MotionDetection.Visibility = Visibility.Collapsed;
                IVS.Visibility = Visibility.Collapsed;
                POS.Visibility = Visibility.Collapsed;
            }
            else
            {
                All.Visibility = Visibility.Visible;
                Alarm.Visibility = Visibility.Visible;
                Regular.Visibility = Visibility.Visible;
                MotionDetection.Visibility = Visibility.Visible;
                IVS.Visibility = Visibility.Visible;
                POS.Visibility = Visibility.Visible;
            }
            SetTimelineGridWidth(true);
        }

        private void SetTimelineGridWidth(bool sizeChanged)
        {
            double centerOffset = 0.0;

            // After a resize centerOffset stays 0, so the left edge of the viewport, not its
            // centre, keeps its place in time.
            if (!sizeChanged && !double.IsNaN(TimelineScrollViewer.ViewportWidth))
                centerOffset = TimelineScrollViewer.ViewportWidth / 2;

            // An unset (NaN) grid width gives fraction 0.
            double centerOfViewport = double.IsNaN(TimelineGrid.Width) ? 0 : (TimelineScrollViewer.HorizontalOffset + centerOffset) / TimelineGrid.Width;

            TimelineGrid.Width = TimelineScrollViewer.ActualWidth * (1 + SliderScale.Value * 8.0 / 25.0);

            double newOffset = centerOfViewport * TimelineGrid.Width - centerOffset;
            // Skips scrolling when the computed offset is NaN.
            if (!double.IsNaN(newOffset)) TimelineScrollViewer.ScrollToHorizontalOffset(newOffset);
        }

        private void TimelineListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                double centerOffset = Mouse.GetPosition(TimelineScrollViewer).X;
                // Mouse position over the grid, as a fraction of its width, before the zoom step
                // of 3; the slider change resizes the grid, and the offset is then set to keep
                // that point under the cursor.
                double centerOfViewport = (TimelineScrollViewer.HorizontalOffset + centerOffset) / TimelineGrid.Width;

                if (e.Delta > 0)
                    SliderScale.Value += 3;
                else
                    SliderScale.Value -= 3;

                double newOffset = centerOfViewport * TimelineGrid.Width - centerOffset;
                TimelineScrollViewer.ScrollToHorizontalOffset(newOffset);
                e.Handled = true;
            }
        }

        private void ChannelNamesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps the selected channel visible after a selection change.
            ChannelNamesListView.ScrollIntoView(ChannelNamesListView.SelectedItem);
        }

        private void TimeGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Mouse.Capture((UIElement)sender);
                TimeGrid.Cursor = (Cursor)Resources["GrabbingCursor"];
                _isDraggingOnTimegrid = true;
                _startPoint = e.GetPosition(null);
                _horizontalOffset = TimelineScrollViewer.HorizontalOffset;
            }
        }


        private void TimeGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);
            TimeGrid.Cursor = (Cursor)Resources["GrabCursor"];
            _isDraggingOnTimegrid = false;
        }

        private void TimeGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            _isDraggingOnTimegrid = false;
        }

        private void TimeGrid_MouseMove(object sender, MouseEventArgs e)
        {
            var mousePos = e.GetPosition(null);
            var diff = _startPoint - mousePos;
            if (_isDraggingOnTimegrid && e.LeftButton == MouseButtonState.Pressed && Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance)
            {
                TimelineScrollViewer.ScrollToHorizontalOffset(_horizontalOffset + diff.X);
            }
        }

        private void Image_ZoomMinus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SliderScale.Value = Math.Max(SliderScale.Value - 5, SliderScale.Minimum);
        }

        private void Image_ZoomPlus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SliderScale.Value = Math.Min(SliderScale.Value + 5, SliderScale.Maximum);
        }

        private void SetButtonTooltip(object btn, string text)
        {
            // The text is a key that the LocalizationToValue converter resource turns into the
            // shown tooltip.
            var binding = new Binding();
            binding.Source = text;
            binding.Converter = (System.Windows.Data.IValueConverter)Resources["LocalizationToValue"];
            ((Button)btn).SetBinding(System.Windows.Controls.Button.ToolTipProperty, binding);
        }

        private void BeginPlayback_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The play state is read from the image source: a URI containing icon_pause means
            // playback is running, so the tooltip offers to pause. The image's parent is taken to
            // be a Button.
            var isInPlaying = ((Image)e.OriginalSource).Source.ToString().Contains("icon_pause");
            SetButtonTooltip(((Image)sender).Parent, isInPlaying ? "PausePlayback" : "BeginPlayback");
        }

        /// <summary>The picture of the face searched, chosen from a file.</summary>
        private void ChooseFaceImage_Click(object sender, RoutedEventArgs e)
        {
            var path = ViewManager.Instance.ShowOpenFileDialog(".jpg", "JPEG");
            // The path is stored only when one is returned and the DataContext implements
            // ISmartSearchRegularViewModel.
            if (path != null && DataContext is ISmartSearchRegularViewModel smartSearch)
                smartSearch.Path = path;
        }

        private void PhotoRegionSelector_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the selector becomes visible and a camera view model is present. The
            // selector takes the camera image's height and width before its view model refreshes.
            if ((bool)e.NewValue && cameraDisplayView.DataContext != null)
            {
                var cameraSmartSearchViewModel = cameraDisplayView.DataContext as ICameraSmartSearchViewModel;
                var regionSelectorViewModel = photoRegionSelector.DataContext as IRegionSelectorViewModel;
                photoRegionSelector.Height = cameraSmartSearchViewModel.ImageHeight;
                photoRegionSelector.Width = cameraSmartSearchViewModel.ImageWidth;
                regionSelectorViewModel.RefreshComponent();
            }
        }


        private void DatePicker_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // Pasted data with no string form is always rejected.
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = (String)e.DataObject.GetData(typeof(String));
                if (!DateTimePickerHelper.IsTextAllowed(text))
                {
                    e.CancelCommand();
                }

                DateTimePicker dt = sender as DateTimePicker;
                // Also rejects a paste that would push the text past 30 characters; 25 existing
                // plus 6 pasted makes 31, which is refused.
                if (dt != null && (text != null && (!text.IsNullOrWhiteSpace() && ((DateTimePicker)sender).Text.Length + text.Length > 30)))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void DatePicker_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // If the sender is not a DateTimePicker the length stays 0, so only the allowed-text
            // check applies.
            int length = 0;
            var picker = sender as DateTimePicker;
            if (picker != null)
            {
                length = picker.Text.Length + e.Text.Length;
            }

            // Setting Handled to true drops the typed text.
            e.Handled = !DateTimePickerHelper.IsTextAllowed(e.Text) || length > 30;
        }
    }
}
