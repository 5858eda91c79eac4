/*
 * Contract for a grid region selector view model. It exposes rows and columns, a selected region
 * index and colour, motion regions, per-cell selection flags and a selected-region count. It
 * raises OnGridSelection with GridSelectionEventArgs, and RefreshComponent and ClearGridSelection
 * are invoked from outside.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using ValvoTec.Core.Events;
using ValvoTec.Model.DeviceSettings;

namespace ValvoTec.Core.ViewModel
{
    public interface IRegionSelectorViewModel : IViewModelBase
    {
        SolidColorBrush MySelectedColor { get; set; }
        int SelectedRegion { get; set; }
        List<MotionRegion> MotionRegion { get; set; }
        List<bool> SelectedAreasList { get; }

        int Columns { get; set; }
        int Rows { get; set; }
        int CountSelectedRegions { get; set; }

        void RefreshComponent();
        void ClearGridSelection();
        
        event EventHandler<GridSelectionEventArgs> OnGridSelection;
    }
}
