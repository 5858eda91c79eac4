/*
 * Modal view model contract for choosing playback channels and search parameters. It exposes a
 * device tree of channels, the current selection, a list of highlighted dates and a confirm
 * command. ChangeChannels accepts a new channel selection from the caller.
 */
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers.Playback;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface IPlaybackWizardModalViewModel : IModalViewModel
    {
        IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }
        List<Channel> SelectedChannels { get; }
        PlaybackSearchParameters PlaybackSearchParameters { get; set; }
        bool IsClockType24 { get; }
        ICommand ConfirmCommand { get; }

        void ChangeChannels(List<Channel> selectedChannels);
        List<DateTime> HighlightedDates { get; set; }
    }
}
