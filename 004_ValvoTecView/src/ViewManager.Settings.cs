/*
 * Runs the splash screen, the settings tab and its folder changes, the user, log, media and
 * broadcast tabs, and the cloud password, news, survey and update modals. It also writes the
 * start-with-session entry, cleans logs and prints images. _settingsTab is set when the settings
 * tab is first created and is read by GetSettingsModel and AddSettingsTab. The splash fields are
 * set by ShowSplashScreen and used by SetSplashProgress, so progress sent before the splash is
 * shown is dropped. Media moves when the settings raise FoldersChanged.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Broadcast;
using ValvoTec.Service;
using ValvoTec.View.Broadcast;
using ValvoTec.View.Cloud;
using ValvoTec.View.LocalMedia;
using ValvoTec.View.LocalRecording;
using ValvoTec.View.Logs;
using ValvoTec.View.Notices;
using ValvoTec.View.Settings;
using ValvoTec.View.Users;
using ValvoTec.ViewModel.Notices;

namespace ValvoTec.View
{
    /// <summary>
    /// The settings, users, logs, local recording and media and broadcast tabs, and the notices.
    /// </summary>
    public partial class ViewManager
    {
        /// <summary>
        /// Set only when AddSettingsTab creates the tab. It still holds the old view model after
        /// the tab closes, which is why GetSettingsModel checks IsTabOpen.
        /// </summary>
        private ISettingsWindowViewModel _settingsTab;
        private SplashScreenView _splashScreen;
        private ISplashScreenViewModel _splashScreenViewModel;

        public ISettingsWindowViewModel GetSettingsModel()
        {
            // A closed settings tab gives null, even though the field still holds its last view
            // model.
            return IsTabOpen(typeof(ISettingsWindowViewModel)) ? _settingsTab : null;
        }

        public void ShowSplashScreen()
        {
            Invoke(() =>
            {
                _splashScreenViewModel = Resolve<ISplashScreenViewModel>();
                _splashScreen = new SplashScreenView { DataContext = _splashScreenViewModel };
                _splashScreen.Show();
            });
        }

        /// <summary>
        /// The splash's bar at a step of the start; drawn at once, as the start holds the view's thread.
        /// </summary>
        public void SetSplashProgress(int percentage)
        {
            Invoke(() =>
            {
                // Calls made before ShowSplashScreen are ignored.
                if (_splashScreenViewModel == null)
                    return;
                _splashScreenViewModel.LoadingPercentage = percentage;
                // An empty delegate dispatched at Render priority returns only after the
                // dispatcher has processed pending work down to that priority, which includes the
                // new percentage.
                System.Windows.Application.Current.Dispatcher.Invoke(() => { }, System.Windows.Threading.DispatcherPriority.Render);
            });
        }

        public void CloseSplashScreen()
        {
            Invoke(() =>
            {
                _splashScreen?.Close();
                // Only the window is cleared; the view model field keeps its value, so later
                // progress calls still reach it.
                _splashScreen = null;
            });
        }

        public void OpenSettingInControl()
        {
            AddSettingsTab(null);
        }

        public void AddUserTab(IHomeViewModel homeViewModel)
        {
            OpenTab<IAccountViewModel>(() => new AccountView());
        }

        public void AddLogTab(IHomeViewModel homeViewModel)
        {
            OpenTab<ILogWindowViewModel>(() => new LogWindowView());
        }

        public void ShowUserGroupWindow(UserGroup userGroup, Action<UserGroup> onCloseCallback)
        {
            var viewModel = Resolve<IUserGroupViewModel>();
            viewModel.UserGroup = userGroup;
            // On cancel the callback gets null instead of the group.
            ShowModal(new UserGroupView(), viewModel, ok => onCloseCallback?.Invoke(ok ? viewModel.UserGroup : null));
        }

        public void ShowUserDetailWindow(User user, Action<bool> onCloseCallback = null)
        {
            var viewModel = Resolve<IUserDetailViewModel>();
            viewModel.User = user;
            ShowModal(new UserDetailWindow(), viewModel, onCloseCallback);
        }

        public void ShowNewUserGroupModal()
        {
            // A null group and a null callback: a new group is created and nobody is told when the
            // window closes.
            ShowUserGroupWindow(null, null);
        }

        public void ShowRecoverPasswordModal(Action<bool> recoverPasswordCallBack = null)
        {
            ShowModal(new CloudRecoverPasswordView(), Resolve<ICloudRecoverPasswordViewModel>(), recoverPasswordCallBack);
        }

        public void ShowModifyPasswordModal(Action<bool> modifyPasswordCallBack = null)
        {
            ShowModal(new CloudModifyPasswordView(), Resolve<ICloudModifyPasswordViewModel>(), modifyPasswordCallBack);
        }

        public void AddLocalMediaTab(IHomeViewModel homeViewModel)
        {
            OpenTab<ILocalMediaViewModel>(() => new LocalMediaView());
        }

        public void AddLocalRecordingTab(IHomeViewModel homeViewModel)
        {
            OpenTab<ILocalRecordingViewModel>(() => new LocalRecordingView());
        }

        /// <summary>
        /// The news of the feed, unless the user saw them already.
        /// </summary>
        public void HandleTabsNews()
        {
            if (!Settings.IsNewsShowed)
                ShowNewsModal();
        }

        public async void ShowNewsModal()
        {
            // The cast to the concrete type throws if another implementation is resolved. When
            // LoadFeed returns false, nothing is shown.
            var viewModel = (NewsModalViewModel)Resolve<INewsModalViewModel>();
            if (await viewModel.LoadFeed(CloudEndpoints.News))
                ShowModal(new NewsModalView(), viewModel, wait: false);
        }

        public async void CheckAvailableSurvey()
        {
            // The survey follows the same pattern as the news: a concrete cast, a load, and a
            // modeless modal shown only on success.
            var viewModel = (SurveyModalViewModel)Resolve<ISurveyModalViewModel>();
            if (await viewModel.LoadSurvey())
                ShowModal(new SurveyModalView(), viewModel, wait: false);
        }

        public void ShowNewBroadcastModal(Action<INewBroadcastModalViewModel> newBroadcastCallBack = null, StreamBroadcast selectedBroadcast = null)
        {
            var viewModel = Resolve<INewBroadcastModalViewModel>();
            viewModel.SelectedBroadcast = selectedBroadcast;
            viewModel.UpdateFormData();
            ShowModal(new NewBroadcastModalView(), viewModel, ok => { if (ok) newBroadcastCallBack?.Invoke(viewModel); });
        }

        public void AddSettingsTab(IHomeViewModel homeViewModel, int selectedTabIndex = 0)
        {
            if (!SelectTab(typeof(ISettingsWindowViewModel)))
            {
                // The handlers are attached only when the tab is created, so selecting an open tab
                // doesn't subscribe them again. MoveMediaToFolders runs before OnFoldersChanged,
                // in subscription order.
                _settingsTab = Resolve<ISettingsWindowViewModel>();
                _settingsTab.FoldersChanged += MoveMediaToFolders;
                _settingsTab.FoldersChanged += OnFoldersChanged;
                AddTab(new SettingsView(), _settingsTab);
            }
            // The index is applied to a new or an existing tab alike; OpenRegisterServerConfigTab
            // uses it to open the connection page.
            _settingsTab.SelectedTabIndex = selectedTabIndex;
        }

        /// <summary>
        /// The photos and finished recordings and downloads kept elsewhere move into the folders the
        /// settings name; the local recording service's recordings stay on its drives.
        /// </summary>
        private void MoveMediaToFolders(object sender, EventArgs e)
        {
            var deviceService = Resolve<IDeviceService>();
            // Only photos whose file was actually moved are passed to UpdateImageSrc.
            foreach (var photo in deviceService.GetAllPhotos().Where(p => MoveInto(p.ImageSrc, Settings.PhotoDirectory)))
                deviceService.UpdateImageSrc(photo);
            // Only local videos that are neither recording nor downloading are moved.
            foreach (var video in deviceService.GetAllVideos().Where(v => v.IsLocalMedia && !v.IsRecording && !v.IsDownloading && MoveInto(v.VideoSrc, Settings.RecordingDirectory)))
                deviceService.UpdateVideoSrc(video);
        }

        /// <summary>
        /// Moves the file into the folder, unless it is there already or the folder has one of its name.
        /// </summary>
        private static bool MoveInto(string file, string folder)
        {
            // For file C:\old\a.jpg and folder D:\photos, the target is D:\photos\a.jpg. A null
            // file becomes an empty name, and File.Exists(null) then returns false.
            var target = Path.Combine(folder, Path.GetFileName(file ?? ""));
            // When the file is already in the folder, target equals file and exists, so the method
            // returns false. A file of the same name in the folder is never overwritten.
            if (!File.Exists(file) || File.Exists(target))
                return false;
            File.Move(file, target);
            return true;
        }

        /// <summary>
        /// Starts the client with the user's session, through the Run key of the user's registry.
        /// </summary>
        public bool SetStartWithWindows(bool startWithWindows)
        {
            try
            {
                using (var run = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                {
                    if (startWithWindows)
                        run.SetValue("ValvoTec", "\"" + Process.GetCurrentProcess().MainModule.FileName + "\"");
                    else
                        run.DeleteValue("ValvoTec", false);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, such as no access to the key or the process's main module, is
                // logged and reported as false.
                _logger.Error(ex, "Error setting the start with the session");
                return false;
            }
        }

        /// <summary>
        /// Offers the release server's newer version; told to show the answer, says there is none.
        /// </summary>
        public async Task CheckSoftwareUpdate(bool showfeed = false, bool disableIgnore = false)
        {
            var viewModel = (SoftwareUpdateViewModel)Resolve<ISoftwareUpdateViewModel>();
            // CheckForUpdate runs on a worker thread, and the modal is shown modeless only when it
            // reports an update.
            if (await Task.Run(() => viewModel.CheckForUpdate(disableIgnore)))
                ShowModal(new SoftwareUpdateView(), viewModel, wait: false);
            else if (showfeed)
                ShowMessageModal("UpdateTitle", "NoUpdateAvailable");
        }

        /// <summary>
        /// Keeps the system and alarm logs the settings ask for: those of the last days, or the
        /// newest records.
        /// </summary>
        public void OnCleanOldLogs()
        {
            // The retention rules are read from Settings by the static LogService, which gets both
            // log services.
            LogService.CleanOldLogs(Settings, Resolve<ILogService>(), Resolve<IAlarmLogService>());
        }

        public void ShowUserImportModal(List<User> importedUsers, Action<bool, List<User>> userImportCallback)
        {
            // Every call throws NotSupportedException.
            throw new NotSupportedException(nameof(ShowUserImportModal));
        }

        public void AddStreamBroadcastTab(IHomeViewModel homeViewModel)
        {
            OpenTab<IStreamBroadcastWindowViewModel>(() => new StreamBroadcastWindowView());
        }

        public void OpenRegisterServerConfigTab()
        {
            // The enum value is cast to the settings tab index.
            AddSettingsTab(null, (int)TabTypesEnum.Connection);
        }

        /// <summary>
        /// Prints an image file, with the message as the job's name.
        /// </summary>
        public void PrintFile(string fileName, string message = null)
        {
            Invoke(() =>
            {
                var dialog = new PrintDialog();
                // File.Exists is checked first, so a missing file returns before any dialog shows.
                // Cancelling the dialog also returns without printing.
                if (!File.Exists(fileName) || dialog.ShowDialog() != true)
                    return;
                // The image is sized to the printable area of the printer chosen in the dialog.
                var image = new Image { Source = new BitmapImage(new Uri(Path.GetFullPath(fileName))), Width = dialog.PrintableAreaWidth, Height = dialog.PrintableAreaHeight };
                // The image is never placed in a window, so Measure and Arrange give it a layout;
                // without them it would print with no size.
                image.Measure(new System.Windows.Size(image.Width, image.Height));
                image.Arrange(new System.Windows.Rect(0, 0, image.Width, image.Height));
                // Without a message, the file name is the job's name.
                dialog.PrintVisual(image, message ?? Path.GetFileName(fileName));
            });
        }
    }
}
