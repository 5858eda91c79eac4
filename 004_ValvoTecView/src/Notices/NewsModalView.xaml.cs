using System.Windows;
using ValvoTec.Core.Wrappers;
using ValvoTec.View.Styles;

namespace ValvoTec.View.Notices
{
    /// <summary>
    /// News modal: one tab for each item of the news feed.
    /// </summary>
    public partial class NewsModalView : BaseWindow
    {
        public NewsModalView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The link opens through the item's own action.
        /// </summary>
        private void OnLinkClick(object sender, RoutedEventArgs e)
        {
            ((CustomTabItem)((FrameworkContentElement)sender).DataContext).LinkAction?.Invoke();
        }
    }
}
