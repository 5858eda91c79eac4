/*
 * The licence plate tab: the constructor sets its icon path and title text key, and its
 * DataContext is also reachable through ITabView.
 */
using System.Windows.Controls;
using ValvoTec.Core;

namespace ValvoTec.View.LicensePlate
{
    /// <summary>
    /// The licence plate tab (ILicensePlateViewModel); Title is a text key.
    /// </summary>
    public partial class LicensePlateView : UserControl, ITabView
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }

        public LicensePlateView()
        {
            InitializeComponent();
            Icon = "../Images/icon-lpr.png";
            Title = "LicensePlateWindowTitle";
        }

        /// <summary>
        /// Explicit ITabView member forwarding to the control's own DataContext, so a value set
        /// through the interface reaches the XAML bindings.
        /// </summary>
        object ITabView.DataContext { get => DataContext; set => DataContext = value; }
    }
}
