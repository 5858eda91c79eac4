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
    }
}
