/*
 * Code-behind for a map tab with a zoomable map image, draggable map items and clicks that run
 * commands bound to buttons. When the image or zoom box changes, it widens the zoom limits and
 * fits the image, then the next completed zoom animation bases the zoom slider on the fitted
 * scale. In edit mode a left press on an item records its offsets and makes panning need Ctrl, and
 * a mouse move then starts a drag-and-drop. During that drag, DragOver moves the item,
 * GiveFeedback puts it back when the drop is refused, and Drop sends the position and the dropped
 * item to commands. Releasing the button instead selects the item, and in view mode clicks show a
 * camera or open an area.
 */
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Xceed.Wpf.Toolkit.Core.Input;

namespace ValvoTec.View.Maps
{
    public partial class MapDisplayView : UserControl, Core.ITabView
    {
        /// <summary>
        /// Set by a left press in edit mode and cleared when the drag ends or the button is released; a mouse move only starts a drag
        /// while it is true and the left button is held.
        /// </summary>
        private bool _isDragging;
        /// <summary>
        /// Item being dragged; it is set only while DoDragDrop runs, and DragOver, GiveFeedback and
        /// Drop move or read it.
        /// </summary>
        private StackPanel _draggingPanel;
        /// <summary>
        /// Press position in map image coordinates, used to put the item back when a drop is
        /// refused.
        /// </summary>
        private Point _startPosition;
        private Point _currentPosition;
        /// <summary>
        /// Press offset inside the item, subtracted (scaled down) so the item does not jump under
        /// the cursor.
        /// </summary>
        private Point _correctionPosition;
        /// <summary>
        /// Set when the image or zoom box changes, so only the next completed zoom animation, not
        /// every zoom, rebases the slider.
        /// </summary>
        private bool _zoomboxUpdated;

        public string Icon { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }

        private NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();

        #region ctor

        public MapDisplayView()
        {
            InitializeComponent();

            Icon = "../Images/icon-map.png";
            Title = "MapWindowTitle";
        }

        #endregion ctor

        #region Event Implimentions

        /// <summary>
        /// The zoom box's fit animation has ended here, so the scale read in UpdateSlider is the
        /// fitted one.
        /// </summary>
        private void ZoomBox_AnimationCompleted(object sender, RoutedEventArgs e)
        {
            if (_zoomboxUpdated)
            {
                UpdateSlider();
                _zoomboxUpdated = false;
            }
        }

        private void MapImage_Updated(object sender, RoutedEventArgs e)
        {
            _zoomboxUpdated = true;
            UpdateZoomBox();
        }

        private void ZoomBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _zoomboxUpdated = true;
            UpdateZoomBox();
        }

        /// <summary>
        /// Opens the limits to 1% and 100x of the current scale so FitToBounds is not clamped by
        /// older limits; for example, scale 0.5 gives limits of 0.005 to 50.
        /// </summary>
        private void UpdateZoomBox()
        {
            double currentScale = ZoomBox.Scale;
            ZoomBox.MinScale = currentScale * 0.01;
            ZoomBox.MaxScale = currentScale * 100;
            ZoomBox.FitToBounds();
        }

        /// <summary>
        /// Pins the lowest zoom to the fitted scale and allows up to 10x; for example, fitted scale
        /// 0.5 gives a slider from 0.5 to 5 that snaps in steps of 0.5.
        /// </summary>
        private void UpdateSlider()
        {
            double newScale = ZoomBox.Scale;
            double newScaleMax = (newScale * 10);
            ZoomBox.MinScale = newScale;
            ZoomBox.MaxScale = newScaleMax;
            ZoomSlider.TickFrequency = newScale;
            ZoomSlider.TickPlacement = TickPlacement.BottomRight;
            ZoomSlider.IsSnapToTickEnabled = true;
            ZoomSlider.Minimum = newScale;
            ZoomSlider.Maximum = newScaleMax;
        }

