/*
 * Shows every screen of the client and keeps the registry of what is open: main windows with their
 * tabs in _mainWindows, and open modals in _modals keyed by view model. ShowModal and CloseModal
 * cooperate through that registry: CloseModal stores the result in the modal's entry and closes
 * the window, and the Closed handler hands the result to the caller's callback. Closing a main
 * window closes its tabs, and closing the last one shuts down the application. The file also
 * covers message, text-field and loading modals, shell file and link opening, dialogs, restart and
 * exit, and a daily device time sync timer. Invoke moves every view operation onto the UI
 * dispatcher.
 */
using Autofac;
using Microsoft.Win32;
using NLog;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Settings;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.View.Authentication;
using ValvoTec.View.Localization;

namespace ValvoTec.View
{
    /// <summary>
    /// Makes each screen of the client: resolves its view model from the client's container, sets it as
    /// the view's DataContext and shows it (a tab of the main window, a modal, a window). This file holds
    /// the core members and the helpers the other parts use: Resolve, ShowModal, AddTab, Localize, Invoke.
    /// </summary>
    public partial class ViewManager : IViewManager
    {
        /// <summary>
        /// Shared by all instances and also used from the timer's and the device connection's
        /// thread-pool threads.
        /// </summary>
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly ILifetimeScope _scope;
        /// <summary>
        /// One entry per open modal. A view model shown again while its modal is still open
        /// replaces its entry.
        /// </summary>
        private readonly Dictionary<IModalViewModel, ModalEntry> _modals = new Dictionary<IModalViewModel, ModalEntry>();
        /// <summary>
        /// Kept in creation order; AddTab always uses the first entry, and GetVisualizationModel
        /// reads the first entry's selection.
        /// </summary>
        private readonly List<KeyValuePair<Window, IMainWindowViewModel>> _mainWindows = new List<KeyValuePair<Window, IMainWindowViewModel>>();
        /// <summary>
        /// Resolved once, on the first read of Settings.
        /// </summary>
        private ISystemSettingsService _settingsService;
        /// <summary>
        /// At most one loading modal is tracked; ShowLoadingModal closes the previous one before
        /// storing a new one.
        /// </summary>
        private IModalViewModel _loadingModal;
        private Timer _timeSyncTimer;

        public static ViewManager Instance { get; private set; }

        public ViewManager(ILifetimeScope scope)
        {
            // The last ViewManager constructed becomes Instance.
            Instance = this;
            _scope = scope;
        }

        /// <summary>
        /// The window of an open modal and the result CloseModal gave it. Result stays false when
        /// the window is closed any other way.
        /// </summary>
        private class ModalEntry
        {
            public Window Window;
            public bool Result;
        }

        #region Helpers for every area

        /// <summary>
        /// A view model (or service) from the client's container.
        /// </summary>
        internal T Resolve<T>()
        {
            return _scope.Resolve<T>();
        }

        /// <summary>
        /// Text of a string key through the views' CSV provider (the current culture's, else pt-BR); the key
        /// itself when no file has it.
        /// </summary>
        internal static string Localize(string key, bool shouldLocalize = true)
        {
            if (!shouldLocalize || string.IsNullOrEmpty(key))
            {
                return key;
            }
            // A new provider is created on every call. Anything that is not a string falls back to
            // the key.
            return new CSVLocalizationProvider().GetLocalizedObject(key, null, null) as string ?? key;
        }

