/*
 * Contract for a modal smart-search view model bound to a channel. It holds a settable query date
 * range and a separate get-only timeline range, motion regions with sensitivity, threshold, region
 * name and grid size, a drawing flag and a region selector, plus playback, audio and grid-redraw
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;

namespace ValvoTec.Core.ViewModel
{
    public interface ISmartSearchModalViewModel : IModalViewModel
    {
        ICameraSmartSearchViewModel CameraSmartSearch { get; set; }

        Channel Channel { get; set; }
        /// <summary>
        /// Besides the settable Channel property, a channel can be passed in through this method.
        /// </summary>
        void StartChannel(Channel channel);
        bool IsLoading { get; set; }

        DateTime QueryStartDate { get; set; }
        DateTime QueryEndDate { get; set; }

        /// <summary>
        /// Unlike the settable query bounds above, these timeline bounds are get-only.
        /// </summary>
        DateTime TimelineStartDate { get; }
        DateTime TimelineEndDate { get; }

        bool IsDrawing { get; set; }

        Visibility MultipleRegionsVisibility { get; }

        IRegionSelectorViewModel RegionSelectorViewModel { get; set; }

        List<MotionRegion> MotionRegion { get; set; }

        int Sensitivity { get; set; }

        int Threshold { get; set; }

        string RegionName { get; set; }
        int Rows { get; set; }        
        int Columns { get; set; }

        bool IsSearching { get; set; }

        ICommand TogglePlayCommand { get; }
        ICommand StopCommand { get; }
        ICommand StepCommand { get; }
        ICommand ToggleAudioCommand { get; }
        /// <summary>
        /// Grid redraw is offered both as a command for binding and as the RedrawMotionGrid method
        /// below.
        /// </summary>
        ICommand RedrawMotionPositionGrid { get; }

        void RedrawMotionGrid();
    }
}
