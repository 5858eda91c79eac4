using ValvoTec.View.Styles;

namespace ValvoTec.View.Visualization
{
    /// <summary>
    /// A device's alarm outputs (004 had no view: the plainest one).
    /// </summary>
    public partial class AlarmOutputListView : BaseWindow
    {
        public AlarmOutputListView()
        {
            InitializeComponent();
        }
    }
}
