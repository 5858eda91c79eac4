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
    public partial class ViewManager : IViewManager
    {
        public static ViewManager Instance { get; private set; }

        public ViewManager()
        {
            Instance = this;
        }

        public void AutoReconnectP2P()
        {
            throw new NotSupportedException(nameof(AutoReconnectP2P));
        }

        public void AutoDisconnectP2p()
        {
            throw new NotSupportedException(nameof(AutoDisconnectP2p));
        }

        public ISystemSettingsService GetSystemSettingsService()
        {
            throw new NotSupportedException(nameof(GetSystemSettingsService));
        }

        public UniqueAccountConnectionStatus Status { get; set; }

        public void ExitApplication(bool willRestart = false, bool postImportReboot = false)
        {
            throw new NotSupportedException(nameof(ExitApplication));
        }

        public void RestartApplication(bool postImportReboot = false, bool importError = false)
        {
            throw new NotSupportedException(nameof(RestartApplication));
        }

        public void ScheduleDeviceTimeSync()
        {
            throw new NotSupportedException(nameof(ScheduleDeviceTimeSync));
        }

        public void ShowMainWindow()
        {
            throw new NotSupportedException(nameof(ShowMainWindow));
        }

        public object CreateNewMainWindow()
        {
            throw new NotSupportedException(nameof(CreateNewMainWindow));
        }

        public void PromptAndRepairDatabase(string messageModel, double databaseSizeInMB)
        {
            throw new NotSupportedException(nameof(PromptAndRepairDatabase));
        }

        public bool CloseTab(ITabViewModel viewModel)
        {
            throw new NotSupportedException(nameof(CloseTab));
        }

        public bool CloseModal(Core.ViewModel.IModalViewModel viewModel, bool result , bool canceled = false)
        {
            throw new NotSupportedException(nameof(CloseModal));
        }

        public WindowState SetRegularWindowState(Core.ViewModel.IRegularViewModelBase viewModel, RegularWindowStateType state)
        {
            throw new NotSupportedException(nameof(SetRegularWindowState));
        }

        public void CloseWindow(Core.ViewModel.IMainWindowViewModel viewModel)
        {
            throw new NotSupportedException(nameof(CloseWindow));
        }

        public void OnCloseWindow(Core.ViewModel.IMainWindowViewModel viewModel)
        {
            throw new NotSupportedException(nameof(OnCloseWindow));
        }

        public void ShowMessageModal(string title, string msg, List<string> messageList = null, Action<bool> messageModalCallback = null, bool isMessageBold = false, string message1 = null, string message2 = null)
        {
            throw new NotSupportedException(nameof(ShowMessageModal));
        }

        public void ShowWarningMessageModal(string title, string message, Action<bool> messageModalCallback = null, bool isMessageBold = false, string message1 = null, string message2 = null, string confirmButton = "ConfirmButton",bool isLockModal = true)
        {
            throw new NotSupportedException(nameof(ShowWarningMessageModal));
        }

        public void ShowWarningMessageModalLocalizeList(string title, string message, List<string> messageList, bool shouldLocalize = true, bool isMessageBold = false, string message1 = null, string message2 = null)
        {
            throw new NotSupportedException(nameof(ShowWarningMessageModalLocalizeList));
        }

        public void ShowErrorModal(string title, string message, List<string> messageList = null, bool shouldLocalize = true, bool isMessageBold = false, string confirmButton = "ConfirmButton", string message1 = null, string message2 = null)
        {
            throw new NotSupportedException(nameof(ShowErrorModal));
        }

        public bool ShowConfirmationModal(string title, string msg, Action<bool> confirmationCallback, bool isMessageBold = false, string message1 = null, string message2 = null)
        {
            throw new NotSupportedException(nameof(ShowConfirmationModal));
        }

        public void ShowInvokedConfirmationModal(string title, string msg, Action<bool> confirmationCallback, bool isMessageBold = false, string message1 = null, string message2 = null)
        {
            throw new NotSupportedException(nameof(ShowInvokedConfirmationModal));
        }

        public void ShowConfirmationListMessageModal(string title, string message,List<string> listMessage, Action<bool> confirmationCallback, bool isMessageBold = false, string confirmButton = "ConfirmButton", string message1 = null, string message2 = null)
        {
            throw new NotSupportedException(nameof(ShowConfirmationListMessageModal));
        }

        public void ShowYesNoModal(string title, string msg, bool isCancelEnabled, Action<ModalResponse> confirmationCallback, bool isMessageBold = false, string message1 = null, string message2 = null, bool isYesButtonGreenBorder = false)
        {
            throw new NotSupportedException(nameof(ShowYesNoModal));
        }

        public void ShowCustomYesNoModal(string title = "InfoTitle", string message = "", List<string> messageList = null , bool isCancelEnabled = false, string yesButton = "YesButton", string noButton = "NoButton", string cancelButton = "CancelButton", Action<ModalResponse> confirmationCallback = null, bool isBulletVisible = false, string message1 = null, string message2 = null, ModalType messageType = ModalType.Confirmation , bool isMessageBold = false, bool isYesButtonGreenBorder = false)
        {
            throw new NotSupportedException(nameof(ShowCustomYesNoModal));
        }

        public void ShowConfirmationPasswordModal(Action<bool> confirmPasswordCallback)
        {
            throw new NotSupportedException(nameof(ShowConfirmationPasswordModal));
        }

        public void ShowSavingMessage(Task savingTask)
        {
            throw new NotSupportedException(nameof(ShowSavingMessage));
        }

        public void ShowTextfieldModal(string title, string fieldName, string msg = null, Action<bool, string> messageModalCallback = null, bool canEmpty = false, bool isPassword = false)
        {
            throw new NotSupportedException(nameof(ShowTextfieldModal));
        }

        public void ShowDetailedTextfieldModal(string title, string fieldName, string msg = null, string detail = null, Action<bool, string> messageModalCallback = null, bool canEmpty = false, bool isPassword = false)
        {
            throw new NotSupportedException(nameof(ShowDetailedTextfieldModal));
        }

        public void ShowLockModalWindow()
        {
            throw new NotSupportedException(nameof(ShowLockModalWindow));
        }

        public bool ShowFile(string uri)
        {
            throw new NotSupportedException(nameof(ShowFile));
        }

        public bool OpenLink(string link)
        {
            throw new NotSupportedException(nameof(OpenLink));
        }

        public void StartLinkAccount()
        {
            throw new NotSupportedException(nameof(StartLinkAccount));
        }

        public void OpenVideo(string uri)
        {
            throw new NotSupportedException(nameof(OpenVideo));
        }

        public void OpenFolderDirectory(string uri)
        {
            throw new NotSupportedException(nameof(OpenFolderDirectory));
        }

        public string ShowSaveDialog(string defaultFileName, string defaultExtension, string defaultExtensionText)
        {
            throw new NotSupportedException(nameof(ShowSaveDialog));
        }

        public string ShowOpenFileDialog(string defaultExtension = "", string defaultExtensionText = "")
        {
            throw new NotSupportedException(nameof(ShowOpenFileDialog));
        }

        public string ShowOpenFolderDialog()
        {
            throw new NotSupportedException(nameof(ShowOpenFolderDialog));
        }

        public bool ValidPassword { get; set; }

        public int ScreenWidth { get; set; }

        public int ScreenHeight { get; set; }

        public bool IsClockType24 { get; set; }

        public string DateFormat { get; set; }

        public string HourSingleFormat { get; set; }

        public string HourFormat { get; set; }

        public string DateHourFormat { get; set; }

        public bool IsDragging { get; set; }

        public void Invoke(Action invokeCallback, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            throw new NotSupportedException(nameof(Invoke));
        }

        public event EventHandler<TabChangedEventArgs> TabChanged;

        public event EventHandler FoldersChanged;

        public void OnFoldersChanged(object sender, EventArgs e)
        {
            throw new NotSupportedException(nameof(OnFoldersChanged));
        }

        public void OnTabChanged(object enter, object exit)
        {
            throw new NotSupportedException(nameof(OnTabChanged));
        }

        public void ConnectAllDevices(Action connectionCallback = null, List<Device> devicesToConnect = null)
        {
            throw new NotSupportedException(nameof(ConnectAllDevices));
        }

        public void SetBusy()
        {
            throw new NotSupportedException(nameof(SetBusy));
        }

        public void ShowLoadingModal(string title, string message)
        {
            throw new NotSupportedException(nameof(ShowLoadingModal));
        }

        public void CloseLoadingModal()
        {
            throw new NotSupportedException(nameof(CloseLoadingModal));
        }

        public void SetTabDragging(bool state)
        {
            throw new NotSupportedException(nameof(SetTabDragging));
        }

        public Task RegisterTabDraggingTask(Task task)
        {
            throw new NotSupportedException(nameof(RegisterTabDraggingTask));
        }

        public int GetWindowCount()
        {
            throw new NotSupportedException(nameof(GetWindowCount));
        }

        public bool IsTabOpen(Type type)
        {
            throw new NotSupportedException(nameof(IsTabOpen));
        }

        public bool CloseFirstTabByType(Type type)
        {
            throw new NotSupportedException(nameof(CloseFirstTabByType));
        }

        public void ShowModifyLocalPasswordModal()
        {
            throw new NotSupportedException(nameof(ShowModifyLocalPasswordModal));
        }

        public void CloseHosts()
        {
            throw new NotSupportedException(nameof(CloseHosts));
        }

        public Task<bool> ShowLoginUniqueAccountIntegration()
        {
            throw new NotSupportedException(nameof(ShowLoginUniqueAccountIntegration));
        }

        public Core.ViewModel.ILoginWebViewModel GetLoginWebViewModel()
        {
            throw new NotSupportedException(nameof(GetLoginWebViewModel));
        }

        public void ShowUniqueAccountNotLinkedWindow()
        {
            throw new NotSupportedException(nameof(ShowUniqueAccountNotLinkedWindow));
        }

        public void ShowDeviceErrorModal(string title, string message, bool isMessageBold = false, string message1 = null, string message2 = null, List<string> messageList = null, bool shouldLocalize = true)
        {
            throw new NotSupportedException(nameof(ShowDeviceErrorModal));
        }

        public void ShowDeviceSuccessModal(string title, string message, bool isMessageBold = false, string message1 = null, string message2 = null, List<string> messageList = null, Action<bool> messageModalCallback = null)
        {
            throw new NotSupportedException(nameof(ShowDeviceSuccessModal));
        }

        public void ShowSuccessModal(string title, string message, bool isMessageBold = false, string message1 = null, string message2 = null, List<string> messageList = null, Action<bool> messageModalCallback = null)
        {
            throw new NotSupportedException(nameof(ShowSuccessModal));
        }
    }
}
