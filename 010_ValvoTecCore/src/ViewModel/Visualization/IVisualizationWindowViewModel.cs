/*
 * Contract for the main visualization window, itself an ICameraDisplayParent. It holds saved
 * layout compositions and playlists, playback, PTZ and live-event state, and child view models for
 * PTZ control, layout selection and a device tree fixed to Channel items. Commands cover actions,
 * playlists, and saving or deleting visualizations. The methods switch playlists, toggle the
 * window, disconnect or reconnect devices, and refresh live-event and favorite alarm settings.
 */
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.LiveEvents;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel.Visualization
{
    public interface IVisualizationWindowViewModel : ICameraDisplayParent
    {        
        ObservableCollection<LayoutComposition> Visualizations { get; }
        ObservableCollection<LayoutPlaylist> LayoutPlaylists { get; }        
        bool IsRestoring { get; set; }
        bool IsAuthorized { get; set; }
        string CurrentVisualizationName { get; set; }
        bool IsPlaying { get; set; }
        bool IsPtzShowing { get; set; }
        bool IsFocused { get; }
        bool IsExpanded { get; set; }
        bool LiveEventsEnabled { get; set; }
        List<LiveEventsDescription> LiveEventsDescriptionList { get; set; }
        bool Is3dPositionActivated { get; set; }
        IPtzControlViewModel PtzControlViewModel { get; }
        LayoutPlaylist PlayingPlaylist { get; set; }
        ILayoutSelectorViewModel LayoutSelectorViewModel { get; }
        IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }
        ICommand ActionCommand { get; }
        ICommand PlaylistCommand { get; }
        ICommand VisualizationCommand { get; }
        ICommand DeleteVisualizationCommand { get; }
        ICommand SaveVisualizationCommand { get; }        
        ICommand EditPlaylistCommand { get; }
        ICommand EditFavoriteOutputCommand { get; }
        bool IsMouseSimulatorActivated { get; }

        /// <summary>
        /// By default a call opens a modal and treats loading as unfinished unless the caller
        /// passes other values.
        /// </summary>
        void ChangePlaylist(LayoutPlaylist playlist, bool showModal = true, bool isFinishedLoading = false);
        LayoutPlaylist CopyCurrentPlaylist();
        void Toggle();
        void DisconectDevice();
        void ReconectDevice();
        void ConfigureLiveEvents();
        void SetLiveEventsFilters();
        void UpdateFavoriteAlarmChannels();
    }
}
