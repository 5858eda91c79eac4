/*
 * Contract for the owner of a grid of camera displays. It holds the grid items, the selected item
 * and the layout, and raises property change notifications. Child displays call its methods to
 * change, swap or close channels, move the selection, expand a display, toggle fullscreen and
 * start recording.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;
using ValvoTec.Core.Wrappers;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.Core.ViewModel.Visualization
{
    public interface ICameraDisplayParent : IViewModelBase, INotifyPropertyChanged
    {
        #region Properties
        /// <summary>
        /// CameraGridItems related to this instance
        /// </summary>
        ObservableCollection<CameraGridItem> CameraGridItems { get; }
        /// <summary>
        /// Selected CameraGridItem 
        /// </summary>
        CameraGridItem SelectedCameraGridItem { get; set; }
        /// <summary>
        /// Layout
        /// </summary>
        Layout Layout { get; set; }
        /// <summary>
        /// Is in fullscreen?
        /// </summary>
        bool IsFullscreen { get; }
        #endregion

        #region Methods
        /// <summary>
        /// Loads one channel with the given stream type; no target display is named.
        /// </summary>
        void ChangeChannel(ChannelWrapper channelWrapper, StreamType streamType);
        /// <summary>
        /// Loads a whole device's channels with the given stream type; no target display is named.
        /// </summary>
        void ChangeChannels(DeviceWrapper device, StreamType streamType);
        /// <summary>
        /// These overloads start from a given display and take a single channel, a device or a
        /// device group as the source.
        /// </summary>
        void ChangeChannels(ICameraBaseViewModel cameraViewModel, ChannelWrapper channelWrapper);
        void ChangeChannels(ICameraBaseViewModel cameraViewModel, DeviceWrapper device);
        void ChangeChannels(ICameraBaseViewModel cameraViewModel, DeviceGroupWrapper deviceGroup);
        /// <summary>
        /// Trades the channels shown by the two displays.
        /// </summary>
        void SwapChannels(ICameraBaseViewModel cameraViewModel, ICameraBaseViewModel cameraViewModel2);
        void CloseChannel(ICameraBaseViewModel cameraViewModel);
        void CloseAllChannels();
        void Fullscreen();
        void ExitFullscreen();
        void Expand(ICameraBaseViewModel cameraDisplay);
        void SelectNextDisplay(ICameraBaseViewModel cameraViewModel);
        /// <summary>
        /// Selects by index instead of by display.
        /// </summary>
        void SelectNextDisplay(int index);
        /// <summary>
        /// Called by a display once it has loaded.
        /// </summary>
        void DisplayLoaded(ICameraBaseViewModel cameraViewModel);
        void StartRecording(ICameraBaseViewModel cameraDisplayViewModel);
        #endregion
    }
}
