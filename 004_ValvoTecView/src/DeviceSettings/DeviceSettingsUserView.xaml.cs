using ValvoTec.View.Styles;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    /// A device user modal (004 had no view: the plainest one).
    /// </summary>
    public partial class DeviceSettingsUserView : BaseWindow
    {
        public DeviceSettingsUserView()
        {
            InitializeComponent();
        }
    }
}
