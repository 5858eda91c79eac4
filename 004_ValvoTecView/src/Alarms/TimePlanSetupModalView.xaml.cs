using ValvoTec.View.Styles;

namespace ValvoTec.View.Alarms
{
    /// <summary>
    /// The time plan of an alarm's days (ITimePlanSetupModalViewModel).
    /// </summary>
    public partial class TimePlanSetupModalView : BaseWindow
    {
        public TimePlanSetupModalView()
        {
            InitializeComponent();
        }
    }
}
