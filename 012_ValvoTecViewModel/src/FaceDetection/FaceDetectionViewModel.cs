/*
 * Shows the face detection events of one channel, filtered to a date range. Picking a channel in
 * the device tree stores it and reloads. The search command reloads with the current dates. Events
 * the service raises for the selected channel also reload, through the view manager. Each reload
 * replaces FaceEvents with a new collection built from the service's events for that channel.
 * OnClosed must run to detach the two service handlers that the constructor attaches.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using ValvoTec.Model.IVS.FaceDetection;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.FaceDetection
{
    /// <summary>
    /// The face detection tab: the faces the channel chosen in the tree detected between two
    /// dates; a new one shows as it comes.
    /// </summary>
    public class FaceDetectionViewModel : CameraParentTabViewModel, IFaceDetectionViewModel
    {
        private readonly IFaceDetectionService _faceDetectionService;
        private Channel _selectedChannel;
        private ObservableCollection<FaceDetectionEvent> _faceEvents = new ObservableCollection<FaceDetectionEvent>();
        private FaceDetectionEvent _selectedFaceEvent;
        /// <summary>
        /// The default range runs from today at midnight to 23:59:59. Adding one day to the end and
        /// taking one second off gives 23:59:59 of the same day, so both ends can stay inclusive in
        /// Reload.
        /// </summary>
        private DateTime _startDate = DateTime.Today;
        private DateTime _endDate = DateTime.Today.AddDays(1).AddSeconds(-1);

        public FaceDetectionViewModel(IViewManager viewManager, IFaceDetectionService faceDetectionService, IDeviceTreeViewModel<Channel> deviceTreeViewModel) : base(viewManager)
        {
            _faceDetectionService = faceDetectionService;
            DeviceTreeViewModel = deviceTreeViewModel;
            if (DeviceTreeViewModel != null)
            {
                DeviceTreeViewModel.DisplayParent = this;
                Children.Add(DeviceTreeViewModel);
                // Only the first selected channel is shown. With none selected, null reaches
                // ShowChannel and the list empties.
                DeviceTreeViewModel.ChannelSelectedChanged += (s, e) => ShowChannel(DeviceTreeViewModel.SelectedChannels?.FirstOrDefault());
            }
            _faceDetectionService.FaceDetectionEventChanged += OnFaceDetectionEventChanged;
            // A finished download and a changed event are handled the same way, by a full reload.
            _faceDetectionService.FaceDetectionDownloadCompleted += OnFaceDetectionEventChanged;
        }

        public IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }

        public Channel SelectedChannel => _selectedChannel;

        public ObservableCollection<FaceDetectionEvent> FaceEvents { get => _faceEvents; set { _faceEvents = value; OnPropertyChanged(); } }

        public FaceDetectionEvent SelectedFaceEvent { get => _selectedFaceEvent; set { _selectedFaceEvent = value; OnPropertyChanged(); } }

        public DateTime StartDate { get => _startDate; set { _startDate = value; OnPropertyChanged(); } }

        public DateTime EndDate { get => _endDate; set { _endDate = value; OnPropertyChanged(); } }

        public ICommand SearchCommand => new DelegateCommand(o => Reload());

        public override void OnClosed()
        {
            // Without detaching, the service keeps a reference to this tab and would still call
            // Reload after the tab closes.
            _faceDetectionService.FaceDetectionEventChanged -= OnFaceDetectionEventChanged;
            _faceDetectionService.FaceDetectionDownloadCompleted -= OnFaceDetectionEventChanged;
            base.OnClosed();
        }

        protected override void ShowChannel(Channel channel)
        {
            _selectedChannel = channel;
            OnPropertyChanged(nameof(SelectedChannel));
            Reload();
        }

        private void OnFaceDetectionEventChanged(object sender, EntityChangedEventArgs<FaceDetectionEvent> e)
        {
            // Events of other channels are ignored, as is any event while no channel is chosen.
            // The reload runs through the view manager's Invoke rather than directly in the
            // handler.
            if (SelectedChannel != null && e.Entity.ChannelId == SelectedChannel.Id)
                _viewManager.Invoke(Reload);
        }

        private void Reload()
        {
            var events = SelectedChannel == null ? Enumerable.Empty<FaceDetectionEvent>() : _faceDetectionService.GetEventsByChannel(SelectedChannel);
            // Both bounds are inclusive, and only the event's StartDate is compared. With the
            // default range, an event starting at 23:59:59 today is kept and one at 00:00:00
            // tomorrow is not. Changing StartDate or EndDate alone does not reload; the list
            // changes only on the next search, channel change or service event.
            FaceEvents = new ObservableCollection<FaceDetectionEvent>(events.Where(e => e.StartDate >= StartDate && e.StartDate <= EndDate));
        }
    }
}
