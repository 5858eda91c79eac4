using ValvoTec.ViewModel;
using ValvoTec.View.Styles;
using System.Windows;
using System.Windows.Controls;

namespace ValvoTec.View.Authentication
{
    
    public partial class ConfirmPasswordWindow : BaseWindow
    {
        /// <summary>
        /// All behaviour comes from the XAML bindings and the data context.
        /// </summary>
        public ConfirmPasswordWindow()
        {
            InitializeComponent();
        }
    }
}
