using ValvoTec.View.Styles;

namespace ValvoTec.View.Cloud
{
    /// <summary>
    /// Change of the cloud account's password.
    /// </summary>
    public partial class CloudModifyPasswordView : BaseWindow
    {
        public CloudModifyPasswordView()
        {
            InitializeComponent();
        }
    }
}