        /// <summary>
        /// Shows a view as a modal window with the view model as its DataContext (calling its Load first when
        /// it is a ModalViewModelBase). CloseModal closes it with a result; closing the window itself gives
        /// false. onClosed gets the result when the window has closed. With wait the call returns when the
        /// modal is closed, with its result; else it returns at once.
        /// </summary>
        internal bool ShowModal(Window view, IModalViewModel viewModel, Action<bool> onClosed = null, bool wait = true)
        {
            bool result = false;
            Invoke(() =>
            {
                // The modal is registered before it is shown, so CloseModal can reach it even
                // while ShowDialog is blocking.
                var entry = new ModalEntry { Window = view };
                _modals[viewModel] = entry;
                view.DataContext = viewModel;
                // The owner is the active main window, else the first loaded one. A view that is
                // itself a main window is not made its own owner.
                var owner = _mainWindows.Select(w => w.Key).FirstOrDefault(w => w.IsActive) ?? _mainWindows.Select(w => w.Key).FirstOrDefault(w => w.IsLoaded);
                if (owner != null && owner != view)
                {
                    view.Owner = owner;
                }
                (viewModel as ViewModel.ModalViewModelBase)?.Load();
                // Order on close: the modal is unregistered, its view model is told it closed, and
                // then the caller gets the result CloseModal stored.
                view.Closed += (s, e) =>
                {
                    _modals.Remove(viewModel);
                    viewModel.OnClosed();
                    onClosed?.Invoke(entry.Result);
                };
                if (wait)
                {
                    // ShowDialog runs a nested message loop until the window closes, so Result is
                    // already final when it is read here.
                    view.ShowDialog();
                    result = entry.Result;
                }
                else
                {
                    view.Show();
                }
            });
            // Always false when wait is false, because the result arrives only through onClosed.
            return result;
        }

        /// <summary>
        /// Adds a tab to the main window: the view gets the view model as DataContext, its title is localized
        /// and the new tab is selected.
        /// </summary>
        internal void AddTab(ITabView view, ITabViewModel viewModel)
        {
            Invoke(() =>
            {
                // Needs at least one registered main window; the tab goes to the first one.
                var main = _mainWindows.FirstOrDefault().Value;
                view.DataContext = viewModel;
                var wrapper = new TabContentWrapper(view, viewModel);
                wrapper.Title = Localize(wrapper.Title);
                main.TabItems.Add(wrapper);
                main.IsHomeSelected = false;
                // Selecting the last index selects the tab just added.
                main.SelectedIndex = main.TabItems.Count - 1;
            });
        }

        /// <summary>
        /// Selects the first open tab whose view model is of the type; false when none is open.
        /// </summary>
        internal bool SelectTab(Type type)
        {
            foreach (var main in _mainWindows.Select(w => w.Value))
            {
                // Stops at the first main window holding a matching tab, which becomes the
                // selected tab there.
                var index = main.TabItems.ToList().FindIndex(t => type.IsInstanceOfType(t.ContentViewModel));
                if (index >= 0)
                {
                    main.IsHomeSelected = false;
                    main.SelectedIndex = index;
                    return true;
                }
            }
            return false;
        }

        #endregion

        public void Invoke(Action invokeCallback, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            var dispatcher = Application.Current?.Dispatcher;
            // Runs the action inline on the UI thread or when no Application exists. Otherwise the
            // synchronous Invoke blocks the caller until the UI thread has run it.
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                invokeCallback();
            }
            else
            {
                dispatcher.Invoke(invokeCallback, priority);
            }
        }

        /// <summary>
        /// Settings are read anew on each access; only the service is cached.
        /// </summary>
        private SystemSettings Settings => (_settingsService ?? (_settingsService = Resolve<ISystemSettingsService>())).GetCurrentSettings();

        public void AutoReconnectP2P()
        {
            // Connects only the devices with that flag set, with no callback.
            ConnectAllDevices(null, Resolve<IDeviceService>().GetAll().Where(d => d.IsCallazoCloudEnabled).ToList());
        }

        public void AutoDisconnectP2p()
        {
            Resolve<IDeviceService>().DisconnectAllDevices(Resolve<IDeviceService>().GetAll().Where(d => d.IsCallazoCloudEnabled).ToList());
        }

        public ISystemSettingsService GetSystemSettingsService()
        {
            return Resolve<ISystemSettingsService>();
        }

        public UniqueAccountConnectionStatus Status { get; set; }

        /// <summary>
        /// Closes the hosts and the sign-in listener, then ends the process; with willRestart a new instance
        /// starts first and learns through its arguments whether it follows an import.
        /// </summary>
        public void ExitApplication(bool willRestart = false, bool postImportReboot = false)
        {
            if (willRestart)
            {
                // The new process is started before the hosts close and before shutdown. It
                // receives the import argument, or an empty argument string.
                Process.Start(Process.GetCurrentProcess().MainModule.FileName, postImportReboot ? App.PostImportRebootArgument : "");
            }
            CloseHosts();
            Resolve<ICallazoUniqueAccountService>().StopListener();
            Invoke(() => Application.Current.Shutdown());
        }

