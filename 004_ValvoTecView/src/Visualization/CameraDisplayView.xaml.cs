using System.Windows;
using System.Windows.Controls;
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
