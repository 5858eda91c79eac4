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
