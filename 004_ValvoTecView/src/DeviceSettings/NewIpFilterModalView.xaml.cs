using ValvoTec.View.Styles;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    ///     Interaction logic for NewIpFilterModalView.xaml
    /// </summary>
    public partial class NewIpFilterModalView : BaseWindow
    {
        /// <summary>
        /// Has no code-behind logic beyond loading the XAML.
        /// </summary>
        public NewIpFilterModalView()
        {
            InitializeComponent();
        }
    }
}
