using ValvoTec.View.Styles;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    /// A device's users and groups (004 had no view: the plainest one).
    /// </summary>
    public partial class DeviceAccountSettingsView : BaseWindow
    {
        public DeviceAccountSettingsView()
        {
            InitializeComponent();
        }
    }
}
