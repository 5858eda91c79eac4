using System.Windows.Controls;
using ValvoTec.Core;

namespace ValvoTec.View.LocalMedia
{
    /// <summary>
    /// Local media tab: the photos, recordings and plate events on this computer.
    /// </summary>
    public partial class LocalMediaView : UserControl, ITabView
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }

        public LocalMediaView()
        {
            InitializeComponent();
            Icon = "../Images/icon-local-media.png";
            Title = "LocalMediaWindowTitle";
        }
    }
}
