/*
 * Code-behind for a playback tab. It pairs a channel-name list with a timeline list, keeps both
 * scrolled to the same row, and lets the user zoom and pan the timeline grid. The top row index
 * lives in _verticalIndex, which ScrollChanged and the external scrollbar handler share so that
 * each ignores a change the other has already applied. Ctrl+wheel and the plus and minus images
 * change SliderScale.Value, and both the slider handler and the size handler call
 * SetTimelineGridWidth to rescale the grid and restore the scroll position. Dragging on the time
 * grid pans it from the position and offset saved on mouse down. A click on a row's timeline turns
 * the x-position into a time and passes it to the view model's Seek.
 */
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;
using ValvoTec.View.Controls.Timeline;
using ValvoTec.Model;
using ValvoTec.View.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ValvoTec.View.Playback
{
    /// <summary>
    /// Interaction logic for PlaybackView.xaml
    /// </summary>
    public partial class PlaybackView : System.Windows.Controls.UserControl, ITabView
    {
        /// <summary>
        /// Icon, Title and Index implement ITabView, and the constructor fills Icon and Title.
        /// </summary>
        public string Icon { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }

        /// <summary>
        /// Set from a left-button press on TimeGrid until the next release or mouse leave;
        /// TimeGrid_MouseMove pans only while it is set.
        /// </summary>
        private bool _isDraggingOnTimegrid;
        /// <summary>
        /// Press position relative to the root, as GetPosition(null) also returns in MouseMove, so
        /// both points share one coordinate space.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// Scroll offset at press time; each pan step adds the total mouse travel to this base
        /// rather than adding up deltas.
        /// </summary>
        private double _horizontalOffset;
        /// <summary>
        /// Top visible row index; ScrollChanged and ListviewScrollbar_ValueChanged both return
        /// early when the new value already equals it, which stops them from setting each other off
        /// without end.
        /// </summary>
        private int _verticalIndex;

        public PlaybackView()
        {
            InitializeComponent();
            Icon = "../Images/icon-play.png";
            Title = "PlaybackWindowTitle";

            // bind events
            TimeGrid.AddHandler(UIElement.MouseLeaveEvent, new MouseEventHandler(TimeGrid_MouseLeave), true);
            // Passing true as handledEventsToo makes these handlers run even when a child inside
            // TimeGrid has already marked the mouse event handled.
            TimeGrid.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(TimeGrid_MouseUp), true);
            TimeGrid.AddHandler(UIElement.PreviewMouseMoveEvent, new MouseEventHandler(TimeGrid_MouseMove), true);
            TimeGrid.AddHandler(UIElement.PreviewMouseDownEvent, new MouseButtonEventHandler(TimeGrid_MouseDown), true);
            // FirstLoaded unsubscribes itself, so OnLoad runs only on the first Loaded event and
            // not each time the tab loads again.
            Loaded += FirstLoaded;
        }

        /// <summary>The tab's first showing (the tutorial opens then, as the settings ask).</summary>
        private void FirstLoaded(object sender, RoutedEventArgs e)
        {
            Loaded -= FirstLoaded;
            (DataContext as IPlaybackViewModel)?.OnLoad.Execute(null);
        }

        /// <summary>Seeks the channel of the row to the time clicked on its recordings.</summary>
        private void TimelineItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var timeline = (TimelineItem)sender;
            // Nothing is sought when the item has no width yet, which would divide by zero, or
            // when the row's content is not an ICameraPlaybackViewModel.
            if (timeline.ActualWidth <= 0 || !((timeline.DataContext as CameraGridItem)?.Content is ICameraPlaybackViewModel camera))
                return;
            // Linear mapping of x onto the item's date span: a 24 h span (864,000,000,000 ticks)
            // clicked at x = 300 on a 1200-wide item gives 216,000,000,000 ticks, six hours after
            // StartDate.
            var ticks = (timeline.EndDate - timeline.StartDate).Ticks * e.GetPosition(timeline).X / timeline.ActualWidth;
            (DataContext as IPlaybackViewModel)?.Seek(camera, timeline.StartDate.AddTicks((long)ticks));
        }

        /// <summary>
        /// Forwards selection with the DataContext to Visualization.CameraGridCells, as the layout
        /// window does.
        /// </summary>
        private void Cell_PreviewMouseDown(object sender, MouseButtonEventArgs e) => Visualization.CameraGridCells.Select(DataContext, sender);

        private void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // VerticalOffset is used as a row index; the handler acts only when it reaches a
            // different whole row, which also absorbs the echo from the scrollbar update below.
            if (_verticalIndex == (int)e.VerticalOffset) return;

            _verticalIndex = (int)e.VerticalOffset;
            // Setting the scrollbar raises ListviewScrollbar_ValueChanged, which finds the index
            // unchanged and does nothing.
            ListviewScrollbar.Value = _verticalIndex;

            var index = _verticalIndex;
            if (e.VerticalChange > 0)
            {
                // When scrolling down, the last visible row is the target, so the other list
                // scrolls far enough to show it: offset 10 with an 8-row viewport targets row 17.
                index = _verticalIndex + (int)e.ViewportHeight - 1;
            }

            // The other list is indexed with the same number, so both lists need rows in matching
            // order and count.
            if (sender == ChannelNamesListView)
            {
                TimelineListView.ScrollIntoView(TimelineListView.Items[index]);
            }
            else
            {
                ChannelNamesListView.ScrollIntoView(ChannelNamesListView.Items[index]);
            }
        }

        private void ListviewScrollbar_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // Skips values that are already applied, such as the one ScrollChanged just set, and
            // an empty timeline list, which has no row to scroll to.
            if ((int)e.NewValue != _verticalIndex && TimelineListView.Items.Count > 0)
            {
                // Values past the last row are clamped: with 5 items, 7.4 selects row 4.
                if (e.NewValue < TimelineListView.Items.Count)
                {
                    _verticalIndex = (int)e.NewValue;
                }
                else
                {
                    _verticalIndex = TimelineListView.Items.Count - 1;
                }
                TimelineListView.ScrollIntoView(TimelineListView.Items[_verticalIndex]);
                // Channel names use the index bounded by the timeline's row count, so that list
                // needs at least as many rows.
                ChannelNamesListView.ScrollIntoView(ChannelNamesListView.Items[_verticalIndex]);
            }
        }


        private void Slider_Scale_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            // sizeChanged is false here, so the time at the viewport's centre stays in place while
            // zooming.
            SetTimelineGridWidth();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Below 1150 pixels wide the six filter elements from All to POS are collapsed; the
            // four text labels are visible in both branches.
            switch (((PlaybackView)sender).ActualWidth < 1150)
            {
                case true:
                    All.Visibility = System.Windows.Visibility.Collapsed;
                    Alarm.Visibility = System.Windows.Visibility.Collapsed;
                    Regular.Visibility = System.Windows.Visibility.Collapsed;
                    MotionDetection.Visibility = System.Windows.Visibility.Collapsed;
                    IVS.Visibility = System.Windows.Visibility.Collapsed;
                    POS.Visibility = System.Windows.Visibility.Collapsed;
                    OpenWizardText.Visibility = System.Windows.Visibility.Visible;
                    ExportText.Visibility = System.Windows.Visibility.Visible;
                    SmartSearchButtonText.Visibility = System.Windows.Visibility.Visible;
                    TutorialCommandText.Visibility = System.Windows.Visibility.Visible;
                    break;
                case false:
                    All.Visibility = System.Windows.Visibility.Visible;
                    Alarm.Visibility = System.Windows.Visibility.Visible;
                    Regular.Visibility = System.Windows.Visibility.Visible;
                    MotionDetection.Visibility = System.Windows.Visibility.Visible;
                    IVS.Visibility = System.Windows.Visibility.Visible;
                    POS.Visibility = System.Windows.Visibility.Visible;
                    OpenWizardText.Visibility = System.Windows.Visibility.Visible;
                    ExportText.Visibility = System.Windows.Visibility.Visible;
                    SmartSearchButtonText.Visibility = System.Windows.Visibility.Visible;
                    TutorialCommandText.Visibility = System.Windows.Visibility.Visible;
                    break;
            }

            // Passing true skips the centre correction, so after a resize the left edge keeps its
            // relative position instead of the middle.
            SetTimelineGridWidth(true);
        }

        /// <summary>
        /// Set grid width between and height with control with changed size
        /// </summary> 
        private void SetTimelineGridWidth(bool sizeChanged = false)
        {
            // middle of the viewport
            double middle = 0.0;
            // middle stays 0 after a resize and anchors the left edge; on zoom it is half the
            // viewport and anchors the centre.
            if (!sizeChanged && !double.IsNaN(TimelineScrollViewer.ViewportWidth))
            {
                middle = TimelineScrollViewer.ViewportWidth / 2;
            }
            // vertical position in percent (scroll)
            double verticalPosition = 0.0;
            if (!double.IsNaN(TimelineGrid.Width))
            {
                // Fraction of the grid at the anchor, taken before the width changes: offset 400,
                // middle 300 and width 2000 give 0.35.
                verticalPosition = (TimelineScrollViewer.HorizontalOffset + middle) / TimelineGrid.Width;

            }
            // Width grows linearly with the slider: value 0 gives the viewport width, and 25 gives
            // nine times it (1 + 25 * 8 / 25).
            TimelineGrid.Width = TimelineScrollViewer.ActualWidth * (1 + (SliderScale.Value * 8 / 25));
            // An old width of 0 makes the division give NaN or infinity, and then no scroll is
            // restored.
            if (!double.IsNaN(verticalPosition) && !double.IsInfinity(verticalPosition))
            {
                // Puts the same fraction back at the anchor on the new width: 0.35 on a 4000-wide
                // grid with middle 300 scrolls to 1100.
                TimelineScrollViewer.ScrollToHorizontalOffset((verticalPosition * TimelineGrid.Width) - middle);
            }
            if (TimelineGrid.DataContext != null)
            {
                var viewModel = TimelineGrid.DataContext as ValvoTec.ViewModel.Playback.PlaybackViewModel;

                // When any showing playback is in Standby, the first one overrides the scroll: its
                // CurrentTime's share of the query span gives a pixel position, so width 3000,
                // span 86400 s and 21600 s elapsed give 750.
                if (viewModel.CameraPlaybacksShowing.Where(cameraPlayback => cameraPlayback.Content.DisplayStatus == DisplayStatus.Standby).Count() > 0)
                {
                    var playback = viewModel.CameraPlaybacksShowing.Where(cameraPlayback => cameraPlayback.Content.DisplayStatus == DisplayStatus.Standby).First().Content as ViewModel.Playback.CameraPlaybackViewModel;
                    var totalSeconds = (((TimelineListView.DataContext as ValvoTec.ViewModel.Playback.PlaybackViewModel).QueryEndDate) - ((TimelineListView.DataContext as ValvoTec.ViewModel.Playback.PlaybackViewModel).QueryStartDate)).TotalSeconds;
                    var currentSeconds = playback.CurrentTime.Subtract((TimelineListView.DataContext as ValvoTec.ViewModel.Playback.PlaybackViewModel).QueryStartDate).TotalSeconds;
                    verticalPosition = (TimelineGrid.Width * currentSeconds) / totalSeconds;
                    var Perc = verticalPosition;
                    // verticalPosition holds pixels here, not a fraction, and the slider value is
                    // subtracted from it: slider 10 scrolls to 740.
                    TimelineScrollViewer.ScrollToHorizontalOffset(Perc - (SliderScale.Value));
                }
            }
        }


        private void TimelineListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Only Ctrl+wheel zooms; a wheel alone keeps the list's normal scrolling.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // before perform zoom, capture the mouse position (to be the new scroll position)
                var centerMousePosition = Mouse.GetPosition(TimelineScrollViewer).X;
                // Fraction of the grid under the pointer, read before the slider change resizes
                // the grid.
                var verticalPosition = ((TimelineScrollViewer.HorizontalOffset + centerMousePosition) / TimelineGrid.Width);

                // zoom
                if (e.Delta > 0)
                    SliderScale.Value += 3;
                else
                    SliderScale.Value -= 3;
                // Puts that fraction back under the pointer on the resized grid, so the time under
                // the mouse stays in place.
                var restoreScrollX = (verticalPosition * TimelineGrid.Width) - centerMousePosition;
                TimelineScrollViewer.ScrollToHorizontalOffset(restoreScrollX);

                // disable scrolling horizontal during zoom
                e.Handled = true;
            }
        }

        private void ChannelNamesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChannelNamesListView.ScrollIntoView(ChannelNamesListView.SelectedItem);
        }

        /// <summary>
        /// Passes the export time span to ExportButton's command, so exporting goes through the
        /// same command as the button.
        /// </summary>
        private void Export_Handler(object sender, TimeSpanDownload e)
        {
            ExportButton.Command.Execute(e);
        }

        private void TimeGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a left-button press starts a pan; the mouse is captured to the sender and the
            // base offset is saved.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                Mouse.Capture(sender as System.Windows.UIElement);
                // Both cursors come from the control's resources: GrabbingCursor while pressed,
                // GrabCursor after release.
                TimeGrid.Cursor = (Cursor)Resources["GrabbingCursor"];
                _isDraggingOnTimegrid = true;
                _startPoint = e.GetPosition(null);
                _horizontalOffset = TimelineScrollViewer.HorizontalOffset;
            }
        }

        private void TimeGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Runs on every left-button release, not only after a pan.
            Mouse.Capture(null);
            TimeGrid.Cursor = (Cursor)Resources["GrabCursor"];
            _isDraggingOnTimegrid = false;
        }

        private void TimeGrid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving the grid ends the pan; capture and cursor are reset only in the mouse-up
            // handler.
            _isDraggingOnTimegrid = false;
        }

        private void TimeGrid_MouseMove(object sender, MouseEventArgs e)
        {
            // Get the current mouse position
            System.Windows.Point mousePos = e.GetPosition(null);
            // diff.X is positive when the mouse moved left, which raises the offset so the content
            // moves with the pointer.
            Vector diff = _startPoint - mousePos;

            // Initiate the drag-and-drop operation only if the mouse is dragging enough.
            if (_isDraggingOnTimegrid
                && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed
                && Math.Abs(diff.X) > System.Windows.SystemParameters.MinimumHorizontalDragDistance
                )
            {
                // The offset comes from the press-time base: a 50 px drag left from offset 200
                // scrolls to 250, however many move events arrived.
                TimelineScrollViewer.ScrollToHorizontalOffset(_horizontalOffset + diff.X);
            }
        }

        private void Image_ZoomMinus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Steps of 5, clamped to the slider's minimum; Ctrl+wheel uses steps of 3.
            SliderScale.Value = Math.Max(SliderScale.Value - 5, SliderScale.Minimum);
        }

        private void Image_ZoomPlus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Steps of 5, clamped to the slider's maximum.
            SliderScale.Value = Math.Min(SliderScale.Value + 5, SliderScale.Maximum);
        }

        /// <summary>
        /// The tooltip binds to the text key through the LocalizationToValue converter, and btn
        /// must be a Button.
        /// </summary>
        private void SetButtonTooltip(object btn, string text)
        {
            var localization = new Binding();
            localization.Source = text;
            localization.Converter = Resources["LocalizationToValue"] as IValueConverter;

            ((Button)btn).SetBinding(FrameworkElement.ToolTipProperty, localization);
        }

        private void SyncPlayback_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // An image whose source path contains icon_pause gets the pause key; any other image
            // gets the start key, set on the image's parent.
            var isPause = ((Image)e.OriginalSource).Source.ToString().Contains("icon_pause");
            SetButtonTooltip(((Image)sender).Parent, isPause ? "PauseSyncPlayback" : "StartSyncPlayback");
        }

        private void BeginPlayback_OnMouseEnter(object sender, MouseEventArgs e)
        {
            var isPause = ((Image)e.OriginalSource).Source.ToString().Contains("icon_pause");
            SetButtonTooltip(((Image)sender).Parent, isPause ? "PausePlayback" : "BeginPlayback");
        }
    }
}
