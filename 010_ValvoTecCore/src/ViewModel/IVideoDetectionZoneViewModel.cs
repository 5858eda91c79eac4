using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Input;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Contract for the modal that edits motion detection zones on a channel snapshot.
    /// </summary>
    public interface IVideoDetectionZoneViewModel : IModalViewModel,
        IViewModelBase
    {
        #region Propriedades
        /// <summary>
        /// Channel whose detection zones are edited.
        /// </summary>
        Channel Channel { get; set; }
        /// <summary>
        /// Single/Multiple regions visibility
        /// </summary>
        Visibility MultipleRegionsVisibility { get; }
        /// <summary>
        /// Region selector viewmodel
        /// </summary>
        IRegionSelectorViewModel RegionSelectorViewModel { get; set; }
        /// <summary>
        /// Snapshot
        /// </summary>
        Bitmap Snapshot { get; set; }
        /// <summary>
        /// Motion region
        /// </summary>
        List<MotionRegion> MotionRegion { get; set; }
        /// <summary>
        /// Sensitivity
        /// </summary>
        int Sensitivity { get; set; }
        /// <summary>
        /// Threshold
        /// </summary>
        int Threshold { get; set; }
        /// <summary>
        /// Region name
        /// </summary>
        string RegionName { get; set; }
        /// <summary>
        /// Radiobutton number
        /// </summary>
        int SelectRadioButton { get; set; }
        /// <summary>
        /// Rows count
        /// </summary>
        int Rows { get; set; }
        /// <summary>
        /// Columns count
        /// </summary>
        int Columns { get; set; }
        #endregion

        #region Commands
        /// <summary>
        /// Selects a radio button; the chosen number is in SelectRadioButton.
        /// </summary>
        ICommand SelectRadioButtonCommand { get; }
        /// <summary>
        /// Saves the zones with their sensitivity and threshold.
        /// </summary>
        ICommand SaveCommand { get; }
        #endregion

    }
}
