using System.Windows;

namespace ValvoTec.View
{
    /// <summary>
    /// The main window: its tabs, the home page under their headers while selected, and the commands of its view
    /// model.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
