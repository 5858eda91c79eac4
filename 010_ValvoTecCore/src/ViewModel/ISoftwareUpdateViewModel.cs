using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Contract for SoftwareUpdateViewModel
    /// </summary>
    public interface ISoftwareUpdateViewModel : IModalViewModel, 
        IViewModelBase
    {
        /// <summary>
        /// Update link
        /// </summary>
        string UpdateLink { get; set; }
        /// <summary>
        /// Indicates if this version is ignored
        /// </summary>
        bool IgnoreVersion { get; set; }        
    }
}
