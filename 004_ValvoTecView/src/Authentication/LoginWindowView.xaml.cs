/*
 * Code-behind for a borderless login window that is dragged by its border. It limits what can be
 * typed in the username box and puts caret and focus there when it loads. Fields reached by Tab
 * get their contents selected, and a web login decides which modal opens next.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.View.Authentication
{
    public partial class LoginWindowView : Window
    {
        public LoginWindowView()
        {
            InitializeComponent();
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Matches any character outside ASCII letters, digits and hyphen; typing '@' matches
            // and is swallowed, while 'a' or '-' passes through.
            var regex = new Regex("[^a-zA-Z0-9-]");

            if (regex.IsMatch(e.Text))
            {
                
                e.Handled = true;
                
            }
        }

        private void usernameTextbox_Loaded(object sender, RoutedEventArgs e)
        {
            // Moves the caret to the end of any prefilled text before focusing, so typing appends
            // to it.
            usernameTextbox.CaretIndex = usernameTextbox.Text.Length;
            usernameTextbox.ScrollToEnd();
            usernameTextbox.Focus();
        }

        private void usernameTextbox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Selects all only while Tab is still down, so focusing by mouse click keeps the
            // clicked caret position.
            if (e.KeyboardDevice.IsKeyDown(Key.Tab))
            {
                (sender as TextBox).SelectAll();
            }
        }

        private void passwordTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.KeyboardDevice.IsKeyDown(Key.Tab))
            {
                (sender as PasswordBox).SelectAll();
            }
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            ILoginWebViewModel loginWebViewModel = ViewManager.Instance.GetLoginWebViewModel();
            var token = ViewManager.Instance.GetSystemSettingsService().GetCurrentSettings().GuardianToken;
            // Success opens the modal for changing the local password; failure shows the
            // validation error message.
            if (await loginWebViewModel.Start_Navigation(true))
            {
                ViewManager.Instance.ShowModifyLocalPasswordModal();
            }
            else
            {
                ViewManager.Instance.ShowMessageModal("Validation", "ValidationErrorMsg");
            }
        }
    }
}
