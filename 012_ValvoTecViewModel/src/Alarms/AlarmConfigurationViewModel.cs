/*
 * Keeps the tab's Alarms list as a copy of what the alarm service returns. The list is reloaded at
 * construction, after the new or edit modal closes, and whenever the service raises AlarmsChanged.
 * Each command takes its alarm from the command parameter or falls back to SelectedAlarm, and does
 * nothing when both are null. Every change goes through the service's
 * PerformOperationAndLogEvents, which also logs the matching event type.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Alarms
{
    /// <summary>
    /// The alarm configuration tab: the saved alarms, made and edited in the new-alarm modal.
    /// </summary>
    public class AlarmConfigurationViewModel : TabViewModel
    {
        private readonly IAlarmService _alarmService;
        private Alarm _selectedAlarm;

        public ObservableCollection<Alarm> Alarms { get; } = new ObservableCollection<Alarm>();

        public Alarm SelectedAlarm
        {
            get => _selectedAlarm;
            set { _selectedAlarm = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The callback passed to the modal reloads the list.
        /// </summary>
        public ICommand NewAlarmCommand => new DelegateCommand(o => _viewManager.ShowNewAlarmModal(modal => Reload()));

        public ICommand EditAlarmCommand => new DelegateCommand(o =>
        {
            var alarm = o as Alarm ?? SelectedAlarm;
            if (alarm != null)
                _viewManager.ShowNewAlarmModal(modal => Reload(), alarm);
        });

        public ICommand DeleteAlarmCommand => new DelegateCommand(o =>
        {
            var alarm = o as Alarm ?? SelectedAlarm;
            if (alarm != null)
                _viewManager.ShowConfirmationModal("Warning", "DeleteAlarmConfirmation", confirmed =>
                {
                    // Only a confirmed delete reaches the service; nothing reloads here, because
                    // the list follows the service's AlarmsChanged event.
                    if (confirmed)
                        _alarmService.PerformOperationAndLogEvents(alarm, DataOperationType.Delete, EventType.DeleteAlarm);
                });
        });

        /// <summary>
        /// Turns the alarm on or off.
        /// </summary>
        public ICommand ChangeStatusCommand => new DelegateCommand(o =>
        {
            var alarm = o as Alarm ?? SelectedAlarm;
            if (alarm == null)
                return;
            var status = alarm.Status;
            alarm.Status = status == AlarmStatus.Enabled ? AlarmStatus.Disabled : AlarmStatus.Enabled;
            // The service tells of a save only when it succeeded.
            var saved = false;
            // The handler is attached only around the call, so saved is true only if the service
            // raises AlarmsChanged during it, which needs the event to come synchronously.
            // Example: Enabled flips to Disabled, and with no event the alarm goes back to Enabled
            // and an error shows.
            EventHandler<AlarmsChangedEventArgs> onSaved = (s, e) => saved = true;
            _alarmService.AlarmsChanged += onSaved;
            _alarmService.PerformOperationAndLogEvents(alarm, DataOperationType.Update, EventType.EditAlarm);
            _alarmService.AlarmsChanged -= onSaved;
            if (saved)
                return;
            alarm.Status = status;
            _viewManager.ShowErrorModal("Error", "SaveAlarmError");
        });

        public AlarmConfigurationViewModel(IViewManager viewManager, IAlarmService alarmService) : base(viewManager)
        {
            _alarmService = alarmService;
            _alarmService.AlarmsChanged += OnAlarmsChanged;
            Reload();
        }

        public override void OnClosed()
        {
            // Unsubscribing stops the service's event from holding this tab and reloading it after
            // it has closed.
            _alarmService.AlarmsChanged -= OnAlarmsChanged;
            base.OnClosed();
        }

        private void OnAlarmsChanged(object sender, AlarmsChangedEventArgs e)
        {
            // Reload runs through the view manager's Invoke, so the collection is rebuilt there
            // and not on the thread that raised the event.
            _viewManager.Invoke(Reload);
        }

        private void Reload()
        {
            Alarms.Clear();
            foreach (var alarm in _alarmService.GetAll())
                Alarms.Add(alarm);
        }
    }
}
