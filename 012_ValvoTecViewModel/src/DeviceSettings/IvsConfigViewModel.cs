/*
 * Shows and edits one channel's five intelligent-event settings, one tab at a time, by copying
 * between this view model and an IvsSettings through reflection. On a tab change LoadTab reads the
 * selected tab from the device settings service and copies every property whose name and type
 * match IvsSettings. It then turns each number list of that tab into a check list over the
 * device's channels or alarm outputs. Apply and Save run SaveTab, which folds the check lists back
 * into number lists, copies all matching properties into a fresh IvsSettings, and writes it to
 * this channel and to every checked copy target. SelectedIndex is the shared state that picks the
 * service call, the tab's lists and the tab flag, so it must name the shown tab whenever either
 * path runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// A channel's intelligent events, one tab each (video loss, masking, motion, audio, face):
    /// when each is detected, its schedule and what it sets off. A tab is read when shown and
    /// written, to this channel and the ones checked to copy to, by Apply or Save.
    /// </summary>
    public class IvsConfigViewModel : BaseDeviceSettings, IIvsConfigViewModel
    {
        /// <summary>
        /// Tab indexes used as SelectedIndex. Their order matches Prefixes, the tab-name array in
        /// LoadTab and the switches in Read and Write. An index outside 0..4 makes TabLists and
        /// LoadTab's name lookup throw, while Read and Write treat it as the facial tab.
        /// </summary>
        public const int VideoLossTab = 0, MaskingTab = 1, MotionTab = 2, AudioTab = 3, FacialTab = 4;
        /// <summary>
        /// Name prefixes of each tab's properties, indexed by SelectedIndex in TabLists. For
        /// example, Prefixes[AudioTab] picks AudioChannelList, AudioAlarmList, AudioTourList and
        /// AudioPhotoList. A number list must start with its tab's prefix to be turned into a check
        /// list on load and folded back on save.
        /// </summary>
        private static readonly string[] Prefixes = { "VideoLoss", "CameraMasking", "MotionDetection", "Audio", "Facial" };
        private readonly IDeviceSettingsService _deviceSettingsService;
        private int _selectedIndex;

        public IvsConfigViewModel(IViewManager viewManager, IDeviceSettingsService deviceSettingsService) : base(viewManager, deviceSettingsService)
        {
            _deviceSettingsService = deviceSettingsService;
        }

        /// <summary>
        /// Must be set before Load. Load, CheckItems and the PTZ and zone commands read Channel or
        /// Channel.Device, and on save it is the first channel written.
        /// </summary>
        public Channel Channel { get; set; }

        // The fields are plain properties named as IvsSettings' own: a tab's read and write copy
        // them by name, and raise one change for all.
        public bool IsVideoLossTabEnabled { get; set; }
        public bool IsVideoLossDetectionEnabled { get; set; }
        public List<Schedule> VideoLossPeriodList { get; set; }
        public bool IsVideoLossChannelRecordingEnabled { get; set; }
        public List<int> VideoLossRecordingChannelList { get; set; }
        public int VideoLossRecordingDelay { get; set; }
        public bool IsVideoLossAlarmEnabled { get; set; }
        public List<int> VideoLossAlarmList { get; set; }
        public int VideoLossAlarmDelay { get; set; }
        public bool IsVideoLossPtzEnabled { get; set; }
        public List<PtzItem> VideoLossPtzControls { get; set; }
        public bool IsVideoLossTourEnabled { get; set; }
        public List<int> VideoLossTourList { get; set; }
        public bool IsVideoLossSnapshotEnabled { get; set; }
        public List<int> VideoLossSnapshotList { get; set; }
        public bool IsVideoLossShowMessageEnabled { get; set; }
        public bool IsVideoLossSendEmailEnabled { get; set; }
        public bool IsVideoLossAlarmUploadEnabled { get; set; }
        public bool IsVideoLossBuzzerEnabled { get; set; }
        /// <summary>
        /// Check lists are the editable form of the matching List&lt;int&gt;. LoadTab rebuilds them
        /// from the list and SaveTab turns the checked items back into it, so edits reach the
        /// device only through these.
        /// </summary>
        public List<CheckItem<int>> VideoLossRecordingChannelCheckItemList { get; set; }
        public List<CheckItem<int>> VideoLossAlarmCheckItemList { get; set; }
        public List<CheckItem<int>> VideoLossTourCheckItemList { get; set; }
        public List<CheckItem<int>> VideoLossSnapshotCheckItemList { get; set; }
        public bool IsMaskingTabEnabled { get; set; }
        public bool IsCameraMaskingDetectionEnabled { get; set; }
        public List<Schedule> CameraMaskingPeriodList { get; set; }
        public int CameraMaskingSensitivity { get; set; }
        public bool IsCameraMaskingChannelRecordingEnabled { get; set; }
        public List<int> CameraMaskingRecordingChannelList { get; set; }
        public int CameraMaskingRecordingDelay { get; set; }
        public bool IsCameraMaskingAlarmEnabled { get; set; }
        public List<int> CameraMaskingAlarmList { get; set; }
        public int CameraMaskingAlarmDelay { get; set; }
        public bool IsCameraMaskingPtzEnabled { get; set; }
        public List<PtzItem> CameraMaskingPtzControls { get; set; }
        public bool IsCameraMaskingTourEnabled { get; set; }
        public List<int> CameraMaskingTourList { get; set; }
        public bool IsCameraMaskingSnapshotEnabled { get; set; }
        public List<int> CameraMaskingSnapshotList { get; set; }
        public bool IsCameraMaskingShowMessageEnabled { get; set; }
        public bool IsCameraMaskingSendEmailEnabled { get; set; }
        public bool IsCameraMaskingAlarmUploadEnabled { get; set; }
        public bool IsCameraMaskingBuzzerEnabled { get; set; }
        public List<CheckItem<int>> CameraMaskingRecordingChannelCheckItemList { get; set; }
        /// <summary>
        /// Named without "Item": CheckListOf reaches it for CameraMaskingAlarmList only through its
        /// second, "CheckList" lookup.
        /// </summary>
        public List<CheckItem<int>> CameraMaskingAlarmCheckList { get; set; }
        public List<CheckItem<int>> CameraMaskingTourCheckItemList { get; set; }
        public List<CheckItem<int>> CameraMaskingSnapshotCheckItemList { get; set; }
        public bool IsMotionDetectionTabEnabled { get; set; }
        public bool IsMotionDetectionEnabled { get; set; }
        public List<Schedule> MotionDetectionPeriodList { get; set; }
        public int MotionDetectionSensitivity { get; set; }
        public int MotionDetectionAntiDither { get; set; }
        /// <summary>
        /// Grid size handed to the zone modal along with MotionRegion.
        /// </summary>
        public int MotionRegionColumns { get; set; }
        public int MotionRegionRows { get; set; }
        public List<MotionRegion> MotionRegion { get; set; }
        public bool IsMotionDetectionChannelRecordingEnabled { get; set; }
        public List<int> MotionDetectionRecordingChannelList { get; set; }
        public int MotionDetectionRecordingDelay { get; set; }
        public List<int> MotionDetectionAlarmList { get; set; }
        public bool IsMotionDetectionAlarmEnabled { get; set; }
        public int MotionDetectionAlarmDelay { get; set; }
        public bool IsMotionDetectionPtzEnabled { get; set; }
        public List<PtzItem> MotionDetectionPtzControls { get; set; }
        public bool IsMotionDetectionTourEnabled { get; set; }
        public List<int> MotionDetectionTourList { get; set; }
        public bool IsMotionDetectionSnapshotEnabled { get; set; }
        public List<int> MotionDetectionSnapshotList { get; set; }
        public bool IsMotionDetectionShowMessageEnabled { get; set; }
        public bool IsMotionDetectionSendEmailEnabled { get; set; }
        public bool IsMotionDetectionAlarmUploadEnabled { get; set; }
        public bool IsMotionDetectionBuzzerEnabled { get; set; }
        public List<CheckItem<int>> MotionDetectionRecordingChannelCheckItemList { get; set; }
        public List<CheckItem<int>> MotionDetectionAlarmCheckItemList { get; set; }
        public List<CheckItem<int>> MotionDetectionTourCheckItemList { get; set; }
        public List<CheckItem<int>> MotionDetectionSnapshotCheckItemList { get; set; }
        public bool IsAudioTabEnabled { get; set; }
        public bool IsAbnormalityDetectionEnabled { get; set; }
        public bool IsMutationEnabled { get; set; }
        public int Sensibility { get; set; }
        public int MutationThreshold { get; set; }
        public List<Schedule> AudioPeriodList { get; set; }
        public int AudioAntiDither { get; set; }
        public bool IsAudioChannelEnabled { get; set; }
        public List<int> AudioChannelList { get; set; }
        public List<CheckItem<int>> AudioChannelCheckItemList { get; set; }
        public int AudioChannelDelay { get; set; }
        /// <summary>
        /// False when the alarm check list is null or empty, which happens when the device has no
        /// alarm outputs listed.
        /// </summary>
        public bool IsAudioAlarmListFilled => AudioAlarmCheckItemList?.Count > 0;
        public bool IsAudioAlarmEnabled { get; set; }
        public List<int> AudioAlarmList { get; set; }
        public List<CheckItem<int>> AudioAlarmCheckItemList { get; set; }
        public int AudioAlarmDelay { get; set; }
        public bool IsAudioPtzEnabled { get; set; }
        public List<PtzItem> AudioPtzList { get; set; }
        public bool IsAudioTourEnabled { get; set; }
        public List<int> AudioTourList { get; set; }
        public List<CheckItem<int>> AudioTourCheckItemList { get; set; }
        public bool IsAudioPhotoEnabled { get; set; }
        public List<int> AudioPhotoList { get; set; }
        public List<CheckItem<int>> AudioPhotoCheckItemList { get; set; }
        public bool IsAudioShowMessageEnabled { get; set; }
        public bool IsAudioSendEmailEnabled { get; set; }
        public bool IsAudioAlarmUploadEnabled { get; set; }
        public bool IsAudioBuzzerEnabled { get; set; }
        public bool IsAudioSmsEnabled { get; set; }
        public bool IsFacialTabEnabled { get; set; }
        public bool IsFacialDetectionEnabled { get; set; }
        public List<Schedule> FacialPeriodList { get; set; }
        public int FacialAntiDither { get; set; }
        public bool IsFacialEnhancementEnabled { get; set; }
        public bool IsFacialChannelEnabled { get; set; }
        public List<int> FacialChannelList { get; set; }
        public List<CheckItem<int>> FacialChannelCheckItemList { get; set; }
        public int FacialChannelDelay { get; set; }
        /// <summary>
        /// Same rule as IsAudioAlarmListFilled, applied to the facial alarm check list.
        /// </summary>
        public bool IsFacialAlarmListFilled => FacialAlarmCheckItemList?.Count > 0;
        public bool IsFacialAlarmEnabled { get; set; }
        public List<int> FacialAlarmList { get; set; }
        public List<CheckItem<int>> FacialAlarmCheckItemList { get; set; }
        public int FacialAlarmDelay { get; set; }
        public bool IsFacialPtzEnabled { get; set; }
        public List<PtzItem> FacialPtzList { get; set; }
        public bool IsFacialTourEnabled { get; set; }
        public List<int> FacialTourList { get; set; }
        public List<CheckItem<int>> FacialTourCheckItemList { get; set; }
        public bool IsFacialPhotoEnabled { get; set; }
        public List<int> FacialPhotoList { get; set; }
        public List<CheckItem<int>> FacialPhotoCheckItemList { get; set; }
        public bool IsFacialShowMessageEnabled { get; set; }
        public bool IsFacialSendEmailEnabled { get; set; }
        public bool IsFacialAlarmUploadEnabled { get; set; }
        public bool IsFacialBuzzerEnabled { get; set; }
        public bool IsFacialSmsEnabled { get; set; }

        /// <summary>
        /// IsUnsupported is set by LoadTab from the selected tab's read, so this follows the last
        /// tab loaded.
        /// </summary>
        public bool IsSelectedTabEnabled => !IsUnsupported;

        /// <summary>
        /// The setter only raises a change for every property and reads nothing from the device.
        /// OnTabChanged must run LoadTab after a tab switch before the new tab's fields hold that
        /// tab's values.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; OnPropertyChanged(string.Empty); }
        }

        /// <summary>
        /// Every other channel of the same device, with this one excluded by Number. SaveTab writes
        /// the same settings object to each checked entry.
        /// </summary>
        public ObservableCollection<CheckItem<Channel>> ChannelList { get; set; }
        /// <summary>
        /// False when Channel, its Device or Channels is null, because the lifted comparison then
        /// yields false. A single-channel device also gives false, since it has nothing to copy to.
        /// </summary>
        public bool IsCopyComboVisible => Channel?.Device?.Channels?.Count > 1;

        /// <summary>
        /// Opens the schedule modal on the current list, or on a new empty list when it is null.
        /// Only a confirmed close stores the returned list and refreshes every binding; a cancel
        /// leaves the field unchanged.
        /// </summary>
        private ICommand Periods(Func<List<Schedule>> get, Action<List<Schedule>> set) => new DelegateCommand(o => _viewManager.ShowAlarmPeriodScheduleView(get() ?? new List<Schedule>(), (ok, list) =>
        {
            if (ok) { set(list); OnPropertyChanged(string.Empty); }
        }));

        /// <summary>
        /// Same pattern as Periods for PTZ lists, with the channel's device passed to the modal.
        /// </summary>
        private ICommand Ptz(Func<List<PtzItem>> get, Action<List<PtzItem>> set) => new DelegateCommand(o => _viewManager.ShowAlarmSettingsPtzModalView(Channel.Device, get() ?? new List<PtzItem>(), (ok, list) =>
        {
            if (ok) { set(list); OnPropertyChanged(string.Empty); }
        }));

        /// <summary>
        /// Each read of these properties builds a new command, bound to one field through its
        /// getter and setter lambdas.
        /// </summary>
        public ICommand VideoLossPtzControlsCommand => Ptz(() => VideoLossPtzControls, l => VideoLossPtzControls = l);
        public ICommand CameraMaskingPtzControlsCommand => Ptz(() => CameraMaskingPtzControls, l => CameraMaskingPtzControls = l);
        public ICommand MotionDetectionPtzControlsCommand => Ptz(() => MotionDetectionPtzControls, l => MotionDetectionPtzControls = l);
        public ICommand AudioPtzCommand => Ptz(() => AudioPtzList, l => AudioPtzList = l);
        public ICommand FacialPtzCommand => Ptz(() => FacialPtzList, l => FacialPtzList = l);
        public ICommand VideoLossPeriodCommand => Periods(() => VideoLossPeriodList, l => VideoLossPeriodList = l);
        public ICommand CameraMaskingPeriodCommand => Periods(() => CameraMaskingPeriodList, l => CameraMaskingPeriodList = l);
        public ICommand MotionDetectionPeriodCommand => Periods(() => MotionDetectionPeriodList, l => MotionDetectionPeriodList = l);
        public ICommand AudioPeriodCommand => Periods(() => AudioPeriodList, l => AudioPeriodList = l);
        public ICommand FacialPeriodCommand => Periods(() => FacialPeriodList, l => FacialPeriodList = l);

        /// <summary>
        /// The modal gets the current regions and the grid size last read from the device. A
        /// confirmed close replaces MotionRegion, and nothing reaches the device until Apply or
        /// Save.
        /// </summary>
        public ICommand MotionDetectionZoneCommand => new DelegateCommand(o => _viewManager.ShowMotionDetectionZoneModal(Channel, MotionRegion, MotionRegionRows, MotionRegionColumns, (ok, regions) =>
        {
            if (ok) MotionRegion = regions;
        }));

        /// <summary>
        /// Apply and Save differ only in the flag handed to ReportSave along with SaveTab's result.
        /// </summary>
        public ICommand ApplyCommand => new DelegateCommand(o => ReportSave(SaveTab(), false));
        public ICommand SaveCommand => new DelegateCommand(o => ReportSave(SaveTab(), true));
        public ICommand OnTabChanged => new DelegateCommand(o => LoadTab());

        /// <summary>
        /// Builds the copy targets before the first LoadTab, which reads whatever tab SelectedIndex
        /// names: the video loss tab unless the index was set earlier.
        /// </summary>
        public override void Load()
        {
            base.Load();
            ChannelList = new ObservableCollection<CheckItem<Channel>>(Channel.Device.Channels.Where(c => c.Number != Channel.Number).Select(c => new CheckItem<Channel>(c)));
            LoadTab();
        }

        /// <summary>
        /// Picks the service getter for the selected tab, with the facial tab and any other index
        /// falling to the default branch. LoadTab treats a null or invalid result as an unsupported
        /// tab.
        /// </summary>
        private IvsSettings Read(Channel channel)
        {
            switch (SelectedIndex)
            {
                case VideoLossTab: return _deviceSettingsService.GetVideoLossSettings(channel);
                case MaskingTab: return _deviceSettingsService.GetCameraMaskingSettings(channel);
                case MotionTab: return _deviceSettingsService.GetMotionDetectionSettings(channel);
                case AudioTab: return _deviceSettingsService.GetSmartAudioSettings(channel);
                default: return _deviceSettingsService.GetSmartFacialSettings(channel);
            }
        }

        /// <summary>
        /// Mirror of Read for writing, returning the service's success flag for one channel.
        /// </summary>
        private bool Write(Channel channel, IvsSettings settings)
        {
            switch (SelectedIndex)
            {
                case VideoLossTab: return _deviceSettingsService.SetVideoLossSettings(channel, settings);
                case MaskingTab: return _deviceSettingsService.SetCameraMaskingSettings(channel, settings);
                case MotionTab: return _deviceSettingsService.SetMotionDetectionSettings(channel, settings);
                case AudioTab: return _deviceSettingsService.SetSmartAudioSettings(channel, settings);
                default: return _deviceSettingsService.SetSmartFacialSettings(channel, settings);
            }
        }

        /// <summary>
        /// Pairs each readable property of one type with a writable property of the same name and
        /// exactly the same type on the other. It serves both directions. IsValid is never copied,
        /// and a property renamed or retyped on one side simply stops being copied, with no error.
        /// </summary>
        private static IEnumerable<(PropertyInfo from, PropertyInfo to)> Shared(Type from, Type to) =>
            from.GetProperties().Select(p => (p, to.GetProperty(p.Name))).Where(p => p.Item2 != null && p.Item2.CanWrite && p.p.CanRead && p.Item2.PropertyType == p.p.PropertyType && p.p.Name != "IsValid");

        /// <summary>
        /// The check list beside a list of numbers: alarm outputs for alarms, channels otherwise.
        /// </summary>
        private List<CheckItem<int>> CheckItems(string listName, List<int> selected)
        {
            // A list whose name contains "Alarm" is offered the device's alarm output numbers; any
            // other list is offered its channel numbers. So VideoLossAlarmList gets alarm outputs
            // and VideoLossTourList gets channels, and a null ListAlarmOutputs gives an empty
            // check list.
            var numbers = listName.Contains("Alarm") ? (Channel.Device.ListAlarmOutputs ?? new List<AlarmChannel>()).Select(a => a.Number) : Channel.Device.Channels.Select(c => c.Number);
            // Each number is checked when the current list contains it, and a null list leaves all
            // unchecked. A number that is in the list but not offered by the device gets no item,
            // so the next SaveTab drops it.
            return numbers.Select(n => new CheckItem<int>(n, selected?.Contains(n) == true)).ToList();
        }

        /// <summary>
        /// Finds the check list paired with a number list by replacing "List" with "CheckItemList"
        /// (VideoLossTourList becomes VideoLossTourCheckItemList), then with "CheckList". It
        /// returns null when neither exists, and callers then skip that list.
        /// </summary>
        private PropertyInfo CheckListOf(PropertyInfo list) => GetType().GetProperty(list.Name.Replace("List", "CheckItemList")) ?? GetType().GetProperty(list.Name.Replace("List", "CheckList"));

        /// <summary>
        /// The selected tab's List&lt;int&gt; properties, found by prefix. MotionRegion and the PTZ
        /// lists are not List&lt;int&gt;, so they are never turned into check lists.
        /// </summary>
        private IEnumerable<PropertyInfo> TabLists => GetType().GetProperties().Where(p => p.PropertyType == typeof(List<int>) && p.Name.StartsWith(Prefixes[SelectedIndex]));

        /// <summary>
        /// Reads the selected tab of the channel; a tab the device does not support stays disabled.
        /// </summary>
        private void LoadTab()
        {
            // A null result, or one with IsValid false, marks the tab unsupported.
            var settings = Read(Channel);
            IsUnsupported = settings == null || !settings.IsValid;
            // Every tab is enabled first, so at most the selected one ends up disabled and the
            // others stay reachable.
            IsVideoLossTabEnabled = IsMaskingTabEnabled = IsMotionDetectionTabEnabled = IsAudioTabEnabled = IsFacialTabEnabled = true;
            // These names follow the IsXTabEnabled properties rather than Prefixes, hence
            // "Masking" instead of "CameraMasking". For example, index 1 sets IsMaskingTabEnabled.
            GetType().GetProperty("Is" + new[] { "VideoLoss", "Masking", "MotionDetection", "Audio", "Facial" }[SelectedIndex] + "TabEnabled").SetValue(this, !IsUnsupported);
            // An unsupported tab copies nothing, so its fields keep whatever they held before.
            if (!IsUnsupported)
            {
                // Copying comes first so the number lists hold the device's values before the next
                // line builds check lists from them.
                foreach (var (from, to) in Shared(typeof(IvsSettings), GetType())) to.SetValue(this, from.GetValue(settings));
                foreach (var list in TabLists) CheckListOf(list)?.SetValue(this, CheckItems(list.Name, (List<int>)list.GetValue(this)));
            }
            OnPropertyChanged(string.Empty);
        }

        private bool SaveTab()
        {
            // Folds each check list back into its number list, keeping only checked items in
            // check-list order, so the copy below carries the user's edits.
            foreach (var list in TabLists)
            {
                var checks = (List<CheckItem<int>>)CheckListOf(list)?.GetValue(this);
                if (checks != null) list.SetValue(this, checks.Where(c => c.IsChecked).Select(c => c.Content).ToList());
            }
            // Every matching property of the view model goes into the new IvsSettings, not only
            // the selected tab's.
            var settings = new IvsSettings();
            foreach (var (from, to) in Shared(GetType(), typeof(IvsSettings))) to.SetValue(settings, from.GetValue(this));
            // This channel is written first, then each checked copy target receives the same
            // settings object.
            bool saved = Write(Channel, settings);
            foreach (var copy in ChannelList?.Where(c => c.IsChecked).Select(c => c.Content) ?? Enumerable.Empty<Channel>())
                saved &= Write(copy, settings);
            return saved;
        }
    }
}
