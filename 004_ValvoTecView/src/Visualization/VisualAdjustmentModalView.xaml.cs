/*
 * A BaseWindow subclass that only loads its XAML.
 */
using ValvoTec.View.Styles;

namespace ValvoTec.View.Visualization
{
    public partial class VisualAdjustmentModalView : BaseWindow
    {
        public VisualAdjustmentModalView()
        {
            InitializeComponent();
        }
    }
}
