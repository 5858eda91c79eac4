using ValvoTec.View.Styles;

namespace ValvoTec.View.Notices
{
    /// <summary>
    /// Software update modal: the newer version and where to get it.
    /// </summary>
    public partial class SoftwareUpdateView : BaseWindow
    {
        public SoftwareUpdateView()
        {
            InitializeComponent();
        }
    }
}
