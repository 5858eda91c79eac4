/*
 * Code-behind for the remote device modal window; its constructor only loads the XAML-defined
 * layout.
 */
using ValvoTec.Core.Logging;
using ValvoTec.ViewModel.DeviceSettings;
using System.Windows;
using System.Windows.Controls;
using ValvoTec.View.Styles;

namespace ValvoTec.View.DeviceSettings
{
    public partial class RemoteDeviceModalView : BaseWindow
    {
        public RemoteDeviceModalView()
        {
            InitializeComponent();
        }
    }
}
