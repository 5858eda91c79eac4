/*
 * Contract for a playback tab view model exposing query and timeline date ranges, export bounds,
 * playback state and transport commands for a view. It combines ICameraDisplayParent,
 * IViewModelBase, ITabViewModel and INotifyPropertyChanged, so a view can listen for property
 * changes through it. Channels come in through SetChannels. Seek targets one
 * ICameraPlaybackViewModel at a given time, and GetLastPlaceTime hands a DateTime back to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel
{
    public interface IPlaybackViewModel : ICameraDisplayParent, IViewModelBase, INotifyPropertyChanged, ITabViewModel
    {
        DateTime QueryStartDate { get; set; }
        DateTime QueryEndDate { get; set; }
        /// <summary>
        /// Get-only, unlike the query dates above, so a view can read the timeline range but cannot
        /// assign it.
        /// </summary>
        DateTime TimelineStartDate { get; }
        DateTime TimelineEndDate { get; }
        /// <summary>
        /// Export bounds are typed long rather than DateTime like the query and timeline dates, so
        /// callers have to convert between the two.
        /// </summary>
        long ExportStartDate { get; set; }
        long ExportEndDate { get; set; }
        ILayoutSelectorViewModel LayoutSelectorViewModel { get; }
        ICameraPlaybackViewModel SelectedCameraPlayback { get; }
        bool IsPlayingSync { get; set; }
        bool IsPlayingBackwards { get; set; }
        bool IsExpanding { get; set; }
        int Volume { get; set; }
        /// <summary>
        /// Speed is a float while Volume is an int, so fractional speeds fit the type.
        /// </summary>
        float Speed { get; set; }

        ICommand OnLoad { get; }
        ICommand OpenWizardCommand { get; }
        ICommand ExportVideoCommandButton { get; }
        ICommand ExportVideoCommand { get; }
        ICommand TogglePlaySyncCommand { get; }
        ICommand SmartSearchCommand { get; }
        ICommand ReversePlaybackCommand { get; }
        ICommand TogglePlayCommand { get; }
        ICommand StopCommand { get; }
        ICommand StepCommand { get; }
        ICommand StepBackCommand { get; }
        ICommand ToggleAudioCommand { get; }
        ICommand TutorialCommand { get; }

        /// <summary>
        /// The only member that takes a specific camera playback view model. The time is passed per
        /// call rather than read from a property.
        /// </summary>
        void Seek(ICameraPlaybackViewModel cameraViewModel, DateTime Time);
        void SetChannels(List<Channel> channels);
        DateTime GetLastPlaceTime();

        bool IsLoading { get; set; }

        bool IsSeekingChannel { get; set; }
    }
}
