/*
 * Code-behind for the new-action dialog that filters typed input in integer up-down fields. Input
 * is rejected when NumericHelper refuses the characters or when the text would grow past 15
 * characters; for example, 15 existing digits plus one more is refused.
 */
using System.Windows;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.View.Controls;
using ValvoTec.View.Helpers;
using ValvoTec.View.Styles;

namespace ValvoTec.View.Alarms
{
	/// <summary>
	/// Interaction logic for NewActionModalView.xaml
	/// </summary>
	public partial class NewActionModalView : BaseWindow
    {
        public NewActionModalView()
        {
			this.InitializeComponent();
		}

        private void Integer_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Get the length of the text.
            int length = 0;
            if (sender is Xceed.Wpf.Toolkit.IntegerUpDown)
            {
                length = ((Xceed.Wpf.Toolkit.IntegerUpDown)sender).Text.Length + e.Text.Length;
            }
            e.Handled = !NumericHelper.IsTextAllowed(e.Text) || length > 15;
        }
    }
}
