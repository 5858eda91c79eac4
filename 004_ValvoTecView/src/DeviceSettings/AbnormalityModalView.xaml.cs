using System.Windows.Controls;
using ValvoTec.View.Styles;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    /// What the device does on an abnormal event (004 had no view: the plainest one).
    /// </summary>
    public partial class AbnormalityModalView : BaseWindow
    {
        public AbnormalityModalView()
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
