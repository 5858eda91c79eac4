using ValvoTec.View.Styles;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    /// The device's alarm settings modal (004 had no view: the plainest one).
    /// </summary>
    public partial class AlarmSettingsView : BaseWindow
    {
        public AlarmSettingsView()
        {
            InitializeComponent();
        }
    }
}
