/*
 * Only initializes its XAML layout; everything else is defined in markup and BaseWindow.
 */
using System.Windows;
using ValvoTec.View.Styles;
using System.Windows.Controls;

namespace ValvoTec.View.Devices
{
    /// <summary>
    /// Interaction logic for FirmwareUpdateModalView.xaml
    /// </summary>
    public partial class FirmwareUpdateModalView : BaseWindow
    {
        public FirmwareUpdateModalView()
        {
            InitializeComponent();
        }
    }
}