        private void RelativeGrid_Drop(object sender, DragEventArgs e)
        {
            // While an item is being dragged, its last margin set by DragOver is used; for a drop
            // from outside the view, the cursor position over the image is used.
            var targetPosition = _draggingPanel != null ? new Point(_draggingPanel.Margin.Left, _draggingPanel.Margin.Top) : e.GetPosition(MapImage);
            // The position command runs before the add command.
            UpdatePointButton.Command.Execute(targetPosition);
            // The tree drags a channel in its wrapper; the map takes the channel.
            var dropped = e.Data.GetData("device");
            AddDeviceButton.Command.Execute(dropped is ChannelWrapper wrapper ? wrapper.Content : dropped);
            _draggingPanel = null;

            // Drag state is reset here too, so panning no longer needs Ctrl.
            if (EditModeButton.IsChecked == true)
            {
                _isDragging = false;
                ZoomBox.DragModifiers = new KeyModifierCollection() { KeyModifier.None };
            }
        }

        private void RelativeGrid_DragOver(object sender, DragEventArgs e)
        {
            // Only data stored under the "device" key, as Image_MouseMove and the tree create it,
            // may be dropped.
            if (!e.Data.GetDataPresent("device"))
            {
                e.Effects = DragDropEffects.None;
            }
            else if (_isDragging && _draggingPanel != null)
            {
                Point transformedPosition = e.GetPosition(MapImage);
                Point panelPosition = e.GetPosition(_draggingPanel);

                // A cursor outside the image bounds refuses the drop, which makes GiveFeedback put
                // the item back.
                if (transformedPosition.X < 0 || transformedPosition.X > MapImage.Width || transformedPosition.Y < 0 || transformedPosition.Y > MapImage.Height)
                {
                    e.Effects = DragDropEffects.None;
                }
                else
                {
                    var margin = _draggingPanel.Margin;
                    // The press offset is divided by twice the zoom relative to the fitted scale;
                    // for example, an offset of (40,20) at Scale equal to MinScale subtracts
                    // (20,10), and at double that Scale it subtracts (10,5).
                    margin.Left = transformedPosition.X - _correctionPosition.X / (2 * ZoomBox.Scale / ZoomBox.MinScale);
                    margin.Top = transformedPosition.Y - _correctionPosition.Y / (2 * ZoomBox.Scale / ZoomBox.MinScale);
                    _draggingPanel.Margin = margin;
                }
            }

            e.Handled = true;
        }

        private void RelativeGrid_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // A refused drop puts the item back at its press position, using the same offset rule
            // as DragOver.
            if (e.Effects == DragDropEffects.None)
            {
                e.UseDefaultCursors = true;
                if (_draggingPanel != null)
                {
                    var margin = _draggingPanel.Margin;
                    margin.Left = _startPosition.X - _correctionPosition.X / (2 * ZoomBox.Scale / ZoomBox.MinScale);
                    margin.Top = _startPosition.Y - _correctionPosition.Y / (2 * ZoomBox.Scale / ZoomBox.MinScale);
                    _draggingPanel.Margin = margin;
                }
            }
            else
            {
                e.UseDefaultCursors = false;
                // Relies on a Cursor resource keyed "GrabbingCursor" being reachable from this
                // view.
                Mouse.SetCursor(FindResource("GrabbingCursor") as Cursor);
            }

