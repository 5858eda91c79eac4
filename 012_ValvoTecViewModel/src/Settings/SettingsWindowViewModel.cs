/*
 * Binds a settings screen to the shared settings object that the settings service returns, so each
 * edit changes that object at once and reaches the database only when a Save command passes
 * validation and the context saves. The constructor records the editable paths and the language as
 * read. Validate compares against that record, so only a changed path has to exist on disk, and
 * Save and Reset renew the record after they succeed. Closing the tab calls Reset, which reloads
 * the settings and drops edits that were not saved. The restore commands copy named properties
 * from a default settings instance and leave the saving to Save. The other commands handle
 * recording drives, cloud and account sign-in, the email test, backup export and import, and the
 * system information readout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Persistence;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Settings;
using ValvoTec.ViewModel.Commands;
using ValvoTec.ViewModel.Utils;

namespace ValvoTec.ViewModel.Settings
{
    /// <summary>
    /// Settings tab. Its fields edit the system settings row the services share; each Save command
    /// checks every field and writes the row, Reset reads it back from the database.
    /// </summary>
    public class SettingsWindowViewModel : TabViewModel, ISettingsWindowViewModel
    {
        private readonly ISystemSettingsService _settingsService;
        private readonly IDbContext _dbContext;
        private readonly ILocalRecordingService _localRecordingService;
        private readonly ICallazoCloudService _cloudService;
        private readonly ICallazoUniqueAccountService _uniqueAccountService;
        private readonly IEmailService _emailService;
        private readonly IExportService _exportService;
        private readonly IBackgroundEventManager _backgroundEventManager;
        private readonly IDeviceService _deviceService;
        /// <summary>
        /// One helper per view model serves the OS version, the IsWin7 flag and Owner.
        /// </summary>
        private readonly SystemInformationUtil _systemInformation = new SystemInformationUtil();
        /// <summary>
        /// Backs LoadingPanel only; nothing in this class sets it.
        /// </summary>
        private bool _loadingPanel;
        /// <summary>
        /// True only while CloudLogin awaits its check; the setter also raises IsNotLoading so both
        /// bindings change together.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Set while TestEmail awaits; cleared in a finally block, so a failed test clears it too.
        /// </summary>
        private bool _isEmailTesting;
        /// <summary>
        /// Result of the last cloud password check; the logout command sets it back to false.
        /// </summary>
        private bool _isValidCloud;
        private int _selectedTabIndex;
        /// <summary>
        /// Replaced as a whole by the refresh and add paths, but changed in place when a drive is
        /// removed.
        /// </summary>
        private ObservableCollection<LocalRecordingDrive> _drives;

        /// <summary>
        /// Raised only by the file settings save, after Save succeeds, when the photo or recording
        /// folder differs from the one last read.
        /// </summary>
        public event EventHandler FoldersChanged;

        /// <summary>
        /// The fields must be assigned before anything reads S, because S goes through
        /// _settingsService; the path record is taken last, after the cloud and account state has
        /// been read.
        /// </summary>
        public SettingsWindowViewModel(IViewManager viewManager, ISystemSettingsService settingsService, IDbContext dbContext,
            ILocalRecordingService localRecordingService, ICallazoCloudService cloudService, ICallazoUniqueAccountService uniqueAccountService,
            IEmailService emailService, IExportService exportService, IBackgroundEventManager backgroundEventManager, IDeviceService deviceService) : base(viewManager)
        {
            _settingsService = settingsService;
            _dbContext = dbContext;
            _localRecordingService = localRecordingService;
            _cloudService = cloudService;
            _uniqueAccountService = uniqueAccountService;
            _emailService = emailService;
            _exportService = exportService;
            _backgroundEventManager = backgroundEventManager;
            _deviceService = deviceService;
            // The drive list comes from the stored drives, not from a disk scan; the refresh
            // command asks the service to rescan.
            _drives = new ObservableCollection<LocalRecordingDrive>(_localRecordingService.GetAllDbDrives());
            // The credentials are prefilled from the saved settings; only a non-empty saved
            // password turns on "remember", so null and an empty string both mean no password is
            // kept.
            UserNameCloud = S.CloudUsername;
            PasswordCloud = S.SavedCloudPassword;
            RememberPasswordCloud = !string.IsNullOrEmpty(S.SavedCloudPassword);
            // A remembered account shows its state as Login checks it.
            if (RememberPasswordCloud)
                CloudLoginCommand.Execute(null);
            // Reads the account link status once here; after that it is read again only after the
            // account sign-in modal closes.
            RefreshUniqueAccount();
            // Validate and the file save look up _readPaths by every key that Paths() produces, so
            // both must come from the same method and this record must exist before either runs.
            _readPaths = Paths();
            _readLanguage = SelectedLanguage;
        }

        /// <summary>
        /// Nothing is cached here: every property read asks the service again, so after
        /// ReloadSystemSettings the properties show whatever object the service then returns.
        /// </summary>
        private SystemSettings S => _settingsService.GetCurrentSettings();

        /// <summary>
        /// Returns a new list of every declared value of T, in the order Enum.GetValues gives them,
        /// which is sorted by underlying value.
        /// </summary>
        private static List<T> All<T>() => Enum.GetValues(typeof(T)).Cast<T>().ToList();

        #region Options
        /// <summary>
        /// BrowserTypes and FullDriveOptions build a fresh list on every read; the other option
        /// lists are built once and can be replaced.
        /// </summary>
        public List<DeviceBrowserType> BrowserTypes => All<DeviceBrowserType>();
        public List<IdiomOptions> IdiomOptions { get; set; } = All<IdiomOptions>();
        public List<PlaybackInterval> InstantPlayOptions { get; set; } = All<PlaybackInterval>();
        public List<AspectRatio> AspectRatioOptions { get; set; } = All<AspectRatio>();
        public List<NetworkCapacityOptions> NetworkCapacityOptions { get; set; } = All<NetworkCapacityOptions>();
        public List<StoreLogDaysOptions> StoreLogDaysOptions { get; set; } = All<StoreLogDaysOptions>();
        public List<TimeFormatOptions> TimeFormatOptions { get; set; } = All<TimeFormatOptions>();
        public List<StreamType> StreamType { get; set; } = All<StreamType>();
        public List<FullDriveOptions> FullDriveOptions => All<FullDriveOptions>();
        #endregion

        #region Settings
        /// <summary>
        /// Each property in this region reads and writes the shared settings object directly,
        /// without notification unless noted, so an edit is live on that object before any Save.
        /// </summary>
        public DeviceBrowserType BrowserTypeSelected { get => S.BrowserTypeSelected; set => S.BrowserTypeSelected = value; }
        public IdiomOptions SelectedLanguage { get => S.SelectedLanguage; set => S.SelectedLanguage = value; }
        public PlaybackInterval SelectedInstantPlayOption { get => S.SelectedInstantPlaybackInterval; set => S.SelectedInstantPlaybackInterval = value; }
        public AspectRatio SelectedVisualizationAspectRatio { get => S.SelectedVisualizationAspectRatio; set => S.SelectedVisualizationAspectRatio = value; }
        public AspectRatio SelectedReproductionAspectRatio { get => S.SelectedReproductionAspectRatio; set => S.SelectedReproductionAspectRatio = value; }
        public NetworkCapacityOptions SelectedNetworkCapacityOption { get => S.SelectedNetworkCapacityOption; set => S.SelectedNetworkCapacityOption = value; }
        /// <summary>
        /// Maps the decode type to a bool: any value other than DECODE_SW reads as enabled, and
        /// writing true or false stores DECODE_HW or DECODE_SW.
        /// </summary>
        public bool IsHardwareAccelerationEnabled { get => S.SelectedDecodeType != DecodeType.DECODE_SW; set => S.SelectedDecodeType = value ? DecodeType.DECODE_HW : DecodeType.DECODE_SW; }
        public StoreLogDaysOptions SelectedStoreLogDaysOption { get => S.SelectedStoreLogDaysOption; set => S.SelectedStoreLogDaysOption = value; }
        /// <summary>
        /// Also raises IsClockType24, which is derived from this option.
        /// </summary>
        public TimeFormatOptions SelectedTimeFormatOption { get => S.SelectedTimeFormatOption; set { S.SelectedTimeFormatOption = value; OnPropertyChanged(nameof(IsClockType24)); } }
        public StreamType SelectedStreamType { get => S.AlarmRecordingStreamType; set => S.AlarmRecordingStreamType = value; }
        public DateTime SyncTimeHour { get => S.SyncTimeHour; set => S.SyncTimeHour = value; }
        public bool IsStoreLogDaysOption { get => S.IsStoreLogDaysOption; set => S.IsStoreLogDaysOption = value; }
        public bool IsVideoBufferEnabled { get => S.EnableVideoBuffer; set => S.EnableVideoBuffer = value; }
        public int SelectedStoreLogRecordsOption { get => S.SelectedStoreLogRecordsOption; set => S.SelectedStoreLogRecordsOption = value; }
        public bool IsStoreAlarmLogDaysOption { get => S.IsStoreAlarmLogDaysOption; set => S.IsStoreAlarmLogDaysOption = value; }
        public int SelectedStoreAlarmLogRecordsOption { get => S.SelectedStoreAlarmLogRecordsOption; set => S.SelectedStoreAlarmLogRecordsOption = value; }
        public bool IsStoreLPRLogDaysOption { get => S.IsStoreLPRLogDaysOption; set => S.IsStoreLPRLogDaysOption = value; }
        public int SelectedStoreLPRLogRecordsOption { get => S.SelectedStoreLPRLogRecordsOption; set => S.SelectedStoreLPRLogRecordsOption = value; }
        public StoreLogDaysOptions SelectedStoreLPRLogDaysOption { get => S.SelectedStoreLPRLogDaysOption; set => S.SelectedStoreLPRLogDaysOption = value; }
        public StoreLogDaysOptions SelectedStoreAlarmLogDaysOption { get => S.SelectedStoreAlarmLogDaysOption; set => S.SelectedStoreAlarmLogDaysOption = value; }
        /// <summary>
        /// Also raises CanStartLPRSync, which needs this flag to be true.
        /// </summary>
        public bool IsLPRFeatureEnabled { get => S.IsLPRFeatureEnabled; set { S.IsLPRFeatureEnabled = value; OnPropertyChanged(nameof(CanStartLPRSync)); } }
        public bool ExhibitLastView { get => S.ExhibitLastView; set => S.ExhibitLastView = value; }
        /// <summary>
        /// Turned on, the next start signs in the user signed in now (as "Lembrar senha" does).
        /// </summary>
        public bool AutoLogin
        {
            get => S.AutoLogin;
            set
            {
                S.AutoLogin = value;
                // The logged user is stored, fetched again from the context by id, only when the
                // option is turned on and someone is signed in; turning it off leaves SavedUser as
                // it was.
                if (value && UserState.LoggedUser != null)
                    S.SavedUser = _dbContext.User.Find(UserState.LoggedUser.Id);
            }
        }
        public bool StartWithWindows { get => S.StartWithWindows; set => S.StartWithWindows = value; }
        public bool SyncTime { get => S.SyncTime; set => S.SyncTime = value; }
        public bool OpenAudio { get => S.OpenAudio; set => S.OpenAudio = value; }
        public bool Loop { get => S.Loop; set => S.Loop = value; }
        public bool IsIVSDrawerRuleEnabled { get => S.IsIVSDrawerRuleEnabled; set => S.IsIVSDrawerRuleEnabled = value; }
        public bool IsIVSDrawerEventEnabled { get => S.IsIVSDrawerEventEnabled; set => S.IsIVSDrawerEventEnabled = value; }
        public bool IsNewsShowed { get => S.IsNewsShowed; set => S.IsNewsShowed = value; }
        public bool OpenOnEMapWhenEventOccur { get => S.OpenOnEMapWhenEventOccur; set => S.OpenOnEMapWhenEventOccur = value; }
        public bool KeepChannelBarActive { get => S.KeepChannelBarActive; set => S.KeepChannelBarActive = value; }
        public bool ShowGridChannelMenu { get => S.ShowGridChannelMenu; set => S.ShowGridChannelMenu = value; }
        /// <summary>
        /// The path properties raise change notification so that a value set by a chooser command
        /// shows up in the view.
        /// </summary>
        public string PhotoDirectory { get => S.PhotoDirectory; set { S.PhotoDirectory = value; OnPropertyChanged(); } }
        public string RecordingDirectory { get => S.RecordingDirectory; set { S.RecordingDirectory = value; OnPropertyChanged(); } }
        public string IpUtilityPath { get => S.IpUtilityPath; set { S.IpUtilityPath = value; OnPropertyChanged(); } }
        public string MaskingsDirectory { get => S.MaskingsDirectory; set { S.MaskingsDirectory = value; OnPropertyChanged(); } }
        public string MotionDetectionDirectory { get => S.MotionDetectionDirectory; set { S.MotionDetectionDirectory = value; OnPropertyChanged(); } }
        public string VideoLossDirectory { get => S.VideoLossDirectory; set { S.VideoLossDirectory = value; OnPropertyChanged(); } }
        public string FullDiskDirectory { get => S.FullDiskDirectory; set { S.FullDiskDirectory = value; OnPropertyChanged(); } }
        public string DiskErrorDirectory { get => S.DiskErrorDirectory; set { S.DiskErrorDirectory = value; OnPropertyChanged(); } }
        public string DeviceOfflineDirectory { get => S.DeviceOfflineDirectory; set { S.DeviceOfflineDirectory = value; OnPropertyChanged(); } }
        public string ExternalDirectory { get => S.ExternalDirectory; set { S.ExternalDirectory = value; OnPropertyChanged(); } }
        public string LeftDetectionSoundDirectory { get => S.LeftDetectionSoundDirectory; set { S.LeftDetectionSoundDirectory = value; OnPropertyChanged(); } }
        public string TakenAwayDetectionSoundDirectory { get => S.TakenAwayDetectionSoundDirectory; set { S.TakenAwayDetectionSoundDirectory = value; OnPropertyChanged(); } }
        public string FaceDetectionSoundDirectory { get => S.FaceDetectionSoundDirectory; set { S.FaceDetectionSoundDirectory = value; OnPropertyChanged(); } }
        public string CrossLineDetectionSoundDirectory { get => S.CrossLineDetectionSoundDirectory; set { S.CrossLineDetectionSoundDirectory = value; OnPropertyChanged(); } }
        public string CrossRegionDetectionSoundDirectory { get => S.CrossRegionDetectionSoundDirectory; set { S.CrossRegionDetectionSoundDirectory = value; OnPropertyChanged(); } }
        public string CameraMovedSoundDirectory { get => S.CameraMovedSoundDirectory; set { S.CameraMovedSoundDirectory = value; OnPropertyChanged(); } }
        public string AudioDetectionSoundDirectory { get => S.AudioDetectionSoundDirectory; set { S.AudioDetectionSoundDirectory = value; OnPropertyChanged(); } }
        public string FaceRecognitionSoundDirectory { get => S.FaceRecognitionSoundDirectory; set { S.FaceRecognitionSoundDirectory = value; OnPropertyChanged(); } }
        public string FaceRecognizedSoundDirectory { get => S.FaceRecognizedSoundDirectory; set { S.FaceRecognizedSoundDirectory = value; OnPropertyChanged(); } }
        public string FaceUnrecognizedSoundDirectory { get => S.FaceUnrecognizedSoundDirectory; set { S.FaceUnrecognizedSoundDirectory = value; OnPropertyChanged(); } }
        public string LPRSoundDirectory { get => S.LPRSoundDirectory; set { S.LPRSoundDirectory = value; OnPropertyChanged(); } }
        public string LPRAuthorizedSoundDirectory { get => S.LPRAuthorizedSoundDirectory; set { S.LPRAuthorizedSoundDirectory = value; OnPropertyChanged(); } }
        public string LPRUnauthorizedSoundDirectory { get => S.LPRUnauthorizedSoundDirectory; set { S.LPRUnauthorizedSoundDirectory = value; OnPropertyChanged(); } }
        /// <summary>
        /// Validate does not check the register server address or port.
        /// </summary>
        public string RegisterServerIP { get => S.RegisterServerIP; set => S.RegisterServerIP = value; }
        public int RegisterServerPort { get => S.RegisterServerPort; set => S.RegisterServerPort = value; }
        /// <summary>
        /// Validate keeps this between 0 and SystemSettings.MaxEventRecordingTimeLimit; the next
        /// two only have to be zero or more.
        /// </summary>
        public int MaxEventRecordingTimeService { get => S.MaxEventRecordingTimeService; set => S.MaxEventRecordingTimeService = value; }
        public int PostEventRecordingTime { get => S.PostEventRecordingTime; set => S.PostEventRecordingTime = value; }
        public int DeviceTimeOffline { get => S.DeviceTimeOffline; set => S.DeviceTimeOffline = value; }
        /// <summary>
        /// The SMTP properties map to settings with other names: SmtpAddress to SmtpServer,
        /// SmtpUser to Email and SmtpPassword to EmailPassword, which is why the email reset uses
        /// the SystemSettings names.
        /// </summary>
        public string SmtpAddress { get => S.SmtpServer; set => S.SmtpServer = value; }
        public int SmtpPort { get => S.SmtpPort; set => S.SmtpPort = value; }
        public string SmtpUser { get => S.Email; set => S.Email = value; }
        public string SmtpPassword { get => S.EmailPassword; set => S.EmailPassword = value; }
        /// <summary>
        /// Stored under the name SelectedFullDiskOption; the file reset uses that name.
        /// </summary>
        public FullDriveOptions SelectedFullDriveOption { get => S.SelectedFullDiskOption; set => S.SelectedFullDiskOption = value; }
        #endregion

        #region State
        public bool LoadingPanel { get => _loadingPanel; set { _loadingPanel = value; OnPropertyChanged(); } }
        /// <summary>
        /// IsNotLoading is derived from this, so the setter raises both.
        /// </summary>
        public bool IsLoading { get => _isLoading; set { _isLoading = value; OnPropertyChanged(); OnPropertyChanged(nameof(IsNotLoading)); } }
        public bool IsNotLoading => !IsLoading;
        public bool IsEmailTesting { get => _isEmailTesting; set { _isEmailTesting = value; OnPropertyChanged(); } }
        public int SelectedTabIndex { get => _selectedTabIndex; set { _selectedTabIndex = value; OnPropertyChanged(); } }
        /// <summary>
        /// Has no notification of its own; CloudLogin raises it after setting it.
        /// </summary>
        public bool ErrorLogin { get; set; }
        /// <summary>
        /// The status is kept on the view manager rather than here; IsAuthorized is derived from it
        /// but is raised only by a full refresh.
        /// </summary>
        public UniqueAccountConnectionStatus ConnectionStatus { get => _viewManager.Status; set { _viewManager.Status = value; OnPropertyChanged(); } }
        public bool IsAuthorized => ConnectionStatus == UniqueAccountConnectionStatus.Linked;
        /// <summary>
        /// Asked from the service on every read, including when the copy command runs.
        /// </summary>
        public string Install_Id => _settingsService.GetInstallationId();
        public bool IsClockType24 => S.SelectedTimeFormatOption == Model.Settings.TimeFormatOptions.HourSystem24;
        public ObservableCollection<LocalRecordingDrive> Drives { get => _drives; set { _drives = value; OnPropertyChanged(); } }
        public string SystemInfo { get; private set; }
        public string CPUInfo { get; private set; }
        public string GPUInfo { get; private set; }
        public string LocalDrivesInfo { get; private set; }
        public string SoftwareInfo { get; private set; }
        public string AudioInfo { get; private set; }
        public string NetworkInfo { get; private set; }
        /// <summary>
        /// Enumerated again on every read.
        /// </summary>
        public Dictionary<string, string> NetworkInterfaces => NetUtils.GetAvailableNetworkInterfacesNameAndIP();
        public string SoftwareVersion => VersionUtils.Version;
        /// <summary>
        /// Asks the local recording service on every read; neither this nor its negation raises
        /// change notification except through a full refresh.
        /// </summary>
        public bool IsServiceRunning => _localRecordingService.IsConnectionEnabled();
        public bool IsServiceNotRunning => !IsServiceRunning;
        public bool FirmwareVerification => S.IsBetaTestEnabled;
        /// <summary>
        /// True only when the feature is on and the background manager allows a sync to start.
        /// </summary>
        public bool CanStartLPRSync => IsLPRFeatureEnabled && _backgroundEventManager.CanStartLPRSync;
        public bool HasLPRDevice => _backgroundEventManager.HasLPRDevice;
        public bool IsValidCloud { get => _isValidCloud; set { _isValidCloud = value; OnPropertyChanged(); } }
        /// <summary>
        /// Plain auto-properties with no notification; CloudLogin and RefreshUniqueAccount raise
        /// the ones they change by name.
        /// </summary>
        public string UserNameCloud { get; set; }
        public string PasswordCloud { get; set; }
        public bool RememberPasswordCloud { get; set; }
        public bool UniqueAccountLinked { get; set; }
        public string IsLabel { get; set; }
        public string NameUserUniqueAccount { get; set; }
        /// <summary>
        /// Both values come from the system information helper created with the view model.
        /// </summary>
        public bool IsWin7 => _systemInformation.IsWin7;
        public string Owner => _systemInformation.Owner.ToString();
        #endregion

        #region Commands
        /// <summary>
        /// Every command getter returns a new DelegateCommand on each read.
        /// </summary>
        public ICommand EnableHardwareAccelerationCommand => new DelegateCommand(o => IsHardwareAccelerationEnabled = !IsHardwareAccelerationEnabled);
        /// <summary>
        /// The folder dialog returns an empty or null value on cancel, and AddDrive returns early
        /// on that.
        /// </summary>
        public ICommand AddDriveCommand => new DelegateCommand(o => AddDrive(_viewManager.ShowOpenFolderDialog()));
        /// <summary>
        /// A parameter that is not a drive becomes null, and RemoveDrive then does nothing.
        /// </summary>
        public ICommand RemoveDriveCommand => new DelegateCommand(o => RemoveDrive(o as LocalRecordingDrive));
        /// <summary>
        /// Replaces the whole collection with the service's rescanned list; the Drives setter
        /// notifies the view.
        /// </summary>
        public ICommand RefreshDrivesCommand => new DelegateCommand(async o => Drives = new ObservableCollection<LocalRecordingDrive>(await _localRecordingService.UpdateLocalRecordingDrives()));
        /// <summary>
        /// The time sync runs on the thread pool; the command neither waits for it nor reports how
        /// it ended.
        /// </summary>
        public ICommand SyncNowCommand => new DelegateCommand(o => Task.Run(() => _deviceService.SynchronizeDeviceTime()));
        public ICommand ExportAllCommand => new DelegateCommand(o => ExportAll());
        public ICommand ImportAllCommand => new DelegateCommand(o => ImportAll());
        /// <summary>
        /// The Folder and File helpers leave the value unchanged when the dialog is cancelled.
        /// </summary>
        public ICommand ChoosePhotoDirectoryCommand => Folder(v => PhotoDirectory = v);
        public ICommand ChooseRecordingDirectoryCommand => Folder(v => RecordingDirectory = v);
        /// <summary>
        /// Writes the IVS folder straight to the settings object; no property here raises a change
        /// for it.
        /// </summary>
        public ICommand ChooseIVSDirectoryCommand => Folder(v => S.IVSDirectory = v);
        /// <summary>
        /// The sound choosers filter on .wav files; only the IP utility chooser filters on .exe.
        /// </summary>
        public ICommand ChooseMaskingsDirectoryCommand => File(".wav", v => MaskingsDirectory = v);
        public ICommand ChooseMotionDetectionDirectoryCommand => File(".wav", v => MotionDetectionDirectory = v);
        public ICommand ChooseVideoLossDirectoryCommand => File(".wav", v => VideoLossDirectory = v);
        public ICommand ChooseFullDiskDirectoryCommand => File(".wav", v => FullDiskDirectory = v);
        public ICommand ChooseDiskErrorDirectoryCommand => File(".wav", v => DiskErrorDirectory = v);
        public ICommand ChooseDeviceOfflineDirectoryCommand => File(".wav", v => DeviceOfflineDirectory = v);
        public ICommand ChooseExternalDirectoryCommand => File(".wav", v => ExternalDirectory = v);
        public ICommand ChooseIPUtilityExecutableCommand => File(".exe", v => IpUtilityPath = v);
        public ICommand ChooseLeftDetectionSoundDirectoryCommand => File(".wav", v => LeftDetectionSoundDirectory = v);
        public ICommand ChooseTakenAwayDetectionSoundDirectoryCommand => File(".wav", v => TakenAwayDetectionSoundDirectory = v);
        public ICommand ChooseFaceDetectionSoundDirectoryCommand => File(".wav", v => FaceDetectionSoundDirectory = v);
        public ICommand ChooseCrossLineDetectionSoundDirectoryCommand => File(".wav", v => CrossLineDetectionSoundDirectory = v);
        public ICommand ChooseCrossRegionDetectionSoundDirectoryCommand => File(".wav", v => CrossRegionDetectionSoundDirectory = v);
        public ICommand ChooseCameraMovedSoundDirectoryCommand => File(".wav", v => CameraMovedSoundDirectory = v);
        public ICommand ChooseAudioDetectionSoundDirectoryCommand => File(".wav", v => AudioDetectionSoundDirectory = v);
        /// <summary>
        /// RestoreDefaults looks each name up on SystemSettings, so this list uses SystemSettings
        /// property names.
        /// </summary>
        public ICommand ResetBasicSettingsCommand => new DelegateCommand(o => RestoreDefaults(nameof(SystemSettings.SyncTime), nameof(SystemSettings.SyncTimeHour), nameof(SystemSettings.StartWithWindows),
            nameof(SystemSettings.SelectedLanguage), nameof(SystemSettings.SelectedTimeFormatOption), nameof(SystemSettings.AlarmRecordingStreamType), nameof(SystemSettings.IsStoreLogDaysOption),
            nameof(SystemSettings.SelectedStoreLogDaysOption), nameof(SystemSettings.SelectedStoreLogRecordsOption), nameof(SystemSettings.IsStoreAlarmLogDaysOption),
            nameof(SystemSettings.SelectedStoreAlarmLogDaysOption), nameof(SystemSettings.SelectedStoreAlarmLogRecordsOption), nameof(SystemSettings.MaxEventRecordingTimeService),
            nameof(SystemSettings.PostEventRecordingTime), nameof(SystemSettings.DeviceTimeOffline), nameof(SystemSettings.IsIVSDrawerRuleEnabled), nameof(SystemSettings.IsIVSDrawerEventEnabled)));
        public ICommand ResetFileSettingsCommand => new DelegateCommand(o =>
        {
            // These names mix view model and SystemSettings names; this works because the three
            // path properties have the same names on both, and the same is true for the LPR reset.
            RestoreDefaults(nameof(PhotoDirectory), nameof(RecordingDirectory), nameof(IpUtilityPath), nameof(SystemSettings.SelectedFullDiskOption));
            // The client makes the default folders at their first use; made now, Salvar takes them.
            Directory.CreateDirectory(PhotoDirectory);
            Directory.CreateDirectory(RecordingDirectory);
        });
        /// <summary>
        /// The settings object restores the sound files for the current language; the null
        /// notification then refreshes every binding.
        /// </summary>
        public ICommand ResetAlarmSettingsCommand => new DelegateCommand(o => { S.ChangeSoundLanguageToDefault(SelectedLanguage); OnPropertyChanged(null); });
        public ICommand ResetEmailSettingsCommand => new DelegateCommand(o => RestoreDefaults(nameof(SystemSettings.SmtpServer), nameof(SystemSettings.SmtpPort), nameof(SystemSettings.Email), nameof(SystemSettings.EmailPassword)));
        public ICommand ResetLPRSettingsCommand => new DelegateCommand(o => RestoreDefaults(nameof(IsLPRFeatureEnabled), nameof(IsStoreLPRLogDaysOption), nameof(SelectedStoreLPRLogDaysOption), nameof(SelectedStoreLPRLogRecordsOption)));
        /// <summary>
        /// The start-with-Windows setting and the time sync schedule are applied only after Save
        /// succeeds.
        /// </summary>
        public ICommand SaveBasicSettingsCommand => new DelegateCommand(o => { if (Save()) { _viewManager.SetStartWithWindows(StartWithWindows); _viewManager.ScheduleDeviceTimeSync(); } });
        public ICommand SaveFileSettingsCommand => new DelegateCommand(o =>
        {
            // Must be computed before Save, because a successful Save renews _readPaths and the
            // comparison would then always be equal.
            var moved = PhotoDirectory != _readPaths[nameof(PhotoDirectory)] || RecordingDirectory != _readPaths[nameof(RecordingDirectory)];
            if (!Save())
                return;
            // The drives keep the sizes given them in the list, which the local recording service fills up to.
            if (Drives.Select(_localRecordingService.CreateOrUpdate).ToList().Contains(false))
                _viewManager.ShowErrorModal("ErrorTitle", "Settings_Failed_To_Save_Locally");
            // Raised even when a drive failed to save, as long as the settings themselves saved.
            if (moved)
                FoldersChanged?.Invoke(this, EventArgs.Empty);
        });
        /// <summary>
        /// The alarm, email and IVS saves only run Save, and each one writes every pending edit on
        /// the shared object.
        /// </summary>
        public ICommand SaveAlarmSettingsCommand => new DelegateCommand(o => Save());
        public ICommand SaveEmailSettingsCommand => new DelegateCommand(o => Save());
        public ICommand SaveIVSSettingsCommand => new DelegateCommand(o => Save());
        /// <summary>
        /// The test message goes to the SmtpUser address as it is shown, whether or not it has been
        /// saved.
        /// </summary>
        public ICommand TestEmailCommand => new DelegateCommand(async o => await TestEmail());
        public ICommand LicensePlateFeaturesCommand => new DelegateCommand(o => _viewManager.ShowLicensePlateFeaturesModal());
        public ICommand LPRChannelSyncCommand => new DelegateCommand(o =>
        {
            // The checks run in order: with the feature off or no LPR device, the "no connected
            // channel" message shows first; a sync that cannot start yet gives the "running"
            // message; otherwise the manager starts the sync.
            if (!IsLPRFeatureEnabled || !HasLPRDevice)
                _viewManager.ShowMessageModal("LicensePlateWindowTitle", "LPRSyncNoConnectedChannel");
            else if (!CanStartLPRSync)
                _viewManager.ShowMessageModal("LicensePlateWindowTitle", "LPRSyncRunning");
            else
                _backgroundEventManager.StartSyncLPREvents();
        });
        /// <summary>
        /// Joins the seven info strings one per line; before GetInformations runs they are null,
        /// and string.Join treats null as empty.
        /// </summary>
        public ICommand CopyInfoToClipboardCommand => new DelegateCommand(o => System.Windows.Clipboard.SetText(string.Join(Environment.NewLine, SystemInfo, CPUInfo, GPUInfo, LocalDrivesInfo, SoftwareInfo, AudioInfo, NetworkInfo)));
        public ICommand CopyInstallationIdToClipboard => new DelegateCommand(o => System.Windows.Clipboard.SetText(Install_Id));
        /// <summary>
        /// Only a string naming an existing file is played; SoundPlayer.Play plays it on another
        /// thread and returns at once.
        /// </summary>
        public ICommand PlaySoundCommand => new DelegateCommand(o => { if (o is string file && System.IO.File.Exists(file)) new System.Media.SoundPlayer(file).Play(); });
        public ICommand CheckSoftwareUpdateCommand => new DelegateCommand(async o => await _viewManager.CheckSoftwareUpdate(true, true));
        public ICommand CloudLoginCommand => new DelegateCommand(async o => await CloudLogin());
        /// <summary>
        /// Clears the validity and the password here and asks the service to forget both name and
        /// password; UserNameCloud keeps its value on screen.
        /// </summary>
        public ICommand CloudLogoutCommand => new DelegateCommand(async o => { IsValidCloud = false; PasswordCloud = null; await _settingsService.RememberCloudLogin(null, null); });
        /// <summary>
        /// The link status is read again only after the sign-in modal finishes.
        /// </summary>
        public ICommand UniqueAccountLoginCommand => new DelegateCommand(async o => { await _viewManager.ShowLoginUniqueAccountIntegration(); RefreshUniqueAccount(); });
        /// <summary>
        /// The URL is read from the PortalUrl key of the application settings; a missing key gives
        /// null.
        /// </summary>
        public ICommand OpenCallazoPortalCommand => new DelegateCommand(o => _viewManager.OpenLink(ConfigurationSettings("PortalUrl")));
        public ICommand ModifyCloudCommand => new DelegateCommand(o => _viewManager.ShowModifyPasswordModal());
        public ICommand RecoverCloudCommand => new DelegateCommand(o => _viewManager.ShowRecoverPasswordModal());
        public ICommand GetInformations => new DelegateCommand(o => ReadInformations());
        #endregion

        /// <summary>
        /// Builds a command that opens the folder dialog and passes only a non-empty choice to the
        /// setter.
        /// </summary>
        private ICommand Folder(Action<string> set) => new DelegateCommand(o =>
        {
            var folder = _viewManager.ShowOpenFolderDialog();
            if (!string.IsNullOrEmpty(folder))
                set(folder);
        });

        /// <summary>
        /// The same extension string is passed as both dialog arguments.
        /// </summary>
        private ICommand File(string extension, Action<string> set) => new DelegateCommand(o =>
        {
            var file = _viewManager.ShowOpenFileDialog(extension, extension);
            if (!string.IsNullOrEmpty(file))
                set(file);
        });

        /// <summary>
        /// Reads the application configuration's appSettings section; it returns null for a key
        /// that is not there.
        /// </summary>
        private static string ConfigurationSettings(string key) => System.Configuration.ConfigurationManager.AppSettings[key];

        /// <summary>
        /// The folders and files the tab edits, as they were read; one changed must exist.
        /// </summary>
        private Dictionary<string, string> _readPaths;
        /// <summary>
        /// The language as last read or saved; Save compares it with SelectedLanguage to decide
        /// whether the sound paths must follow the language.
        /// </summary>
        private IdiomOptions _readLanguage;

        /// <summary>
        /// The keys are view model property names, so Validate and the file save can look up the
        /// recorded value of the same property.
        /// </summary>
        private Dictionary<string, string> Paths() => new Dictionary<string, string>
        {
            [nameof(PhotoDirectory)] = PhotoDirectory, [nameof(RecordingDirectory)] = RecordingDirectory, [nameof(IpUtilityPath)] = IpUtilityPath,
            [nameof(MaskingsDirectory)] = MaskingsDirectory, [nameof(MotionDetectionDirectory)] = MotionDetectionDirectory, [nameof(VideoLossDirectory)] = VideoLossDirectory,
            [nameof(FullDiskDirectory)] = FullDiskDirectory, [nameof(DiskErrorDirectory)] = DiskErrorDirectory, [nameof(DeviceOfflineDirectory)] = DeviceOfflineDirectory,
            [nameof(ExternalDirectory)] = ExternalDirectory, [nameof(LeftDetectionSoundDirectory)] = LeftDetectionSoundDirectory,
            [nameof(TakenAwayDetectionSoundDirectory)] = TakenAwayDetectionSoundDirectory, [nameof(FaceDetectionSoundDirectory)] = FaceDetectionSoundDirectory,
            [nameof(CrossLineDetectionSoundDirectory)] = CrossLineDetectionSoundDirectory, [nameof(CrossRegionDetectionSoundDirectory)] = CrossRegionDetectionSoundDirectory,
            [nameof(CameraMovedSoundDirectory)] = CameraMovedSoundDirectory, [nameof(AudioDetectionSoundDirectory)] = AudioDetectionSoundDirectory,
            [nameof(FaceRecognitionSoundDirectory)] = FaceRecognitionSoundDirectory, [nameof(FaceRecognizedSoundDirectory)] = FaceRecognizedSoundDirectory,
            [nameof(FaceUnrecognizedSoundDirectory)] = FaceUnrecognizedSoundDirectory, [nameof(LPRSoundDirectory)] = LPRSoundDirectory,
            [nameof(LPRAuthorizedSoundDirectory)] = LPRAuthorizedSoundDirectory, [nameof(LPRUnauthorizedSoundDirectory)] = LPRUnauthorizedSoundDirectory
        };

        /// <summary>
        /// The invalid fields, as message keys: a folder or sound file changed to one that does not
        /// exist, a port out of range, a recording time past its limit.
        /// </summary>
        public List<string> Validate()
        {
            // Each check adds at most one message key, whatever number of fields fail it.
            var errors = new List<string>();
            // Only paths that differ from the record are checked, so a path that was missing when
            // it was read still passes while it stays unchanged.
            var changed = Paths().Where(p => p.Value != _readPaths[p.Key]).ToList();
            var folders = new[] { nameof(PhotoDirectory), nameof(RecordingDirectory) };
            // The photo and recording folders are checked with Directory.Exists and every other
            // path, including the IP utility, with File.Exists; a path changed to empty or null
            // fails, because both return false for it.
            if (changed.Any(p => folders.Contains(p.Key) ? !Directory.Exists(p.Value) : !System.IO.File.Exists(p.Value)))
                errors.Add("Settings_InvalidFolder");
            // IPEndPoint.MaxPort is 65535, so 587 passes while 0 or 70000 fails.
            if (SmtpPort < 1 || SmtpPort > IPEndPoint.MaxPort)
                errors.Add("Settings_InvalidPort");
            if (MaxEventRecordingTimeService < 0 || MaxEventRecordingTimeService > SystemSettings.MaxEventRecordingTimeLimit || PostEventRecordingTime < 0 || DeviceTimeOffline < 0)
                errors.Add("Settings_InvalidTime");
            return errors;
        }

        /// <summary>
        /// Writes the settings when every field is valid; otherwise says which are not.
        /// </summary>
        public bool Save()
        {
            // When validation fails nothing is written, and the edits stay on the settings object.
            var errors = Validate();
            if (errors.Count > 0)
            {
                _viewManager.ShowErrorModal("Validation", "ValidationErrorMsg", errors);
                return false;
            }
            // A new language moves the sound paths that follow it.
            if (SelectedLanguage != _readLanguage)
                S.UpdateSoundFilePathsForSelectedLanguage();
            try
            {
                // All Save commands share this call, so saving one section also writes edits still
                // pending in the others.
                _dbContext.SaveChanges();
            }
            catch (Exception)
            {
                // Any failure gives one general error; the record is not renewed, so the changed
                // paths stay subject to validation.
                _viewManager.ShowErrorModal("ErrorTitle", "GeneralSettingsError");
                return false;
            }
            // After a successful save these values become the new reference, so they are no longer
            // checked for existence.
            _readPaths = Paths();
            _readLanguage = SelectedLanguage;
            // A null name tells bindings that every property may have changed.
            OnPropertyChanged(null);
            _viewManager.ShowSuccessModal("Success", "Settings_Saved_Successfully");
            return true;
        }

        /// <summary>
        /// Reloads the settings through the service, then takes the record from the reloaded
        /// values, so Validate compares against what is stored.
        /// </summary>
        public void Reset()
        {
            _settingsService.ReloadSystemSettings();
            _readPaths = Paths();
            _readLanguage = SelectedLanguage;
            OnPropertyChanged(null);
        }

        /// <summary>
        /// The settings named take the values of a new installation; Save writes them.
        /// </summary>
        private void RestoreDefaults(params string[] names)
        {
            // Each name must be a public property of SystemSettings; otherwise GetProperty returns
            // null and SetValue throws.
            var defaults = SystemSettings.GetDefaultSettings();
            foreach (var property in names.Select(n => typeof(SystemSettings).GetProperty(n)))
                property.SetValue(S, property.GetValue(defaults));
            OnPropertyChanged(null);
        }

        public override void OnClosed()
        {
            // Closing the tab discards unsaved edits by reloading the settings before the base
            // close logic runs.
            Reset();
            base.OnClosed();
        }

        private void AddDrive(string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return;
            // The recordings go to the folder's Callazo\LocalRecording, as on a disk picked whole, never among its other files.
            var drive = new LocalRecordingDrive(new DriveInfo(Path.GetPathRoot(folder))) { Path = Path.Combine(folder, "Callazo", "LocalRecording") };
            if (_localRecordingService.CreateOrUpdate(drive))
            {
                // After a successful save the list is read back from the database rather than
                // adding the new object, so it shows the drives as stored.
                Drives = new ObservableCollection<LocalRecordingDrive>(_localRecordingService.GetAllDbDrives());
                // The running local recording service starts the schedules that waited for a drive, as after a saved schedule.
                _localRecordingService.RestartTimers();
            }
            else
                _viewManager.ShowErrorModal("ErrorTitle", "Settings_Failed_To_Save_Locally");
        }

        /// <summary>
        /// A null drive, including a command parameter of another type, is ignored.
        /// </summary>
        private void RemoveDrive(LocalRecordingDrive drive)
        {
            if (drive == null)
                return;
            _viewManager.ShowConfirmationModal("MODAL_REMOVE_TITLE", "MODAL_SETTINGS_REMOVE_LABEL", confirmed =>
            {
                // The row is removed from the list only when the user confirms and the service
                // reports a successful delete.
                if (confirmed && _localRecordingService.DeleteDrive(drive.Id, false))
                    Drives.Remove(drive);
            });
        }

        private async Task TestEmail()
        {
            IsEmailTesting = true;
            try
            {
                // Any exception from the service counts as a failed test.
                await _emailService.TestEmail(new EmailAction { EmailAddress = SmtpUser, Subject = "TEST_EMAIL", Message = "TEST_EMAIL" });
                _viewManager.ShowSuccessModal("TEST_EMAIL", "TEST_EMAIL_SUCCESS");
            }
            catch (Exception)
            {
                _viewManager.ShowErrorModal("TEST_EMAIL", "TEST_EMAIL_FAIL");
            }
            finally
            {
                IsEmailTesting = false;
            }
        }

        private async Task CloudLogin()
        {
            IsLoading = true;
            try
            {
                // ErrorLogin is always the opposite of the result and has to be raised by hand,
                // because its setter does not notify.
                IsValidCloud = await _cloudService.CheckUserPassword(UserNameCloud, PasswordCloud);
                ErrorLogin = !IsValidCloud;
                OnPropertyChanged(nameof(ErrorLogin));
                // The username is remembered only after a valid check, and the password only when
                // "remember" is on; otherwise null is stored for it. If the check throws, the
                // earlier values stay and finally still clears IsLoading.
                if (IsValidCloud)
                    await _settingsService.RememberCloudLogin(UserNameCloud, RememberPasswordCloud ? PasswordCloud : null);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void RefreshUniqueAccount()
        {
            // The email is fetched only for a linked account; IsLabel carries the resource key
            // "Linked" or "NotLinked".
            UniqueAccountLinked = _uniqueAccountService.GetUniqueAccountStatus() == UniqueAccountConnectionStatus.Linked;
            NameUserUniqueAccount = UniqueAccountLinked ? _uniqueAccountService.AccountEmail() : null;
            IsLabel = UniqueAccountLinked ? "Linked" : "NotLinked";
            OnPropertyChanged(nameof(UniqueAccountLinked));
            OnPropertyChanged(nameof(NameUserUniqueAccount));
            OnPropertyChanged(nameof(IsLabel));
        }

        private void ExportAll()
        {
            // A cancelled dialog returns an empty path, and no password prompt follows.
            var path = _viewManager.ShowSaveDialog("ValvoTec", ".zip", "ZIP");
            if (string.IsNullOrEmpty(path))
                return;
            // The callback runs when the prompt closes; it creates the backup only if the user
            // confirmed.
            _viewManager.ShowTextfieldModal("ExportDialogBoxTitle", "Password", null, (ok, password) =>
            {
                if (!ok)
                    return;
                try
                {
                    // Any exception from the backup gives the export error instead of the success
                    // message.
                    _exportService.CreateBackupFile(password, path, true, true);
                    _viewManager.ShowSuccessModal("ExportDialogBoxTitle", "ExportSucessful");
                }
                catch (Exception)
                {
                    _viewManager.ShowErrorModal("ExportDialogBoxTitle", "ExportError");
                }
            });
        }

        private void ImportAll()
        {
            var path = _viewManager.ShowOpenFileDialog(".zip", "ZIP");
            if (string.IsNullOrEmpty(path))
                return;
            _viewManager.ShowTextfieldModal("ImportDevicesStatus", "Password", null, (ok, password) =>
            {
                if (!ok)
                    return;
                // A null result is not treated as a wrong password, so the import goes on to the
                // restart.
                var results = _exportService.ImportBackupFile(password, path, true);
                if (results != null && results.WrongPassword)
                    _viewManager.ShowErrorModal("ImportDevicesStatus", "ErrorPassword");
                else
                {
                    // The running local recording service schedules the imported channels, as after a saved schedule.
                    _localRecordingService.RestartTimers();
                    // The second restart argument is true when the import gave no result or
                    // reported a failed operation.
                    _viewManager.RestartApplication(true, results == null || !results.OperationResult);
                }
            });
        }

        /// <summary>
        /// The information strings are filled only when GetInformations runs; their setters are
        /// private and do not notify.
        /// </summary>
        private void ReadInformations()
        {
            // Falls back to Environment.OSVersion when the helper returns null.
            SystemInfo = _systemInformation.GetOsVersion() ?? Environment.OSVersion.VersionString;
            // Gives the logical processor count and the OS bitness, so 8 processors on a 64-bit OS
            // gives "8 x 64 bits".
            CPUInfo = Environment.ProcessorCount + " x " + (Environment.Is64BitOperatingSystem ? "64" : "32") + " bits";
            // Only ready drives are listed, and integer division by 2^30 truncates the sizes:
            // 10,737,418,240 bytes free of 500,000,000,000 reads as "10/465 GB".
            LocalDrivesInfo = string.Join(Environment.NewLine, DriveInfo.GetDrives().Where(d => d.IsReady).Select(d => d.Name + " " + d.AvailableFreeSpace / (1 << 30) + "/" + d.TotalSize / (1 << 30) + " GB"));
            SoftwareInfo = VersionUtils.Version;
            // Lists every address that the local host name resolves to, IPv4 and IPv6, one per
            // line.
            NetworkInfo = string.Join(Environment.NewLine, Dns.GetHostAddresses(Dns.GetHostName()).Select(a => a.ToString()));
            GPUInfo = AudioInfo = "";
            // None of the setters above notify, so one full refresh updates every binding.
            OnPropertyChanged(null);
        }
    }
}
