/*
 * Shows every alarm log, newest start time first, and lets the operator set each log's status,
 * comment and keep flag through the log service. Picking a log copies its status into
 * SelectedStatus, and changing SelectedStatus after that saves the log at once. The five Is
 * properties are option-button views of that one value. The AlarmManager's AlarmLogChanged event
 * adds or replaces single logs, while Reload and the filter modal replace the whole list.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Model.Alarms;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Alarms
{
    /// <summary>
    /// The alarm log tab (AlarmView): the logs the AlarmManager opens as the devices raise their
    /// alarms, the status the operator gives each, and the filter modal.
    /// </summary>
    public class AlarmViewModel : TabViewModel
    {
        private readonly IAlarmLogService _alarmLogService;
        private readonly IAlarmManager _alarmManager;
        private AlarmLog _selectedAlarmLog;
        private AlarmLogStatus _selectedStatus = AlarmLogStatus.Pending;

        public ObservableCollection<AlarmLog> AlarmLogs { get; } = new ObservableCollection<AlarmLog>();

        public AlarmLog SelectedAlarmLog
        {
            get => _selectedAlarmLog;
            set
            {
                _selectedAlarmLog = value;
                OnPropertyChanged();
                // The log's own status is copied here, so SelectedStatus equals it and its setter
                // does not save; only a later change by the operator does.
                if (value != null)
                    SelectedStatus = value.AlarmLogStatus;
            }
        }

        /// <summary>
        /// The status the option buttons choose for the selected log; a new one is saved at once.
        /// </summary>
        public AlarmLogStatus SelectedStatus
        {
            get => _selectedStatus;
            set
            {
                _selectedStatus = value;
                // The log's existing comment is passed, so a change of status alone keeps the
                // comment.
                if (SelectedAlarmLog != null && SelectedAlarmLog.AlarmLogStatus != value)
                    Save(SelectedAlarmLog.Comment);
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsIgnored));
                OnPropertyChanged(nameof(IsAnalysing));
                OnPropertyChanged(nameof(IsVerified));
                OnPropertyChanged(nameof(IsFalse));
                OnPropertyChanged(nameof(IsPending));
            }
        }

        /// <summary>
        /// Setting false is ignored: an option button being unchecked must not change the status,
        /// and only the button being checked sets it.
        /// </summary>
        public bool IsIgnored { get => SelectedStatus == AlarmLogStatus.Ignored; set { if (value) SelectedStatus = AlarmLogStatus.Ignored; } }
        public bool IsAnalysing { get => SelectedStatus == AlarmLogStatus.Analysing; set { if (value) SelectedStatus = AlarmLogStatus.Analysing; } }
        public bool IsVerified { get => SelectedStatus == AlarmLogStatus.Verified; set { if (value) SelectedStatus = AlarmLogStatus.Verified; } }
        public bool IsFalse { get => SelectedStatus == AlarmLogStatus.False; set { if (value) SelectedStatus = AlarmLogStatus.False; } }
        public bool IsPending { get => SelectedStatus == AlarmLogStatus.Pending; set { if (value) SelectedStatus = AlarmLogStatus.Pending; } }

        /// <summary>
        /// Counted on each read, so every change to AlarmLogs or to a status is followed by a
        /// PropertyChanged for it.
        /// </summary>
        public int PendingCount => AlarmLogs.Count(a => a.AlarmLogStatus == AlarmLogStatus.Pending);

        /// <summary>
        /// Saves the chosen status of the selected log with the description the view passes.
        /// </summary>
        public ICommand SaveCommand => new DelegateCommand(Save);

        public ICommand FilterCommand => new DelegateCommand(o => _viewManager.ShowAlarmFilterModal(OnFiltered));

        public ICommand KeepLogCommand => new DelegateCommand(o =>
        {
            if (SelectedAlarmLog == null)
                return;
            // Each press toggles KeepLog and saves the whole log; a false result from
            // CreateOrUpdate shows the error modal.
            SelectedAlarmLog.KeepLog = !SelectedAlarmLog.KeepLog;
            if (!_alarmLogService.CreateOrUpdate(SelectedAlarmLog))
                _viewManager.ShowErrorModal("Error", "SaveError");
        });

        public ICommand ReloadCommand => new DelegateCommand(o => Reload());

        public AlarmViewModel(IViewManager viewManager, IAlarmLogService alarmLogService, IAlarmManager alarmManager) : base(viewManager)
        {
            _alarmLogService = alarmLogService;
            _alarmManager = alarmManager;
            _alarmManager.AlarmLogChanged += OnAlarmLogChanged;
            Reload();
        }

        public override void OnClosed()
        {
            _alarmManager.AlarmLogChanged -= OnAlarmLogChanged;
            base.OnClosed();
        }

        private void Reload()
        {
            AlarmLogs.Clear();
            foreach (var log in _alarmLogService.GetAll().OrderByDescending(a => a.StartDateTime))
                AlarmLogs.Add(log);
            OnPropertyChanged(nameof(PendingCount));
        }

        private void Save(object description)
        {
            if (SelectedAlarmLog == null)
                return;
            SelectedAlarmLog.AlarmLogStatus = SelectedStatus;
            // A parameter that is not a string sets the comment to null.
            SelectedAlarmLog.Comment = description as string;
            if (!_alarmLogService.CreateOrUpdate(SelectedAlarmLog))
                _viewManager.ShowErrorModal("Error", "SaveError");
            OnPropertyChanged(nameof(PendingCount));
        }

        private void OnFiltered(bool confirmed, Core.ViewModel.IAlarmFilterModalViewModel filter)
        {
            // A cancelled modal, a filter of another type or a null result leaves the list as it
            // is.
            if (!confirmed || !(filter is AlarmFilterModalViewModel filterModal) || filterModal.FilteredAlarmLogs == null)
                return;
            // The filter's logs are its own copies; the tab shows and saves the ones it loaded.
            var own = _alarmLogService.GetAll().ToDictionary(a => a.Id);
            AlarmLogs.Clear();
            // Each filtered log is swapped for the instance GetAll returned with the same Id; when
            // no such Id exists, the filter's own instance is kept.
            foreach (var log in filterModal.FilteredAlarmLogs)
                AlarmLogs.Add(own.TryGetValue(log.Id, out var mine) ? mine : log);
            OnPropertyChanged(nameof(PendingCount));
        }

        /// <summary>
        /// A log the AlarmManager opened or closed comes in, or replaces its older copy.
        /// </summary>
        private void OnAlarmLogChanged(object sender, IdEventArgs e)
        {
            // The log is read from the service on the thread that raised the event, and the
            // collection is changed only inside Invoke.
            var log = _alarmLogService.GetById(e.Id);
            if (log == null)
                return;
            _viewManager.Invoke(() =>
            {
                var old = AlarmLogs.FirstOrDefault(a => a.Id == log.Id);
                // A log already listed is replaced at its own index, so it keeps its place; a new
                // one goes to index 0, matching the newest-first order of Reload.
                if (old != null)
                    AlarmLogs[AlarmLogs.IndexOf(old)] = log;
                else
                    AlarmLogs.Insert(0, log);
                OnPropertyChanged(nameof(PendingCount));
            });
        }
    }
}
