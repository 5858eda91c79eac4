/*
 * Account-linking window. Linking attempts an account login and reconnects P2P on success,
 * ignoring just closes, and every close then opens the not-linked window.
 */
using ValvoTec.Core.ViewModel;
using ValvoTec.View;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace ValvoTec.View.Authentication
{
    public partial class UniqueAccountLoginView : Window
    {
        public UniqueAccountLoginView()
        {
            InitializeComponent();
        }
        private void IgnoreButton(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        private async void LinkButton(object sender, RoutedEventArgs e)
        {
            if (await (this.DataContext as IUniqueAccountCleanViewModel).CallazoAccountLogin())
            {
                ViewManager.Instance.AutoReconnectP2P();
            }
            // Closes whether or not the login succeeded, so a failed attempt also ends here.
            base.Close();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo
            {
                FileName = "https://callazo.example/pt-br/conta-callazo",
                UseShellExecute = true
            });
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            // Runs on every close path, including after a successful link, before the base method
            // raises Closing.
            ViewManager.Instance.ShowUniqueAccountNotLinkedWindow();
            base.OnClosing(e);
        }
    }
}
