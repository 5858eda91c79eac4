using System.Windows.Controls;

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
        }
    }
}
