/*
 * Only loads its XAML layout; all behaviour and appearance come from the markup and BaseWindow.
 */
using System.Windows;
using System.Windows.Controls;
using ValvoTec.View.Styles;

namespace ValvoTec.View.Devices
{
    /// <summary>
    /// Interaction logic for EditingMultipleDevicesModalView.xaml
    /// </summary>
    public partial class EditingMultipleDevicesModalView : BaseWindow
    {
        public EditingMultipleDevicesModalView()
        {
            InitializeComponent();
        }
    }
}
