/*
 * Loads the alarm configuration of one device channel into bindable properties, lets the user edit
 * it, and writes it back, optionally copying the same settings to other alarm inputs. LoadSettings
 * reads an AlarmItem from IDeviceSettingsService for ChannelNumber and copies each field into a
 * property. FillControls then turns the recording, output, tour and snapshot number lists into
 * check item collections for the view. SaveChanges runs the reverse path: checked items become
 * number lists again, and an AlarmItem rebuilt from the properties is sent for the current channel
 * and then for every checked entry of AlarmList. Load and every assignment to ChannelNumber
 * trigger LoadSettings, so Device must be set first for anything to load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.ViewModel.Commands;
using MoreLinq;
using ValvoTec.Core.Utils;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// Device, Load, IsUnsupported and _viewManager are not declared here and come from
    /// BaseDeviceSettings. PTZ and schedule editing go through modal views whose callbacks write
    /// back into PtzControls and PeriodList.
    /// </summary>
    public class AlarmSettingsViewModel : BaseDeviceSettings, IAlarmSettingsViewModel
    {
        private Device _device;

        /// <summary>
        /// Bindable mirrors of ChannelRecordingList, AlarmOutputList, TourList and SnapshotList.
        /// FillControls rebuilds them from the number lists, and SaveChanges reads only their
        /// checked entries back.
        /// </summary>
        private ObservableCollection<CheckItem<int>> _channelRecordingCheckItemList;
        private ObservableCollection<CheckItem<int>> _alarmOutputCheckItemList;
        private ObservableCollection<CheckItem<int>> _tourCheckItemList;
        private ObservableCollection<CheckItem<int>> _snapshotCheckItemList;

        /// <summary>
        /// Also passed to the base constructor; LoadSettings and SaveChanges call this field.
        /// </summary>
        private readonly IDeviceSettingsService _deviceSettingsService;

        /// <summary>
        /// Snapshot of PtzControls taken when the PTZ modal opens. It is a new list of PtzItem
        /// objects built through the constructor, and UpdatePtzControls restores from it when the
        /// modal is not confirmed.
        /// </summary>
        private List<PtzItem> _ptzControlsCopy;

        /// <summary>
        /// Device loaded for current settings
        /// </summary>
        public override Device Device
        {
            get { return _device; }
            set
            {
                _device = value;
                OnPropertyChanged(nameof(Device));
                // AlarmInputsList is computed from Device, so bindings are told to re-read it.
                // Nothing is raised for AlarmInputsList when Device becomes null.
                if (_device != null)
                {
                    OnPropertyChanged(nameof(AlarmInputsList));
                }
            }
        }

        /// <summary>
        /// ChannelRecordingCheckItemList
        /// </summary>
        public ObservableCollection<CheckItem<int>> ChannelRecordingCheckItemList
        {
            get { return _channelRecordingCheckItemList; }
            set
            {
                _channelRecordingCheckItemList = value;
                OnPropertyChanged(nameof(ChannelRecordingCheckItemList));
            }
        }

        /// <summary>
        /// AlarmOutputCheckItemList
        /// </summary>
        public ObservableCollection<CheckItem<int>> AlarmOutputCheckItemList
        {
            get { return _alarmOutputCheckItemList; }
            set
            {
                _alarmOutputCheckItemList = value;
                OnPropertyChanged(nameof(AlarmOutputCheckItemList));
            }
        }

        /// <summary>
        /// TourCheckItemList
        /// </summary>
        public ObservableCollection<CheckItem<int>> TourCheckItemList
        {
            get { return _tourCheckItemList; }
            set
            {
                _tourCheckItemList = value;
                OnPropertyChanged(nameof(TourCheckItemList));
            }
        }

        /// <summary>
        /// SnapshotCheckItemList
        /// </summary>
        public ObservableCollection<CheckItem<int>> SnapshotCheckItemList
        {
            get { return _snapshotCheckItemList; }
            set
            {
                _snapshotCheckItemList = value;
                OnPropertyChanged(nameof(SnapshotCheckItemList));
            }
        }

        /// <summary>
        /// AlarmInputsList
        /// </summary>
        public List<int> AlarmInputsList
        {
            get
            {
                if (Device?.ListAlarmInputs != null)
                {
                    // Device inputs carry zero-based numbers, while this list is one-based: inputs
                    // numbered 0, 1 and 2 give [1, 2, 3]. LoadSettings and SaveChanges undo the
                    // shift with ChannelNumber + 1 and Content - 1.
                    return Device.ListAlarmInputs.Select(o => o.Number + 1).ToList();
                }
                else
                {
                    // A new empty list on each read, so a device without input data produces no
                    // AlarmList entries.
                    return new List<int>();
                }               
            }
        }


        #region Setting Properties

        private bool _isEnabled;
        /// <summary>
        /// Is Alarm Enabled
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged(nameof(IsEnabled));
            }
        }

        private int _eventDuration;
        /// <summary>
        /// Event Duration
        /// </summary>
        public int EventDuration
        {
            get { return _eventDuration; }
            set
            {
                _eventDuration = value;
                OnPropertyChanged(nameof(EventDuration));
            }
        }

        private int _channelNumber;
        /// <summary>
        /// The number of the channel to which the alarm settings belong
        /// </summary>
        public int ChannelNumber
        {
            get { return _channelNumber; }
            set
            {
                _channelNumber = value;
                OnPropertyChanged(nameof(ChannelNumber));
                // Every assignment reloads from the device for the new channel, even when the
                // value is unchanged. On a valid load, any unsaved edits in the other properties
                // are replaced.
                LoadSettings();
            }
        }

        private string _name;
        /// <summary>
        /// Name of the alarm (That is a number, not a text as it seems according to the API manual)
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        private List<Schedule> _periodList;
        /// <summary>
        /// Available days and times when alarm can be triggered
        /// </summary>
        public List<Schedule> PeriodList
        {
            get { return _periodList; }
            set
            {
                _periodList = value;
                OnPropertyChanged(nameof(PeriodList));
            }
        }

        private int _duration;
        /// <summary>
        /// Seconds after which alarm will be triggered in case of event occur
        /// </summary>
        public int Duration
        {
            get { return _duration; }
            set
            {
                _duration = value;
                OnPropertyChanged(nameof(Duration));
            }
        }

        private AlarmOutputType _alarmType;
        /// <summary>
        /// Triggered alarm elementary action type;
        /// Alarm—default alarm mode;
        /// Flicker—alarm LED flickering (IPC does not support currently);
        /// Security—monitoring by observational methods (IPC does not support currently);
        /// </summary>
        public AlarmOutputType AlarmType
        {
            get { return _alarmType; }
            set
            {
                _alarmType = value;
                OnPropertyChanged(nameof(AlarmType));
            }
        }

        private bool _isChannelRecordingEnabled;
        /// <summary>
        /// Is channel recording enabled (Serial ports in addition to net ports)
        /// </summary>
        public bool IsChannelRecordingEnabled
        {
            get { return _isChannelRecordingEnabled; }
            set
            {
                _isChannelRecordingEnabled = value;
                OnPropertyChanged(nameof(IsChannelRecordingEnabled));
            }
        }

        /// <summary>
        /// Filled from the device on load, but overwritten from ChannelRecordingCheckItemList on
        /// save; the check items are what the view edits. The same holds for AlarmOutputList,
        /// TourList and SnapshotList.
        /// </summary>
        private List<int> _channelRecordingList;
        /// <summary>
        /// The number of the channel that will be configured to record an outside alarm
        /// </summary>
        public List<int> ChannelRecordingList
        {
            get { return _channelRecordingList; }
            set
            {
                _channelRecordingList = value;
                OnPropertyChanged(nameof(ChannelRecordingList));
            }
        }

        private int _channelRecordingDelay;
        /// <summary>
        /// Seconds after which recording will be finished after alarm event will be processed
        /// </summary>
        public int ChannelRecordingDelay
        {
            get { return _channelRecordingDelay; }
            set
            {
                _channelRecordingDelay = value;
                OnPropertyChanged(nameof(ChannelRecordingDelay));
            }
        }

        private bool _isAlarmOutputEnabled;
        /// <summary>
        /// Is Alarm Output Enabled
        /// </summary>
        public bool IsAlarmOutputEnabled
        {
            get { return _isAlarmOutputEnabled; }
            set
            {
                _isAlarmOutputEnabled = value;
                OnPropertyChanged(nameof(IsAlarmOutputEnabled));
            }
        }

        private List<int> _alarmOutputList;
        /// <summary>
        /// The number of the alarm output that will be configured to process an outside alarm
        /// </summary>
        public List<int> AlarmOutputList
        {
            get { return _alarmOutputList; }
            set
            {
                _alarmOutputList = value;
                OnPropertyChanged(nameof(AlarmOutputList));
            }
        }

        private int _alarmOutputDelay;
        /// <summary>
        /// Seconds after which alarm will finished after alarm event will be processed
        /// </summary>
        public int AlarmOutputDelay
        {
            get { return _alarmOutputDelay; }
            set
            {
                _alarmOutputDelay = value;
                OnPropertyChanged(nameof(AlarmOutputDelay));
            }
        }

        private bool _isPtzLinkEnabled;
        /// <summary>
        /// Is Ptz Link Enabled
        /// </summary>
        public bool IsPtzLinkEnabled
        {
            get { return _isPtzLinkEnabled; }
            set
            {
                _isPtzLinkEnabled = value;
                OnPropertyChanged(nameof(IsPtzLinkEnabled));
            }
        }

        /// <summary>
        /// Holds the PtzItem list from the device on load, or the list confirmed in the PTZ modal.
        /// SaveChanges sends it as is.
        /// </summary>
        private List<PtzItem> _ptzControls;
        /// <summary>
        /// Describes actions how to direct Ptz to each preset
        /// </summary>
        public List<PtzItem> PtzControls 
        {
            get { return _ptzControls; }
            set
            {
                _ptzControls = value;
                OnPropertyChanged(nameof(PtzControls));
            }
        }

        private bool _isTourEnabled;
        /// <summary>
        /// Is tour enabled
        /// </summary>
        public bool IsTourEnabled
        {
            get { return _isTourEnabled; }
            set
            {
                _isTourEnabled = value;
                OnPropertyChanged(nameof(IsTourEnabled));
            }
        }

        private List<int> _tourList;
        /// <summary>
        /// Tour numbers list
        /// </summary>
        public List<int> TourList
        {
            get { return _tourList; }
            set
            {
                _tourList = value;
                OnPropertyChanged(nameof(TourList));
            }
        }

        private bool _isSnapshotEnabled;
        /// <summary>
        /// Is snap shot enabled
        /// </summary>
        public bool IsSnapshotEnabled
        {
            get { return _isSnapshotEnabled; }
            set
            {
                _isSnapshotEnabled = value;
                OnPropertyChanged(nameof(IsSnapshotEnabled));
            }
        }

        private List<int> _snapshotList;
        /// <summary>
        /// The list ID for a snapshot number
        /// </summary>
        public List<int> SnapshotList
        {
            get { return _snapshotList; }
            set
            {
                _snapshotList = value;
                OnPropertyChanged(nameof(SnapshotList));
            }
        }

        private bool _isShowMessageEnabled;
        /// <summary>
        /// Is show message enabled
        /// </summary>
        public bool IsShowMessageEnabled
        {
            get { return _isShowMessageEnabled; }
            set
            {
                _isShowMessageEnabled = value;
                OnPropertyChanged(nameof(IsShowMessageEnabled));
            }
        }

        private bool _isSendEmailEnabled;
        /// <summary>
        /// Is send email enabled
        /// </summary>
        public bool IsSendEmailEnabled
        {
            get { return _isSendEmailEnabled; }
            set
            {
                _isSendEmailEnabled = value;
                OnPropertyChanged(nameof(IsSendEmailEnabled));
            }
        }

        private bool _isAlarmUploadEnabled;
        /// <summary>
        /// Is alarm upload enabled
        /// </summary>
        public bool IsAlarmUploadEnabled
        {
            get { return _isAlarmUploadEnabled; }
            set
            {
                _isAlarmUploadEnabled = value;
                OnPropertyChanged(nameof(IsAlarmUploadEnabled));
            }
        }

        private bool _isBuzzerEnabled;
        /// <summary>
        /// Is buzzer enabled
        /// </summary>
        public bool IsBuzzerEnabled
        {
            get { return _isBuzzerEnabled; }
            set
            {
                _isBuzzerEnabled = value;
                OnPropertyChanged(nameof(IsBuzzerEnabled));
            }
        }

        /// <summary>
        /// Other alarm inputs, as one-based numbers, that receive a copy of these settings on save.
        /// LoadSettings builds it once and leaves out the channel being edited.
        /// </summary>
        private ObservableCollection<CheckItem<int>> _alarmList;
        public ObservableCollection<CheckItem<int>> AlarmList
        {
            get { return _alarmList; }
            set
            {
                _alarmList = value;
                OnPropertyChanged(nameof(AlarmList));
            }
        }

        /// <summary>
        /// Set false at the start of every LoadSettings call and true only after a valid AlarmItem
        /// has been copied into the properties.
        /// </summary>
        private bool _isAlarmSettingsModalEnabled;
        public bool IsAlarmSettingsModalEnabled
        {
            get { return _isAlarmSettingsModalEnabled; }
            set
            {
                _isAlarmSettingsModalEnabled = value;
                OnPropertyChanged(nameof(IsAlarmSettingsModalEnabled));
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Apply Command
        /// </summary>
        public ICommand ApplyCommand
        {
            // A new DelegateCommand is created on every read of this property; the same holds for
            // the other command properties.
            get { return new DelegateCommand(Apply); }
        }

        /// <summary>
        /// Save Command
        /// </summary>
        public ICommand SaveCommand
        {
            get { return new DelegateCommand(Save); }
        }

        #endregion

        #region Command Properties

        /// <summary>
        /// Define Ptz Controls Command
        /// </summary>
        public ICommand DefinePtzControlsCommand
        {
            get { return new DelegateCommand(DefinePtzControls); }
        }

        /// <summary>
        /// Schedule Command
        /// </summary>
        public ICommand ScheduleCommand
        {
            get { return new DelegateCommand(Schedule); }
        }

        #endregion

        public AlarmSettingsViewModel(IViewManager viewManager, IDeviceSettingsService deviceSettingsService)
            : base(viewManager, deviceSettingsService)
        {
            // The view is marked busy as soon as the view model is built, before any settings are
            // loaded.
            _viewManager.SetBusy();
            _deviceSettingsService = deviceSettingsService;
        }

        #region Base Methods

        public override void Load()
        {
            // Base loading runs first. If Device is still null at this point, LoadSettings returns
            // without loading.
            base.Load();

            LoadSettings();
        }

        #endregion       

        #region Helpers

        private bool SaveChanges()
        {
            _viewManager.SetBusy();

            // Only checked entries survive, and their Content numbers replace the list read at
            // load. This expects the check item collections and AlarmList that exist only after a
            // valid LoadSettings.
            List<CheckItem<int>> listChannelRecording = ChannelRecordingCheckItemList.Where(checkItem => checkItem.IsChecked).ToList();
            ChannelRecordingList = listChannelRecording.Select(checkItem => checkItem.Content).ToList();

            List<CheckItem<int>> listAlarmOutput = AlarmOutputCheckItemList.Where(checkItem => checkItem.IsChecked).ToList();
            AlarmOutputList = listAlarmOutput.Select(checkItem => checkItem.Content).ToList();

            List<CheckItem<int>> listTour = TourCheckItemList.Where(checkItem => checkItem.IsChecked).ToList();
            TourList = listTour.Select(checkItem => checkItem.Content).ToList();

            List<CheckItem<int>> listSnapshot = SnapshotCheckItemList.Where(checkItem => checkItem.IsChecked).ToList();
            SnapshotList = listSnapshot.Select(checkItem => checkItem.Content).ToList();

            // One AlarmItem is built from the properties. Lists such as PeriodList and PtzControls
            // are assigned by reference.
            AlarmItem alarmItem = new AlarmItem
            {
                IsEnabled = IsEnabled,
                ChannelNumber = ChannelNumber,
                EventDuration = EventDuration,
                Name = Name,
                PeriodList = PeriodList,
                Duration = Duration,
                AlarmType = AlarmType,
                IsChannelRecordingEnabled = IsChannelRecordingEnabled,
                ChannelRecordingList = ChannelRecordingList,
                ChannelRecordingDelay = ChannelRecordingDelay,
                IsAlarmOutputEnabled = IsAlarmOutputEnabled,
                AlarmOutputList = AlarmOutputList,
                AlarmOutputDelay = AlarmOutputDelay,
                IsPtzLinkEnabled = IsPtzLinkEnabled,
                PtzControls = PtzControls,
                IsTourEnabled = IsTourEnabled,
                TourList = TourList,
                IsSnapshotEnabled = IsSnapshotEnabled,
                SnapshotList = SnapshotList,
                IsShowMessageEnabled = IsShowMessageEnabled,
                IsSendEmailEnabled = IsSendEmailEnabled,
                IsAlarmUploadEnabled = IsAlarmUploadEnabled,
                IsBuzzerEnabled = IsBuzzerEnabled
            };

            // The channel being edited is written first, and its outcome seeds the combined
            // result.
            bool result = _deviceSettingsService.SetAlarmSettings(Device, alarmItem);

            // The same AlarmItem instance is reused for each checked input; only its ChannelNumber
            // changes. Checked entries 2 and 4 write the settings to channels 1 and 3. Any failure
            // makes the method return false, but the remaining channels are still written.
            AlarmList.Where(a => a.IsChecked)
                .ForEach(a =>
                {
                    // Content is the one-based number from AlarmInputsList; subtracting one gives
                    // the zero-based form that ChannelNumber uses.
                    alarmItem.ChannelNumber = a.Content - 1;
                    if (!_deviceSettingsService.SetAlarmSettings(Device, alarmItem))
                    {
                        result = false;
                    }
                });

            return result;
        }

        /// <summary>
        /// Callback of the PTZ modal. On confirm, the returned list becomes PtzControls and a fresh
        /// snapshot is taken, so a later cancel returns to the confirmed state. On cancel,
        /// PtzControls is rebuilt from copies of the snapshot, and the snapshot stays intact for
        /// further cancels.
        /// </summary>
        private void UpdatePtzControls(bool isSelected, List<PtzItem> ptzItems)
        {
            if (isSelected)
            {
                PtzControls = ptzItems;
                _ptzControlsCopy = PtzControls.Select(item => new PtzItem(item.Action.ToString(), item.Value)).ToList();
            }
            else
            {
                PtzControls = _ptzControlsCopy.Select(item => new PtzItem(item.Action.ToString(), item.Value)).ToList();
            }
        }

        private void FillControls()
        {
            // Select followed by ToList hands FillCheckItem a new list, not ChannelRecordingList
            // itself.
            ChannelRecordingCheckItemList = new ObservableCollection<CheckItem<int>>(ChannelRecordingList.Select(n => n)
                .ToList()
                .FillCheckItem(Device));

            // Alarm outputs come from the device's own output list. Each output number becomes one
            // check item, checked when it appears in AlarmOutputList. Outputs 0, 1 and 2 with
            // AlarmOutputList [1] give three items, with only 1 checked. These numbers keep the
            // device's zero-based value, unlike AlarmInputsList. Without output data, the
            // collection is empty.
            List<CheckItem<int>> listAlarmOutput = new List<CheckItem<int>>();
            if (Device?.ListAlarmOutputs != null)
            {
                listAlarmOutput = Device.ListAlarmOutputs.Select(o => o.Number).ToList()
                    .Select(id => new CheckItem<int>(id, false, true) { IsChecked = !AlarmOutputList.Select(n => n).ToList().IndexOf(id).Equals(-1) })
                    .ToList();
            }
            AlarmOutputCheckItemList = new ObservableCollection<CheckItem<int>>(listAlarmOutput);

            TourCheckItemList = new ObservableCollection<CheckItem<int>>(TourList.Select(n => n)
                .ToList()
                .FillCheckItem(Device));
            SnapshotCheckItemList = new ObservableCollection<CheckItem<int>>(SnapshotList.Select(n => n)
                .ToList()
                .FillCheckItem(Device));

            OnPropertyChanged(nameof(ChannelRecordingCheckItemList));
            OnPropertyChanged(nameof(AlarmOutputCheckItemList));
            OnPropertyChanged(nameof(TourCheckItemList));
            OnPropertyChanged(nameof(SnapshotCheckItemList));
        }

        #endregion

        #region Public Methods

        private void LoadSettings()
        {
            // Disabled before any early return, so the modal stays disabled whenever loading stops
            // short.
            IsAlarmSettingsModalEnabled = false;

            // Device is still null when ChannelNumber is assigned before Device, so that setter's
            // call simply returns here.
            if (_deviceSettingsService == null || Device == null)
            {
                return;
            }

            // Any multibox alarm output marks the whole view unsupported, and the settings are
            // then not queried.
            if (Device.ListAlarmOutputs != null && Device.ListAlarmOutputs.Any(a => a.IsMultibox))
            {
                IsUnsupported = true;
                return;
            }

            // An error modal is shown only when both the alarm input and the alarm output counts
            // are missing or zero; one nonzero count is enough to continue.
            if ((!Device.AlarmInputs.HasValue || Device.AlarmInputs == 0) && (!Device.AlarmOutputs.HasValue || Device.AlarmOutputs == 0))
            {
                _viewManager.ShowErrorModal("ErrorTitle", "UnavailableInDualCamera", null, true);
                return;
            }

            // Settings are read for the current ChannelNumber. A null result is treated as a
            // failed read and shown as an error.
            AlarmItem loadedSettings = _deviceSettingsService.GetAlarmSettings(Device, ChannelNumber);
            if (loadedSettings == null)
            {
                _viewManager.ShowErrorModal("ErrorTitle", "GeneralSettingsError", null, true);
                return;
            }

            // An invalid item marks the view unsupported and leaves every property at its previous
            // value.
            IsUnsupported = !loadedSettings.IsValid;
            if (loadedSettings.IsValid)
            {
                IsEnabled = loadedSettings.IsEnabled;
                EventDuration = loadedSettings.EventDuration;
                Name = loadedSettings.Name;
                PeriodList = loadedSettings.PeriodList;
                Duration = loadedSettings.Duration;
                AlarmType = loadedSettings.AlarmType;
                IsChannelRecordingEnabled = loadedSettings.IsChannelRecordingEnabled;
                ChannelRecordingList = loadedSettings.ChannelRecordingList;
                ChannelRecordingDelay = loadedSettings.ChannelRecordingDelay;
                IsAlarmOutputEnabled = loadedSettings.IsAlarmOutputEnabled;
                AlarmOutputList = loadedSettings.AlarmOutputList;
                AlarmOutputDelay = loadedSettings.AlarmOutputDelay;
                IsPtzLinkEnabled = loadedSettings.IsPtzLinkEnabled;
                PtzControls = loadedSettings.PtzControls;
                IsTourEnabled = loadedSettings.IsTourEnabled;
                TourList = loadedSettings.TourList;
                IsSnapshotEnabled = loadedSettings.IsSnapshotEnabled;
                SnapshotList = loadedSettings.SnapshotList;
                IsShowMessageEnabled = loadedSettings.IsShowMessageEnabled;
                IsSendEmailEnabled = loadedSettings.IsSendEmailEnabled;
                IsAlarmUploadEnabled = loadedSettings.IsAlarmUploadEnabled;
                IsBuzzerEnabled = loadedSettings.IsBuzzerEnabled;

                IsAlarmSettingsModalEnabled = true;

                // Must follow the property copies, because the check items are derived from the
                // freshly loaded number lists.
                FillControls();

                // Built only while null. Reloads after Apply or a ChannelNumber change keep the
                // list made for the first loaded channel, along with the checks the user set. The
                // edited channel is left out by comparing one-based numbers: channel 0 drops entry
                // 1.
                if (AlarmList == null)
                {
                    AlarmList = new ObservableCollection<CheckItem<int>>();
                    AlarmInputsList.Where(a => a != ChannelNumber + 1).ForEach(a =>
                    {
                        AlarmList.Add(new CheckItem<int>(a, false, true));
                    });

                    OnPropertyChanged(nameof(AlarmList));
                }
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Saves and reports the outcome, then reloads from the device so the view shows what the
        /// device now holds, whether or not the save succeeded.
        /// </summary>
        private void Apply(object obj)
        {
            if (SaveChanges())
            {
                _viewManager.ShowMessageModal("Success", "Success");
            }
            else
            {
                _viewManager.ShowWarningMessageModal("UpdateTitle", "UpdateError");
            }

            LoadSettings();
        }

        /// <summary>
        /// Unlike Apply, no reload follows. Both message callbacks close this view, so it closes
        /// after a success and after a failure alike.
        /// </summary>
        private void Save(object obj)
        {
            if (SaveChanges())
            {
                _viewManager.ShowMessageModal("Success", "Success", null, FinalAlarmSave);
            }
            else
            {
                _viewManager.ShowWarningMessageModal("UpdateTitle", "UpdateError", FinalAlarmSaveError);
            }
        }

        /// <summary>
        /// Closes this view through the view manager after the success message.
        /// </summary>
        private void FinalAlarmSave(bool flag)
        {
            _viewManager.CloseModal(this, true, false);
        }

        /// <summary>
        /// Closes this view after the failure warning, with the same arguments as on success.
        /// </summary>
        private void FinalAlarmSaveError(bool flag)
        {
            _viewManager.CloseModal(this, true, false);
        }

        /// <summary>
        /// The snapshot is taken before the modal opens, so UpdatePtzControls can restore the state
        /// from before this edit. The modal receives the device and the current PtzControls list
        /// itself.
        /// </summary>
        private void DefinePtzControls(object obj)
        {
            _ptzControlsCopy = PtzControls.Select(item => new PtzItem(item.Action.ToString(), item.Value)).ToList();
            _viewManager.ShowAlarmSettingsPtzModalView(_device, PtzControls, UpdatePtzControls);
        }

        private void Schedule(object obj)
        {
            // Passes the current PeriodList to the schedule view; the edited schedule comes back
            // through PeriodScheduleCallback.
            _viewManager.ShowAlarmPeriodScheduleView(PeriodList, PeriodScheduleCallback);
        }

        private void PeriodScheduleCallback(bool result, List<Schedule> timeSchedule)
        {
            // PeriodList is replaced only on a positive result; otherwise the previous schedule is
            // kept. The new list reaches the device with the next save.
            if (result)
            {
                PeriodList = timeSchedule;
            }
        }
        #endregion

    }
}
