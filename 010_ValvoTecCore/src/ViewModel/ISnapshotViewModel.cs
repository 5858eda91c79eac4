using System.Collections.Generic;
using System.Drawing;
using System.Windows.Input;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Contract for SnapshotViewModel
    /// </summary>
    public interface ISnapshotViewModel : IModalViewModel, 
        IViewModelBase
    {
        /// <summary>
        /// Snapshot
        /// </summary>
        Photo Photo { get; set; }
        /// <summary>
        /// Snapshot image
        /// </summary>
        Image SnapshotImage { get; set; }
        /// <summary>
        /// Snapshot types
        /// </summary>
        List<SnapshotType> SnapshotTypes { get; set; }
        /// <summary>
        /// Indicates if showing photo Details
        /// </summary>
        bool IsShowingPhotoDetails { get; set; }
        /// <summary>
        /// Snapshot details key
        /// </summary>
        string TitleKey { get; }
        /// <summary>
        /// Photo Observations
        /// </summary>
        string Observations { get; set; }
        /// <summary>
        /// Selected Type of photo
        /// </summary>
        SnapshotType SelectedSnapshotType { get; set; }
        /// <summary>
        /// Create date photo
        /// </summary>
        string CreatedDateConverted { get; }
        /// <summary>
        /// Time photo
        /// </summary>
        string CreatedHourConverted { get; }
        /// <summary>
        /// Photo resolution
        /// </summary>
        string PhotoResolution { get; }
        /// <summary>
        /// Save command
        /// </summary>
        ICommand SaveCommand { get; }
    }
}
