using System.Windows.Controls;
using ValvoTec.Core;

namespace ValvoTec.View.LocalRecording
{
    /// <summary>
    /// Local recording tab: a channel's weekly schedule and the channels' recording state.
    /// </summary>
    public partial class LocalRecordingView : UserControl, ITabView
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }

        public LocalRecordingView()
        {
            InitializeComponent();
            Icon = "../Images/icon-local-recording.png";
            Title = "LocalRecordingWindowTitle";
        }
    }
}
