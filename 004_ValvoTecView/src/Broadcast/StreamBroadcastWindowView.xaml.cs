using System.Windows.Controls;
using ValvoTec.Core;

namespace ValvoTec.View.Broadcast
{
    /// <summary>
    /// Stream broadcast tab: the broadcasts, each started and stopped.
    /// </summary>
    public partial class StreamBroadcastWindowView : UserControl, ITabView
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }

        public StreamBroadcastWindowView()
        {
            InitializeComponent();
            Icon = "../Images/icon-broadcast.png";
            Title = "StreamBroadcastWindowTitle";
        }
    }
}
