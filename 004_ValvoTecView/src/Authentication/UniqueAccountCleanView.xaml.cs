/*
 * Window offering three choices: link an account through the integration login, ignore the prompt
 * and log in anyway, or open an external page in the browser.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using ValvoTec.ViewModel.Authentication;

namespace ValvoTec.View.Authentication
{
    public partial class UniqueAccountCleanView : Window
    {
        public UniqueAccountCleanView()
        {
            InitializeComponent();
        }

        private async void LinkButton(object sender, RoutedEventArgs e)
        {
            // Logs in and closes only when the integration login reports success; otherwise this
            // window stays open.
            if(await ViewManager.Instance.ShowLoginUniqueAccountIntegration())
            {
                (this.DataContext as UniqueAccountCleanViewModel).Login();
                Close();
            }
        }        
               
        private void IgnoreButton(object sender, RoutedEventArgs e)
        {
            var context = (this.DataContext as UniqueAccountCleanViewModel);
            // Unlike the link path, this always runs the don't-show command, logs in and closes.
            context.CheckDontShow.Execute(null);
            context.Login();
            Close();
        }

        private void ToKnowButton(object sender, RoutedEventArgs e)
        {
            // UseShellExecute lets the address open in the default browser; on .NET Core, starting
            // a URL as a file name fails without it.
            Process.Start(new ProcessStartInfo
            {
                FileName = "https://callazo.example/pt-br/conta-callazo",
                UseShellExecute = true
            });
        }
    }
}
