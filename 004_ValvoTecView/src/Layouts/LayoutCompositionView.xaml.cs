using ValvoTec.View.Styles;
using System.Windows;
using System.Windows.Controls;

namespace ValvoTec.View.Layouts
{
    /// <summary>
    /// Interaction logic for LayoutCompositionView.xaml
    /// </summary>
    public partial class LayoutCompositionView : BaseWindow
    {
        public LayoutCompositionView()
        {
            InitializeComponent();
        }

        private void planTitleTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Puts the caret after any existing name so typing appends rather than inserting at
            // the front.
            planTitleTextBox.CaretIndex = ((TextBox)sender).Text.Length;
        }
    }
}
