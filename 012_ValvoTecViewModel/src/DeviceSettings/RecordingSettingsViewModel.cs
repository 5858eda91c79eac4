/*
 * Backs a dialog that edits one device channel's recording settings on two tabs: a weekly
 * recording schedule (SelectedIndex 0) and record-control values for pre-recording time and the
 * main and extra stream recording types (SelectedIndex 1). The schedule is held as an 8×5 grid of
 * diary controls: one row per day (seven weekdays plus a holiday row) and one column per
 * PeriodTypeMap entry. Load and tab changes read the selected tab from IDeviceSettingsService into
 * these properties. Apply and Save write that tab to Channel and to every checked entry of
 * ChannelList, then read it back. Range edits on the schedule go through UpdateDiaryControls,
 * which holds each day to at most six merged periods, sorts out Motion_Alarm against separate
 * Alarm and Motion cells, and copies the edit to the other checked days. Whenever the limit is
 * exceeded, it rolls cells back to their WasChecked state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using MoreLinq;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// Each Update* and Save* method reads or writes through Channel, so Channel is assigned before
    /// Load or any command runs; SelectedIndex decides which tab those methods touch.
    /// </summary>
    public class RecordingSettingsViewModel : BaseDeviceSettings, IRecordingSettingsViewModel
    {
        /// <summary>
        /// Kept alongside the copy passed to the base class; every read and write of recording
        /// settings in this class goes through this field.
        /// </summary>
        private IDeviceSettingsService _deviceSettingsService;

        private int _preRecordingTime;
        private RecordingType _mainStreamRecordingType;
        private RecordingType? _extraStreamRecordingType;

        private bool _isScheduleTabEnabled;
        private bool _isRecordControlTabEnabled;

        /// <summary>
        /// Eight check items with Content 0..7, created in the constructor in that order. The Bind*
        /// properties look entries up by Content, and UpdateDiaryControls copies an edit to every
        /// checked entry.
        /// </summary>
        List<CheckItem<int>> _days;

        /// <summary>
        /// Other channels of the same device, built in Load; checked entries receive the same
        /// settings as Channel when saving.
        /// </summary>
        private ObservableCollection<CheckItem<Channel>> _channelList;

        private Channel _channel;

        #region Channel

        /// <summary>
        /// Keeps Device in step with the channel: a null channel clears Device, otherwise Device
        /// becomes the channel's owning device.
        /// </summary>
        public Channel Channel
        {
            get
            {
                return _channel;
            }
            set
            {
                _channel = value;
                if (_channel == null)
                    Device = null;
                else
                    Device = _channel.Device;
                OnPropertyChanged(nameof(Channel));
            }
        }
        #endregion

        /// <summary>
        /// The position in this list is the column index of DiaryControlViewModels and the
        /// typeIndex used by every schedule method, so reordering it remaps every column.
        /// </summary>
        public static readonly List<PeriodType> PeriodTypeMap = new List<PeriodType>() { PeriodType.Normal, PeriodType.Motion, PeriodType.Alarm, PeriodType.Motion_Alarm, PeriodType.Intelligent };
        /// <summary>
        /// Indexed as [day][typeIndex], with 8 rows of 5 controls built in the constructor; it
        /// holds the schedule state that Save writes and Update refills.
        /// </summary>
        public List<List<IDiaryControlViewModel>> DiaryControlViewModels { get; set; }
        private int _selectedIndex;

        /// <summary>
        /// Reads true only when all eight day items are checked, holiday included. Setting it
        /// checks or unchecks them all and raises every Bind* day property so each checkbox
        /// refreshes.
        /// </summary>
        public bool BindWeek
        {
            get { return _days.All(day => day.IsChecked); } 
            set
            {
                _days.ForEach(day => day.IsChecked = value);
                OnPropertyChanged("BindWeek");
                OnPropertyChanged("BindSunday");
                OnPropertyChanged("BindMonday");
                OnPropertyChanged("BindTuesday");
                OnPropertyChanged("BindWednesday");
                OnPropertyChanged("BindThursday");
                OnPropertyChanged("BindFriday");
                OnPropertyChanged("BindSaturday");
                OnPropertyChanged("BindHoliday");
            }
        }

        public bool BindSunday
        {
            // First never fails here because the constructor adds Content values 0..7; the same
            // holds for the other day properties, where 7 is the holiday row.
            get { return _days.First(day => day.Content == 0).IsChecked; }
            set 
            { 
                _days.First(day => day.Content == 0).IsChecked = value;
                OnPropertyChanged("BindSunday");
                // Changing one day can change whether all days are checked, so BindWeek is
                // re-raised as well.
                OnPropertyChanged("BindWeek");
            }
        }

        public bool BindMonday
        {
            get { return _days.First(day => day.Content == 1).IsChecked; }
            set
            {
                _days.First(day => day.Content == 1).IsChecked = value;
                OnPropertyChanged("BindMonday");
                OnPropertyChanged("BindWeek");
            }
        }

        public bool BindTuesday
        {
            get { return _days.First(day => day.Content == 2).IsChecked; }
            set
            {
                _days.First(day => day.Content == 2).IsChecked = value;
                OnPropertyChanged("BindTuesday");
                OnPropertyChanged("BindWeek");
            }
        }

        public bool BindWednesday
        {
            get { return _days.First(day => day.Content == 3).IsChecked; }
            set
            {
                _days.First(day => day.Content == 3).IsChecked = value;
                OnPropertyChanged("BindWednesday");
                OnPropertyChanged("BindWeek");
            }
        }

        public bool BindThursday
        {
            get { return _days.First(day => day.Content == 4).IsChecked; }
            set
            {
                _days.First(day => day.Content == 4).IsChecked = value;
                OnPropertyChanged("BindThursday");
                OnPropertyChanged("BindWeek");
            }
        }

        public bool BindFriday
        {
            get { return _days.First(day => day.Content == 5).IsChecked; }
            set
            {
                _days.First(day => day.Content == 5).IsChecked = value;
                OnPropertyChanged("BindFriday");
                OnPropertyChanged("BindWeek");
            }
        }

        public bool BindSaturday
        {
            get { return _days.First(day => day.Content == 6).IsChecked; }
            set
            {
                _days.First(day => day.Content == 6).IsChecked = value;
                OnPropertyChanged("BindSaturday");
                OnPropertyChanged("BindWeek");
            }
        }

        public bool BindHoliday
        {
            get { return _days.First(day => day.Content == 7).IsChecked; }
            set
            {
                _days.First(day => day.Content == 7).IsChecked = value;
                OnPropertyChanged("BindHoliday");
                OnPropertyChanged("BindWeek");
            }
        }

        public int PreRecordingTime
        {
            get { return _preRecordingTime; }
            set
            {
                _preRecordingTime = value;
                OnPropertyChanged("PreRecordingTime");
            }
        }

        public RecordingType MainStreamRecordingType
        {
            get { return _mainStreamRecordingType; }
            set
            {
                _mainStreamRecordingType = value;
                OnPropertyChanged("MainStreamRecordingType");
            }
        }

        public RecordingType? ExtraStreamRecordingType
        {
            get { return _extraStreamRecordingType; }
            set
            {
                _extraStreamRecordingType = value;
                OnPropertyChanged("ExtraStreamRecordingType");
            }
        }

        /// <summary>
        /// Notifies only on a real change; 0 selects the schedule tab and 1 the record-control tab,
        /// and OnTabChanged reloads whichever tab it names.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value != _selectedIndex)
                {
                    _selectedIndex = value;
                    OnPropertyChanged("SelectedIndex");                               
                }
            }
        }

        public ObservableCollection<CheckItem<Channel>> ChannelList
        {
            get { return _channelList; }
            set
            {
                _channelList = value;
                OnPropertyChanged("ChannelList");
            }
        }

        /// <summary>
        /// Read only after Load has raised it for a non-null Channel; true when the device has more
        /// than one channel to copy to.
        /// </summary>
        public bool IsCopyComboVisible => Channel.Device.Channels.Count>1;
        
        public ICommand RecordingTimePlanCommand
        {
            get
            {
                return new DelegateCommand(o =>
                {
                    // The command parameter is the day row, 0..7, and is also cast to
                    // DayOfWeekAndHoliday for the modal.
                    var day = Convert.ToInt32(o);
                    var list = DiaryControlViewModels[day];

                    var timePeriods = new List<TimePeriod>();
                    // Flattens the day's five type controls into one list, so the modal receives
                    // every period of that day regardless of type.
                    foreach (var diaryControlViewModel  in list)
                    {
                        foreach (var timePeriod in diaryControlViewModel.TimePeriods)
                        {
                            timePeriods.Add(timePeriod);
                        }
                    }
                    //Формируем и вызываем модальное окно
                    _viewManager.ShowRecordingTimePlanModal(
                        (DayOfWeekAndHoliday)day, timePeriods, result =>
                        {
                            // A null result leaves the grid unchanged; otherwise the returned
                            // periods replace the schedule of every day the modal reports as
                            // selected.
                            if (result != null)
                            {
                                VisualTimePeriodFill(result.SelectedDays, result.TimePeriods);
                            }
                        }
                        , false);
                });
            }
        }
        #region property
        public bool IsScheduleTabEnabled
        {
            get { return _isScheduleTabEnabled; }
            set
            {
                _isScheduleTabEnabled = value;
                OnPropertyChanged(nameof(IsScheduleTabEnabled));
                OnPropertyChanged(nameof(IsSelectedTabEnabled));
            }
        }

        public bool IsRecordControlTabEnabled
        {
            get { return _isRecordControlTabEnabled; }
            set
            {
                _isRecordControlTabEnabled = value;
                OnPropertyChanged(nameof(IsRecordControlTabEnabled));
                OnPropertyChanged(nameof(IsSelectedTabEnabled));
            }
        }

        public bool IsSelectedTabEnabled
        {
            get
            {
                // True only when the tab currently shown has finished a successful read; an index
                // other than 0 or 1 always gives false.
                return (SelectedIndex == 0 && IsScheduleTabEnabled) || (SelectedIndex == 1 && IsRecordControlTabEnabled);
            }
        }

        #endregion

        #region Command

        public ICommand OnTabChanged
        {
            get
            {
                return new DelegateCommand(o =>
                {
                    UpdateSelectedTabContent();
                });
            }
        }

        /// <summary>
        /// Saves, then re-reads the tab so the controls show what the device holds after the write;
        /// the dialog stays open.
        /// </summary>
        public ICommand ApplyCommand
        {
            get
            {
                return new DelegateCommand(o =>
                {
                    SaveSelectedTabContent();
                    UpdateSelectedTabContent();
                });
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                return new DelegateCommand(o =>
                {
                    // The modal closes with a true result only when the write to Channel and every
                    // checked copy target all succeeded; after a failure it stays open, and the
                    // save already re-read the tab.
                    if (SaveSelectedTabContent())
                    {
                        _viewManager.CloseModal(this, true);
                    }
                });
            }
        }

        #endregion

        /// <summary>
        /// diaryControlFactory is called 40 times (8 days × 5 types), and each control is also
        /// registered in Children.
        /// </summary>
        public RecordingSettingsViewModel(IViewManager viewManager, IDeviceSettingsService deviceSettingsService, Func<IRecordingDiaryControlViewModel> diaryControlFactory)
            : base(viewManager, deviceSettingsService)
        {
            _isScheduleTabEnabled = true;
            _isRecordControlTabEnabled = true;
            _days = new List<CheckItem<int>>();

            _deviceSettingsService = deviceSettingsService;

            DiaryControlViewModels = new List<List<IDiaryControlViewModel>>();
            // Row index 0..7 is both the day item's Content and the DiaryControlViewModels row,
            // which is what ties the Bind* properties to the schedule rows.
            for (int day = 0; day < 8; day++)
            {
                _days.Add(new CheckItem<int>(day));

                var diaryControlsForOneDayList = new List<IDiaryControlViewModel>();
                // Five columns, one per PeriodTypeMap entry; column i always stands for
                // PeriodTypeMap[i].
                for (int i = 0; i < 5; i++)
                {
                    var diaryControlViewModel = diaryControlFactory();
                    diaryControlsForOneDayList.Add(diaryControlViewModel);
                    Children.Add(diaryControlViewModel);
                }
                DiaryControlViewModels.Add(diaryControlsForOneDayList);
            }
        }

        #region save
        /// <summary>
        /// Writes only the fields of the selected tab into a fresh RecordingSettings, sends it to
        /// Channel and then to each checked channel, and returns true only if every write
        /// succeeded. For an index other than 0 or 1 nothing is written, result stays true and the
        /// success message is shown.
        /// </summary>
        private bool SaveSelectedTabContent()
        {
            _viewManager.SetBusy();

            var recordingSettings = new RecordingSettings();
            var result = true;

            if (SelectedIndex == 0)
            {
                // Mirrors the grid shape: RecordingSchedules[day][typeIndex] carries the
                // TimePeriods of DiaryControlViewModels[day][typeIndex].
                recordingSettings.RecordingSchedules = new List<List<Schedule>>();
                for (int i = 0; i < DiaryControlViewModels.Count; i++)
                {
                    recordingSettings.RecordingSchedules.Add(new List<Schedule>());
                    for (int j = 0; j < DiaryControlViewModels[i].Count; j++)
                    {
                        recordingSettings.RecordingSchedules[i].Add(new Schedule());
                        recordingSettings.RecordingSchedules[i][j].TimePeriods = DiaryControlViewModels[i][j].TimePeriods;
                    }
                }

                result = _deviceSettingsService.SetRecordingPlanSettings(Channel, recordingSettings);
                // A failed copy only clears result; the loop still tries the remaining checked
                // channels, so some targets may be updated while others are not.
                foreach (var channel in _channelList)
                {
                    if (channel.IsChecked && !_deviceSettingsService.SetRecordingPlanSettings(channel.Content, recordingSettings))
                    {
                        result = false;
                    }
                }

                // Re-reads the tab from Channel after writing, so the grid shows the device's
                // state rather than the unsaved edits.
                UpdateSchedulePageTabContent();
            }
            else if (SelectedIndex == 1)
            {
                recordingSettings.PreRecordingTime = PreRecordingTime;
                recordingSettings.MainStreamRecordingType = MainStreamRecordingType;
                recordingSettings.ExtraStreamRecordingType = ExtraStreamRecordingType;

                result = _deviceSettingsService.SetRecordingControlSettings(Channel, recordingSettings);
                foreach (var channel in _channelList)
                {
                    if (channel.IsChecked && !_deviceSettingsService.SetRecordingControlSettings(channel.Content, recordingSettings))
                    {
                        result = false;
                    }
                }

                UpdateRecordSettingsTabContent();
            }

            // Both outcomes reuse the same header resource; only the body text and the modal kind
            // differ.
            if (result)
                _viewManager.ShowMessageModal(Resources.Localization.Views.MessageModal_RecordSettingsSaveSuccessfullyHeader, Resources.Localization.Views.MessageModal_RecordSettingsSaveSuccessfullyText);
            else
                _viewManager.ShowWarningMessageModal(Resources.Localization.Views.MessageModal_RecordSettingsSaveSuccessfullyHeader, Resources.Localization.Views.MessageModal_RecordSettingsSaveWarningText);

            return result;
        }

        #endregion

        #region update
        /// <summary>
        /// Indexes 0 and 1 refresh one tab each; any other value refreshes both tabs.
        /// </summary>
        private void UpdateSelectedTabContent()
        {
            switch (_selectedIndex)
            {
                //Расписание
                case 0:
                    UpdateSchedulePageTabContent();
                    break;
                //Настройки записи
                case 1:
                    UpdateRecordSettingsTabContent();
                    break;
                default:
                    UpdateAllTabContent();
                    break;
            }
        }

        private void UpdateAllTabContent()
        {
            UpdateSchedulePageTabContent();
            UpdateRecordSettingsTabContent();
        }

        /// <summary>
        /// Disables the schedule tab before reading and re-enables it only after a valid read. A
        /// null result shows an error modal and leaves the tab disabled; an invalid result sets
        /// IsUnsupported and also leaves it disabled.
        /// </summary>
        private void UpdateSchedulePageTabContent()
        {
            _viewManager.SetBusy();

            IsScheduleTabEnabled = false;
            var recordingSettings = _deviceSettingsService.GetRecordingPlanSettings(Channel);
            if (recordingSettings != null)
            {
                IsUnsupported = !recordingSettings.IsValid;

                if (recordingSettings.IsValid)
                {
                    // Rows follow the device's schedule count and columns follow the local grid,
                    // so the device data must have at most 8 rows and at least 5 entries per row
                    // for the indexes to stay in range.
                    for (int i = 0; i < recordingSettings.RecordingSchedules.Count; i++)
                    {
                        for (int j = 0; j < DiaryControlViewModels[i].Count; j++)
                        {
                            DiaryControlViewModels[i][j].TimePeriods = recordingSettings.RecordingSchedules[i][j].TimePeriods;
                        }
                    }
                    // The grid list itself is not replaced, so the notification is raised by hand
                    // for bindings that read DiaryControlViewModels.
                    OnPropertyChanged(nameof(DiaryControlViewModels));

                    IsScheduleTabEnabled = true;
                }
            }
            else
                _viewManager.ShowErrorModal(Resources.Localization.Views.MessageModal_ReadRecordSettingsErrorHeader,
                    Resources.Localization.Views.MessageModal_ReadRecordSettingsErrorText);
        }

        /// <summary>
        /// Works like the schedule refresh: the tab is re-enabled only after a non-null read, and a
        /// null read shows the error modal and keeps it disabled.
        /// </summary>
        private void UpdateRecordSettingsTabContent()
        {
            _viewManager.SetBusy();

            //зажимаем возможность переключаться на другой таб, во время загру грузки
            IsRecordControlTabEnabled = false;

            var recordingSettings = _deviceSettingsService.GetRecordingControlSettings(Channel);
            if (recordingSettings != null)
            {
                PreRecordingTime = recordingSettings.PreRecordingTime;
                MainStreamRecordingType = recordingSettings.MainStreamRecordingType;
                ExtraStreamRecordingType = recordingSettings.ExtraStreamRecordingType;

                IsRecordControlTabEnabled = true;
            }
            else
                _viewManager.ShowErrorModal(Resources.Localization.Views.MessageModal_ReadRecordSettingsErrorHeader,
                    Resources.Localization.Views.MessageModal_ReadRecordSettingsErrorText);
        }
        #endregion

        #region DaysOfWeek
        /// <summary>
        /// Turns each selected DayOfWeekAndHoliday into its int value and uses that as a grid row,
        /// then hands those rows and the periods to UpdateDiaryForOneDay.
        /// </summary>
        private void VisualTimePeriodFill(List<DayOfWeekAndHoliday> selectedDayList, List<TimePeriod> timePeriods)
        {
            var currentDayTimePeriods = new List<List<IDiaryControlViewModel>>();
            currentDayTimePeriods = selectedDayList.Select(x => DiaryControlViewModels[(int)x]).ToList();
            UpdateDiaryForOneDay(currentDayTimePeriods, timePeriods);
        }

        /// <summary>
        /// Replaces, for every given day row, each type control's periods with those periods whose
        /// PeriodType sits at that control's index in PeriodTypeMap. A null period list leaves
        /// everything unchanged.
        /// </summary>
        private void UpdateDiaryForOneDay(List<List<IDiaryControlViewModel>> currentDayTimePeriods, List<TimePeriod> timePeriod)
        {
            if (timePeriod != null)
            {
                foreach (var day in currentDayTimePeriods)
                {
                    foreach (var type in day)
                    {
                        type.TimePeriods = new List<TimePeriod>();
                    }
                }

                foreach (var day in currentDayTimePeriods)
                {
                    for (int i = 0; i < day.Count; i++)
                    {
                        var periodType = new List<TimePeriod>();

                        foreach (var currTime in timePeriod)
                        {
                            // Example: periods [Motion 08–10, Alarm 12–14] give control 1 the
                            // Motion period and control 2 the Alarm period, while controls 0, 3
                            // and 4 get empty lists. A PeriodType missing from the map has index
                            // -1 and is dropped.
                            if (PeriodTypeMap.IndexOf(currTime.PeriodType) == i)
                            {
                                periodType.Add(currTime);
                            }
                        }
                        day[i].TimePeriods = periodType;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the DiaryDateTime flag that matches column periodTypeIndex to value; an index
        /// outside 0..4 throws from the list indexer before the switch runs.
        /// </summary>
        public void SetDateTime(DiaryDateTime changedTime, int periodTypeIndex, bool value)
        {
            switch (PeriodTypeMap[periodTypeIndex])
            {
                case PeriodType.Normal:
                    changedTime.IsNormalPeriod = value;
                    break;
                case PeriodType.Motion:
                    changedTime.IsMotionDetectionPeriod = value;
                    break;
                case PeriodType.Alarm:
                    changedTime.IsAlarmPeriod = value;
                    break;
                case PeriodType.Motion_Alarm:
                    changedTime.IsMotionDetectionAndAlarmPeriod = value;
                    break;
                case PeriodType.Intelligent:
                    changedTime.IsIntelligentPeriod = value;
                    break;
            }
        }

        /// <summary>
        /// Обновляет состояние всех контроллов(синхронизирует), 
        /// проверяет наличие свободных интервалов, при их наличии вызывает соответствующий warning метод
        /// дату которая была изменена всегда добивает до конца
        /// В зависимости от типа добивания приоритет распределения уменьшается или увеличивается( Alarm > Motion > Normal)
        /// </summary>
        /// <param name="dayOfWeek">Выбранный день недели</param>
        /// <param name="typeIndex">Выбранный тип записи</param>
        /// <param name="initialPoint">Начало выборки интервала</param>
        /// <param name="endPoint">Конец выборки интервала</param>
        /// <returns>Возвращает состояние наличия свободного слота. True - слот есть. False - слота нет</returns>
        public bool UpdateDiaryControls(int dayOfWeek, int typeIndex, int initialPoint, int endPoint)
        {
            // The cell at endPoint, the last one touched by the user, supplies the value that is
            // copied to the other checked days.
            var selectedDateTime = DiaryControlViewModels[dayOfWeek][typeIndex].CustomDateTimes[endPoint];
            PeriodType selectedPeriodType = PeriodTypeMap[typeIndex];

            bool haveFreeSlot = false;
            int startPoint, finalPoint;

            // Orders the range so that the fill loops always run upward from startPoint to
            // finalPoint, whichever direction the user dragged.
            if (initialPoint <= endPoint)
            {
                startPoint = initialPoint;
                finalPoint = endPoint;
            }
            else
            {
                startPoint = endPoint;
                finalPoint = initialPoint;
            }

            // First settles Motion_Alarm against Alarm and Motion on the edited day; a true result
            // means some cells were already rolled back there.
            haveFreeSlot = FillingAllDays(dayOfWeek, typeIndex, startPoint, finalPoint);

            if (!haveFreeSlot)
            {
                // Six merged periods per day is the limit used throughout; above it the edit
                // itself overflowed the day.
                if (CheckQuantityTimePeriod(dayOfWeek) > 6)
                {
                    // The endPoint cell is restored first, then the loop below keeps restoring
                    // cells toward initialPoint until the day fits again.
                    UpdateDiary(dayOfWeek, typeIndex, endPoint);
                    haveFreeSlot = true;
                    while (CheckQuantityTimePeriod(dayOfWeek) > 6)
                    {
                        // Endpoint is moved one step toward initialPoint before each rollback, so
                        // cells are reverted one at a time from the far end; the loop relies on the
                        // count eventually falling back to 6 or less.
                        UpdateDiary(dayOfWeek, typeIndex, initialPoint <= endPoint ? --endPoint : ++endPoint);
                    }
                }
                else
                {
                    // Copying only happens when the edited day is itself checked; Remove both
                    // tests that and leaves just the other days to fill.
                    var selectedDays = _days.Where(day => day.IsChecked).Select(day => day.Content).ToList();
                    if (selectedDays.Remove(dayOfWeek))
                    {
                        var acceptedDays = new List<int> { dayOfWeek };
                        foreach (var selectedDay in selectedDays)
                        {
                            // Applies the same range and value to one more day; -1 means the whole
                            // range fitted there, and any other value means that day overflowed
                            // and restored its own cells.
                            int stopPoint = FillingAllTypeDay(selectedDay, typeIndex, startPoint, finalPoint, selectedDateTime.GetValue(selectedPeriodType));
                            if (stopPoint != -1)
                            {
                                // Only a range that set Motion_Alarm made FillingAllDays clear the Alarm and
                                // Motion cells; read before the edited day is reverted.
                                bool revertAlarmAndMotion = selectedPeriodType == PeriodType.Motion_Alarm && selectedDateTime.GetValue(selectedPeriodType);
                                foreach (var revertDay in acceptedDays)
                                {
                                    for (int i = startPoint; i <= finalPoint; i++)
                                    {
                                        UpdateDiary(revertDay, typeIndex, i);
                                    }

                                    // For Motion_Alarm the separate Alarm and Motion cells across
                                    // the range are reverted as well, since FillingAllDays may have
                                    // cleared them.
                                    if (revertAlarmAndMotion)
                                    {
                                        for (int i = startPoint; i <= finalPoint; i++)
                                        {
                                            UpdateDiary(revertDay, PeriodTypeMap.IndexOf(PeriodType.Alarm), i);
                                            UpdateDiary(revertDay, PeriodTypeMap.IndexOf(PeriodType.Motion), i);
                                        }
                                    }
                                }

                                haveFreeSlot = true;
                                break;
                            }
                            // Days that accepted the copy are tracked so that a later failure can
                            // undo them together with the edited day.
                            acceptedDays.Add(selectedDay);
                        }
                    }
                }
            }

            // Any rollback ends in the same error modal and a true result; false means the whole
            // edit, copies included, was kept.
            if (haveFreeSlot)
            {
                _viewManager.ShowErrorModal(Resources.Localization.Views.MessageModal_SelectedPeriodExceedsAllowedNumberHeader, Resources.Localization.Views.MessageModal_SelectedPeriodExceedsAllowedNumberText);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs only for the Motion_Alarm, Alarm and Motion columns and walks the range cell by
        /// cell. It returns true if at least one cell had to be restored because the day went above
        /// six merged periods.
        /// </summary>
        private bool FillingAllDays(int dayOfWeek, int typeIndex, int startPoint, int finalPoint)
        {
            bool haveFreeSlot = false;
            PeriodType periodType = PeriodTypeMap[typeIndex];
            if (periodType == PeriodType.Motion_Alarm || periodType == PeriodType.Alarm || periodType == PeriodType.Motion)
            {
                for (int i = startPoint; i <= finalPoint; i++)
                {
                    var selectedDateTime = DiaryControlViewModels[dayOfWeek][typeIndex].CustomDateTimes[i];
                    // A combined cell makes the separate Alarm and Motion flags at the same index
                    // redundant, so both are cleared; if the day still overflows, all three cells
                    // are restored.
                    if (selectedDateTime.IsMotionDetectionAndAlarmPeriod)
                    {
                        var alarmDateTime = DiaryControlViewModels[dayOfWeek][PeriodTypeMap.IndexOf(PeriodType.Alarm)].CustomDateTimes[i];
                        var motionDateTime = DiaryControlViewModels[dayOfWeek][PeriodTypeMap.IndexOf(PeriodType.Motion)].CustomDateTimes[i];

                        alarmDateTime.SetValue(PeriodType.Alarm, false);
                        motionDateTime.SetValue(PeriodType.Motion, false);

                        if (CheckQuantityTimePeriod(dayOfWeek) > 6)
                        {
                            haveFreeSlot = true;
                            UpdateDiary(dayOfWeek, PeriodTypeMap.IndexOf(PeriodType.Motion_Alarm), i);
                            UpdateDiary(dayOfWeek, PeriodTypeMap.IndexOf(PeriodType.Alarm), i);
                            UpdateDiary(dayOfWeek, PeriodTypeMap.IndexOf(PeriodType.Motion), i);
                        }
                    }
                    else if (selectedDateTime.IsAlarmPeriod)
                    {
                        // The reverse case: a separate Alarm cell clears the combined cell, and an
                        // overflow restores the combined and Alarm cells.
                        DiaryControlViewModels[dayOfWeek][PeriodTypeMap.IndexOf(PeriodType.Motion_Alarm)].CustomDateTimes[i].SetValue(PeriodType.Motion_Alarm, false);

                        if (CheckQuantityTimePeriod(dayOfWeek) > 6)
                        {
                            haveFreeSlot = true;
                            UpdateDiary(dayOfWeek, PeriodTypeMap.IndexOf(PeriodType.Motion_Alarm), i);
                            UpdateDiary(dayOfWeek, PeriodTypeMap.IndexOf(PeriodType.Alarm), i);
                        }
                    }
                    else if (selectedDateTime.IsMotionDetectionPeriod)
                    {
                        // Same as the Alarm case, with Motion and the combined cell restored on
                        // overflow.
                        DiaryControlViewModels[dayOfWeek][PeriodTypeMap.IndexOf(PeriodType.Motion_Alarm)].CustomDateTimes[i].SetValue(PeriodType.Motion_Alarm, false);

                        if (CheckQuantityTimePeriod(dayOfWeek) > 6)
                        {
                            haveFreeSlot = true;
                            UpdateDiary(dayOfWeek, PeriodTypeMap.IndexOf(PeriodType.Motion_Alarm), i);
                            UpdateDiary(dayOfWeek, PeriodTypeMap.IndexOf(PeriodType.Motion), i);
                        }
                    }
                }
            }
            return haveFreeSlot;
        }

        /// <summary>
        /// Undoes one cell by setting its flag for the column's type back to the cell's WasChecked
        /// value; every rollback in this class goes through here.
        /// </summary>
        private void UpdateDiary(int dayOfWeek, int typeIndex, int index)
        {
            var periodType = PeriodTypeMap[typeIndex];
            var dateTime = DiaryControlViewModels[dayOfWeek][typeIndex].CustomDateTimes[index];
            dateTime.SetValue(periodType, dateTime.WasChecked);
        }

        /// <summary>
        /// Fills the range one cell at a time with value and checks the day's limit after each
        /// cell. It returns the last cell index written when anything was rolled back, and -1 when
        /// the whole range stayed applied.
        /// </summary>
        private int FillingAllTypeDay(int dayOfWeek, int typeIndex, int initialPoint, int endPoint, bool value)
        {
            PeriodType periodType = PeriodTypeMap[typeIndex];
            bool haveFreeSlot = false;
            int j = initialPoint;
            for (; j <= endPoint && !haveFreeSlot; j++)
            {
                DiaryControlViewModels[dayOfWeek][typeIndex].CustomDateTimes[j].SetValue(periodType, value);
                haveFreeSlot = CheckQuantityTimePeriod(dayOfWeek) > 6;
            }
            // The loop increments j once past the last cell written. Example: for range 3..7 with
            // an overflow at 5, the loop exits with j = 6, this makes it 5, and cells 3..5 are
            // restored.
            j--;
            if (haveFreeSlot)
            {
                for (int i = initialPoint; i <= j; i++)
                {
                    UpdateDiary(dayOfWeek, typeIndex, i);
                }
                return j;
            }
            else if (FillingAllDays(dayOfWeek, typeIndex, initialPoint, endPoint))
            {
                // Here j equals the range end; a non -1 value tells the caller that the type
                // conflict on this day forced a rollback.
                return j;
            }
            return -1;
        }

        /// <summary>
        /// Возвращает количество интервалов дня после объединения по типу записи
        /// </summary>
        private int CheckQuantityTimePeriod(int day)
        {
            // Pools the periods of all five type controls of one day, so the limit applies to the
            // whole day and not to each type separately.
            List<TimePeriod> timePeriodList = new List<TimePeriod>();
            for (int i = 0; i < DiaryControlViewModels[day].Count; i++)
            {
                    DiaryControlViewModels[day][i].TimePeriods.ForEach(t => timePeriodList.Add(t));
            }
            // The returned count is that of the same list after it has been passed to
            // JoinByPeriodType.
            TimePeriod.JoinByPeriodType(timePeriodList);
            return timePeriodList.Count;
        }
        #endregion
        
        public override void Load()
        {
            base.Load();

            // SelectedIndex is still 0 on a first Load, so only the schedule tab is read at this
            // point.
            UpdateSelectedTabContent();

            if (Channel != null)
            {
                // A new collection is built on every Load, so earlier checks are dropped; without
                // a Channel, ChannelList keeps its previous value.
                ChannelList = new ObservableCollection<CheckItem<Channel>>();
                // The current channel is left out by Id, so a save never writes to it twice.
                Channel.Device.Channels.Where(x => x.Id != Channel.Id).ForEach(x => ChannelList.Add(new CheckItem<Channel>(x)));
                OnPropertyChanged(nameof(IsCopyComboVisible));
            }
        }
    }
}
