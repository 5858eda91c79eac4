/*
 * Code-behind for a text field modal built on BaseWindow; it only loads the XAML.
 */
using ValvoTec.View.Styles;

namespace ValvoTec.View
{
    /// <summary>
    /// Interaktionslogik für TextfieldModalView.xaml
    /// </summary>
    public partial class TextfieldModalView : BaseWindow
    {
        public TextfieldModalView()
        {
            InitializeComponent();
        }
    }
}
