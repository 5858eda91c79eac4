using ValvoTec.View.Styles;

namespace ValvoTec.View.Notices
{
    /// <summary>
    /// Splash window shown while the client starts.
    /// </summary>
    public partial class SplashScreenView : BaseWindow
    {
        public SplashScreenView()
        {
            InitializeComponent();
        }
    }
}