        /// <summary>
        /// Set once the client is restarting: what follows in this process is to stop.
        /// </summary>
        public bool IsRestarting { get; private set; }

        public void RestartApplication(bool postImportReboot = false, bool importError = false)
        {
            // Set before anything else, so code that checks it during the shutdown below already
            // sees true.
            IsRestarting = true;
            Process.Start(Process.GetCurrentProcess().MainModule.FileName,
                string.Join(" ", new[] { postImportReboot ? App.PostImportRebootArgument : null, importError ? App.ImportErrorArgument : null }.Where(a => a != null)));
            CloseHosts();
            Resolve<ICallazoUniqueAccountService>().StopListener();
            Invoke(() => Application.Current.Shutdown());
        }

        /// <summary>
        /// With SyncTime on, every device's clock is set from this computer's each day at SyncTimeHour.
        /// </summary>
        public void ScheduleDeviceTimeSync()
        {
            // The previous timer is disposed first, so calling this again reschedules instead of
            // adding a second timer.
            _timeSyncTimer?.Dispose();
            _timeSyncTimer = null;
            // Settings are read only here; a change to SyncTime or SyncTimeHour takes effect on
            // the next call.
            if (!Settings.SyncTime)
            {
                return;
            }
            var now = DateTime.Now;
            // Only the time of day of SyncTimeHour is used. For example, at 14:00 with 03:00 this
            // gives today 03:00, which has passed, so the first run is tomorrow 03:00: 13 hours
            // from now, then every 24 hours.
            var next = now.Date + Settings.SyncTimeHour.TimeOfDay;
            if (next <= now)
            {
                next = next.AddDays(1);
            }
            // The callback runs on a thread-pool thread, not the UI thread.
            _timeSyncTimer = new Timer(_ =>
            {
                var settingsService = Resolve<IDeviceSettingsService>();
                foreach (var device in Resolve<IDeviceService>().GetAll())
                {
                    try
                    {
                        settingsService.SynchronizeDeviceTime(device);
                    }
                    catch (Exception ex)
                    {
                        // A failing device is logged and the loop goes on to the next one.
                        _logger.Error(ex, "Time sync of {0} failed", device.Name);
                    }
                }
            }, null, next - now, TimeSpan.FromDays(1));
        }

        public void ShowMainWindow()
        {
            Invoke(() => ((Window)CreateNewMainWindow()).Show());
        }

        /// <summary>
        /// A main window with its view model, the home as its first page.
        /// </summary>
        public object CreateNewMainWindow()
        {
            Window window = null;
            Invoke(() =>
            {
                var viewModel = Resolve<IMainWindowViewModel>();
                var homeViewModel = Resolve<IHomeViewModel>();
                viewModel.HomeView = new HomeView { DataContext = homeViewModel };
                window = new MainWindow { DataContext = viewModel };
                _mainWindows.Add(new KeyValuePair<Window, IMainWindowViewModel>(window, viewModel));
                // Closing the window unregisters it and its tabs through OnCloseWindow.
                window.Closed += (s, e) => OnCloseWindow(viewModel);
                // The new window becomes the application's MainWindow only when there is none or
                // the current one is not loaded.
                if (Application.Current.MainWindow == null || !Application.Current.MainWindow.IsLoaded)
                {
                    Application.Current.MainWindow = window;
                }
            });
            return window;
        }

        /// <summary>
        /// Asks to repair the database, telling its size; on yes it is repaired and the client restarts.
        /// </summary>
        public void PromptAndRepairDatabase(string messageModel, double databaseSizeInMB)
        {
            ShowYesNoModal("DatabaseRepairTitle", messageModel, false, response =>
            {
                if (response == ModalResponse.Yes)
                {
                    if (FileUtils.RepairDatabase())
                    {
                        // The restart happens only after a successful repair; a failed repair
                        // shows an error and the client keeps running.
                        RestartApplication();
                    }
                    else
                    {
                        ShowErrorModal("ErrorTitle", "DatabaseRepairError");
                    }
                }
            }, message1: databaseSizeInMB.ToString("0.0") + " MB");
        }

