/*
 * Shows the plate events of one channel. Picking a channel in the device tree stores it and calls
 * Reload. Reload reads that channel's events from the LPR service, marks the days that have
 * events, keeps those between StartDate and EndDate newest first, and then applies the text
 * filter. Changes reported by the LPR service or the alarm manager reload the list only when they
 * belong to the shown channel, and OnClosed drops both subscriptions. Plate corrections are saved
 * through the service, and the alarm switch sets the alarm manager's block flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.LicensePlate
{
    /// <summary>
    /// The licence plate tab: the plates read on the channel chosen in the tree, found by date and
    /// text, corrected by hand, and the switch that blocks the alarms.
    /// </summary>
    public class LicensePlateViewModel : CameraParentTabViewModel, ILicensePlateViewModel
    {
        private readonly ILPRService _lprService;
        private readonly IAlarmManager _alarmManager;
        private RangeObservableCollection<LPREvent> _lprEventList = new RangeObservableCollection<LPREvent>();
        private RangeObservableCollection<LPREvent> _filteredLPREventList = new RangeObservableCollection<LPREvent>();
        private LPREvent _selectedLPREvent;
        private Channel _selectedChannel;
        private DateTime _startDate = DateTime.Today;
        /// <summary>
        /// The default range is the whole of today, from midnight to 23:59:59.
        /// </summary>
        private DateTime _endDate = DateTime.Today.AddDays(1).AddSeconds(-1);
        private string _search;
        private string _plateEditText;
        private List<DateTime> _highlightedDates = new List<DateTime>();
        private bool _hasSecondaryVisualization;

        public LicensePlateViewModel(IViewManager viewManager, ILPRService lprService, IAlarmManager alarmManager, IDeviceTreeViewModel<Channel> deviceTreeViewModel) : base(viewManager)
        {
            _lprService = lprService;
            _alarmManager = alarmManager;
            DeviceTreeViewModel = deviceTreeViewModel;
            if (DeviceTreeViewModel != null)
            {
                DeviceTreeViewModel.DisplayParent = this;
                Children.Add(DeviceTreeViewModel);
                DeviceTreeViewModel.ChannelSelectedChanged += OnChannelSelectedChanged;
            }
            _lprService.LPREventChanged += OnLPREventChanged;
            _alarmManager.LPREventChanged += OnDevicePlate;
        }

        public IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }

        public RangeObservableCollection<LPREvent> LPREventList { get => _lprEventList; set { _lprEventList = value; OnPropertyChanged(); } }

        public RangeObservableCollection<LPREvent> FilteredLPREventList { get => _filteredLPREventList; set { _filteredLPREventList = value; OnPropertyChanged(); } }

        public LPREvent SelectedLPREvent
        {
            get => _selectedLPREvent;
            set
            {
                _selectedLPREvent = value;
                // Selecting an event loads its plate into the edit box; clearing the selection
                // empties the box.
                PlateEditText = value?.Plate;
                OnPropertyChanged();
                OnPropertyChanged(nameof(SelectedLPREventIndex));
            }
        }

        public Device SelectedDevice => SelectedChannel?.Device;

        public Channel SelectedChannel => _selectedChannel;

        public DateTime StartDate { get => _startDate; set { _startDate = value; OnPropertyChanged(); } }

        public DateTime EndDate { get => _endDate; set { _endDate = value; OnPropertyChanged(); } }

        /// <summary>
        /// Changing the text only filters the loaded list again, without a new read from the
        /// service.
        /// </summary>
        public string Search { get => _search; set { _search = value; OnPropertyChanged(); Filter(); } }

        public string PlateEditText { get => _plateEditText; set { _plateEditText = value; OnPropertyChanged(); } }

        public List<DateTime> HighlightedDates { get => _highlightedDates; set { _highlightedDates = value; OnPropertyChanged(); } }

        /// <summary>
        /// -1 when nothing is selected or when the text filter hides the selected event.
        /// </summary>
        public int SelectedLPREventIndex => FilteredLPREventList.IndexOf(SelectedLPREvent);

        public bool HasSecondaryVisualization { get => _hasSecondaryVisualization; set { _hasSecondaryVisualization = value; OnPropertyChanged(); } }

        /// <summary>
        /// Not built: a plate event has no field that keeps it from the cleaning (README).
        /// </summary>
        public ICommand ToggleKeepLog => null;

        public ICommand SearchCommand => new DelegateCommand(o => Reload());

        /// <summary>
        /// Corrects the plate read; the first reading is kept as the original.
        /// </summary>
        public ICommand EditPlateCommand => new DelegateCommand(o =>
        {
            // The entry is trimmed and put in capitals, so " ab12cd " becomes "AB12CD"; an empty
            // result, or one equal to the current plate, saves nothing.
            var plate = PlateEditText?.Trim().ToUpperInvariant();
            if (SelectedLPREvent == null || string.IsNullOrEmpty(plate) || plate == SelectedLPREvent.Plate)
                return;
            // Only the first correction records OriginalPlate: editing AB1 to AB2 and then to AB3
            // leaves AB1 as the original.
            SelectedLPREvent.OriginalPlate = SelectedLPREvent.OriginalPlate ?? SelectedLPREvent.Plate;
            SelectedLPREvent.Plate = plate;
            if (!_lprService.CreateOrUpdate(SelectedLPREvent))
                _viewManager.ShowErrorModal("Error", "SaveError");
        });

        /// <summary>
        /// Fetches again from the device the picture of a plate that has none.
        /// </summary>
        public ICommand ReloadImageCommand => new DelegateCommand(o =>
        {
            var lprEvent = SelectedLPREvent;
            // Nothing is fetched when no channel is known or the picture is already there.
            if (lprEvent?.Channel == null || _lprService.LPRImageExists(lprEvent))
                return;
            _lprService.DownloadLPREvents(lprEvent.Channel, lprEvent.Date, new List<LPREvent> { lprEvent }, CancellationToken.None)
                .ContinueWith(t => { if (t.IsFaulted || t.Result?.Count > 0) _viewManager.ShowErrorModal("Error", "LPRImageDownloadError"); });
        });

        /// <summary>
        /// These only set the alarm manager's block flag; clearing the flag makes alarms active
        /// again.
        /// </summary>
        public ICommand ActivateAlarmCommand => new DelegateCommand(o => _alarmManager.IsAlarmBlocked = false);

        public ICommand DeactivateAlarmCommand => new DelegateCommand(o => _alarmManager.IsAlarmBlocked = true);

        public ICommand SelectedLPREventChangedCommand => new DelegateCommand(o =>
        {
            if (o is LPREvent lprEvent)
                SelectedLPREvent = lprEvent;
        });

        public void OnLPRLogsCleaned() => _viewManager.Invoke(Reload);

        public override void OnClosed()
        {
            // Both services hold this tab through these handlers, so they are removed here to stop
            // reloads after the tab closes.
            _lprService.LPREventChanged -= OnLPREventChanged;
            _alarmManager.LPREventChanged -= OnDevicePlate;
            base.OnClosed();
        }

        protected override void ShowChannel(Channel channel)
        {
            // The field is set directly and both dependent names are raised, since SelectedChannel
            // and SelectedDevice have no setters.
            _selectedChannel = channel;
            OnPropertyChanged(nameof(SelectedChannel));
            OnPropertyChanged(nameof(SelectedDevice));
            Reload();
        }

        private void OnChannelSelectedChanged(object sender, EventArgs e) => ShowChannel(DeviceTreeViewModel.SelectedChannels?.FirstOrDefault());

        private void OnLPREventChanged(object sender, EntityChangedEventArgs<LPREvent> e)
        {
            // Events for other channels are ignored, so only a change to the shown channel reloads
            // the list.
            if (SelectedChannel != null && e.Entity.ChannelId == SelectedChannel.Id)
                _viewManager.Invoke(Reload);
        }

        /// <summary>
        /// A plate a device sent, kept by the AlarmManager with its picture.
        /// </summary>
        private void OnDevicePlate(object sender, IdEventArgs e)
        {
            // The alarm manager hands over only an Id, so the event is read back to learn its
            // channel.
            if (SelectedChannel != null && _lprService.GetEventById(e.Id)?.ChannelId == SelectedChannel.Id)
                _viewManager.Invoke(Reload);
        }

        private void Reload()
        {
            var events = SelectedChannel == null ? new List<LPREvent>() : _lprService.GetEventsByChannel(SelectedChannel);
            // Highlighted days come from all of the channel's events, not only the chosen range,
            // so the calendar also marks days outside it.
            HighlightedDates = events.Select(e => e.Date.Date).Distinct().ToList();
            LPREventList = new RangeObservableCollection<LPREvent>();
            // Both bounds are inclusive; the list is rebuilt rather than cleared, and sorted
            // newest first.
            LPREventList.AddRange(events.Where(e => e.Date >= StartDate && e.Date <= EndDate).OrderByDescending(e => e.Date).ToList());
            Filter();
        }

        private void Filter()
        {
            FilteredLPREventList = new RangeObservableCollection<LPREvent>();
            // An empty search keeps every event; otherwise the trimmed text must appear anywhere
            // in the plate, ignoring case, so "12c" matches AB12CD. A null plate passes only when
            // the search is empty.
            FilteredLPREventList.AddRange(LPREventList.Where(e => string.IsNullOrWhiteSpace(Search) || (e.Plate ?? "").IndexOf(Search.Trim(), StringComparison.OrdinalIgnoreCase) >= 0).ToList());
            // The selected event may have been filtered out, so its index is raised again.
            OnPropertyChanged(nameof(SelectedLPREventIndex));
        }
    }
}
