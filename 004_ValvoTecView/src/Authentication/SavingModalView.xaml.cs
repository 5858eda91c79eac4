/*
 * Saving modal that refuses to close: its Closing handler cancels every close request, including
 * calls to Close().
 */
using System.ComponentModel;
using System.Windows;
using ValvoTec.View.Styles;

namespace ValvoTec.View.Authentication
{
    public partial class SavingModalView : BaseWindow
    {
        public SavingModalView()
        {
            InitializeComponent();
            Closing += Saving_Closing;
        }
        private void Saving_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }
    }
}
