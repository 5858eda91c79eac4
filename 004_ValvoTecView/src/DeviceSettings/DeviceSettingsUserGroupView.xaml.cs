using ValvoTec.View.Styles;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    /// A device user group modal (004 had no view: the plainest one).
    /// </summary>
    public partial class DeviceSettingsUserGroupView : BaseWindow
    {
        public DeviceSettingsUserGroupView()
        {
            InitializeComponent();
        }
    }
}
