using ValvoTec.View.Styles;

namespace ValvoTec.View.Cloud
{
    /// <summary>
    /// Recovery of the cloud account's password.
    /// </summary>
    public partial class CloudRecoverPasswordView : BaseWindow
    {
        public CloudRecoverPasswordView()
        {
            InitializeComponent();
        }
    }
}