        public bool CloseTab(ITabViewModel viewModel)
        {
            bool closed = false;
            Invoke(() =>
            {
                foreach (var main in _mainWindows.Select(w => w.Value))
                {
                    // Tabs are matched by TabGuid rather than by reference, and every main window
                    // is searched.
                    var tab = main.TabItems.FirstOrDefault(t => t.ContentViewModel.TabGuid == viewModel.TabGuid);
                    // OnClosing can refuse, in which case the tab stays and the result remains
                    // false.
                    if (tab != null && viewModel.OnClosing())
                    {
                        main.TabItems.Remove(tab);
                        viewModel.OnClosed();
                        // The home page is shown once the last tab of that window is closed.
                        main.IsHomeSelected = main.TabItems.Count == 0;
                        closed = true;
                    }
                }
            });
            return closed;
        }

        public bool CloseModal(IModalViewModel viewModel, bool result, bool canceled = false)
        {
            bool closed = false;
            Invoke(() =>
            {
                // A null view model or one with no open modal, for example one already closed,
                // gives false and closes nothing.
                if (viewModel != null && _modals.TryGetValue(viewModel, out var entry))
                {
                    // A canceled close always records false, whatever result is passed.
                    entry.Result = result && !canceled;
                    // Closing raises the Closed handler set in ShowModal, which reads the stored
                    // Result.
                    entry.Window.Close();
                    closed = true;
                }
            });
            return closed;
        }

        public void CloseWindow(IMainWindowViewModel viewModel)
        {
            // Closing the window raises its Closed event, which runs OnCloseWindow.
            Invoke(() => _mainWindows.FirstOrDefault(w => w.Value == viewModel).Key?.Close());
        }

        /// <summary>
        /// A closed main window closes its tabs; the last one ends the client.
        /// </summary>
        public void OnCloseWindow(IMainWindowViewModel viewModel)
        {
            // The window is unregistered first, so the count checked below no longer includes it.
            _mainWindows.RemoveAll(w => w.Value == viewModel);
            // Iterates over a copy of the tab list.
            foreach (var tab in viewModel.TabItems.ToList())
            {
                tab.ContentViewModel.OnClosed();
            }
            viewModel.OnClosed();
            if (_mainWindows.Count == 0)
            {
                ExitApplication();
            }
        }

        #region Message modals

        /// <summary>
        /// Fills a message modal: the title and message localized, message1 and message2 after the message,
        /// the list localized or not.
        /// </summary>
        private IMessageModalViewModel NewMessage(ModalType type, string title, string message, List<string> messageList, bool shouldLocalize, bool isMessageBold, string message1, string message2)
        {
            var viewModel = Resolve<IMessageModalViewModel>();
            viewModel.MessageType = type;
            viewModel.Title = Localize(title);
            // Empty parts are dropped before joining. For example, "Text", null and "12.3 MB" give
            // "Text 12.3 MB".
            viewModel.Message = string.Join(" ", new[] { Localize(message, shouldLocalize), message1, message2 }.Where(m => !string.IsNullOrEmpty(m)));
            viewModel.IsRegularMessage = !isMessageBold;
            viewModel.ConfirmButton = Localize("ConfirmButton");
            viewModel.YesButton = Localize("YesButton");
            viewModel.NoButton = Localize("NoButton");
            viewModel.CancelButton = Localize("CancelButton");
            foreach (var item in messageList ?? new List<string>())
            {
                (shouldLocalize ? viewModel.LocalizeList : viewModel.NotLocalizeList).Add(Localize(item, shouldLocalize));
            }
            return viewModel;
        }

        private bool ShowMessage(IMessageModalViewModel viewModel, Action<bool> callback)
        {
            bool result = false;
            // ShowModal waits by default, so the returned value is the modal's result.
            Invoke(() => result = ShowModal(new MessageModalView(), viewModel, callback));
            return result;
        }

