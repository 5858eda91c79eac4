using ValvoTec.View.Styles;

namespace ValvoTec.View.Broadcast
{
    /// <summary>
    /// New or edited broadcast: its channel, then its server.
    /// </summary>
    public partial class NewBroadcastModalView : BaseWindow
    {
        public NewBroadcastModalView()
        {
            InitializeComponent();
        }
    }
}
