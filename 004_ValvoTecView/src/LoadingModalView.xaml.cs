/*
 * Code-behind for a loading modal built on BaseWindow; its constructor only loads the XAML.
 */
using ValvoTec.View.Styles;
using System.Windows;

namespace ValvoTec.View
{
    /// <summary>
    /// Interaktionslogik für LoadingModalView.xaml
    /// </summary>
    public partial class LoadingModalView : BaseWindow
    {
        public LoadingModalView()
        {
            InitializeComponent();
        }
    }
}
