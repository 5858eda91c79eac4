/*
 * Code-behind for a message modal built on BaseWindow; its constructor only loads the XAML.
 */
using ValvoTec.View.Styles;
using System.Windows;

namespace ValvoTec.View
{
    /// <summary>
    /// Interaktionslogik für MessageModalView.xaml
    /// </summary>
    public partial class MessageModalView : BaseWindow
    {
        public MessageModalView()
        {
            InitializeComponent();
        }
    }
}
