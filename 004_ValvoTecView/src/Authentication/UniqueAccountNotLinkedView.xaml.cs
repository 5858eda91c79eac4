/*
 * Window that offers account linking again. A successful account login triggers a P2P reconnect,
 * and the window closes either way.
 */
using ValvoTec.Core.Utils;
using ValvoTec.Core.ViewModel;
using ValvoTec.View;
using ValvoTec.View.Styles;
using System.Windows;
using System.Windows.Controls;

namespace ValvoTec.View.Authentication
{
    public partial class UniqueAccountNotLinkedView : BaseWindow
    {
        public UniqueAccountNotLinkedView()
        {
            InitializeComponent();
        }

        private async void LinkButton(object sender, RoutedEventArgs e)
        {
            // The data context must implement IUniqueAccountCleanViewModel; otherwise the as-cast
            // yields null and the call throws.
            if (await (this.DataContext as IUniqueAccountCleanViewModel).CallazoAccountLogin())
            {
                ViewManager.Instance.AutoReconnectP2P();
            }
            base.Close();
        }
    }
}
