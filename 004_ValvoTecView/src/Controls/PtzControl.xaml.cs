using System.Windows.Controls;
using System.Windows.Input;
using ValvoTec.Core.ViewModel;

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

        /// <summary>
        /// A move or zoom button pressed starts its command; letting it go stops it.
        /// </summary>
        private void Arrows_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
            => (DataContext as IPtzControlViewModel)?.IsNotArrowButtonPressedCommand.Execute(null);
    }
}
