/*
 * Code-behind for a smart search modal. It keeps a channel-name list, a timeline list and a shared
 * scrollbar on the same row, zooms a timeline grid horizontally while keeping the viewed spot in
 * place, and lets the user pan the time grid by dragging. The scroll handlers share _verticalIndex
 * so that the scroll events raised by each ScrollIntoView stop once all three agree. The slider,
 * mouse wheel, zoom images and resizing all end up in SetTimelineGridWidth. When the photo region
 * selector becomes visible, it is sized from the camera view model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.View.Playback
{
    /// <summary>
    /// Interaction logic for SmartSearchModalView.xaml
    /// </summary>
    public partial class SmartSearchModalView
    {
        /// <summary>
        /// Drag state: set on left-button down and cleared on button up or mouse leave; _startPoint
        /// is window-relative, and _horizontalOffset is the scroll offset when the drag began.
        /// </summary>
        private bool _isDraggingOnTimegrid;
        private Point _startPoint;
        private double _horizontalOffset;


        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index { get; set; }

        /// <summary>Initializes a new instance of the <see cref="SmartSearchModalView" /> class.</summary>
        public SmartSearchModalView()
        {
            InitializeComponent();

            // handledEventsToo is true, so these handlers still run when elements inside the grid
            // mark the mouse events handled.
            TimeGrid.AddHandler(MouseLeaveEvent, new MouseEventHandler(TimeGrid_MouseLeave), true);
            TimeGrid.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(TimeGrid_MouseUp), true);
            TimeGrid.AddHandler(PreviewMouseMoveEvent, new MouseEventHandler(TimeGrid_MouseMove), true);
            TimeGrid.AddHandler(PreviewMouseDownEvent, new MouseButtonEventHandler(TimeGrid_MouseDown), true);
        }

        /// <summary>
        /// Last top row index synced across both lists and the scrollbar; the early return on a
        /// match stops the two lists from re-triggering each other endlessly.
        /// </summary>
        private int _verticalIndex;
        private void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Synchronize scrolling via setting the scrollbars offset.
            if (_verticalIndex == (int)e.VerticalOffset)
                return;
            _verticalIndex = (int)e.VerticalOffset;
            ListviewScrollbar.Value = _verticalIndex;
            var sbitem = _verticalIndex;
            // The vertical offset and viewport height are used as item counts. When scrolling
            // down, the last visible row is targeted so the other list actually moves down: offset
            // 10 with viewport height 5 targets item 14.
            if (e.VerticalChange > 0)
            {
                sbitem = _verticalIndex + (int)e.ViewportHeight - 1;
            }

            if (sender == ChannelNamesListView)
            {
                TimelineListView.ScrollIntoView(TimelineListView.Items[sbitem]);
            }
            else
            {
                ChannelNamesListView.ScrollIntoView(ChannelNamesListView.Items[sbitem]);
            }
        }

        private void ListviewScrollbar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if ((int)e.NewValue != _verticalIndex && TimelineListView.Items.Count > 0)
            {
                // Clamps to the last item: a value of 25 with 20 items gives index 19.
                _verticalIndex = e.NewValue < TimelineListView.Items.Count ? (int)e.NewValue : TimelineListView.Items.Count - 1;
                TimelineListView.ScrollIntoView(TimelineListView.Items[_verticalIndex]);
                ChannelNamesListView.ScrollIntoView(ChannelNamesListView.Items[_verticalIndex]);
            }

        }

        private void Slider_Scale_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetTimelineGridWidth(false);
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetTimelineGridWidth(true);
        }

        /// <summary>
        /// Sets the width of the timeline grid.
        /// </summary>
        /// <param name="sizeChanged">if set to <c>true</c> [size changed].</param>
        private void SetTimelineGridWidth(bool sizeChanged)
        {
            var relativeX = 0d;

            // A slider change anchors the zoom on the viewport centre; a resize anchors it on the
            // left edge.
            if (!sizeChanged && !double.IsNaN(TimelineScrollViewer.ViewportWidth))
                relativeX = TimelineScrollViewer.ViewportWidth / 2;

            // Fraction of the old grid width sitting under the anchor; 0 when the grid has no
            // width yet.
            var relativePos = double.IsNaN(TimelineGrid.Width) || TimelineGrid.Width == 0 ? 0 : ((TimelineScrollViewer.HorizontalOffset + relativeX) / TimelineGrid.Width);

            // Slider 0 gives the viewer width and slider 25 gives nine times it: with ActualWidth
            // 800 and slider 25, the width is 800 * 9 = 7200.
            TimelineGrid.Width = TimelineScrollViewer.ActualWidth * (1 + (((SliderScale.Value * 8) / 25)));

            // Puts the same fraction back under the anchor. With old width 1600, offset 400 and
            // relativeX 300, relativePos is 0.4375; at a new width of 3200 the offset becomes
            // 0.4375 * 3200 - 300 = 1100.
            var newHorzOffset = (relativePos * (TimelineGrid.Width)) - relativeX;

            TimelineScrollViewer.ScrollToHorizontalOffset(newHorzOffset);
        }

        private void TimelineListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                var relativeX = Mouse.GetPosition(TimelineScrollViewer).X;
                // Measured before the slider changes; changing the slider raises ValueChanged,
                // which resizes the grid, and the offset below then replaces the centre-anchored
                // one so zoom follows the mouse.
                var relativePos = ((TimelineScrollViewer.HorizontalOffset + relativeX) / TimelineGrid.Width);

                if (e.Delta > 0)
                {
                    SliderScale.Value += 3;
                }
                else
                {
                    SliderScale.Value -= 3;
                }

                var newHorzOffset = (relativePos * (TimelineGrid.Width)) - relativeX;

                TimelineScrollViewer.ScrollToHorizontalOffset(newHorzOffset);
                // Marking the event handled keeps Ctrl+wheel from also scrolling the list
                // vertically.
                e.Handled = true;
            }
        }

        private void ChannelNamesListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ChannelNamesListView.ScrollIntoView(ChannelNamesListView.SelectedItem);
        }

        private void TimeGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Capture sends later move and up events to the grid while the button is held.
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
            var currentPoint = e.GetPosition(null);
            // Start minus current, so dragging left scrolls right: a start X of 500 and a current
            // X of 420 add 80 to the offset.
            var delta = _startPoint - currentPoint;

            // Ignores moves under the system drag distance, so a plain click does not shift the
            // view.
            if (_isDraggingOnTimegrid && e.LeftButton == MouseButtonState.Pressed && Math.Abs(delta.X) > SystemParameters.MinimumHorizontalDragDistance)
            {
                TimelineScrollViewer.ScrollToHorizontalOffset(_horizontalOffset + delta.X);
            }
        }

        private void Image_ZoomMinus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Steps by 5 and clamps to the slider range; the wheel steps by 3.
            SliderScale.Value = Math.Max(SliderScale.Value - 5, SliderScale.Minimum);
        }

        private void Image_ZoomPlus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SliderScale.Value = Math.Min(SliderScale.Value + 5, SliderScale.Maximum);
        }

        private void SetButtonTooltip(object btn, string text)
        {
            // The tooltip is bound to the key text through the localization converter resource.
            var b = new Binding
            {
                Source = text,
                Converter = (IValueConverter)Resources["LocalizationToValue"],
            };
            ((Button)btn).SetBinding(ToolTipProperty, b);
        }

        private void BeginPlayback_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Picks the pause or play tooltip key from whether the hovered image's source contains
            // "icon_pause".
            var isPaused = ((Image)e.OriginalSource).Source.ToString().Contains("icon_pause");
            SetButtonTooltip(((Image)sender).Parent, isPaused ? "PausePlayback" : "BeginPlayback");
        }

        private void PhotoRegionSelector_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the selector becomes visible and the camera view has a data context;
            // it copies the camera image size to the selector, then refreshes its view model.
            if ((bool)e.NewValue && (cameraDisplayView.DataContext != null))
            {
                var camera = cameraDisplayView.DataContext as ICameraSmartSearchViewModel;
                var viewModel = photoRegionSelector.DataContext as IRegionSelectorViewModel;
                photoRegionSelector.Height = camera.ImageHeight;
                photoRegionSelector.Width = camera.ImageWidth;
                viewModel.RefreshComponent();
            }
        }

    }

}
