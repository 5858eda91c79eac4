using ValvoTec.View.Styles;

namespace ValvoTec.View.Visualization
{
    /// <summary>
    /// A snapshot with its type and observations (ISnapshotViewModel).
    /// </summary>
    public partial class SnapshotView : BaseWindow
    {
        public SnapshotView()
        {
            InitializeComponent();
        }
    }
}
