/*
 * A tab view for the account screen that loads its XAML and sets the icon path and the title
 * string shown for the tab; Index stays 0 unless set.
 */
using ValvoTec.Core;
using System.Windows.Controls;

namespace ValvoTec.View.Users
{
    /// <summary>
    /// Interaction logic for AccountView.xaml
    /// </summary>
    public partial class AccountView : UserControl, ITabView
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }
        
        public AccountView()
        {
            InitializeComponent();
            Icon = "../Images/icon-account.png";
            Title = "AccountWindowTitle";
        }
    }
}
