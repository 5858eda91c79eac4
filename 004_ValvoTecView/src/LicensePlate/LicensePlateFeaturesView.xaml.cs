using ValvoTec.View.Styles;

namespace ValvoTec.View.LicensePlate
{
    /// <summary>
    /// The plate reading settings of a channel (ILicensePlateFeaturesViewModel).
    /// </summary>
    public partial class LicensePlateFeaturesView : BaseWindow
    {
        public LicensePlateFeaturesView()
        {
            InitializeComponent();
        }
    }
}
