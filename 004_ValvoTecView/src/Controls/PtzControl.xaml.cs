using System.Windows.Controls;

namespace ValvoTec.View.Controls
{
    /// <summary>
    /// The PTZ controls of a channel; its DataContext is an IPtzControlViewModel.
    /// </summary>
    public partial class PtzControl : UserControl
    {
        public PtzControl()
        {
            InitializeComponent();
        }
    }
}
