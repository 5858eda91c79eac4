using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvoTec.Core.Enums;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Settings;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Contract for SettingsWindowViewModel
    /// </summary>
    public interface ISettingsWindowViewModel : ITabViewModel, 
        IViewModelBase
    {
        /// <summary>
        /// Event fired when folders are changed
        /// </summary>
        event EventHandler FoldersChanged;
        /// <summary>
        /// Loading panel
        /// </summary>
        bool LoadingPanel { get; set; }
        /// <summary>
        /// List of available browser types
        /// </summary>
        List<DeviceBrowserType> BrowserTypes { get; }
        /// <summary>
        /// Selected browser type
        /// </summary>
        DeviceBrowserType BrowserTypeSelected { get; set; }
        /// <summary>
        /// Current Connection Status
        /// </summary>
        UniqueAccountConnectionStatus ConnectionStatus { get; set; }
        /// <summary>
        /// List of available idiom options
        /// </summary>
        List<IdiomOptions> IdiomOptions { get; set; }
        /// <summary>
        /// List of available instant play intervals
        /// </summary>
        List<PlaybackInterval> InstantPlayOptions { get; set; }
        /// <summary>
        /// List of available Aspect Ratios
        /// </summary>
        List<AspectRatio> AspectRatioOptions { get; set; }
        /// <summary>
        /// List of available network capacity options
        /// </summary>
        List<NetworkCapacityOptions> NetworkCapacityOptions { get; set; }
        /// <summary>
        /// List of available log keep duration option
        /// </summary>
        List<StoreLogDaysOptions> StoreLogDaysOptions { get; set; }
        /// <summary>
        /// List of available time formats
        /// </summary>
        List<TimeFormatOptions> TimeFormatOptions { get; set; }
        /// <summary>
        /// List of available stream types
        /// </summary>
        List<StreamType> StreamType { get; set; }
        /// <summary>
        /// Time to sync with NTP Server
        /// </summary>
        DateTime SyncTimeHour { get; set; }
        /// <summary>
        /// Selected idiom 
        /// </summary>
        IdiomOptions SelectedLanguage { get; set; }
        /// <summary>
        /// Selected instant play interval
        /// </summary>
        PlaybackInterval SelectedInstantPlayOption { get; set; }
        /// <summary>
        /// Selected Visualization Aspect Ratio
        /// </summary>
        AspectRatio SelectedVisualizationAspectRatio { get; set; }
        /// <summary>
        /// Selected Reproduction AspectRatio
        /// </summary>
        AspectRatio SelectedReproductionAspectRatio { get; set; }
        /// <summary>
        /// Selected network capacity option
        /// </summary>
        NetworkCapacityOptions SelectedNetworkCapacityOption { get; set; }
        /// <summary>
        /// Hardware acceleration
        /// </summary>
        bool IsHardwareAccelerationEnabled { get; set; }
        /// <summary>
        /// Selected log keep duration option
        /// </summary>
        StoreLogDaysOptions SelectedStoreLogDaysOption { get; set; }
        /// <summary>
        /// Selected time fomat
        /// </summary>
        TimeFormatOptions SelectedTimeFormatOption { get; set; }
        /// <summary>
        /// Selected stream types
        /// </summary>
        StreamType SelectedStreamType { get; set; }
        /// <summary>
        /// Authorized
        /// </summary>
        bool IsAuthorized { get; }
        /// <summary>
        /// Log days option
        /// </summary>
        bool IsStoreLogDaysOption { get; set; }
        /// <summary>
        /// Video buffer
        /// </summary>
        bool IsVideoBufferEnabled { get; set; }
        /// <summary>
        /// Selected store log records option
        /// </summary>
        int SelectedStoreLogRecordsOption { get; set; }
        /// <summary>
        /// Alarm log days option
        /// </summary>
        bool IsStoreAlarmLogDaysOption { get; set; }
        /// <summary>
        /// Selected store alarm log records option
        /// </summary>
        int SelectedStoreAlarmLogRecordsOption { get; set; }
        /// <summary>
        /// LPR log days option
        /// </summary>
        bool IsStoreLPRLogDaysOption { get; set; }
        /// <summary>
        /// Selected store log lpr records option
        /// </summary>
        int SelectedStoreLPRLogRecordsOption { get; set; }
        /// <summary>
        /// Selected store log lpr days option
        /// </summary>
        StoreLogDaysOptions SelectedStoreLPRLogDaysOption { get; set; }
        /// <summary>
        /// Enable lpr features
        /// </summary>
        bool IsLPRFeatureEnabled { get; set; }
        /// <summary>
        /// Instalation Id
        /// </summary>
        string Install_Id { get; }
        /// <summary>
        /// Exhibit last view
        /// </summary>
        bool ExhibitLastView { get; set; }
        /// <summary>
        /// Auto login
        /// </summary>
        bool AutoLogin { get; set; }
        /// <summary>
        /// Start with Windows
        /// </summary>
        bool StartWithWindows { get; set; }
        /// <summary>
        /// Sync Time with Server
        /// </summary>
        bool SyncTime { get; set; }
        /// <summary>
        /// Open video audio On/Off
        /// </summary>
        bool OpenAudio { get; set; }
        /// <summary>
        /// Loop playback
        /// </summary>
        bool Loop { get; set; }
        /// <summary>
        /// loop ivs drawer rule
        /// </summary>
        bool IsIVSDrawerRuleEnabled { get; set; }
        /// <summary>
        /// loop ivs drawer event
        /// </summary>
        bool IsIVSDrawerEventEnabled { get; set; }
        /// <summary>
        /// Apresentar novidades do software no início
        /// </summary>
        bool IsNewsShowed { get; set; }
        /// <summary>
        /// Open on eMap When the event occurs at an input of any device
        /// </summary>
        bool OpenOnEMapWhenEventOccur { get; set; }
        /// <summary>
        /// Is system loading
        /// </summary>
        bool IsLoading { get; set; }
        /// <summary>
        /// Is System not loading
        /// </summary>
        bool IsNotLoading { get; }
        /// <summary>
        /// Photo directory
        /// </summary>
        string PhotoDirectory { get; set; }
        /// <summary>
        /// Recording directory
        /// </summary>
        string RecordingDirectory { get; set; }
        /// <summary>
        /// IP Utility directory
        /// </summary>
        string IpUtilityPath { get; set; }
        /// <summary>
        /// Privacy masking recording directory
        /// </summary>
        string MaskingsDirectory { get; set; }
        /// <summary>
        /// Motion detection directory
        /// </summary>
        string MotionDetectionDirectory { get; set; }
        /// <summary>
        /// Video Loss directory
        /// </summary>
        string VideoLossDirectory { get; set; }
        /// <summary>
        /// Full disk directory
        /// </summary>
        string FullDiskDirectory { get; set; }
        /// <summary>
        /// Disk error directory
        /// </summary>
        string DiskErrorDirectory { get; set; }
        /// <summary>
        /// Device Offline directory
        /// </summary>
        string DeviceOfflineDirectory { get; set; }
        /// <summary>
        /// Error Login
        /// </summary>
        bool ErrorLogin { get; set; }
        /// <summary>
        /// External alarm recording directory
        /// </summary>
        string ExternalDirectory { get; set; }
        /// <summary>
        /// Path for left sound detected
        /// </summary>
        string LeftDetectionSoundDirectory { get; set; }
        /// <summary>
        /// Path for taken away sound detected
        /// </summary>
        string TakenAwayDetectionSoundDirectory { get; set; }
        /// <summary>
        /// Path for face sound detected
        /// </summary>
        string FaceDetectionSoundDirectory { get; set; }
        /// <summary>
        /// Path for cross line sound detected
        /// </summary>
        string CrossLineDetectionSoundDirectory { get; set; }
        /// <summary>
        /// Path for cross region sound detected
        /// </summary>
        string CrossRegionDetectionSoundDirectory { get; set; }
        /// <summary>
        /// Path for camera moved sound detected
        /// </summary>
        string CameraMovedSoundDirectory { get; set; }
        /// <summary>
        /// Path for audio detection sound detected
        /// </summary>
        string AudioDetectionSoundDirectory { get; set; }
        /// <summary>
        /// Max recording event time allowed
        /// </summary>
        int MaxEventRecordingTimeService { get; set; }
        /// <summary>
        /// Post event recording time
        /// </summary>
        int PostEventRecordingTime { get; set; }
        /// <summary>
        /// Device time offline time
        /// </summary>
        int DeviceTimeOffline { get; set; }
        /// <summary>
        /// SMTP server address
        /// </summary>
        string SmtpAddress { get; set; }
        /// <summary>
        /// SMTP server port
        /// </summary>
        int SmtpPort { get; set; }
        /// <summary>
        /// SMTP User
        /// </summary>
        string SmtpUser { get; set; }
        /// <summary>
        /// SMTP password
        /// </summary>
        string SmtpPassword { get; set; }
        /// <summary>
        /// Is 24-hour clock
        /// </summary>
        bool IsClockType24 { get; }
        /// <summary>
        /// full drive behavior
        /// </summary>
        FullDriveOptions SelectedFullDriveOption { get; set; }
        /// <summary>
        /// Full drive behavior options
        /// </summary>
        List<FullDriveOptions> FullDriveOptions { get; }
        /// <summary>
        /// Local recoring drives
        /// </summary>
        ObservableCollection<LocalRecordingDrive> Drives { get; set; }
        /// <summary>
        /// System Info
        /// </summary>
        string SystemInfo { get; }
        /// <summary>
        /// Current CPU
        /// </summary>
        string CPUInfo { get; }
        /// <summary>
        /// Current GPU
        /// </summary>
        string GPUInfo { get; }
        /// <summary>
        /// Current Local Drives
        /// </summary>
        string LocalDrivesInfo { get; }
        /// <summary>
        /// Current Software Used
        /// </summary>
        string SoftwareInfo { get; }
        /// <summary>
        /// Current Audio
        /// </summary>
        string AudioInfo { get; }
        /// <summary>
        /// Network Info
        /// </summary>
        string NetworkInfo { get; }
        /// <summary>
        /// Software version
        /// </summary>
        string SoftwareVersion { get; }
        /// <summary>
        /// Boolean that is true if the service is running,
        /// and false if not.
        /// </summary>
        bool IsServiceRunning { get; }
        /// <summary>
        /// Boolean that is false if the service is running,
        /// and true if not.
        /// </summary>
        bool IsServiceNotRunning { get; }
        /// <summary>
        /// Selected tab index
        /// </summary>
        int SelectedTabIndex { get; set; }
        /// <summary>
        /// Keep channel bar active
        /// </summary>
        bool KeepChannelBarActive { get; set; }
        /// <summary>
        /// Is testing email
        /// </summary>
        bool IsEmailTesting { get; set; }
        /// <summary>
        /// Verificar obrigatoriedade de atualização do firmware dos dispositivos
        /// </summary>
        bool FirmwareVerification { get; }
        /// <summary>
        /// Can start the lpr sync
        /// </summary>
        bool CanStartLPRSync { get; }
        /// <summary>
        /// Has lpr device
        /// </summary>
        bool HasLPRDevice { get; }
        /// <summary>
        /// Valid cloud account
        /// </summary>
        bool IsValidCloud { get; set; }
        /// <summary>
        /// Username cloud account
        /// </summary>
        string UserNameCloud { get; set; }
        /// <summary>
        /// Password cloud account
        /// </summary>
        string PasswordCloud { get; set; }
        /// <summary>
        /// Remember password logged cloud account
        /// </summary>
        bool RememberPasswordCloud { get; set; }
        /// <summary>
        /// Cloud unique account
        /// </summary>
        bool UniqueAccountLinked { get; set; }
        /// <summary>
        /// Cloud account name
        /// </summary>
        string IsLabel { get; set; }
        /// <summary>
        /// Cloud account username
        /// </summary>
        string NameUserUniqueAccount { get; set; }
        /// <summary>
        /// Is it Windows 7
        /// </summary>
        bool IsWin7 { get; }
        /// <summary>
        /// Proprietario do SO
        /// </summary>
        string Owner { get; }
        /// <summary>
        /// Mostrar menu de câmeras na tela
        /// </summary>
        bool ShowGridChannelMenu { get; set; }
        /// <summary>
        /// Enable Hardware Acceleration Command
        /// </summary>
        ICommand EnableHardwareAccelerationCommand { get; }
        /// <summary>
        /// Add driver command
        /// </summary>
        ICommand AddDriveCommand { get; }
        /// <summary>
        /// Remove driver command
        /// </summary>
        ICommand RemoveDriveCommand { get; }
        /// <summary>
        /// Sync now command
        /// </summary>
        ICommand SyncNowCommand { get; }
        /// <summary>
        /// Export all settings command
        /// </summary>
        ICommand ExportAllCommand { get; }
        /// <summary>
        /// Import all settings command
        /// </summary>
        ICommand ImportAllCommand { get;}
        /// <summary>
        /// Choose Photo Directory command
        /// </summary>
        ICommand ChoosePhotoDirectoryCommand { get; }
        /// <summary>
        /// Choose IPUtility command
        /// </summary>
        ICommand ChooseIPUtilityExecutableCommand { get; }
        /// <summary>
        /// Choose Recording Directory command
        /// </summary>
        ICommand ChooseRecordingDirectoryCommand { get; }
        /// <summary>
        /// Choose IVS Directory command
        /// </summary>
        ICommand ChooseIVSDirectoryCommand { get; }
        /// <summary>
        /// Choose Masking Directory command
        /// </summary>
        ICommand ChooseMaskingsDirectoryCommand { get; }
        /// <summary>
        /// Choose Motion Detection Directory command
        /// </summary>
        ICommand ChooseMotionDetectionDirectoryCommand { get; }
        /// <summary>
        /// Choose Video Loss Detection Directory command
        /// </summary>
        ICommand ChooseVideoLossDirectoryCommand { get; }
        /// <summary>
        /// Choose Full Disk Directory command
        /// </summary>
        ICommand ChooseFullDiskDirectoryCommand { get; }
        /// <summary>
        /// Choose Disk Error Directory command
        /// </summary>
        ICommand ChooseDiskErrorDirectoryCommand { get; }
        /// <summary>
        /// Choose Device Offline Directory command
        /// </summary>
        ICommand ChooseDeviceOfflineDirectoryCommand { get; }
        /// <summary>
        /// Choose External Directory command
        /// </summary>
        ICommand ChooseExternalDirectoryCommand { get; }
        /// <summary>
        /// Choose Left Detection Sound Directory command
        /// </summary>
        ICommand ChooseLeftDetectionSoundDirectoryCommand { get; }
        /// <summary>
        /// Choose Taken Away Detection Sound Directory command
        /// </summary>
        ICommand ChooseTakenAwayDetectionSoundDirectoryCommand { get; }
        /// <summary>
        /// Choose Face Detection Sound Directory command
        /// </summary>
        ICommand ChooseFaceDetectionSoundDirectoryCommand { get; }
        /// <summary>
        /// Choose Cross Line Detection Sound Directory command
        /// </summary>
        ICommand ChooseCrossLineDetectionSoundDirectoryCommand { get; }
        /// <summary>
        /// Choose Cross Region Detection Sound Directory command
        /// </summary>
        ICommand ChooseCrossRegionDetectionSoundDirectoryCommand { get; }
        /// <summary>
        /// Choose Camera Moved Sound Directory command
        /// </summary>
        ICommand ChooseCameraMovedSoundDirectoryCommand { get; }
        /// <summary>
        /// Choose Audio Detection Sound Directory command
        /// </summary>
        ICommand ChooseAudioDetectionSoundDirectoryCommand { get; }
        /// <summary>
        /// Reset basic settings to default values
        /// </summary>
        ICommand ResetBasicSettingsCommand { get; }
        /// <summary>
        /// Reset file settings to default values
        /// </summary>
        ICommand ResetFileSettingsCommand { get; }
        /// <summary>
        /// Reset alarm settings to default values
        /// </summary>
        ICommand ResetAlarmSettingsCommand { get; }
        /// <summary>
        /// Reset email settings to default values
        /// </summary>
        ICommand ResetEmailSettingsCommand { get; }
        /// <summary>
        /// Reset lpr settings to default values
        /// </summary>
        ICommand ResetLPRSettingsCommand { get; }
        /// <summary>
        /// Save basic settings to the file
        /// </summary>
        ICommand SaveBasicSettingsCommand { get; }
        /// <summary>
        /// Save file settings to the file
        /// </summary>
        ICommand SaveFileSettingsCommand { get; }
        /// <summary>
        /// Save Alarm settings to the file
        /// </summary>
        ICommand SaveAlarmSettingsCommand { get; }
        /// <summary>
        /// Save Email Settings to the file
        /// </summary>
        ICommand SaveEmailSettingsCommand { get; }
        /// <summary>
        /// Save IVS Settings to the file
        /// </summary>
        ICommand SaveIVSSettingsCommand { get; }
        /// <summary>
        /// Test with basic settings methods to test if the mail is valid
        /// </summary>
        ICommand TestEmailCommand { get; }
        /// <summary>
        /// Open the license plate recognition features window
        /// </summary>
        ICommand LicensePlateFeaturesCommand { get; }
        /// <summary>
        /// Open the license plate recognition sync window
        /// </summary>
        ICommand LPRChannelSyncCommand { get; }
        /// <summary>
        /// Copy information to clipboard command
        /// </summary>
        ICommand CopyInfoToClipboardCommand { get; }
        /// <summary>
        /// Play Sound Command
        /// </summary>
        ICommand PlaySoundCommand { get; }
        /// <summary>
        /// Refresh all drives command
        /// </summary>
        ICommand RefreshDrivesCommand { get; }
        /// <summary>
        /// Check software update command
        /// </summary>
        ICommand CheckSoftwareUpdateCommand { get; }
        /// <summary>
        /// Copy installation id command
        /// </summary>
        ICommand CopyInstallationIdToClipboard { get; }
        /// <summary>
        /// Login cloud account command
        /// </summary>
        ICommand CloudLoginCommand { get; }
        /// <summary>
        /// Logout cloud account command
        /// </summary>
        ICommand CloudLogoutCommand { get; }
        /// <summary>
        /// Show unique account login view
        /// </summary>
        ICommand UniqueAccountLoginCommand { get; }
        /// <summary>
        /// Open the account portal
        /// </summary>
        ICommand OpenCallazoPortalCommand { get; }
        /// <summary>
        /// Modificar informações da conta
        /// </summary>
        ICommand ModifyCloudCommand { get; }
        /// <summary>
        /// Recuperar usuário e senha da conta
        /// </summary>
        ICommand RecoverCloudCommand { get; }
        /// <summary>
        /// get info by hardware
        /// </summary>
        ICommand GetInformations { get; }
    }
}
