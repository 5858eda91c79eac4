using System.Windows;
using ValvoTec.Core.Wrappers;
using ValvoTec.View.Styles;

namespace ValvoTec.View.Notices
{
    /// <summary>
    /// Survey modal: the current survey and its link.
    /// </summary>
    public partial class SurveyModalView : BaseWindow
    {
        public SurveyModalView()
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
