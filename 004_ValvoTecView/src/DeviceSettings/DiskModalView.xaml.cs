using System.Windows.Controls;
using ValvoTec.View.Styles;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    ///  (004 had no view: the plainest one).
    /// </summary>
    public partial class DiskModalView : BaseWindow
    {
        public DiskModalView()
        {
            InitializeComponent();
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
