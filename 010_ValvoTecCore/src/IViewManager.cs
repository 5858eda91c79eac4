/*
 * Contract through which view models ask the WPF layer to open and close tabs, windows, modals and
 * file dialogs, to read display and date formats, and to marshal work to the UI thread. Most Show
 * methods take an optional callback delegate, and the caller continues from that callback, not
 * from a return value. Some members return bool or a path string directly, and a few return Task
 * so the caller can await them. Tabs are mostly added by passing the home view model. Overloads
 * and optional parameters carry defaults that change behaviour, so callers should check each
 * signature rather than copying a sibling call.
 */
using Newtonsoft.Json.Linq;
using NLog.Targets;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.Wrappers;
using ValvoTec.Core.Wrappers.Playback;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Broadcast;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.LicensePlate;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ValvoTec.Core
{
    /// <summary>
    /// Defines Interface Used to Manage Visualization Tab and * Player Windows
    /// </summary>
    public interface IViewManager
    {
        /// <summary>
        /// Takes no arguments, so the grid to refresh is chosen by the implementation.
        /// </summary>
        void RefreshGrid();
        /// <summary>
        /// AutoReconnectP2P and AutoDisconnectP2p form a pair; neither takes a device, so they act
        /// on whatever the implementation holds.
        /// </summary>
        void AutoReconnectP2P();
        void AutoDisconnectP2p();
        /// <summary>
        /// Gives callers the system settings service through the manager, so they need no separate
        /// reference to it.
        /// </summary>
        ISystemSettingsService GetSystemSettingsService();
        /// <summary>
        /// Readable and writable by any holder of the manager; Linked is zero, so an unassigned
        /// status reads as linked.
        /// </summary>
        UniqueAccountConnectionStatus Status
        {
            get;
            set;
        }
        void ShowDeleteValvoTecDeviceView();
        /// <summary>
        /// Unlike ChangeTabName, this also takes the visualization view model the new name is tied
        /// to.
        /// </summary>
        void ChangeTabNamePlano(string nameVisualization, ViewModel.Visualization.IVisualizationWindowViewModel playingViewModel);
        /// <summary>
        /// Hands out the settings window view model, so callers depend on the interface type only.
        /// </summary>
        ViewModel.ISettingsWindowViewModel GetSettingsModel();
        void ChangeTabName(string nameVisualization);
        void ChangeVisualizationContextMenu(LayoutComposition layout);
        ViewModel.Visualization.IVisualizationWindowViewModel GetVisualizationModel();

        /// <param name="video"> The <see cref="Video"/> to be showed as <see cref="ViewModel.Record.RecordWindowViewModel"/>.</param>
        /// <param name="incomingEvent"> Temporary fix that allows the parent to track where the Record was Opened from. This parameter is only
        /// <see cref="ValvoTec.Core.Events.EventTypes.InitInsideAppRecordPlayback"/>.</param>

        void OpenSelectedMedia(Video video, string incomingEvent = "");
        void ShowSplashScreen();
        void CloseSplashScreen();
        void OpenSettingInControl();
        /// <summary>
        /// Both flags default to false, so ExitApplication() with no arguments is a plain exit;
        /// restart behaviour is requested only by passing true.
        /// </summary>
        void ExitApplication(bool willRestart = false, bool postImportReboot = false);
        /// <summary>
        /// Both flags default to false; the importError flag exists only on restart, not on exit.
        /// </summary>
        void RestartApplication(bool postImportReboot = false, bool importError = false);
        void ScheduleDeviceTimeSync();
        void ShowMainWindow();
        /// <summary>
        /// Takes the list of devices the caller has checked; the list type leaves the order to the
        /// caller.
        /// </summary>
        void ShowEditingMultipleDevicesModalView(List<Device>devicesChecked);
        /// <summary>
        /// Returns object, so callers must cast to the concrete window type before using it.
        /// </summary>
        object CreateNewMainWindow();
        void AddUserTab(ViewModel.IHomeViewModel homeViewModel);
        void AddLogTab(ViewModel.IHomeViewModel homeViewModel);
        /// <summary>
        /// The size is a double in megabytes, so fractional sizes such as 0.5 can be passed.
        /// </summary>
        void PromptAndRepairDatabase(string messageModel, double databaseSizeInMB);
        void AddVisualizationTab(ViewModel.IHomeViewModel homeViewModel);
        void ChangeVisualizationPlaylist(object viewModel, LayoutPlaylist playlist);
        /// <summary>
        /// The view model is typed object; channels defaults to null, so callers may open the tab
        /// without preselected channels.
        /// </summary>
        void AddPlaybackTab(object viewModel, List<Channel> channels = null);
        void AddLayoutPlaylistTab(ViewModel.IHomeViewModel homeViewModel);
        /// <summary>
        /// Overload that takes a visualization view model and a chosen playlist instead of the home
        /// view model.
        /// </summary>
        void AddLayoutPlaylistTab(ViewModel.Visualization.IVisualizationWindowViewModel visualizationViewModel, LayoutPlaylist selectedPLaylist);

        /// <summary>
        /// privateComposition defaults to false and the callback to null, so a bare call opens a
        /// shared composition with no result delivered back.
        /// </summary>
        void ShowLayoutCompositionModal(LayoutComposition composition, bool privateComposition = false, Action<bool> newLayoutCallback = null);
        /// <summary>
        /// The callback has no default here and receives a UserGroup, so every caller must handle
        /// the closed window's group.
        /// </summary>
        void ShowUserGroupWindow(UserGroup userGroup, Action<UserGroup> onCloseCallback);
        void ShowUserDetailWindow(User user, Action<bool> onCloseCallback = null);
        /// <summary>
        /// Adds a Device Tab to the visualization.
        /// </summary>
        /// <param name="homeViewModel"><para> The <see cref="ViewModel.IHomeViewModel"/> to be added.</para></param>
        void AddDeviceTab(ViewModel.IHomeViewModel homeViewModel);
        /// <summary>
        /// Closes Tab on the visualization.
        /// </summary>
        /// <param name="viewModel"><para> The <see cref="ViewModel.IHomeViewModel"/> to be closed.</para></param>
        bool CloseTab(ITabViewModel viewModel);
        /// <summary>
        /// Closes Modal on the visualization.
        /// </summary>
        /// <param name="viewModel"><para> The <see cref="ViewModel.IModalViewModel"/> to be closed.</para></param>
        /// <param name="result"> The state in which the modal will be "closed", this means that there might be a continuation from this point
        /// if <paramref name="result"/> is set to true or not, depending on the caller.</param> 

        bool CloseModal(ViewModel.IModalViewModel viewModel, bool result , bool canceled = false);

        #region Window
        /// <summary>
        /// Maps a RegularWindowStateType to a WPF WindowState; Close has no WindowState member, so
        /// the returned value cannot by itself express a close.
        /// </summary>
        WindowState SetRegularWindowState(ViewModel.IRegularViewModelBase viewModel, RegularWindowStateType state);
        /// <summary>
        /// CloseWindow and OnCloseWindow both take the main window view model; callers pick between
        /// them by name, as the signatures are identical.
        /// </summary>
        void CloseWindow(ViewModel.IMainWindowViewModel viewModel);
        void OnCloseWindow(ViewModel.IMainWindowViewModel viewModel);
        #endregion
        #region Import/Export
        /// <summary>
        /// The WindowType argument tells which of the import, export or delete windows is being
        /// closed.
        /// </summary>
        void OnCloseImportExportWindow(ViewModel.IViewModelBase viewModel, WindowType windowType);
        /// <summary>
        /// WindowImportDevice is zero, so a default WindowType opens the import source window.
        /// </summary>
        void ShowImportExportSourceWindow(ViewModel.IDeviceWindowViewModel deviceWindowViewModel, WindowType windowType);
        void CloseImportExportWindow();
        #endregion
        #region Modal
        /// <summary>
        /// Every parameter after the message is optional; message1 and message2 default to null and
        /// bold text to false.
        /// </summary>
        void ShowMessageModal(string title, string msg, List<string> messageList = null, Action<bool> messageModalCallback = null, bool isMessageBold = false, string message1 = null, string message2 = null);
        /// <summary>
        /// Unlike most modal flags here, isLockModal defaults to true; confirmButton defaults to
        /// the key "ConfirmButton".
        /// </summary>
        void ShowWarningMessageModal(string title, string message, Action<bool> messageModalCallback = null, bool isMessageBold = false, string message1 = null, string message2 = null, string confirmButton = "ConfirmButton",bool isLockModal = true);
        /// <summary>
        /// shouldLocalize defaults to true, so list entries are passed as keys unless the caller
        /// passes false.
        /// </summary>
        void ShowWarningMessageModalLocalizeList(string title, string message, List<string> messageList, bool shouldLocalize = true, bool isMessageBold = false, string message1 = null, string message2 = null);
        /// <summary>
        /// Here confirmButton comes before message1 and message2, the reverse of
        /// ShowWarningMessageModal, so positional callers must follow each signature's own order;
        /// named arguments avoid the mix-up.
        /// </summary>
        void ShowErrorModal(string title, string message, List<string> messageList = null, bool shouldLocalize = true, bool isMessageBold = false, string confirmButton = "ConfirmButton", string message1 = null, string message2 = null);
        /// <summary>
        /// Returns a bool and also reports through the callback, which is required here.
        /// </summary>
        bool ShowConfirmationModal(string title, string msg, Action<bool> confirmationCallback, bool isMessageBold = false, string message1 = null, string message2 = null);
        /// <summary>
        /// Same parameters as ShowConfirmationModal but returns nothing, so the callback is the
        /// only way to learn the answer.
        /// </summary>
        void ShowInvokedConfirmationModal(string title, string msg, Action<bool> confirmationCallback, bool isMessageBold = false, string message1 = null, string message2 = null);
        /// <summary>
        /// Unlike ShowMessageModal, the message list is required here.
        /// </summary>
        void ShowConfirmationListMessageModal(string title, string message,List<string> listMessage, Action<bool> confirmationCallback, bool isMessageBold = false, string confirmButton = "ConfirmButton", string message1 = null, string message2 = null);
        /// <summary>
        /// Returns a Task, so the caller can await the modal; the callback is optional.
        /// </summary>
        Task ShowVideoMessageModal(string title, string message, Video video, Action<bool> messageModalCallback = null, bool isMessageBold = false, string message1 = null, string message2 = null);
        /// <summary>
        /// The callback gets a ModalResponse (No 0, Yes 1, Cancel 2); isCancelEnabled is required
        /// and has no default.
        /// </summary>
        void ShowYesNoModal(string title, string msg, bool isCancelEnabled, Action<ModalResponse> confirmationCallback, bool isMessageBold = false, string message1 = null, string message2 = null, bool isYesButtonGreenBorder = false);
        /// <summary>
        /// Every parameter is optional: title defaults to "InfoTitle", the three button labels to
        /// their key strings and messageType to Confirmation, while the callback defaults to null.
        /// </summary>
        void ShowCustomYesNoModal(string title = "InfoTitle", string message = "", List<string> messageList = null , bool isCancelEnabled = false, string yesButton = "YesButton", string noButton = "NoButton", string cancelButton = "CancelButton",
            Action<ModalResponse> confirmationCallback = null, bool isBulletVisible = false, string message1 = null, string message2 = null, ModalType messageType = ModalType.Confirmation , bool isMessageBold = false, bool isYesButtonGreenBorder = false);
        /// <summary>
        /// The callback is required and takes a single bool.
        /// </summary>
        void ShowConfirmationPasswordModal(Action<bool> confirmPasswordCallback);
        /// <summary>
        /// Takes the saving Task itself, so the modal can follow that task.
        /// </summary>
        void ShowSavingMessage(Task savingTask);
        /// <summary>
        /// canEmpty and isPassword both default to false; the callback receives a bool and the
        /// entered string.
        /// </summary>
        void ShowTextfieldModal(string title, string fieldName, string msg = null, Action<bool, string> messageModalCallback = null, bool canEmpty = false, bool isPassword = false);
        /// <summary>
        /// Same as ShowTextfieldModal plus a detail text placed before the callback, so positional
        /// arguments shift by one.
        /// </summary>
        void ShowDetailedTextfieldModal(string title, string fieldName, string msg = null, string detail = null, Action<bool, string> messageModalCallback = null, bool canEmpty = false, bool isPassword = false);
        void ShowLockModalWindow();
        /// <summary>
        /// selectedDevice has no default and comes after the callback, which receives a list of
        /// devices.
        /// </summary>
        void ShowNewDeviceModal(Action<List<Device>> newDeviceCallback, Device selectedDevice);
        /// <summary>
        /// ShowFile and OpenLink return a bool rather than reporting through a callback.
        /// </summary>
        bool ShowFile(string uri);
        bool OpenLink(string link);
        void StartLinkAccount();
        void ShowInitialLoginImportDevice();
        void OpenVideo(string uri);
        /// <summary>
        /// Returns the camera grids as a list, which callers may enumerate.
        /// </summary>
        List<CameraGridItem> GetAllAvailableCameraGrids();
        void OpenFolderDirectory(string uri);
        /// <summary>
        /// Opens the XML Importer window.
        /// </summary>
        /// <param name="xmlImporterCallback">Sends TRUE if the file contains <see cref="Map"/>, otherwise, FALSE.</param> 

        void ShowXmlImporterWindow(Action<bool, string> xmlImporterCallback);
        /// <summary>
        /// Opens a File Save dialog.
        /// </summary>
        /// <param name="defaultFileName"> string - the name of File that is opened by default. </param> 
        /// <param name="defaultExtension"> string - the file type extension </param> 
        /// <returns> The file name path string (null if cancelled).</returns> 

        string ShowSaveDialog(string defaultFileName, string defaultExtension, string defaultExtensionText);
        /// <summary>
        /// Opens a File Open dialog.
        /// </summary>
        /// <param name="defaultExtension"> string - the file type extension </param> 
        /// <returns> The file name path string (null if cancelled).</returns> 
        string ShowOpenFileDialog(string defaultExtension = "", string defaultExtensionText = "");
        /// <summary>
        /// Opens a Folder Open dialog.
        /// <returns> The file name path string (null if cancelled).</returns> 
        /// </summary>
        string ShowOpenFolderDialog();
        /// <summary>
        /// Value that determines if the app has the correct password, only used in private visualization.
        /// </summary> 
        bool ValidPassword
        {
            get;
            set;
        }
        /// <summary>
        /// ScreenWidth and ScreenHeight are get-only ints, so callers read them but cannot set them
        /// here.
        /// </summary>
        int ScreenWidth
        {
            get;
        }
        int ScreenHeight
        {
            get;
        }
        /// <summary>
        /// Get-only; the format strings below are also get-only, so callers cannot change them
        /// through this interface.
        /// </summary>
        bool IsClockType24
        {
            get;
        }
        string DateFormat
        {
            get;
        }
        string HourSingleFormat
        {
            get;
        }
        string HourFormat
        {
            get;
        }
        string DateHourFormat
        {
            get;
        }
        /// <summary>
        /// Writable by callers, unlike the screen and format properties; SetTabDragging is a
        /// separate method for tab dragging.
        /// </summary>
        bool IsDragging
        {
            get;
            set;
        }
        /// <summary>
        /// Takes a native window handle as IntPtr along with the channel.
        /// </summary>
        void ShowVisualAjustmentModal(Channel channel, IntPtr handle);

        #endregion 

        #region Layout
        /// <summary>
        /// The callback receives a bool and the Layout; both default to nothing when omitted.
        /// </summary>
        void ShowLayoutModal(Action<bool, Layout> layoutCallback = null);
        #endregion

        /// <summary>
        /// The callback is required and receives a bool and the wizard view model.
        /// </summary>
        void ShowPlaybackWizardModal(List<Channel> selectedChannels, PlaybackSearchParameters playbackSearchParameters, Action<bool, ViewModel.IPlaybackWizardModalViewModel> modalCallback);
        void ShowPlaybackTutorialModal(Action<ViewModel.IPlaybackTutorialViewModel> modalCallback);
        void ShowNewUserGroupModal();
        /// <summary>
        /// Invokes an Action asynchronously, calls a <see cref="Dispatcher"/> internally in order to aid the call.
        /// </summary>
        /// <param name="invokeCallback"> The <see cref="Action"/> to be prompted asynchronously</param>
        /// <param name="priority"> The <see cref="DispatcherPriority"/> with which to invoke the <see cref="Action"/></param>
        void Invoke(Action invokeCallback, DispatcherPriority priority = DispatcherPriority.Normal);
        /// <summary>
        /// Tours and presets are passed as ObservableCollection, so changes made by the modal can
        /// be seen through those same collections.
        /// </summary>
        void ShowPtzPlanListModal(Channel channel, ObservableCollection<PtzTour> ptzTourList, PtzTour selectedPtzTour, ObservableCollection<PtzPreset> ptzPresetList, Action<bool, PtzTour> okCallback);

        void ShowRecoverPasswordModal(Action<bool> recoverPasswordCallBack = null);
        void ShowModifyPasswordModal(Action<bool> modifyPasswordCallBack = null);
        #region Co. Viewing
        /// <summary>
        /// TabChanged carries TabChangedEventArgs; OnTabChanged takes the entering and exiting tabs
        /// as object.
        /// </summary>
        event EventHandler<TabChangedEventArgs> TabChanged;
        event EventHandler FoldersChanged;
        /// <summary>
        /// Has the EventHandler signature, so it can itself be subscribed as a handler to another
        /// event.
        /// </summary>
        void OnFoldersChanged(object sender, EventArgs e);
        void OnTabChanged(object enter, object exit);
        #endregion

        #region Photo
        /// <summary>
        /// isShowingPhotoDetails defaults to false.
        /// </summary>
        void ShowPhotoModal(Photo snapshot, bool isShowingPhotoDetails = false);
        #endregion

        #region Local Media
        void AddLocalMediaTab(ViewModel.IHomeViewModel homeViewModel);
        void AddLocalRecordingTab(ViewModel.IHomeViewModel homeViewModel);
        /// <summary>
        /// Start and end are passed as long values; the stream type defaults to StreamType.Sub and
        /// the callback is optional.
        /// </summary>
        void ShowDownloadRecordFileModal(ViewModel.ICameraPlaybackViewModel selectedCameraGridItem, long exportStartDate, long exportEndDate, Action<ViewModel.IDownloadRecordFileViewModel> downloadCallBack = null, bool isSmartSearch = false, StreamType streamType = StreamType.Sub);

        /// <summary>
        /// Unlike ShowDownloadRecordFileModal, the callback here is required; the stream type
        /// parameter is named selectedStreamType.
        /// </summary>
        void ShowSmartDownloadRecordFileModal(ViewModel.ICameraSmartSearchViewModel selectedCameraGridItem, long exportStartDate, long exportEndDate, Action<ViewModel.IDownloadRecordFileViewModel> downloadCallBack, bool isSmartSearch = false, StreamType selectedStreamType = StreamType.Sub);

        /// <summary>
        /// All five arguments are required, including the timeline items collection and the
        /// playback view model.
        /// </summary>
        void ShowSmartSearchWindow(Channel channel, List<RecordFile> recordFile, PlaybackSearchParameters playbackSearchParameters, ObservableCollection<ITimelineDataItem> timelineDataItems, ViewModel.IPlaybackViewModel playbackViewModel);
        #endregion

        void AddMapTab(ViewModel.IHomeViewModel homeViewModel);

        /// <summary>
        /// newMapCallback defaults to null.
        /// </summary>
        void ShowNewMapModal(Map map, Action<bool> newMapCallback = null);

        void ShowOpenImageDialog(Action<bool, string> pathCallback);

        /// <summary>
        /// isEdit defaults to false, so a bare call opens the map without edit mode.
        /// </summary>
        void OpenMap(Map map, bool isEdit = false);

        void ShowChannelModal(Channel channel);

        void HandleTabsNews();

        /// <summary>
        /// ShowChannelModals and HideChannelModals form a pair and take no arguments.
        /// </summary>
        void ShowChannelModals();

        void HideChannelModals();

        void ShowMapList();

        void AddAlarmConfigurationTab(ViewModel.IHomeViewModel homeViewModel);

        /// <summary>
        /// Both parameters are optional; selectedAlarm defaults to null.
        /// </summary>
        void ShowNewAlarmModal(Action<ViewModel.INewAlarmModalViewModel> newAlarmCallBack = null, Alarm selectedAlarm = null);

        void CheckAvailableSurvey();

        void ShowNewBroadcastModal(Action<ViewModel.INewBroadcastModalViewModel> newBroadcastCallBack = null, StreamBroadcast selectedBroadcast = null);

        /// <summary>
        /// The parent alarm modal view model defaults to null.
        /// </summary>
        void ShowNewActionModal(Action<ViewModel.INewActionModalViewModel> newActionCallBack = null, ViewModel.INewAlarmModalViewModel parent = null);

        void AddAlarmTab(ViewModel.IHomeViewModel homeViewModel);

        void ShowAlarmFilterModal(Action<bool, ViewModel.IAlarmFilterModalViewModel> alarmFilterCallBack = null);

        /// <summary>
        /// Takes System.DayOfWeek, while ShowRecordingTimePlanModal takes DayOfWeekAndHoliday;
        /// their values agree from Sunday (0) to Saturday (6), and Holiday (7) exists only in the
        /// second.
        /// </summary>
        void ShowTimePlanSetupModal(DayOfWeek dayOfWeek, List<TimePeriod> timePeriods, Action<ViewModel.ITimePlanSetupModalViewModel> timePlanCallBack = null, bool IsAlarmEnabled = false);

        /// <summary>
        /// IsAlarmEnabled defaults to false, as in ShowTimePlanSetupModal.
        /// </summary>
        void ShowRecordingTimePlanModal(DayOfWeekAndHoliday dayOfWeek, List<TimePeriod> timePeriods, Action<ViewModel.IRecordingTimePlanViewModel> timePlanCallBack = null, bool IsAlarmEnabled = false);

        void ShowRecordingSettings(Channel selectedChannel, Action<bool> okCallback = null);

        /// <summary>
        /// validChannelFunction takes the chosen channel list and returns a bool; it defaults to
        /// null.
        /// </summary>
        void ShowSelectChannelModal(Action<List<Channel>> selectChannelCallBack = null, Func<List<Channel>, bool> validChannelFunction = null);

        /// <summary>
        /// Both parameters are optional; devicesToConnect defaults to null.
        /// </summary>
        void ConnectAllDevices(Action connectionCallback = null, List<Device> devicesToConnect = null);

        void SetBusy();

        /// <summary>
        /// selectedTabIndex defaults to 0.
        /// </summary>
        void AddSettingsTab(ViewModel.IHomeViewModel homeViewModel, int selectedTabIndex = 0);

        void AddDeviceSettingsTab(ViewModel.IHomeViewModel homeViewModel);

        /// <summary>
        /// Overload for opening device settings from a camera display parent; channel defaults to
        /// null.
        /// </summary>
        void AddDeviceSettingsTab(ViewModel.Visualization.ICameraDisplayParent displayParentViewModel, Device device, Channel channel = null);

        /// <summary>
        /// Configures RegisterServer with server process.
        /// </summary>
        /// <returns><see langword="true"/> if RegisterServer was correctly configured. Otherwise, <see langword="false"/></returns>
        bool ConfigureRegisterServer();

        void ShowDeviceRegisterConnectionModal(Device device);

        void OpenRegisterServerConfigTab()

        ;
        void ShowRegisterServerConfiguredModal();

        void ShowPtzControlModalView(Channel channel, Action<bool> okCallback = null);

        void ShowAlarmSettingsModalView(Device device, Action<bool> okCallback = null);

        void ShowAbnormalityModalView(Device device, Action<bool> okCallback = null);

        void ShowAccountSettingsModal(Device device, Action<bool> okCallback = null);

        /// <summary>
        /// The callback has no default and receives a bool and a list of PtzItem.
        /// </summary>
        void ShowAlarmSettingsPtzModalView(Device device, List<PtzItem> ptzControls, Action<bool, List<PtzItem>> okCallback);

        /// <summary>
        /// The callback has no default and receives a bool and a list of Schedule.
        /// </summary>
        void ShowAlarmPeriodScheduleView(List<Schedule> periodList, Action<bool, List<Schedule>> okCallback);

        void ShowImageSettingView(Channel channel, Action<bool> okCallback = null);

        void ShowNetworkDeviceSettings(Device device, Action<bool> okCallback = null);

        /// <summary>
        /// The callback receives a bool and an IpAddressRange.
        /// </summary>
        void ShowNewIpFilter(IpAddressRange ipAddressRange, Action<bool, IpAddressRange> newIpFilterCallBack = null);

        void ShowDeviceSettingsUserWindow(AccountSettings accountSettings, UserInfo userInfo, Action<bool, UserInfo> userCallback = null);
        void ShowDeviceSettingsUserGroupWindow(AccountSettings accountSettings, GroupInfo groupInfo, Action<bool, GroupInfo> userCallback = null);

        void ShowDiskDeviceSettings(Device device, Action<bool> okCallback = null);
        void ShowEncoderDeviceSettings(Channel channel, Action<bool> okCallback = null);

        void ShowRemoteDeviceSettings(Device device, Action<bool> okCallback = null);
        /// <summary>
        /// isDeviceNew defaults to true.
        /// </summary>
        void ShowNewRemoteDeviceModal(RemoteDevice remoteDevice, bool isDeviceNew = true, Action<bool, RemoteDevice> newRemoteDeviceCallBack = null);
        void ShowMaintenanceDeviceSettings(Device device, Action<bool> okCallback = null);
        void ShowIvsDeviceSettings(Channel channel, Action<bool> okCallback = null);
        /// <summary>
        /// Takes the motion regions with the row and column counts of the grid they sit on.
        /// </summary>
        void ShowMotionDetectionZoneModal(Channel channel, List<MotionRegion> motionRegion, int rows, int columns, Action<bool, List<MotionRegion>> callBack = null);
        void PrintPhoto(Photo photo);
        void PrintLPREvent(LPREvent lprEvent);
        void PrintFile(string fileName, string message = null);
        /// <summary>
        /// ShowLoadingModal and CloseLoadingModal form a pair; the caller that opens the modal also
        /// closes it.
        /// </summary>
        void ShowLoadingModal(string title, string message);
        void CloseLoadingModal();
        /// <summary>
        /// Returns a bool for the requested start-with-Windows setting.
        /// </summary>
        bool SetStartWithWindows(bool startWithWindows);
        /// <summary>
        /// Returns a Task; both flags default to false.
        /// </summary>
        Task CheckSoftwareUpdate(bool showfeed = false, bool disableIgnore = false);
        void SetTabDragging(bool state);
        /// <summary>
        /// Takes a Task and returns a Task, so callers can await the registered drag work.
        /// </summary>
        Task RegisterTabDraggingTask(Task task);
        void OnCleanOldLogs();
        /// <summary>
        /// Deleta os logs de LPR antigos.
        /// </summary>
        void OnCleanLPROldLogs();
        /// <summary>
        /// Deleta os logs de FaceRecognition antigos.
        /// </summary>
        void OnCleanFaceRecognitionOldLogs();
        void ShowAlarmOutputList(Device device);
        void AddLicensePlateTab(ViewModel.IHomeViewModel homeViewModel);

        void ShowLicensePlateFeaturesModal();

        /// <summary>
        /// isWhitelist picks between the two access list kinds; the callback receives a bool and
        /// the LPRAccessList.
        /// </summary>
        void ShowLicensePlateAccessList(bool isWhitelist, Action<bool, LPRAccessList> accessListCallback);

        void ShowLicensePlateEditAccessList(LPRAccessList accessList, Action<bool, LPRAccessList> editListCallback);

        /// <summary>
        /// The callback receives a bool and a list of AlarmChannel.
        /// </summary>
        void ShowAlarmSelector(List<AlarmChannel> selectedAlarms, Action<bool, List<AlarmChannel>> alarmSelectorCallback);

        /// <summary>
        /// The callback receives a bool and a list of User.
        /// </summary>
        void ShowUserImportModal(List<User> importedUsers, Action<bool, List<User>> userImportCallback);

        int GetWindowCount();

        void OpenWebInterface(Device device);

        void ShowFirmwareUpdateModal(Device device);

        /// <summary>
        /// IsTabOpen and CloseFirstTabByType take a System.Type, so callers pass typeof of the tab
        /// view model.
        /// </summary>
        bool IsTabOpen(Type type);

        bool CloseFirstTabByType(Type type);

        void AddFaceDetectionTab(ViewModel.IHomeViewModel homeViewModel);

        void AddStreamBroadcastTab(ViewModel.IHomeViewModel homeViewModel);

        void AddFaceRecognitionTab(ViewModel.IHomeViewModel homeViewModel);

        #region Tab Reconnection
        /// <summary>
        /// Freezes visible <see cref="ViewModel.Visualization.ConnectionLostViewModel"/> count down timer.
        /// </summary>
        void FreezeReconnectionTimer();
        /// <summary>
        /// Unfreezes visible <see cref="ViewModel.Visualization.ConnectionLostViewModel"/> count down timer.
        /// </summary>
        void UnfreezeReconnectionTimer();
        #endregion

        void ShowModifyLocalPasswordModal();

        #region UniqueAccount
        void CloseHosts();

        /// <summary>
        /// Returns Task&lt;bool&gt;, so callers await the login result.
        /// </summary>
        Task<bool> ShowLoginUniqueAccountIntegration();

        ViewModel.ILoginWebViewModel GetLoginWebViewModel();

        ViewModel.IImportDeviceValvoTecViewModel GetImportDeviceValvoTecViewModel();

        void ShowImportIsicDevicesWindow(ViewModel.IDeviceWindowViewModel deviceVM);

        void ShowUniqueAccountNotLinkedWindow();

        void ShowNewsModal();
        
        /// <summary>
        /// Takes the UnauthorizedRegisterAttempt to be validated.
        /// </summary>
        void ShowModalValidateConnection( UnauthorizedRegisterAttempt unauthorizedRegister);
        #endregion
        #region DeviceMessage

        /// <summary>
        /// shouldLocalize defaults to true; the message list comes after message1 and message2,
        /// unlike in ShowMessageModal.
        /// </summary>
        void ShowDeviceErrorModal(string title, string message, bool isMessageBold = false, string message1 = null, string message2 = null, List<string> messageList = null, bool shouldLocalize = true);

        /// <summary>
        /// Same order as ShowDeviceErrorModal but ends with an optional callback instead of
        /// shouldLocalize.
        /// </summary>
        void ShowDeviceSuccessModal(string title, string message, bool isMessageBold = false, string message1 = null, string message2 = null, List<string> messageList = null, Action<bool> messageModalCallback = null);
        
        void ShowSuccessModal(string title, string message, bool isMessageBold = false, string message1 = null, string message2 = null, List<string> messageList = null, Action<bool> messageModalCallback = null);

        #endregion

        /// <summary>
        /// Returns a bool.
        /// </summary>
        bool ShowEditFavoriteOutput();

        void ShowUnauthorizedRegisterDevicesModal();

        void OpenRegisterTutorial();
    }
}
