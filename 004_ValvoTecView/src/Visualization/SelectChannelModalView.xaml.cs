using ValvoTec.View.Styles;

namespace ValvoTec.View.Visualization
{
    /// <summary>
    /// Channels picked in the device tree (ISelectChannelModalViewModel).
    /// </summary>
    public partial class SelectChannelModalView : BaseWindow
    {
        public SelectChannelModalView()
        {
            InitializeComponent();
        }
    }
}
