using System;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Devices;

namespace ValvoTec.ViewModel.Visualization
{
    /// <summary>
    /// Base of a camera view shown in a cell of the camera grid: the channel it shows, in which
    /// stream, its status, and the window handle the view hands in to draw the stream on.
    /// </summary>
    public abstract class CameraBaseViewModel : ViewModelBase, ICameraBaseViewModel
    {
        protected IDeviceService _deviceService;
        private Channel _channel;
        private DisplayStatus _displayStatus;
        private StreamType _streamType;
        private IntPtr _handle;

        protected CameraBaseViewModel(IDeviceService deviceService)
        {
            _deviceService = deviceService;
        }

        public Channel Channel
        {
            get => _channel;
            set
            {
                Set(ref _channel, value);
                OnPropertyChanged(nameof(DeviceName));
                OnPropertyChanged(nameof(ChannelName));
            }
        }

        /// <summary>
        /// The names the display shows of its channel.
        /// </summary>
        public string DeviceName => Channel?.Device?.Name;
        public string ChannelName => Channel?.Name;

        public DisplayStatus DisplayStatus { get => _displayStatus; set => Set(ref _displayStatus, value); }

        /// <summary>
        /// The stream the view shows or is to show.
        /// </summary>
        public StreamType StreamType { get => _streamType; set => Set(ref _streamType, value); }

        /// <summary>
        /// Whether the grid shows this view; the stream runs only while it is active.
        /// </summary>
        public bool IsActive { get; private set; }

        /// <summary>
        /// The window the stream is drawn on, set by the view once it has one.
        /// </summary>
        public IntPtr Handle
        {
            get => _handle;
            set
            {
                _handle = value;
                if (IsActive)
                    Activate();
            }
        }

        public virtual void Activate()
        {
            IsActive = true;
        }

        public virtual void Deactivate()
        {
            IsActive = false;
        }
    }
}
