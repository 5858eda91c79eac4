/*
 * Modal view model contract for a channel's recording settings. It covers a nested set of diary
 * controls, per-day bind flags, pre-recording time, recording types for the main and extra
 * streams, tab state, and apply and save commands. SetDateTime and UpdateDiaryControls let callers
 * push schedule changes into the view model.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings.Enums;

namespace ValvoTec.Core.ViewModel
{
    public interface IRecordingSettingsViewModel : IModalViewModel
    {
        Channel Channel { get; set; }
        /// <summary>
        /// Nested list: an outer index selects an inner list of diary control view models.
        /// </summary>
        List<List<IDiaryControlViewModel>> DiaryControlViewModels { get; set; }
        bool BindWeek { get; set; }
        bool BindSunday { get; set; }
        bool BindMonday { get; set; }
        bool BindTuesday { get; set; }
        bool BindWednesday { get; set; }
        bool BindThursday { get; set; }
        bool BindFriday { get; set; }
        bool BindSaturday { get; set; }
        bool BindHoliday { get; set; }
        int PreRecordingTime { get; set; }
        RecordingType MainStreamRecordingType { get; set; }
        /// <summary>
        /// Nullable, unlike the main stream type, so "no extra stream recording type" is a legal
        /// value.
        /// </summary>
        RecordingType? ExtraStreamRecordingType { get; set; }
        int SelectedIndex { get; set; }
        /// <summary>
        /// Checkable channel list shown alongside IsCopyComboVisible, the same pairing used in the
        /// PTZ config contract.
        /// </summary>
        ObservableCollection<CheckItem<Channel>> ChannelList { get; set; }
        bool IsCopyComboVisible { get; }
        bool IsScheduleTabEnabled { get; set; }
        bool IsRecordControlTabEnabled { get; set; }
        bool IsSelectedTabEnabled { get; }

        ICommand RecordingTimePlanCommand { get; }
        ICommand OnTabChanged { get; }
        ICommand ApplyCommand { get; }
        ICommand SaveCommand { get; }

        void SetDateTime(DiaryDateTime changedTime, int periodTypeIndex, bool value);
        /// <summary>
        /// Unlike SetDateTime, this returns a bool. It takes a day index, a type index and integer
        /// start and end points.
        /// </summary>
        bool UpdateDiaryControls(int dayOfWeek, int typeIndex, int startPoint, int endPoint);
    }
}
