/*
 * Lock dialog that ignores the Alt+F4 shortcut and hands every close attempt to the command bound
 * on a button.
 */
using ValvoTec.View.Styles;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace ValvoTec.View.Authentication
{
    public partial class LockModalWindow : BaseWindow
    {
        public LockModalWindow()
        {
            InitializeComponent();
            this.KeyDown += OnKeyDown;
            Closing += LockModalWindow_Closing;
            // the password box, which the confirm button hands to its command, takes the keyboard
            ContentRendered += (s, e) => passwordTextBox.Focus();
        }

        private void LockModalWindow_Closing(object sender, CancelEventArgs e)
        {
            // Passes the CancelEventArgs itself, so the bound command can set Cancel and keep the
            // window open.
            ClosingEventCommandButton.Command.Execute(e);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // While Alt is held, WPF reports Key.System and puts the real key in SystemKey, so
            // this test catches Alt+F4 only.
            if (e.Key == Key.System && e.SystemKey == Key.F4)
            {
                e.Handled = true;
            }
        }
    }
}
