using System.Windows.Controls;
using ValvoTec.View.Styles;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    /// A channel's encoder modal (004 had no view: the plainest one).
    /// </summary>
    public partial class EncoderModalView : BaseWindow
    {
        public EncoderModalView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The preview is drawn on the panel's window: its handle goes to the view model.
        /// </summary>
        private void PreviewHost_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            (DataContext as ValvoTec.Core.ViewModel.IEncoderModalViewModel)?.HandleReadyCommand.Execute(previewPanel.Handle);
        }

        private System.Windows.Point _grab;

        /// <summary>
        /// A click on an overlay picks it (a masking through SelectMasking, for "-") and starts its drag.
        /// </summary>
        private void Overlay_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var rectangle = (System.Windows.FrameworkElement)sender;
            if (int.TryParse(rectangle.Tag as string, out var index))
                (DataContext as ValvoTec.Core.ViewModel.IEncoderModalViewModel)?.SelectMasking.Execute(index);
            _grab = e.GetPosition(rectangle);
            rectangle.CaptureMouse();
        }

        /// <summary>
        /// The drag hands the overlay's new corner, in the main stream's pixels, to its command.
        /// </summary>
        private void Overlay_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var rectangle = (System.Windows.FrameworkElement)sender;
            if (!rectangle.IsMouseCaptured || !(DataContext is ValvoTec.Core.ViewModel.IEncoderModalViewModel viewModel))
                return;
            var at = e.GetPosition(overlay);
            var command = rectangle.Tag as string == "Time" ? viewModel.SetTimeRectanglePosition
                : rectangle.Tag as string == "Name" ? viewModel.SetNameRectanglePosition : viewModel.SetMaskingRectanglePosition;
            command.Execute(new System.Windows.Point(at.X - _grab.X, at.Y - _grab.Y));
        }

        private void Overlay_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ((System.Windows.FrameworkElement)sender).ReleaseMouseCapture();
        }

        /// <summary>
        /// The hidden button's command reads the tab now selected.
        /// </summary>
        private void Tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source is TabControl)
                TabControlButton.Command?.Execute(null);
        }
    }
}
