using ValvoTec.ViewModel;
using ValvoTec.View.Styles;
using System.Windows;
using System.Windows.Controls;

namespace ValvoTec.View.Authentication
{
    
    public partial class ConfirmPasswordWindow : BaseWindow
    {
        /// <summary>
        /// All behaviour comes from the XAML bindings and the data context; the password box, which the
        /// confirm button hands to its command, takes the keyboard when the window opens.
        /// </summary>
        public ConfirmPasswordWindow()
        {
            InitializeComponent();
            ContentRendered += (s, e) => passwordTextBox.Focus();
        }
    }
}
