/*
 * Code-behind for a modal window with a horizontal timeline that can be zoomed and dragged. The
 * zoom level is a slider value, changed directly, by Ctrl+wheel or by the plus and minus images.
 * Each change recomputes the grid width from the scroll viewer's width and rescrolls so the same
 * point stays in view. Dragging relies on three fields that mouse down sets and mouse move reads,
 * and that mouse up or leave ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValvoTec.View.Controls;
using ValvoTec.View.Controls.Timeline;
using ValvoTec.View.Styles;

namespace ValvoTec.View.Playback
{
    /// <summary>
    /// Interaction logic for DownloadRecordFileModalView.xaml
    /// </summary>
    /// 
    public partial class DownloadRecordFileModalView : BaseWindow
    {
        /// <summary>
        /// Set by mouse down and cleared by mouse up or leave; mouse move scrolls only while it is
        /// true.
        /// </summary>
        private Boolean _isDraggingOnTimegrid = false;
        private Point _startPoint;
        private double _horizontalOffset;

        public DownloadRecordFileModalView()
        {
            InitializeComponent();
            // Passing true makes these handlers run even when a child of the grid has already
            // marked the event handled.
            TimeGrid.AddHandler(MouseLeaveEvent, new MouseEventHandler(TimeGrid_MouseLeave), true);
            TimeGrid.AddHandler(PreviewMouseLeftButtonUpEvent, new MouseButtonEventHandler(TimeGrid_MouseUp), true);
            TimeGrid.AddHandler(PreviewMouseMoveEvent, new MouseEventHandler(TimeGrid_MouseMove), true);
            TimeGrid.AddHandler(PreviewMouseDownEvent, new MouseButtonEventHandler(TimeGrid_MouseDown), true);
        }

        private void Slider_Scale_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            SetTimelineGridWidth();
        }

        private void SetTimelineGridWidth()
        {
            double centerOffset = double.IsNaN(TimelineScrollViewer.ViewportWidth) ? 0 : TimelineScrollViewer.ViewportWidth / 2;
            // Fraction of the grid width at the viewport centre, taken before the width changes; a
            // NaN or zero width gives 0, so the first call never divides by zero.
            double centerOfViewport = double.IsNaN(timelineGrid.Width) || timelineGrid.Width == 0 ? 0 : (TimelineScrollViewer.HorizontalOffset + centerOffset) / timelineGrid.Width;

            // Slider value 0 gives exactly the viewport width and 25 gives 9 times it (1 + 25 * 8
            // / 25).
            timelineGrid.Width = TimelineScrollViewer.ActualWidth * (1 + Slider_Scale.Value * 8.0 / 25.0);

            // Example: viewport 400, offset 600, old width 2000 gives a fraction of (600 + 200) /
            // 2000 = 0.4; at a new width of 4000 the offset becomes 0.4 * 4000 - 200 = 1400, so
            // the centre stays put.
            double newOffset = centerOfViewport * timelineGrid.Width - centerOffset;
            TimelineScrollViewer.ScrollToHorizontalOffset(newOffset);
        }

        private void BaseModalWindow_Loaded(object sender, RoutedEventArgs e)
        {
            SetTimelineGridWidth();
        }

        private void TimeGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Capturing the mouse keeps move and up events coming to the grid when the pointer
                // leaves it mid-drag.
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
            // Start minus current, so dragging left raises the offset and the content follows the
            // cursor; moves within the system drag threshold are ignored, so a click does not
            // scroll.
            if (_isDraggingOnTimegrid && e.LeftButton == MouseButtonState.Pressed && Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance)
            {
                TimelineScrollViewer.ScrollToHorizontalOffset(_horizontalOffset + diff.X);
            }
        }

        private void TimelineListView_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Ctrl+wheel anchors the zoom at the mouse X rather than the viewport centre. The
                // slider change resizes the grid synchronously, so the width read below is already
                // the new one and this offset replaces the centred one.
                double centerOffset = Mouse.GetPosition(TimelineScrollViewer).X;
                double centerOfViewport = (TimelineScrollViewer.HorizontalOffset + centerOffset) / timelineGrid.Width;

                if (e.Delta > 0)
                    Slider_Scale.Value += 3;
                else
                    Slider_Scale.Value -= 3;

                double newOffset = centerOfViewport * timelineGrid.Width - centerOffset;
                TimelineScrollViewer.ScrollToHorizontalOffset(newOffset);
                // Marking the wheel event handled stops the list from also scrolling vertically.
                e.Handled = true;
            }
        }

        private void Image_ZoomMinus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Steps of 5, clamped to the slider's range.
            Slider_Scale.Value = Math.Max(Slider_Scale.Value - 5, Slider_Scale.Minimum);
        }

        private void Image_ZoomPlus_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Slider_Scale.Value = Math.Min(Slider_Scale.Value + 5, Slider_Scale.Maximum);
        }
    }
}
