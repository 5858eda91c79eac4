using System.Windows;
using System.Windows.Input;
using ValvoTec.View.Styles;
using ValvoTec.View.Helpers;
using Xceed.Wpf.Toolkit;
using System.Windows.Controls;

namespace ValvoTec.View.Layouts
{
    /// <summary>
    /// Interação lógica para LayoutModalView.xaml
    /// </summary>
    public partial class LayoutModalView : BaseWindow
    {
        public LayoutModalView()
        {
            InitializeComponent();
        }

        private void Integer_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            int CountCharacter = 0;
            if (sender is IntegerUpDown integerUpDown)
                CountCharacter = integerUpDown.Text.Length + e.Text.Length;
            // Rejects input that NumericHelper disallows or that would push the box past 15
            // characters. The count is current text plus incoming text, so a selection being
            // replaced still counts, and it stays zero for senders other than IntegerUpDown.
            e.Handled = !NumericHelper.IsTextAllowed(e.Text) || CountCharacter > 15;
        }
    }
}
