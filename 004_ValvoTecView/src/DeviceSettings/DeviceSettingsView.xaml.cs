using System.Windows.Controls;
using ValvoTec.Core;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    /// The device settings tab (004 had none): the device tree and a button per settings modal.
    /// </summary>
    public partial class DeviceSettingsView : UserControl, ITabView
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }

        public DeviceSettingsView()
        {
            InitializeComponent();
            Icon = "../Images/icon-settings.png";
            Title = "DeviceSettingsWindowTitle";
        }
    }
}
