/*
 * Keeps one channel's schedule at a time as the bound Configuration. It is loaded from the local
 * recording service when the selection changes, and written back only by Save or, as copies, to
 * other checked channels. The private _edited field outlives a cleared selection, so a channel
 * picked again gets its unsaved schedule back instead of a reload. The modal callbacks change
 * Configuration in place and raise its change by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.LocalRecording
{
    /// <summary>
    /// Local recording tab: the weekly schedule of the chosen channel, edited on a copy and saved
    /// through the local recording service, which tells the Windows service that records it; and
    /// the channels' recording state as that service reports it.
    /// </summary>
    public class LocalRecordingViewModel : TabViewModel, ILocalRecordingViewModel
    {
        private readonly ILocalRecordingService _localRecordingService;
        private Channel _selectedChannel;
        /// <summary>
        /// _configuration is what the view binds to and may be null; _edited is the last non-null
        /// configuration, kept while the selection is empty so it can be restored.
        /// </summary>
        private LocalRecordingConfiguration _configuration, _edited;
        private bool _isSaving;
        private List<LocalRecordingChannelStatus> _channelStatus = new List<LocalRecordingChannelStatus>();

        public LocalRecordingViewModel(IViewManager viewManager, ILocalRecordingService localRecordingService, IDeviceTreeViewModel<Channel> deviceTreeViewModel)
            : base(viewManager)
        {
            _localRecordingService = localRecordingService;
            DeviceTreeViewModel = deviceTreeViewModel;
            Children.Add(deviceTreeViewModel);
        }

        public IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }

        /// <summary>
        /// The edited copy of the selected channel's configuration.
        /// </summary>
        public LocalRecordingConfiguration Configuration
        {
            get => _configuration;
            // A null value clears the bound configuration but leaves _edited alone. For example,
            // if channel 7 is edited and the view then passes null and a new copy of channel 7,
            // the copy matches _edited's ChannelId and the edits come back. IsActive is raised too
            // because it reads from the configuration.
            private set { _configuration = value; _edited = value ?? _edited; OnPropertyChanged(); OnPropertyChanged(nameof(IsActive)); }
        }

        public Channel SelectedChannel
        {
            get => _selectedChannel;
            set
            {
                // The tree's reload brings a new copy of the same channel, and the view may pass no
                // channel before it (its row picked again, or another row a reload selects): the
                // schedule edited for that channel stays.
                var same = value != null && value.Id == _edited?.ChannelId;
                _selectedChannel = value;
                OnPropertyChanged();
                if (same)
                    Configuration = _edited;
                else
                    LoadConfiguration();
            }
        }

        /// <summary>
        /// Whether the selected channel's schedule is recorded.
        /// </summary>
        public bool IsActive
        {
            get => Configuration?.IsEnabled ?? false;
            set
            {
                // With no configuration the value is dropped, yet the change is still raised so
                // the view rereads false.
                if (Configuration != null)
                    Configuration.IsEnabled = value;
                OnPropertyChanged();
            }
        }

        public bool IsSaving
        {
            get => _isSaving;
            set { _isSaving = value; OnPropertyChanged(); }
        }

        public List<LocalRecordingChannelStatus> ChannelStatus
        {
            get => _channelStatus;
            private set { _channelStatus = value; OnPropertyChanged(); }
        }

        public ICommand SaveCommand => new DelegateCommand(async o => await Save());
        /// <summary>
        /// Cancel reloads from the service, which replaces both the bound configuration and
        /// _edited, so unsaved edits are dropped.
        /// </summary>
        public ICommand CancelCommand => new DelegateCommand(o => LoadConfiguration());
        public ICommand CopyCommand => new DelegateCommand(o => CopyToCheckedChannels());
        /// <summary>
        /// A parameter that is not a DayOfWeek opens the plan for Sunday.
        /// </summary>
        public ICommand TimePlanSetupCommand => new DelegateCommand(o => SetupTimePlan(o is DayOfWeek day ? day : DayOfWeek.Sunday));
        public ICommand StartServiceCommand => new DelegateCommand(o => ShowServiceResult(_localRecordingService.StartLocalRecordingService()));
        public ICommand StopServiceCommand => new DelegateCommand(o => ShowServiceResult(_localRecordingService.StopLocalRecordingService()));
        public ICommand DeleteChannelCommand => new DelegateCommand(o => DeleteChannel());
        public ICommand RefreshStatusCommand => new DelegateCommand(o => RefreshStatus());

        public void RefreshStatus()
        {
            ChannelStatus = _localRecordingService.GetServiceStatus();
        }

        public async Task<bool> Save()
        {
            // Without a configuration nothing is sent and no error is shown.
            if (Configuration == null)
                return false;
            // IsSaving stays true across the await. The finally resets it even when CreateOrUpdate
            // throws, and the exception still reaches the caller.
            IsSaving = true;
            try
            {
                var saved = await _localRecordingService.CreateOrUpdate(Configuration);
                if (!saved)
                    _viewManager.ShowErrorModal("ErrorTitle", "Settings_Failed_To_Save_Locally");
                return saved;
            }
            finally
            {
                IsSaving = false;
            }
        }

        private void LoadConfiguration()
        {
            // There are three outcomes: no selection clears the configuration, a stored one is
            // wrapped in a new LocalRecordingConfiguration built from it, and otherwise a new one
            // is created for the channel, initialized before it is assigned.
            if (_selectedChannel == null)
            {
                Configuration = null;
                return;
            }
            var stored = _localRecordingService.GetByChannelId(_selectedChannel.Id);
            if (stored != null)
            {
                Configuration = new LocalRecordingConfiguration(stored);
                return;
            }
            var configuration = new LocalRecordingConfiguration { ChannelId = _selectedChannel.Id };
            configuration.Initialize();
            Configuration = configuration;
        }

        /// <summary>
        /// The time plan modal gives the periods of one day and the days they apply to.
        /// </summary>
        private void SetupTimePlan(DayOfWeek dayOfWeek)
        {
            if (Configuration == null)
                return;
            // A day without a schedule opens the modal with an empty list of periods.
            var periods = Configuration.Schedules.FirstOrDefault(s => s.DayOfWeek == dayOfWeek)?.TimePeriods ?? new List<TimePeriod>();
            _viewManager.ShowTimePlanSetupModal(dayOfWeek, periods, plan =>
            {
                // If the modal selects no days, the plan applies to the clicked day alone. For
                // example, Monday is clicked, Monday and Wednesday are selected, and Wednesday has
                // no schedule: a Wednesday schedule is added, then both get the plan's periods.
                foreach (var day in plan.SelectedDays ?? new List<DayOfWeek> { dayOfWeek })
                {
                    var schedule = Configuration.Schedules.FirstOrDefault(s => s.DayOfWeek == day);
                    if (schedule == null)
                        Configuration.Schedules.Add(schedule = new Schedule { DayOfWeek = day });
                    // CloneTimePeriods is called once per day with that day's schedule, so each
                    // schedule receives its own result.
                    schedule.TimePeriods = Configuration.CloneTimePeriods(plan.TimePeriods, schedule);
                }
                // The Configuration object itself is unchanged, so the change is raised by hand
                // for the view to redraw the schedules.
                OnPropertyChanged(nameof(Configuration));
            }, true);
        }

        private void CopyToCheckedChannels()
        {
            if (Configuration == null)
                return;
            // The current channel is skipped. Each other checked channel gets its own ChannelId
            // with the current flags and schedules, and these copies are saved at once, while the
            // current channel's edits stay unsaved.
            var copies = (DeviceTreeViewModel.SelectedChannels ?? new List<Channel>())
                .Where(c => c.Id != Configuration.ChannelId)
                .Select(c => new LocalRecordingConfiguration { ChannelId = c.Id, IsEnabled = Configuration.IsEnabled, IsExtra = Configuration.IsExtra, Schedules = Configuration.CloneSchedules(Configuration.Schedules, false) })
                .ToList();
            if (copies.Count > 0 && !_localRecordingService.CreateOrUpdate(copies))
                _viewManager.ShowErrorModal("ErrorTitle", "Settings_Failed_To_Save_Locally");
        }

        private void DeleteChannel()
        {
            if (_selectedChannel == null)
                return;
            // The id is captured when the command runs, so the callback removes that channel even
            // if the selection changes while the modal is open.
            var channelId = _selectedChannel.Id;
            _viewManager.ShowConfirmationModal("MODAL_REMOVE_TITLE", "MODAL_SETTINGS_REMOVE_LABEL", confirmed =>
            {
                // A cancelled modal or a failed delete leaves everything as it was; a delete that
                // succeeds reloads for the channel selected then.
                if (confirmed && _localRecordingService.DeleteConfiguration(channelId))
                    LoadConfiguration();
            });
        }

        private void ShowServiceResult(ReturnMessageType result)
        {
            // AlreadyDone counts as success, so starting a running service only refreshes the
            // status. Any other result becomes an error text key made of "LocalRecordingService_"
            // and the value's name.
            if (result == ReturnMessageType.Success || result == ReturnMessageType.AlreadyDone)
                RefreshStatus();
            else
                _viewManager.ShowErrorModal("ErrorTitle", "LocalRecordingService_" + result);
        }
    }
}