        public void ShowMessageModal(string title, string msg, List<string> messageList = null, Action<bool> messageModalCallback = null, bool isMessageBold = false, string message1 = null, string message2 = null)
        {
            ShowMessage(NewMessage(ModalType.Message, title, msg, messageList, true, isMessageBold, message1, message2), messageModalCallback);
        }

        public void ShowWarningMessageModal(string title, string message, Action<bool> messageModalCallback = null, bool isMessageBold = false, string message1 = null, string message2 = null, string confirmButton = "ConfirmButton", bool isLockModal = true)
        {
            var viewModel = NewMessage(ModalType.Alert, title, message, null, true, isMessageBold, message1, message2);
            viewModel.ConfirmButton = Localize(confirmButton);
            ShowMessage(viewModel, messageModalCallback);
        }

        public void ShowWarningMessageModalLocalizeList(string title, string message, List<string> messageList, bool shouldLocalize = true, bool isMessageBold = false, string message1 = null, string message2 = null)
        {
            var viewModel = NewMessage(ModalType.Alert, title, message, messageList, shouldLocalize, isMessageBold, message1, message2);
            viewModel.IsBulletVisible = true;
            ShowMessage(viewModel, null);
        }

        public void ShowErrorModal(string title, string message, List<string> messageList = null, bool shouldLocalize = true, bool isMessageBold = false, string confirmButton = "ConfirmButton", string message1 = null, string message2 = null)
        {
            var viewModel = NewMessage(ModalType.Error, title, message, messageList, shouldLocalize, isMessageBold, message1, message2);
            viewModel.ConfirmButton = Localize(confirmButton);
            ShowMessage(viewModel, null);
        }

        public bool ShowConfirmationModal(string title, string msg, Action<bool> confirmationCallback, bool isMessageBold = false, string message1 = null, string message2 = null)
        {
            var viewModel = NewMessage(ModalType.Confirmation, title, msg, null, true, isMessageBold, message1, message2);
            viewModel.IsCancelVisible = true;
            return ShowMessage(viewModel, confirmationCallback);
        }

        public void ShowInvokedConfirmationModal(string title, string msg, Action<bool> confirmationCallback, bool isMessageBold = false, string message1 = null, string message2 = null)
        {
            // Queued on the dispatcher and returns at once; the answer is only available through
            // the callback.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => ShowConfirmationModal(title, msg, confirmationCallback, isMessageBold, message1, message2)));
        }

        public void ShowConfirmationListMessageModal(string title, string message, List<string> listMessage, Action<bool> confirmationCallback, bool isMessageBold = false, string confirmButton = "ConfirmButton", string message1 = null, string message2 = null)
        {
            // shouldLocalize is false here, so both the message and the list items are shown as
            // given, while the title and buttons are still localized.
            var viewModel = NewMessage(ModalType.Confirmation, title, message, listMessage, false, isMessageBold, message1, message2);
            viewModel.IsCancelVisible = true;
            viewModel.IsBulletVisible = true;
            viewModel.ConfirmButton = Localize(confirmButton);
            ShowMessage(viewModel, confirmationCallback);
        }

        public void ShowYesNoModal(string title, string msg, bool isCancelEnabled, Action<ModalResponse> confirmationCallback, bool isMessageBold = false, string message1 = null, string message2 = null, bool isYesButtonGreenBorder = false)
        {
            ShowCustomYesNoModal(title, msg, null, isCancelEnabled, confirmationCallback: confirmationCallback, message1: message1, message2: message2, isMessageBold: isMessageBold, isYesButtonGreenBorder: isYesButtonGreenBorder);
        }

