/*
 * Loads its XAML-defined layout; all other behaviour comes from the markup and the inherited
 * BaseWindow.
 */
using System.Windows;
using System.Windows.Controls;
using ValvoTec.View.Styles;

namespace ValvoTec.View.Devices
{
    /// <summary>
    /// Interaction logic for DeviceRegisterConnectionModalView.xaml
    /// </summary>
    public partial class DeviceRegisterConnectionModalView : BaseWindow
    {
        public DeviceRegisterConnectionModalView()
        {
            InitializeComponent();
        }
    }
}
