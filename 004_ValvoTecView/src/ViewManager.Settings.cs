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
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.View
{
    public partial class ViewManager
    {
        public Core.ViewModel.ISettingsWindowViewModel GetSettingsModel()
        {
            throw new NotSupportedException(nameof(GetSettingsModel));
        }

        public void ShowSplashScreen()
        {
            throw new NotSupportedException(nameof(ShowSplashScreen));
        }

        public void CloseSplashScreen()
        {
            throw new NotSupportedException(nameof(CloseSplashScreen));
        }

        public void OpenSettingInControl()
        {
            throw new NotSupportedException(nameof(OpenSettingInControl));
        }

        public void AddUserTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            throw new NotSupportedException(nameof(AddUserTab));
        }

        public void AddLogTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            throw new NotSupportedException(nameof(AddLogTab));
        }

        public void ShowUserGroupWindow(UserGroup userGroup, Action<UserGroup> onCloseCallback)
        {
            throw new NotSupportedException(nameof(ShowUserGroupWindow));
        }

        public void ShowUserDetailWindow(User user, Action<bool> onCloseCallback = null)
        {
            throw new NotSupportedException(nameof(ShowUserDetailWindow));
        }

        public void ShowNewUserGroupModal()
        {
            throw new NotSupportedException(nameof(ShowNewUserGroupModal));
        }

        public void ShowRecoverPasswordModal(Action<bool> recoverPasswordCallBack = null)
        {
            throw new NotSupportedException(nameof(ShowRecoverPasswordModal));
        }

        public void ShowModifyPasswordModal(Action<bool> modifyPasswordCallBack = null)
        {
            throw new NotSupportedException(nameof(ShowModifyPasswordModal));
        }

        public void AddLocalMediaTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            throw new NotSupportedException(nameof(AddLocalMediaTab));
        }

        public void AddLocalRecordingTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            throw new NotSupportedException(nameof(AddLocalRecordingTab));
        }

        public void HandleTabsNews()
        {
            throw new NotSupportedException(nameof(HandleTabsNews));
        }

        public void CheckAvailableSurvey()
        {
            throw new NotSupportedException(nameof(CheckAvailableSurvey));
        }

        public void ShowNewBroadcastModal(Action<Core.ViewModel.INewBroadcastModalViewModel> newBroadcastCallBack = null, StreamBroadcast selectedBroadcast = null)
        {
            throw new NotSupportedException(nameof(ShowNewBroadcastModal));
        }

        public void AddSettingsTab(Core.ViewModel.IHomeViewModel homeViewModel, int selectedTabIndex = 0)
        {
            throw new NotSupportedException(nameof(AddSettingsTab));
        }

        public void OpenRegisterServerConfigTab()
        {
            throw new NotSupportedException(nameof(OpenRegisterServerConfigTab));
        }

        public void PrintFile(string fileName, string message = null)
        {
            throw new NotSupportedException(nameof(PrintFile));
        }

        public bool SetStartWithWindows(bool startWithWindows)
        {
            throw new NotSupportedException(nameof(SetStartWithWindows));
        }

        public Task CheckSoftwareUpdate(bool showfeed = false, bool disableIgnore = false)
        {
            throw new NotSupportedException(nameof(CheckSoftwareUpdate));
        }

        public void OnCleanOldLogs()
        {
            throw new NotSupportedException(nameof(OnCleanOldLogs));
        }

        public void ShowUserImportModal(List<User> importedUsers, Action<bool, List<User>> userImportCallback)
        {
            throw new NotSupportedException(nameof(ShowUserImportModal));
        }

        public void AddStreamBroadcastTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            throw new NotSupportedException(nameof(AddStreamBroadcastTab));
        }

        public void ShowNewsModal()
        {
            throw new NotSupportedException(nameof(ShowNewsModal));
        }
    }
}