        public void ShowCustomYesNoModal(string title = "InfoTitle", string message = "", List<string> messageList = null, bool isCancelEnabled = false, string yesButton = "YesButton", string noButton = "NoButton", string cancelButton = "CancelButton", Action<ModalResponse> confirmationCallback = null, bool isBulletVisible = false, string message1 = null, string message2 = null, ModalType messageType = ModalType.Confirmation, bool isMessageBold = false, bool isYesButtonGreenBorder = false)
        {
            var viewModel = NewMessage(messageType, title, message, messageList, true, isMessageBold, message1, message2);
            viewModel.IsNoVisible = true;
            viewModel.IsCancelVisible = isCancelEnabled;
            viewModel.IsBulletVisible = isBulletVisible;
            // The confirm and yes buttons get the same text.
            viewModel.YesButton = viewModel.ConfirmButton = Localize(yesButton);
            viewModel.NoButton = Localize(noButton);
            viewModel.CancelButton = Localize(cancelButton);
            // The callback receives the modal's YesNoResponse instead of the bool result.
            ShowMessage(viewModel, r => confirmationCallback?.Invoke(viewModel.YesNoResponse));
        }

        public void ShowDeviceErrorModal(string title, string message, bool isMessageBold = false, string message1 = null, string message2 = null, List<string> messageList = null, bool shouldLocalize = true)
        {
            ShowMessage(NewMessage(ModalType.DeviceError, title, message, messageList, shouldLocalize, isMessageBold, message1, message2), null);
        }

        public void ShowDeviceSuccessModal(string title, string message, bool isMessageBold = false, string message1 = null, string message2 = null, List<string> messageList = null, Action<bool> messageModalCallback = null)
        {
            ShowMessage(NewMessage(ModalType.DeviceSuccess, title, message, messageList, true, isMessageBold, message1, message2), messageModalCallback);
        }

        public void ShowSuccessModal(string title, string message, bool isMessageBold = false, string message1 = null, string message2 = null, List<string> messageList = null, Action<bool> messageModalCallback = null)
        {
            ShowMessage(NewMessage(ModalType.Success, title, message, messageList, true, isMessageBold, message1, message2), messageModalCallback);
        }

        #endregion

        #region Text-field, password, loading and saving modals

        public void ShowConfirmationPasswordModal(Action<bool> confirmPasswordCallback)
        {
            Invoke(() => ShowModal(new ConfirmPasswordWindow(), Resolve<IConfirmPasswordViewModel>(), confirmPasswordCallback));
        }

        /// <summary>
        /// Shows the saving notice until the task ends; the notice refuses to close, so it is hidden.
        /// </summary>
        public void ShowSavingMessage(Task savingTask)
        {
            Invoke(() =>
            {
                var view = new SavingModalView();
                // The continuation hides the notice once the task has ended, whether it succeeded,
                // failed or was canceled.
                savingTask.ContinueWith(t => Invoke(view.Hide));
                // A task that has already ended shows no notice.
                if (!savingTask.IsCompleted)
                {
                    view.ShowDialog();
                }
            });
        }

        public void ShowTextfieldModal(string title, string fieldName, string msg = null, Action<bool, string> messageModalCallback = null, bool canEmpty = false, bool isPassword = false)
        {
            var viewModel = Resolve<ITextfieldModalViewModel>();
            viewModel.Title = Localize(title);
            viewModel.FieldName = Localize(fieldName);
            viewModel.Message = Localize(msg);
            viewModel.CanEmpty = canEmpty;
            viewModel.IsPassword = isPassword;
            // The callback receives the result together with the text entered in the field.
            Invoke(() => ShowModal(new TextfieldModalView(), viewModel, r => messageModalCallback?.Invoke(r, viewModel.Value)));
        }

        public void ShowDetailedTextfieldModal(string title, string fieldName, string msg = null, string detail = null, Action<bool, string> messageModalCallback = null, bool canEmpty = false, bool isPassword = false)
        {
            var viewModel = Resolve<IDetailedTextfieldModalViewModel>();
            viewModel.Title = Localize(title);
            viewModel.FieldName = Localize(fieldName);
            viewModel.Message = Localize(msg);
            viewModel.Detail = Localize(detail);
            viewModel.CanEmpty = canEmpty;
            viewModel.IsPassword = isPassword;
            Invoke(() => ShowModal(new DetailedTextfieldModalView(), viewModel, r => messageModalCallback?.Invoke(r, viewModel.Value)));
        }

