/*
 * Hosts a single camera display as the one item of its grid, next to the tab's own content. Every
 * channel-change entry point reduces its argument to one Channel, or null, and hands it to the
 * subclass's ShowChannel. Swapping, moving between displays and recording do nothing, and
 * fullscreen is only a flag. Closing the tab deactivates the display.
 */
using System.Collections.ObjectModel;
using System.Linq;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;

namespace ValvoTec.ViewModel
{
    /// <summary>
    /// A tab that shows one camera beside its own content (licence plates, faces): the parent of
    /// that single display. A channel chosen in the tree goes to ShowChannel.
    /// </summary>
    public abstract class CameraParentTabViewModel : TabViewModel, ICameraDisplayParent
    {
        /// <summary>
        /// The only grid item; CameraDisplay reads and writes its Content.
        /// </summary>
        private readonly CameraGridItem _gridItem = new CameraGridItem(null, 0, 0, 1, 1, 0);
        private CameraGridItem _selectedCameraGridItem;
        private Layout _layout;
        private bool _isFullscreen;

        protected CameraParentTabViewModel(IViewManager viewManager) : base(viewManager)
        {
            // The collection holds just this item, and it starts as the selected one.
            CameraGridItems = new ObservableCollection<CameraGridItem> { _gridItem };
            _selectedCameraGridItem = _gridItem;
        }

        public ICameraBaseViewModel CameraDisplay
        {
            get => _gridItem.Content;
            // The display is swapped inside the existing item, so the collection itself never
            // changes.
            set { _gridItem.Content = value; OnPropertyChanged(); }
        }

        public ObservableCollection<CameraGridItem> CameraGridItems { get; }

        public CameraGridItem SelectedCameraGridItem
        {
            get => _selectedCameraGridItem;
            set { _selectedCameraGridItem = value; OnPropertyChanged(); }
        }

        public Layout Layout
        {
            get => _layout;
            set { _layout = value; OnPropertyChanged(); }
        }

        public bool IsFullscreen
        {
            get => _isFullscreen;
            private set { _isFullscreen = value; OnPropertyChanged(); }
        }

        protected abstract void ShowChannel(Channel channel);

        /// <summary>
        /// Wrapper content that is not a Channel reaches ShowChannel as null, so subclasses must
        /// accept null. The stream type is ignored.
        /// </summary>
        public void ChangeChannel(ChannelWrapper channelWrapper, StreamType streamType) => ShowChannel(channelWrapper?.Content as Channel);

        /// <summary>
        /// A device maps to its first channel; a device with no channels gives null.
        /// </summary>
        public void ChangeChannels(DeviceWrapper device, StreamType streamType) => ShowChannel(device?.Content?.Channels.FirstOrDefault());

        /// <summary>
        /// The display argument is ignored, and the main stream is always asked for.
        /// </summary>
        public void ChangeChannels(ICameraBaseViewModel cameraViewModel, ChannelWrapper channelWrapper) => ChangeChannel(channelWrapper, StreamType.Main);

        public void ChangeChannels(ICameraBaseViewModel cameraViewModel, DeviceWrapper device) => ChangeChannels(device, StreamType.Main);

        /// <summary>
        /// A group maps to its first device and then to that device's first channel.
        /// </summary>
        public void ChangeChannels(ICameraBaseViewModel cameraViewModel, DeviceGroupWrapper deviceGroup) => ChangeChannels(deviceGroup?.Devices.FirstOrDefault(), StreamType.Main);

        /// <summary>
        /// One display: nothing to swap with or move to.
        /// </summary>
        public void SwapChannels(ICameraBaseViewModel cameraViewModel, ICameraBaseViewModel cameraViewModel2) { }

        public void SelectNextDisplay(ICameraBaseViewModel cameraViewModel) { }

        public void SelectNextDisplay(int index) { }

        /// <summary>
        /// Deactivates whichever display is passed, which need not be CameraDisplay.
        /// </summary>
        public void CloseChannel(ICameraBaseViewModel cameraViewModel) => cameraViewModel?.Deactivate();

        public void CloseAllChannels() => CameraDisplay?.Deactivate();

        public void Fullscreen() => IsFullscreen = true;

        public void ExitFullscreen() => IsFullscreen = false;

        /// <summary>
        /// Toggles fullscreen whatever display is passed.
        /// </summary>
        public void Expand(ICameraBaseViewModel cameraDisplay) => IsFullscreen = !IsFullscreen;

        public void DisplayLoaded(ICameraBaseViewModel cameraViewModel) => cameraViewModel?.Activate();

        public void StartRecording(ICameraBaseViewModel cameraDisplayViewModel) { }

        public override void OnClosed()
        {
            // The display is deactivated before the base class's close runs.
            CloseAllChannels();
            base.OnClosed();
        }
    }
}
