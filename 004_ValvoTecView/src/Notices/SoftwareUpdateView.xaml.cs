using System.Windows;
using ValvoTec.Core.ViewModel;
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

        /// <summary>
        /// The release's link opens in the browser.
        /// </summary>
        private void OnLinkClick(object sender, RoutedEventArgs e)
        {
            ViewManager.Instance.OpenLink(((ISoftwareUpdateViewModel)DataContext).UpdateLink);
        }
    }
}
