using ValvoTec.View.Styles;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    /// A channel's encoder modal (004 had no view: the plainest one).
    /// </summary>
    public partial class EncoderModalView : BaseWindow
    {
        public EncoderModalView()
        {
            InitializeComponent();
        }
    }
}
