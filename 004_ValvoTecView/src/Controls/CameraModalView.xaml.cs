/*
 * Code-behind for a BaseWindow subclass whose constructor only loads the content defined in its
 * XAML.
 */
using System.Windows;
using ValvoTec.View.Styles;

namespace ValvoTec.View.Controls
{
    /// <summary>
    /// Interaction logic for CameraModalView.xaml
    /// </summary>
    public partial class CameraModalView : BaseWindow
    {
        public CameraModalView()
        {
            this.InitializeComponent();
        }
    }
}
