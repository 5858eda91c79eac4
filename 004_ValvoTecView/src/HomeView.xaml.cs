using System.Windows.Controls;

namespace ValvoTec.View
{
    /// <summary>
    /// The home page: a button for each screen the home's view model opens.
    /// </summary>
    public partial class HomeView : UserControl
    {
        public HomeView()
        {
            InitializeComponent();
        }
    }
}
