/*
 * Code-behind for a modal window built on BaseWindow; its constructor only loads the XAML layout.
 */
using ValvoTec.View.Styles;

namespace ValvoTec.View
{
    /// <summary>
    /// Interaktionslogik für DetailedTextfieldModalView.xaml
    /// </summary>
    public partial class DetailedTextfieldModalView : BaseWindow
    {
        public DetailedTextfieldModalView()
        {
            InitializeComponent();
        }
    }
}
