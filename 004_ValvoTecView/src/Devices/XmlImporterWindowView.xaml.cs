using ValvoTec.View.Styles;

namespace ValvoTec.View.Devices
{
    /// <summary>
    /// 004 has no view for this modal: the plainest one over its view model.
    /// </summary>
    public partial class XmlImporterWindowView : BaseWindow
    {
        public XmlImporterWindowView()
        {
            InitializeComponent();
        }
    }
}
