/*
 * Holds the window's tab list and reports every change of selected tab to the view manager as a
 * pair of entering and leaving tab view models. The home shows when no tab is selected. It mirrors
 * two outside states: the alarm block, read straight from the alarm manager, and the
 * unique-account status, kept in a field and updated from the service's event. A timer samples CPU
 * and RAM every five seconds until OnClosed disposes it, and switching user or unlinking runs as
 * chains of modal callbacks.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Core.ViewModel;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Main
{
    /// <summary>
    /// The main window: its tabs and home page, the lock and switch of user, the unique-account state and
    /// the computer's CPU and RAM use.
    /// </summary>
    public class MainWindowViewModel : ViewModelBase, IMainWindowViewModel
    {
        private readonly IViewManager _viewManager;
        private readonly IUserService _userService;
        private readonly ICallazoUniqueAccountService _uniqueAccountService;
        private readonly IAccessControlService _accessControlService;
        private readonly IAlarmManager _alarmManager;
        private readonly Timer _usageTimer;
        private int _selectedIndex = -1;
        private bool _isHomeSelected = true;
        private bool _isLocked;
        private double _ramUsage;
        private double _cpuUsage;
        private UniqueAccountConnectionStatus _uniqueAccountConnectionStatus;

        public MainWindowViewModel(IViewManager viewManager, IUserService userService, ICallazoUniqueAccountService uniqueAccountService, IAccessControlService accessControlService, IAlarmManager alarmManager)
        {
            _alarmManager = alarmManager;
            // IsAlarmBlocked has no field of its own, so the manager's event is the only thing
            // that makes the view reread it.
            alarmManager.AlarmBlockedChanged += (s, e) => OnPropertyChanged(nameof(IsAlarmBlocked));
            _viewManager = viewManager;
            _userService = userService;
            _uniqueAccountService = uniqueAccountService;
            _accessControlService = accessControlService;
            // The current status is read before subscribing, so the property holds a value from
            // the start and later changes come from the event.
            UniqueAccountConnectionStatus = uniqueAccountService.GetUniqueAccountStatus();
            uniqueAccountService.UniqueAccountStatusChanged += OnUniqueAccountStatusChanged;
            // A due time of zero starts the first reading at once, then every five seconds on a
            // thread-pool thread.
            _usageTimer = new Timer(_ => ReadUsage(), null, TimeSpan.Zero, TimeSpan.FromSeconds(5));
        }

        public ObservableCollection<TabContentWrapper> TabItems { get; set; } = new ObservableCollection<TabContentWrapper>();
        public IMainWindowInterTabClient InterTabClient => null;
        /// <summary>
        /// A new id per instance, fixed for its lifetime.
        /// </summary>
        public Guid WindowGuid { get; } = Guid.NewGuid();
        public object HomeView { get; set; }
        public string EmailUserUniqueAccount { get; set; }
        public string NameUserUniqueAccount { get; set; }
        public bool IsAlarmBlocked { get => _alarmManager.IsAlarmBlocked; set => _alarmManager.IsAlarmBlocked = value; }

        /// <summary>
        /// Selecting another tab tells the view manager which tab's view model enters and which leaves;
        /// a tab selected leaves the home.
        /// </summary>
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                // The leaving tab is read before the index changes, and TabAt gives null for -1 or
                // an index past the end. For example, going from tab 2 to -1 reports null entering
                // and tab 2's view model leaving.
                var exit = TabAt(_selectedIndex);
                _selectedIndex = value;
                OnPropertyChanged();
                // Only a selected tab clears IsHomeSelected; -1 does not set it, which is why
                // OpenHomeWindow sets it itself.
                if (value >= 0)
                {
                    IsHomeSelected = false;
                }
                _viewManager.OnTabChanged(TabAt(value), exit);
            }
        }

        public bool IsHomeSelected
        {
            get => _isHomeSelected;
            set
            {
                _isHomeSelected = value;
                OnPropertyChanged();
            }
        }

        public bool IsLocked
        {
            get => _isLocked;
            set
            {
                _isLocked = value;
                OnPropertyChanged();
            }
        }

        public double RamUsage
        {
            get => _ramUsage;
            set
            {
                _ramUsage = value;
                OnPropertyChanged();
            }
        }

        public double CpuUsage
        {
            get => _cpuUsage;
            set
            {
                _cpuUsage = value;
                OnPropertyChanged();
            }
        }

        public UniqueAccountConnectionStatus UniqueAccountConnectionStatus
        {
            get => _uniqueAccountConnectionStatus;
            set
            {
                _uniqueAccountConnectionStatus = value;
                // The email is fetched only for a linked account and is null for any other status.
                // Both properties are raised because EmailUserUniqueAccount has no notifying
                // setter.
                EmailUserUniqueAccount = value == UniqueAccountConnectionStatus.Linked ? _uniqueAccountService.AccountEmail() : null;
                OnPropertyChanged();
                OnPropertyChanged(nameof(EmailUserUniqueAccount));
            }
        }

        /// <summary>
        /// No tab stays selected under the home, so any tab's header goes back to it.
        /// </summary>
        public ICommand OpenHomeWindow => new DelegateCommand(o =>
        {
            // Both steps are needed: IsHomeSelected shows the home, and -1 deselects the tab so
            // the view manager is told it leaves.
            IsHomeSelected = true;
            SelectedIndex = -1;
        });
        public ICommand ConfigureRegisterCommand => new DelegateCommand(o => _viewManager.ConfigureRegisterServer());
        public ICommand ConfigureInControlCommand => new DelegateCommand(o => _viewManager.OpenSettingInControl());
        /// <summary>
        /// The address is built from the access control service's server address and web page port
        /// each time the command runs.
        /// </summary>
        public ICommand AccessInControlCommand => new DelegateCommand(o => _viewManager.OpenLink($"http://{_accessControlService.ServerAddress}:{_accessControlService.WebPagePort}"));
        public ICommand OpenUnauthorizedRegisterModalCommand => new DelegateCommand(o => _viewManager.ShowUnauthorizedRegisterDevicesModal());
        public ICommand SwitchUserCommand => new DelegateCommand(SwitchUser);
        public ICommand LockCommand => new DelegateCommand(Lock);
        public ICommand OnCloseCommand => new DelegateCommand(o => _viewManager.CloseWindow(this));
        public ICommand OpenFileCommand => new DelegateCommand(OpenFile);
        public ICommand OpenFileShortcutCommand => new DelegateCommand(OpenFile);
        /// <summary>
        /// Anything but a boolean true turns dragging off.
        /// </summary>
        public ICommand ChangeDraggingCommand => new DelegateCommand(o => _viewManager.SetTabDragging(o is bool dragging && dragging));
        public ICommand UniqueAccountLoginCommand => new DelegateCommand(LinkOrUnlinkUniqueAccount);

        public override void OnClosed()
        {
            // The timer is disposed and the status handler removed, so the closed window no longer
            // receives readings or account changes.
            _usageTimer.Dispose();
            _uniqueAccountService.UniqueAccountStatusChanged -= OnUniqueAccountStatusChanged;
            base.OnClosed();
        }

        private ITabViewModel TabAt(int index)
        {
            return index >= 0 && index < TabItems.Count ? TabItems[index].ContentViewModel : null;
        }

        /// <summary>
        /// The lock screen stays until the signed-in user gives the password again.
        /// </summary>
        private void Lock(object parameter)
        {
            // IsLocked is true only while ShowLockModalWindow runs, since the call sits between
            // the two assignments.
            IsLocked = true;
            _viewManager.ShowLockModalWindow();
            IsLocked = false;
        }

        /// <summary>
        /// Another user signs in with name and password; the tabs of the one before are closed.
        /// </summary>
        private void SwitchUser(object parameter)
        {
            // The password is asked only after a name is confirmed; cancelling either modal ends
            // the switch with nothing changed.
            _viewManager.ShowTextfieldModal("SwitchUserTitle", "UsernameLabel", null, (ok, userName) =>
            {
                if (!ok)
                {
                    return;
                }
                _viewManager.ShowTextfieldModal("SwitchUserTitle", "PasswordLabel", null, (confirmed, password) =>
                {
                    if (!confirmed)
                    {
                        return;
                    }
                    // The name is trimmed before lookup. An unknown user or a mismatching password
                    // shows the error and keeps the current user and tabs.
                    var user = _userService.GetUserByUsername(userName?.Trim());
                    if (user == null || user.Password != password)
                    {
                        _viewManager.ShowErrorModal("ErrorTitle", "InvalidLoginError");
                        return;
                    }
                    // A snapshot of TabItems is iterated, so closing tabs can remove them from the
                    // collection without breaking the loop.
                    foreach (var tab in TabItems.ToList())
                    {
                        _viewManager.CloseTab(tab.ContentViewModel);
                    }
                    // The new user is set only after every tab is closed, and the home is then
                    // shown.
                    UserState.LoggedUser = user;
                    IsHomeSelected = true;
                }, isPassword: true);
            });
        }

        private void OpenFile(object parameter)
        {
            var path = _viewManager.ShowOpenFileDialog();
            if (!string.IsNullOrEmpty(path))
            {
                _viewManager.OpenVideo(path);
            }
        }

        /// <summary>
        /// An account not linked is linked; a linked one, once confirmed, is unlinked and the devices
        /// reached through it are disconnected.
        /// </summary>
        private void LinkOrUnlinkUniqueAccount(object parameter)
        {
            // Every status other than Linked starts linking, without a confirmation.
            if (UniqueAccountConnectionStatus != UniqueAccountConnectionStatus.Linked)
            {
                _viewManager.StartLinkAccount();
                return;
            }
            _viewManager.ShowConfirmationModal("UniqueAccountTitle", "UnlinkUniqueAccountMessage", ok =>
            {
                if (ok)
                {
                    // ContinueWith without options runs AutoDisconnectP2p after the logout task
                    // ends, whether it completed, failed or was cancelled.
                    _uniqueAccountService.LogoutAccount().ContinueWith(t => _viewManager.AutoDisconnectP2p());
                }
            }, message1: EmailUserUniqueAccount);
        }

        private void OnUniqueAccountStatusChanged(object sender, Core.Events.UniqueAccountStatusChangeEventArgs e)
        {
            // Going through the setter refreshes the email along with the status.
            UniqueAccountConnectionStatus = e.Status;
        }

        /// <summary>
        /// Runs on a timer thread, where a failure (the utils read WMI, which a machine may lack) would end
        /// the process: it leaves the figures as they were.
        /// </summary>
        private void ReadUsage()
        {
            try
            {
                // The CPU is read first; if it throws, the RAM figure is not read either.
                CpuUsage = CpuRamUsageUtils.DisplayTotalCpu();
                RamUsage = CpuRamUsageUtils.DisplayTotalRam();
            }
            catch (Exception)
            {
            }
        }
    }
}
