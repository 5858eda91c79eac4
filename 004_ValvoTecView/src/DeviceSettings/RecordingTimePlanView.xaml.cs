using ValvoTec.View.Styles;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    ///  (004 had no view: the plainest one).
    /// </summary>
    public partial class RecordingTimePlanView : BaseWindow
    {
        public RecordingTimePlanView()
        {
            InitializeComponent();
        }
    }
}