        /// <summary>
        /// The lock screen: the signed-in user's password again, with no way to close it otherwise.
        /// </summary>
        public void ShowLockModalWindow()
        {
            var viewModel = Resolve<IConfirmPasswordViewModel>();
            // HasClose is cleared before the modal is shown.
            viewModel.HasClose = false;
            Invoke(() => ShowModal(new LockModalWindow(), viewModel));
        }

        public void ShowLoadingModal(string title, string message)
        {
            var viewModel = Resolve<ILoadingModalViewModel>();
            viewModel.Title = Localize(title);
            viewModel.Message = Localize(message);
            // A loading modal that is already open is closed before the new one is stored.
            CloseLoadingModal();
            _loadingModal = viewModel;
            ShowModal(new LoadingModalView(), viewModel, wait: false);
        }

        public void CloseLoadingModal()
        {
            // With no loading modal open, _loadingModal is null and CloseModal does nothing.
            CloseModal(_loadingModal, true);
            _loadingModal = null;
        }

        #endregion

        #region Files, links and dialogs

        private static bool Open(string target)
        {
            try
            {
                // Shell execute lets Windows pick the handler, so the same call opens files,
                // folders and links. Any failure is logged and gives false.
                Process.Start(new ProcessStartInfo { FileName = target, UseShellExecute = true });
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Could not open {0}", target);
                return false;
            }
        }

        public bool ShowFile(string uri)
        {
            // A missing file gives false without starting anything.
            return File.Exists(uri) && Open(uri);
        }

        public bool OpenLink(string link)
        {
            return Open(link);
        }

        public void OpenVideo(string uri)
        {
            ShowFile(uri);
        }

        public void OpenFolderDirectory(string uri)
        {
            if (Directory.Exists(uri))
            {
                // A missing folder is ignored.
                Open(uri);
            }
        }

        /// <summary>
        /// defaultExtension is a dialog filter ("Text (*.devices)|*.devices") or a bare extension.
        /// </summary>
        public string ShowSaveDialog(string defaultFileName, string defaultExtension, string defaultExtensionText)
        {
            var dialog = new SaveFileDialog { FileName = defaultFileName, Filter = Filter(defaultExtension, defaultExtensionText) };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        public string ShowOpenFileDialog(string defaultExtension = "", string defaultExtensionText = "")
        {
            var dialog = new OpenFileDialog { Filter = Filter(defaultExtension, defaultExtensionText) };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        private static string Filter(string extension, string text)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return null;
            }
            extension = extension.TrimStart('.');
            // For example, "devices" and ".devices" with "Text" both give "Text
            // (*.devices)|*.devices", a value containing '|' is used unchanged, and an empty
            // extension gives no filter.
            return extension.Contains("|") ? extension : $"{text} (*.{extension})|*.{extension}";
        }

