using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ValvoTec.ViewModel.Visualization;

namespace ValvoTec.View.Visualization
{
    /// <summary>
    /// The picture area of one camera, named by its device and channel; its DataContext is the camera's view model.
    /// </summary>
    public partial class CameraDisplayView : UserControl
    {
        public CameraDisplayView()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) => StreamHost_Loaded(sender, null);
            streamPanel.MouseDown += StreamPanel_MouseDown;
        }

        /// <summary>
        /// The panel is a window of its own, whose clicks WPF never sees: a press on it is passed on
        /// as the cell's (which selects the cell), and a right press opens the cell's menu.
        /// </summary>
        private void StreamPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            var right = e.Button == System.Windows.Forms.MouseButtons.Right;
            RaiseEvent(new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, right ? MouseButton.Right : MouseButton.Left) { RoutedEvent = Mouse.PreviewMouseDownEvent });
            DependencyObject node = this;
            while (right && node != null && (node as FrameworkElement)?.ContextMenu == null)
                node = VisualTreeHelper.GetParent(node);
            if (right && node is FrameworkElement cell)
            {
                cell.ContextMenu.PlacementTarget = cell;
                cell.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// The live stream is drawn on the panel's window: its handle goes to the camera's view model.
        /// </summary>
        private void StreamHost_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is CameraBaseViewModel camera && IsLoaded)
                camera.Handle = streamPanel.Handle;
        }
    }
}
