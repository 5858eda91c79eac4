/*
 * Map tab view that loads its markup and sets the fixed icon path and title that tab views expose.
 */
using System.Windows.Controls;

namespace ValvoTec.View.Maps
{
    public partial class MapView : UserControl, Core.ITabView
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }

        #region ctor

        public MapView()
        {
            InitializeComponent();

            Icon = "../Images/icon-map.png";
            Title = "MapWindowTitle";
        }

        #endregion ctor
    }
}