        public string ShowOpenFolderDialog()
        {
            // The WinForms dialog is disposed when the using block ends, after its path has been
            // read.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        #endregion

        public void StartLinkAccount()
        {
            Invoke(() => new UniqueAccountLoginView { DataContext = Resolve<IUniqueAccountCleanViewModel>() }.ShowDialog());
        }

        public bool ValidPassword { get; set; }

        public int ScreenWidth => (int)SystemParameters.PrimaryScreenWidth;

        public int ScreenHeight => (int)SystemParameters.PrimaryScreenHeight;

        public bool IsClockType24 => Settings.SelectedTimeFormatOption == TimeFormatOptions.HourSystem24;

        public string DateFormat => CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

        /// <summary>
        /// 12-hour formats add the AM/PM designator.
        /// </summary>
        public string HourSingleFormat => IsClockType24 ? "HH:mm" : "hh:mm tt";

        public string HourFormat => IsClockType24 ? "HH:mm:ss" : "hh:mm:ss tt";

        /// <summary>
        /// For example "dd/MM/yyyy HH:mm:ss" under a culture whose short date pattern is
        /// dd/MM/yyyy, with the 24-hour setting on.
        /// </summary>
        public string DateHourFormat => DateFormat + " " + HourFormat;

        public bool IsDragging { get; set; }

        public event EventHandler<TabChangedEventArgs> TabChanged;

        public event EventHandler FoldersChanged;

        public void OnFoldersChanged(object sender, EventArgs e)
        {
            FoldersChanged?.Invoke(sender, e);
        }

        public void OnTabChanged(object enter, object exit)
        {
            TabChanged?.Invoke(this, new TabChangedEventArgs(enter, exit));
        }

        /// <summary>
        /// Connects the devices (all when none are given) away from the view's thread, then calls back.
        /// </summary>
        public void ConnectAllDevices(Action connectionCallback = null, List<Device> devicesToConnect = null)
        {
            var deviceService = Resolve<IDeviceService>();
            // Returns at once; the connection runs on the thread pool.
            Task.Run(async () =>
            {
                try
                {
                    await deviceService.ConnectAllAsync(devicesToConnect ?? deviceService.GetAll());
                }
                catch (Exception ex)
                {
                    // A failure is logged and does not stop the callback.
                    _logger.Error(ex, "Connecting the devices failed");
                }
                // The callback runs on a thread-pool thread after success and after failure alike.
                connectionCallback?.Invoke();
            });
        }

        /// <summary>
        /// The wait cursor until the view's thread is idle again.
        /// </summary>
        public void SetBusy()
        {
            Invoke(() =>
            {
                Mouse.OverrideCursor = Cursors.Wait;
                // The reset is queued at ApplicationIdle priority, so it runs only after pending
                // higher-priority UI work.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => Mouse.OverrideCursor = null), DispatcherPriority.ApplicationIdle);
            });
        }

        public void SetTabDragging(bool state)
        {
            IsDragging = state;
        }

        public Task RegisterTabDraggingTask(Task task)
        {
            throw new NotSupportedException(nameof(RegisterTabDraggingTask));
        }

        public int GetWindowCount()
        {
            return _mainWindows.Count;
        }

        public bool IsTabOpen(Type type)
        {
            // Searches the tabs of every main window.
            return _mainWindows.Any(w => w.Value.TabItems.Any(t => type.IsInstanceOfType(t.ContentViewModel)));
        }

        public bool CloseFirstTabByType(Type type)
        {
            var tab = _mainWindows.SelectMany(w => w.Value.TabItems).FirstOrDefault(t => type.IsInstanceOfType(t.ContentViewModel));
            // The first matching tab across all windows is closed; false when none matches or its
            // view model refuses to close.
            return tab != null && CloseTab(tab.ContentViewModel);
        }

        /// <summary>
        /// The local password is changed after the web validation: a new password for the signed-in user,
        /// else the administrator.
        /// </summary>
        public void ShowModifyLocalPasswordModal()
        {
            ShowTextfieldModal("ModifyPasswordTitle", "NewPassword", null, (ok, password) =>
            {
                if (!ok)
                {
                    return;
                }
                var userService = Resolve<IUserService>();
                // With no signed-in user, the user named "admin" is looked up.
                var user = userService.GetUserByUsername(UserState.LoggedUser?.UserName ?? "admin");
                user.Password = password;
                userService.CreateOrUpdate(user);
                ShowSuccessModal("InfoTitle", "PasswordChanged");
            }, isPassword: true);
        }

        public void CloseHosts()
        {
            Resolve<IValvoTecConnectionManager>().CloseHosts();
        }

        /// <summary>
        /// Signs in to the unique account in the browser; on success the account is linked.
        /// </summary>
        public async Task<bool> ShowLoginUniqueAccountIntegration()
        {
            var linked = await GetLoginWebViewModel().Start_Navigation();
            // Status changes only on success; a failed sign-in leaves it as it was.
            if (linked)
            {
                Status = UniqueAccountConnectionStatus.Linked;
            }
            return linked;
        }

        public ILoginWebViewModel GetLoginWebViewModel()
        {
            return Resolve<ILoginWebViewModel>();
        }

        public void ShowUniqueAccountNotLinkedWindow()
        {
            Invoke(() => new UniqueAccountNotLinkedView { DataContext = Resolve<IUniqueAccountCleanViewModel>() }.Show());
        }
    }
}