            e.Handled = true;
        }

        private void CameraImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ViewModeButton.IsChecked == true && e.ChangedButton == MouseButton.Left)
            {
                ShowCameraButton.Command.Execute((((sender as FrameworkElement).DataContext) as CheckItem<MapChannel>).Content);
            }
        }

        private void AreaImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // In view mode a single left click opens the area; in any other mode a double click is
            // needed.
            if (e.ChangedButton == MouseButton.Left && (ViewModeButton.IsChecked == true || e.ClickCount == 2))
            {
                OpenAreaButton.Command.Execute((((sender as FrameworkElement).DataContext) as CheckItem<Map>).Content);
            }
        }

        private void Image_MouseMove(object sender, MouseEventArgs e)
        {
            _currentPosition = e.GetPosition(MapImage);
            // A drag starts only after a left press in edit mode has set _isDragging and while the
            // button is still held.
            if (EditModeButton.IsChecked == true && _isDragging && e.LeftButton == MouseButtonState.Pressed)
            {
                _draggingPanel = sender as StackPanel;

                DataObject data;
                // The item is a map channel when its DataContext is a CheckItem<MapChannel>;
                // otherwise it is taken to be a CheckItem<Map>.
                if (((sender as FrameworkElement).DataContext) as CheckItem<MapChannel> != null)
                    data = new DataObject("device", (((sender as FrameworkElement).DataContext) as CheckItem<MapChannel>).Content);
                else
                    data = new DataObject("device", (((sender as FrameworkElement).DataContext) as CheckItem<Map>).Content);

                try
                {
                    // DoDragDrop blocks until the drop ends, so DragOver, GiveFeedback and Drop
                    // run before the finally block.
                    DragDrop.DoDragDrop(_draggingPanel, data, DragDropEffects.Move);
                }
                catch (Exception error)
                {
                    _logger.Error(error, "DragAndDrop Error on camera display.");
                }
                finally
                {
                    // Whether the drop succeeded, failed or was cancelled, drag state is cleared
                    // and panning is restored to work without a modifier.
                    _draggingPanel = null;
                    _isDragging = false;
                    ZoomBox.DragModifiers = new KeyModifierCollection() { KeyModifier.None };
                }
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (EditModeButton.IsChecked == true)
            {
                _correctionPosition = e.GetPosition(sender as StackPanel);
                _startPosition = e.GetPosition(MapImage);
                _isDragging = true;
                // Requiring Ctrl for panning lets a plain left drag move the item instead of the
                // map.
                ZoomBox.DragModifiers = new KeyModifierCollection() { KeyModifier.Ctrl };
            }
        }

        private void CameraImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (EditModeButton.IsChecked == true)
            {
                _isDragging = false;
                ZoomBox.DragModifiers = new KeyModifierCollection() { KeyModifier.None };
                // A release without a drag selects the channel instead of moving it.
                SelectMapChannelButton.Command.Execute(((sender as FrameworkElement).DataContext) as CheckItem<MapChannel>);
            }
        }

        private void AreaImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (EditModeButton.IsChecked == true)
            {
                _isDragging = false;
                ZoomBox.DragModifiers = new KeyModifierCollection() { KeyModifier.None };
                SelectAreaButton.Command.Execute(((sender as FrameworkElement).DataContext) as CheckItem<Map>);
            }
        }

        private void Toolbar_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // When toolbar items overflow, the option panel switches to a vertical layout.
            if ((sender as ToolBar).HasOverflowItems)
                OptionPanel.Orientation = System.Windows.Controls.Orientation.Vertical;
            else
                OptionPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
        }

        private void AddAreaButton_Click(object sender, RoutedEventArgs e)
        {
            // A new area is placed at the centre of the image as it is currently laid out.
            UpdatePointButton.Command.Execute(new Point(MapImage.ActualWidth / 2, MapImage.ActualHeight / 2));
        }

        private void ZoomBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Relies on the viewfinder being a Border whose Grid child holds an element named
            // ViewFinderDisplay.
            var viewfinderDisplay = ZoomBox.ViewFinder as System.Windows.Controls.Border;
            var child = viewfinderDisplay.Child as System.Windows.Controls.Grid;
            var displayInvisible = child.FindName("ViewFinderDisplay") as Xceed.Wpf.Toolkit.Zoombox.ZoomboxViewFinderDisplay;

            displayInvisible.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(92, 101, 118));
        }

        private void RotationControl_AngleChanged(object sender, EventArgs e)
        {
            var ctrl = sender as FrameworkElement;
            // Each angle change saves the item bound to the rotated control.
            SaveMapChannelButton.Command.Execute(ctrl.DataContext);
        }

        private void mapDisplayView_KeyDown(object sender, KeyEventArgs e)
        {
            // An indeterminate edit button ignores the key.
            if (EditModeButton.IsChecked.HasValue)
                if (EditModeButton.IsChecked.Value && e.Key == Key.Delete)
                    if (DeleteSelectedButton.Command != null)
                        (DeleteSelectedButton).Command.Execute(null);
        }

        private void mapDisplayView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Taking focus on any press lets this view receive the Delete key in KeyDown.
            this.Focus();
        }

        #endregion Event Implimentions
    }
}
