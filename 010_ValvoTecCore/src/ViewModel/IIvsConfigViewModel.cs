/*
 * Declares the detection configuration modal for one channel, split into five tabs: video loss,
 * camera masking, motion detection, audio and facial. Each tab repeats one pattern: a tab-enabled
 * flag, a detection switch and a schedule list, followed by a set of reactions. Each reaction has
 * its own switch, and where a reaction targets channels, it has both an integer list and a
 * checkable list of the same numbers. Tab switching goes through SelectedIndex and OnTabChanged,
 * and every tab has its own schedule and PTZ commands.
 */
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface IIvsConfigViewModel : IModalViewModel
    {
        /// <summary>
        /// The channel whose settings all five tabs hold; the checkable ChannelList further down
        /// lists other channels.
        /// </summary>
        Channel Channel { get; set; }
        /// <summary>
        /// Video-loss reactions follow this layout: recording and alarm pair an integer delay with
        /// their lists, while PTZ, tour and snapshot carry only lists. Message, email, upload and
        /// buzzer are bare switches.
        /// </summary>
        bool IsVideoLossTabEnabled { get; set; }

        bool IsVideoLossDetectionEnabled { get; set; }

        List<Schedule> VideoLossPeriodList { get; set; }

        bool IsVideoLossChannelRecordingEnabled { get; set; }

        List<int> VideoLossRecordingChannelList { get; set; }

        int VideoLossRecordingDelay { get; set; }

        bool IsVideoLossAlarmEnabled { get; set; }

        List<int> VideoLossAlarmList { get; set; }

        int VideoLossAlarmDelay { get; set; }

        bool IsVideoLossPtzEnabled { get; set; }

        List<PtzItem> VideoLossPtzControls { get; set; }

        bool IsVideoLossTourEnabled { get; set; }

        List<int> VideoLossTourList { get; set; }

        bool IsVideoLossSnapshotEnabled { get; set; }

        List<int> VideoLossSnapshotList { get; set; }

        bool IsVideoLossShowMessageEnabled { get; set; }

        bool IsVideoLossSendEmailEnabled { get; set; }

        bool IsVideoLossAlarmUploadEnabled { get; set; }

        bool IsVideoLossBuzzerEnabled { get; set; }

        /// <summary>
        /// These CheckItem lists sit beside the plain integer lists above for the same targets, so
        /// a new channel-targeting reaction needs both members.
        /// </summary>
        List<CheckItem<int>> VideoLossRecordingChannelCheckItemList { get; set; }

        List<CheckItem<int>> VideoLossAlarmCheckItemList { get; set; }

        List<CheckItem<int>> VideoLossTourCheckItemList { get; set; }

        List<CheckItem<int>> VideoLossSnapshotCheckItemList { get; set; }

        /// <summary>
        /// Camera masking repeats the video-loss layout member for member and adds a sensitivity
        /// value.
        /// </summary>
        bool IsMaskingTabEnabled { get; set; }

        bool IsCameraMaskingDetectionEnabled { get; set; }

        List<Schedule> CameraMaskingPeriodList { get; set; }

        int CameraMaskingSensitivity { get; set; }

        bool IsCameraMaskingChannelRecordingEnabled { get; set; }

        List<int> CameraMaskingRecordingChannelList { get; set; }

        int CameraMaskingRecordingDelay { get; set; }

        bool IsCameraMaskingAlarmEnabled { get; set; }

        List<int> CameraMaskingAlarmList { get; set; }

        int CameraMaskingAlarmDelay { get; set; }

        bool IsCameraMaskingPtzEnabled { get; set; }

        List<PtzItem> CameraMaskingPtzControls { get; set; }

        bool IsCameraMaskingTourEnabled { get; set; }

        List<int> CameraMaskingTourList { get; set; }

        bool IsCameraMaskingSnapshotEnabled { get; set; }

        List<int> CameraMaskingSnapshotList { get; set; }

        bool IsCameraMaskingShowMessageEnabled { get; set; }

        bool IsCameraMaskingSendEmailEnabled { get; set; }

        bool IsCameraMaskingAlarmUploadEnabled { get; set; }

        bool IsCameraMaskingBuzzerEnabled { get; set; }

        List<CheckItem<int>> CameraMaskingRecordingChannelCheckItemList { get; set; }

        /// <summary>
        /// This member is named CheckList rather than CheckItemList, unlike its siblings, so
        /// bindings must use this exact name.
        /// </summary>
        List<CheckItem<int>> CameraMaskingAlarmCheckList { get; set; }

        List<CheckItem<int>> CameraMaskingTourCheckItemList { get; set; }

        List<CheckItem<int>> CameraMaskingSnapshotCheckItemList { get; set; }
        
        /// <summary>
        /// Motion detection keeps the same reaction layout and adds sensitivity, an anti-dither
        /// value and a region grid.
        /// </summary>
        bool IsMotionDetectionTabEnabled { get; set; }

        bool IsMotionDetectionEnabled { get; set; }

        List<Schedule> MotionDetectionPeriodList { get; set; }

        int MotionDetectionSensitivity { get; set; }

        int MotionDetectionAntiDither { get; set; }
        
        /// <summary>
        /// The grid size comes from columns and rows, and MotionRegion is a separate list of
        /// regions. This contract does not fix how grid cells map to list entries.
        /// </summary>
        int MotionRegionColumns { get; set; }

        int MotionRegionRows { get; set; }

        List<MotionRegion> MotionRegion { get; set; }

        bool IsMotionDetectionChannelRecordingEnabled { get; set; }

        List<int> MotionDetectionRecordingChannelList { get; set; }

        int MotionDetectionRecordingDelay { get; set; }

        List<int> MotionDetectionAlarmList { get; set; }

        bool IsMotionDetectionAlarmEnabled { get; set; }

        int MotionDetectionAlarmDelay { get; set; }

        bool IsMotionDetectionPtzEnabled { get; set; }

        List<PtzItem> MotionDetectionPtzControls { get; set; }

        bool IsMotionDetectionTourEnabled { get; set; }

        List<int> MotionDetectionTourList { get; set; }

        bool IsMotionDetectionSnapshotEnabled { get; set; }

        List<int> MotionDetectionSnapshotList { get; set; }

        bool IsMotionDetectionShowMessageEnabled { get; set; }

        bool IsMotionDetectionSendEmailEnabled { get; set; }

        bool IsMotionDetectionAlarmUploadEnabled { get; set; }

        bool IsMotionDetectionBuzzerEnabled { get; set; }

        List<CheckItem<int>> MotionDetectionRecordingChannelCheckItemList { get; set; }

        List<CheckItem<int>> MotionDetectionAlarmCheckItemList { get; set; }

        List<CheckItem<int>> MotionDetectionTourCheckItemList { get; set; }

        List<CheckItem<int>> MotionDetectionSnapshotCheckItemList { get; set; }
        
        /// <summary>
        /// The audio tab departs from the names above: Channel instead of RecordingChannel, Photo
        /// instead of Snapshot and PtzList instead of PtzControls. It also adds an SMS switch, and
        /// its sensitivity is spelled Sensibility.
        /// </summary>
        bool IsAudioTabEnabled { get; set; }

        bool IsAbnormalityDetectionEnabled { get; set; }

        bool IsMutationEnabled { get; set; }

        int Sensibility { get; set; }

        int MutationThreshold { get; set; }

        List<Schedule> AudioPeriodList { get; set; }

        int AudioAntiDither { get; set; }

        bool IsAudioChannelEnabled { get; set; }

        List<int> AudioChannelList { get; set; }

        List<CheckItem<int>> AudioChannelCheckItemList { get; set; }

        int AudioChannelDelay { get; set; }

        /// <summary>
        /// This flag is get-only, so it can only be read through this contract; the facial tab has
        /// the matching IsFacialAlarmListFilled.
        /// </summary>
        bool IsAudioAlarmListFilled { get; }
        
        bool IsAudioAlarmEnabled { get; set; }
        
        List<int> AudioAlarmList { get; set; }

        List<CheckItem<int>> AudioAlarmCheckItemList { get; set; }

        int AudioAlarmDelay { get; set; }

        bool IsAudioPtzEnabled { get; set; }

        List<PtzItem> AudioPtzList { get; set; }

        bool IsAudioTourEnabled { get; set; }

        List<int> AudioTourList { get; set; }

        List<CheckItem<int>> AudioTourCheckItemList { get; set; }

        bool IsAudioPhotoEnabled { get; set; }

        List<int> AudioPhotoList { get; set; }

        List<CheckItem<int>> AudioPhotoCheckItemList { get; set; }

        bool IsAudioShowMessageEnabled { get; set; }

        bool IsAudioSendEmailEnabled { get; set; }

        bool IsAudioAlarmUploadEnabled { get; set; }

        bool IsAudioBuzzerEnabled { get; set; }

        bool IsAudioSmsEnabled { get; set; }
        
        /// <summary>
        /// The facial tab uses the audio tab's names and SMS switch and adds an enhancement switch.
        /// It has no sensitivity or mutation values.
        /// </summary>
        bool IsFacialTabEnabled { get; set; }

        bool IsFacialDetectionEnabled { get; set; }

        List<Schedule> FacialPeriodList { get; set; }

        int FacialAntiDither { get; set; }

        bool IsFacialEnhancementEnabled { get; set; }

        bool IsFacialChannelEnabled { get; set; }

        List<int> FacialChannelList { get; set; }

        List<CheckItem<int>> FacialChannelCheckItemList { get; set; }

        int FacialChannelDelay { get; set; }

        bool IsFacialAlarmListFilled { get; }

        bool IsFacialAlarmEnabled { get; set; }

        List<int> FacialAlarmList { get; set; }

        List<CheckItem<int>> FacialAlarmCheckItemList { get; set; }

        int FacialAlarmDelay { get; set; }

        bool IsFacialPtzEnabled { get; set; }

        List<PtzItem> FacialPtzList { get; set; }

        bool IsFacialTourEnabled { get; set; }

        List<int> FacialTourList { get; set; }

        List<CheckItem<int>> FacialTourCheckItemList { get; set; }

        bool IsFacialPhotoEnabled { get; set; }

        List<int> FacialPhotoList { get; set; }

        List<CheckItem<int>> FacialPhotoCheckItemList { get; set; }

        bool IsFacialShowMessageEnabled { get; set; }

        bool IsFacialSendEmailEnabled { get; set; }

        bool IsFacialAlarmUploadEnabled { get; set; }

        bool IsFacialBuzzerEnabled { get; set; }

        bool IsFacialSmsEnabled { get; set; }

        /// <summary>
        /// SelectedIndex chooses the tab, and this flag is read-only, so the view can only read it
        /// and never set it.
        /// </summary>
        bool IsSelectedTabEnabled { get; }

        int SelectedIndex { get; set; }
        /// <summary>
        /// A checkable channel list with its own visibility flag, the same pair the image-setting
        /// contract uses.
        /// </summary>
        ObservableCollection<CheckItem<Channel>> ChannelList { get; set; }

        bool IsCopyComboVisible { get; }

        /// <summary>
        /// Each of the five tabs has one schedule command and one PTZ command; only motion
        /// detection also has a zone command.
        /// </summary>
        ICommand VideoLossPtzControlsCommand { get; }

        ICommand CameraMaskingPtzControlsCommand { get; }

        ICommand VideoLossPeriodCommand { get; }

        ICommand CameraMaskingPeriodCommand { get; }

        ICommand MotionDetectionPeriodCommand { get; }

        ICommand MotionDetectionZoneCommand { get; }

        ICommand MotionDetectionPtzControlsCommand { get; }

        ICommand AudioPeriodCommand { get; }

        ICommand AudioPtzCommand { get; }

        ICommand FacialPeriodCommand { get; }

        ICommand FacialPtzCommand { get; }

        /// <summary>
        /// Apply and Save are single commands with no tab in their names, unlike the schedule and
        /// PTZ commands above.
        /// </summary>
        ICommand ApplyCommand { get; }

        ICommand SaveCommand { get; }
        
        ICommand OnTabChanged { get; }
    }
}
