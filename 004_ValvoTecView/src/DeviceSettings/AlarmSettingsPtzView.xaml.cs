using ValvoTec.View.Styles;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    /// The PTZ actions of an alarm (004 had no view: the plainest one).
    /// </summary>
    public partial class AlarmSettingsPtzView : BaseWindow
    {
        public AlarmSettingsPtzView()
        {
            InitializeComponent();
        }
    }
}
