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
    }
}
