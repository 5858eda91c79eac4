/*
 * Shows a channel's motion regions on the RegionSelectorViewModel grid, one region at a time
 * chosen by index. It exposes that region's sensitivity, threshold and name for editing. Select
 * hands the grid its size, the whole region list and the index, then refreshes every binding;
 * setting MotionRegion or calling Load starts again at region 0. Edits write straight into the
 * MotionRegion objects, and SaveCommand only closes the modal as confirmed.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.ViewModel.Commands;
using ValvoTec.ViewModel.Controls;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// The motion zones of a channel, drawn on its region grid with each zone's sensitivity and
    /// threshold; the IVS modal that opened it keeps what is saved and sends it to the device.
    /// </summary>
    public class VideoDetectionZoneViewModel : ModalViewModelBase, IVideoDetectionZoneViewModel
    {
        private List<MotionRegion> _motionRegion = new List<MotionRegion>();

        public VideoDetectionZoneViewModel(IViewManager viewManager) : base(viewManager)
        {
            RegionSelectorViewModel = new RegionSelectorViewModel();
            // Added as a child so it shares this modal's life.
            Children.Add(RegionSelectorViewModel);
        }

        public Channel Channel { get; set; }
        /// <summary>
        /// The region picker is shown only when there is more than one region.
        /// </summary>
        public Visibility MultipleRegionsVisibility => MotionRegion.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
        public IRegionSelectorViewModel RegionSelectorViewModel { get; set; }
        public Bitmap Snapshot { get; set; }

        public List<MotionRegion> MotionRegion
        {
            get { return _motionRegion; }
            // Null becomes an empty list. Select(0) runs here, so Rows and Columns must already
            // hold the grid size before the list is set.
            set { _motionRegion = value ?? new List<MotionRegion>(); Select(0); }
        }

        /// <summary>
        /// Null when the index is past the end of the list, for example index 2 of two regions. The
        /// properties below then read 0 or null and ignore writes.
        /// </summary>
        private MotionRegion Selected => MotionRegion.ElementAtOrDefault(SelectRadioButton);

        /// <summary>
        /// Writes change the selected MotionRegion object itself, so the list handed in holds the
        /// edits without a separate copy-back.
        /// </summary>
        public int Sensitivity { get => Selected?.Sensitivity ?? 0; set { if (Selected != null) Selected.Sensitivity = value; } }
        public int Threshold { get => Selected?.Threshold ?? 0; set { if (Selected != null) Selected.Threshold = value; } }
        public string RegionName { get => Selected?.Name; set { if (Selected != null) Selected.Name = value; } }
        public int SelectRadioButton { get; set; }
        public int Rows { get; set; }
        public int Columns { get; set; }

        /// <summary>
        /// A null parameter reselects the current index; any other parameter is converted to an
        /// int.
        /// </summary>
        public ICommand SelectRadioButtonCommand => new DelegateCommand(o => Select(System.Convert.ToInt32(o ?? SelectRadioButton)));

        public ICommand SaveCommand => new DelegateCommand(o => _viewManager.CloseModal(this, true));

        /// <summary>
        /// Shows the zone of that number on the grid.
        /// </summary>
        private void Select(int index)
        {
            SelectRadioButton = index;
            RegionSelectorViewModel.Rows = Rows;
            RegionSelectorViewModel.Columns = Columns;
            RegionSelectorViewModel.MotionRegion = MotionRegion;
            RegionSelectorViewModel.SelectedRegion = index;
            OnPropertyChanged(string.Empty);
        }

        public override void Load()
        {
            Select(0);
        }
    }
}
