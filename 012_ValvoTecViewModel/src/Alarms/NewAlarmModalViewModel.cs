/*
 * Edits one alarm across four steps, 0 to 3, and builds it into an Alarm that it hands to the
 * alarm service on confirm. Name, description, type and actions are bound directly, and sources
 * are read from whichever tree the alarm type calls for. The weekly plan is held in _schedule, one
 * period list per day, which RefreshDiaries turns into the seven diary views. Setting
 * SelectedAlarm loads all of these from an existing alarm; Confirm writes them back and closes the
 * modal only when the service reports the save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Alarms
{
    /// <summary>
    /// Makes or edits an alarm in steps: name and type, sources, actions, schedule. An alarm needs
    /// a name and a source; a new one is scheduled all day, every day, until its plan is changed.
    /// </summary>
    public class NewAlarmModalViewModel : ModalViewModelBase, INewAlarmModalViewModel
    {
        /// <summary>
        /// Steps run from 0 to 3, and NextStep and BackStep clamp to that range.
        /// </summary>
        private const int LastStep = 3;
        private readonly IAlarmService _alarmService;
        private Alarm _selectedAlarm;
        private string _selectedAlarmGroup;
        private List<IDiaryControlViewModel> _diaryControlViewModels;
        private List<AlarmType> _alarmTypes;
        private ObservableCollection<BaseAction> _alarmActions = new ObservableCollection<BaseAction>();
        private AlarmType _selectedAlarmType;
        private string _name;
        private string _description;
        private int _selectedStep;
        private bool _isSaving;
        /// <summary>
        /// Holds one list for each DayOfWeek from construction on, so a lookup by any day never
        /// misses.
        /// </summary>
        private readonly Dictionary<DayOfWeek, List<TimePeriod>> _schedule = new Dictionary<DayOfWeek, List<TimePeriod>>();

        public NewAlarmModalViewModel(IViewManager viewManager, IAlarmService alarmService, IDeviceTreeViewModel<Channel> deviceTreeViewModel, IDeviceTreeViewModel<AlarmChannel> alarmTreeViewModel)
            : base(viewManager)
        {
            _alarmService = alarmService;
            DeviceTreeViewModel = deviceTreeViewModel;
            AlarmTreeViewModel = alarmTreeViewModel;
            Children.AddRange(new IViewModelBase[] { deviceTreeViewModel, alarmTreeViewModel });
            // Only the concrete tree type offers IsAlarmIn, so a tree of any other
            // IDeviceTreeViewModel type is left as it is.
            if (alarmTreeViewModel is Controls.DeviceTreeViewModel<AlarmChannel> inputs)
                inputs.IsAlarmIn = true;
            // InspectionLog and UserEventLog are not offered as alarm types here.
            AlarmTypes = Enum.GetValues(typeof(AlarmType)).Cast<AlarmType>().Where(t => t != AlarmType.InspectionLog && t != AlarmType.UserEventLog).ToList();
            // Each day starts with one Alarm period running from today's midnight to one second
            // before the next midnight, 00:00:00 to 23:59:59, which covers the whole day.
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                _schedule[day] = new List<TimePeriod> { new TimePeriod { DayOfWeek = day, PeriodType = PeriodType.Alarm, StartTime = DateTime.Today, EndTime = DateTime.Today.AddDays(1).AddSeconds(-1) } };
            RefreshDiaries();
        }

        public Alarm SelectedAlarm
        {
            get => _selectedAlarm;
            set
            {
                _selectedAlarm = value;
                // A null alarm clears nothing: the fields keep their values and only the
                // notifications fire.
                if (value != null)
                {
                    Name = value.Name;
                    Description = value.Description;
                    // The type is set first because IsAlarmChannelSource, used below to pick which
                    // tree gets the sources, depends on it. A whole-device source marks the device
                    // with a null channel.
                    SelectedAlarmType = value.Type;
                    AlarmActions = new ObservableCollection<BaseAction>(value.Actions);
                    // Every schedule of that day is merged into one period list; a day with no
                    // schedules gets an empty list.
                    foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
                        _schedule[day] = value.Schedules.Where(s => s.DayOfWeek == day).SelectMany(s => s.TimePeriods).ToList();
                    // A local alarm's sources are alarm inputs, the others devices or their channels.
                    if (IsAlarmChannelSource && AlarmTreeViewModel != null)
                        AlarmTreeViewModel.SelectedChannels = AlarmTreeViewModel.DeviceGroupList.SelectMany(g => g.Devices).SelectMany(d => d.Channels).Select(c => c.Content).OfType<AlarmChannel>()
                            .Where(a => value.AlarmSources.Any(s => s.Device?.Id == a.DeviceId && s.ChannelNumber == a.Number)).ToList();
                    else
                        foreach (var source in value.AlarmSources.Where(s => s.Device != null))
                            DeviceTreeViewModel?.SetChannelAsSelected(source.Device, source.IsDevice ? null : source.Device.GetChannelByNumber(source.ChannelNumber));
                    // Rebuilt after the schedule is loaded, so the diaries show the alarm's plan
                    // and not the all-day default.
                    RefreshDiaries();
                }
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsEditing));
                OnPropertyChanged(nameof(TitleKey));
            }
        }

        public string SelectedAlarmGroup
        {
            get => _selectedAlarmGroup;
            set { _selectedAlarmGroup = value; OnPropertyChanged(); }
        }

        public List<IDiaryControlViewModel> DiaryControlViewModels
        {
            get => _diaryControlViewModels;
            set { _diaryControlViewModels = value; OnPropertyChanged(); }
        }

        public List<AlarmType> AlarmTypes
        {
            get => _alarmTypes;
            set { _alarmTypes = value; OnPropertyChanged(); }
        }

        public ObservableCollection<BaseAction> AlarmActions
        {
            get => _alarmActions;
            set { _alarmActions = value; OnPropertyChanged(); }
        }

        public AlarmType SelectedAlarmType
        {
            get => _selectedAlarmType;
            set
            {
                _selectedAlarmType = value;
                SelectedAlarmGroup = GetTypeCategory(value);
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsAlarmChannelSource));
                OnPropertyChanged(nameof(IsDeviceSource));
                OnPropertyChanged(nameof(IsDeviceOnlySource));
            }
        }

        public string Name
        {
            get => _name;
            set { _name = value; OnPropertyChanged(); }
        }

        public string Description
        {
            get => _description;
            set { _description = value; OnPropertyChanged(); }
        }

        public IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }

        public IDeviceTreeViewModel<AlarmChannel> AlarmTreeViewModel { get; }

        public int SelectedStep
        {
            get => _selectedStep;
            set { _selectedStep = value; OnPropertyChanged(); }
        }

        public override string TitleKey => IsEditing ? "EditAlarm" : "NewAlarm";

        /// <summary>
        /// An alarm with Id 0 has not been saved yet, so it still counts as new.
        /// </summary>
        public bool IsEditing => SelectedAlarm != null && SelectedAlarm.Id != 0;

        /// <summary>
        /// The alarm inputs of the devices are the sources of a local alarm.
        /// </summary>
        public bool IsAlarmChannelSource => SelectedAlarmType == AlarmType.AlarmLocal;

        /// <summary>
        /// A throwaway Alarm with only Type set lets the model's IsChannel and IsDevice rules
        /// decide for the selected type.
        /// </summary>
        public bool IsDeviceSource => !IsAlarmChannelSource && !new Alarm { Type = SelectedAlarmType }.IsChannel;

        public bool IsDeviceOnlySource => new Alarm { Type = SelectedAlarmType }.IsDevice;

        public bool IsSaving
        {
            get => _isSaving;
            private set { _isSaving = value; OnPropertyChanged(); }
        }

        public ICommand NewActionCommand => new DelegateCommand(o => _viewManager.ShowNewActionModal(actionModal =>
        {
            // A null CreatedActions adds nothing; the actions are appended, so ones already listed
            // stay.
            foreach (var action in actionModal.CreatedActions ?? new List<BaseAction>())
                AlarmActions.Add(action);
        }, this));

        public ICommand DeleteActionCommand => new DelegateCommand(o =>
        {
            if (o is BaseAction action)
                AlarmActions.Remove(action);
        });

        public ICommand ConfirmCommand => new DelegateCommand(o => Confirm());

        public ICommand NextStepCommand => new DelegateCommand(o =>
        {
            // Leaving step 0 needs a name and leaving step 1 needs a source. A failed check shows
            // its own warning and the step stays; from step 3 the step also stays at 3.
            if ((SelectedStep == 0 && !IsNameValid()) || (SelectedStep == 1 && !AreSourcesValid()))
                return;
            SelectedStep = Math.Min(SelectedStep + 1, LastStep);
        });

        public ICommand BackStepCommand => new DelegateCommand(o => SelectedStep = Math.Max(SelectedStep - 1, 0));

        /// <summary>
        /// Opens the time plan of the day given (a DayOfWeek or its number; today without one); the plan confirmed
        /// goes to every day chosen in it.
        /// </summary>
        public ICommand TimePlanSetupCommand => new DelegateCommand(o =>
        {
            // Example: DayOfWeek.Monday is used as it is, null gives today's day, and a number
            // such as 3, or the string "3", goes through Convert.ToInt32 to Wednesday.
            var day = o is DayOfWeek d ? d : o == null ? DateTime.Today.DayOfWeek : (DayOfWeek)Convert.ToInt32(o);
            // A copy of the day's list is passed, so the modal's edits reach _schedule only
            // through the callback.
            _viewManager.ShowTimePlanSetupModal(day, _schedule[day].ToList(), timePlan =>
            {
                // Each chosen day gets new TimePeriod objects stamped with that day, so no two
                // days share period instances; a null SelectedDays applies the plan to the opened
                // day only.
                foreach (var selected in timePlan.SelectedDays ?? new List<DayOfWeek> { day })
                    _schedule[selected] = timePlan.TimePeriods.Select(p => new TimePeriod { DayOfWeek = selected, PeriodType = p.PeriodType, StartTime = p.StartTime, EndTime = p.EndTime }).ToList();
                RefreshDiaries();
            }, true);
        });

        /// <summary>
        /// Maps a type to the name of its AlarmGroupType, and any type not listed falls to
        /// Detection. Example: Masking gives "Abnormality" and LPRAuthorized gives "LPR".
        /// </summary>
        public string GetTypeCategory(AlarmType type)
        {
            switch (type)
            {
                case AlarmType.VideoLoss:
                case AlarmType.Masking:
                case AlarmType.FullDisk:
                case AlarmType.StorageFailure:
                case AlarmType.StorageNotExist:
                case AlarmType.SystemOffline:
                    return AlarmGroupType.Abnormality.ToString();
                case AlarmType.FaceDetection:
                case AlarmType.FaceRecognition:
                case AlarmType.FaceRecognized:
                case AlarmType.FaceUnrecognized:
                    return AlarmGroupType.Face.ToString();
                case AlarmType.TrafficJunction:
                case AlarmType.LPRAuthorized:
                case AlarmType.LPRUnauthorized:
                    return AlarmGroupType.LPR.ToString();
                case AlarmType.MoveDetection:
                case AlarmType.SmartMotionDetect:
                    return AlarmGroupType.Movement.ToString();
                case AlarmType.CrossLineDetection:
                case AlarmType.CrossRegionDetection:
                case AlarmType.IvsCrossLineDetection:
                case AlarmType.IvsCrossRegionDetection:
                case AlarmType.LeftDetection:
                case AlarmType.TakenAwayDetection:
                case AlarmType.Agglomeration:
                case AlarmType.HumanTraitDetection:
                    return AlarmGroupType.AIAnalysis.ToString();
                default:
                    return AlarmGroupType.Detection.ToString();
            }
        }

        private bool IsNameValid()
        {
            if (!string.IsNullOrWhiteSpace(Name))
                return true;
            _viewManager.ShowWarningMessageModal("Warning", "AlarmNameRequired");
            return false;
        }

        private bool AreSourcesValid()
        {
            if (Sources().Any())
                return true;
            _viewManager.ShowWarningMessageModal("Warning", "AlarmSourceRequired");
            return false;
        }

        private List<AlarmSource> Sources()
        {
            // Local alarms take the selected alarm inputs that have a device, device-level types
            // take the selected devices, and all other types take the selected channels that have
            // a device. Example: two channels of one camera give two AlarmSources with their own
            // numbers.
            if (IsAlarmChannelSource)
                return (AlarmTreeViewModel?.SelectedChannels ?? new List<AlarmChannel>()).Where(a => a.Device != null).Select(a => new AlarmSource(a.Device, a.Number)).ToList();
            if (IsDeviceSource)
                return (DeviceTreeViewModel?.SelectedDevices ?? new List<Device>()).Select(d => new AlarmSource(d)).ToList();
            return (DeviceTreeViewModel?.SelectedChannels ?? new List<Channel>()).Where(c => c.Device != null).Select(c => new AlarmSource(c.Device, c.Number)).ToList();
        }

        private void Confirm()
        {
            // IsSaving blocks a second confirm while a save is running. Name and sources are
            // checked again here, whatever step the navigation has reached.
            if (IsSaving || !IsNameValid() || !AreSourcesValid())
                return;
            IsSaving = true;
            // An edited alarm is changed in place; a new one starts Enabled.
            var alarm = SelectedAlarm ?? new Alarm { Status = AlarmStatus.Enabled };
            // Name has passed IsNameValid, so Trim never meets null; only the name is trimmed.
            alarm.Name = Name.Trim();
            alarm.Description = Description;
            alarm.Type = SelectedAlarmType;
            alarm.AlarmSources = Sources();
            alarm.Actions = AlarmActions.ToList();
            // Days with no periods get no Schedule, and every period is copied with its day, so
            // the saved alarm shares no period objects with _schedule.
            alarm.Schedules = _schedule.Where(s => s.Value.Any()).Select(s => new Schedule { DayOfWeek = s.Key, TimePeriods = s.Value.Select(p => new TimePeriod { DayOfWeek = s.Key, PeriodType = p.PeriodType, StartTime = p.StartTime, EndTime = p.EndTime }).ToList() }).ToList();
            var isNew = alarm.Id == 0;
            // The service tells of a save only when it succeeded.
            var saved = false;
            // saved turns true only if AlarmsChanged is raised during this synchronous call. The
            // handler is removed right after, so later events from other saves do not count.
            EventHandler<AlarmsChangedEventArgs> onSaved = (s, e) => saved = true;
            _alarmService.AlarmsChanged += onSaved;
            _alarmService.PerformOperationAndLogEvents(alarm, isNew ? DataOperationType.Create : DataOperationType.Update, isNew ? EventType.AddAlarm : EventType.EditAlarm);
            _alarmService.AlarmsChanged -= onSaved;
            // Cleared before either outcome, so a failed save lets the user confirm again.
            IsSaving = false;
            if (!saved)
            {
                _viewManager.ShowErrorModal("Error", "SaveAlarmError");
                return;
            }
            // The field is set instead of the property, so the form is not reloaded from the alarm
            // just before the modal closes.
            _selectedAlarm = alarm;
            _viewManager.CloseModal(this, true);
        }

        private void RefreshDiaries()
        {
            // Builds seven diaries in DayOfWeek order, Sunday first, each given that day's period
            // list.
            DiaryControlViewModels = Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().Select(d => (IDiaryControlViewModel)new DiaryControlViewModel { TimePeriods = _schedule[d] }).ToList();
        }
    }
}
