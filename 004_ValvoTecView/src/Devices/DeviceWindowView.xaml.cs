using System.Windows.Controls;
using ValvoTec.Core;

namespace ValvoTec.View.Devices
{
    /// <summary>
    /// The devices tab (004 has none): the device tree, the registered and the found devices.
    /// </summary>
    public partial class DeviceWindowView : UserControl, ITabView
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }

        public DeviceWindowView()
        {
            InitializeComponent();
            Icon = "../Images/icon-settings.png";
            Title = "DeviceWindowTitle";
        }
    }
}
