/*
 * Lists a device's accounts as the device reports them and sends each user or group change to it
 * as soon as its modal or confirmation closes. Every command opens a modal through the view
 * manager with a callback. That callback calls the device settings service only when the modal was
 * confirmed, then hands both outcomes to Done, which warns on failure and calls Load to read the
 * lists again. Load needs Device to be set through the base class. On a null or invalid answer it
 * marks the page unsupported and shows empty lists.
 */
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// A device's own users and groups: each added, edited or deleted on the device at once, through
    /// the user and group modals. 010 has no interface for it.
    /// </summary>
    public class DeviceAccountSettingsViewModel : BaseDeviceSettings
    {
        private readonly IDeviceSettingsService _deviceSettingsService;

        public DeviceAccountSettingsViewModel(IViewManager viewManager, IDeviceSettingsService deviceSettingsService) : base(viewManager, deviceSettingsService)
        {
            _deviceSettingsService = deviceSettingsService;
        }

        /// <summary>
        /// Starts empty so bindings have lists before the first Load; Load replaces the whole
        /// object.
        /// </summary>
        public AccountSettings AccountSettings { get; private set; } = new AccountSettings();
        public UserInfo SelectedUser { get; set; }
        public GroupInfo SelectedGroup { get; set; }

        /// <summary>
        /// Because of &amp;&amp;, CreateNewUser is not called when the modal was cancelled, and
        /// Done then returns on the false confirmation alone.
        /// </summary>
        public ICommand NewUserCommand => new DelegateCommand(o => _viewManager.ShowDeviceSettingsUserWindow(AccountSettings, new UserInfo(),
            (ok, user) => Done(ok && _deviceSettingsService.CreateNewUser(Device, user), ok)));

        /// <summary>
        /// A new password given in the user modal is changed apart from the other fields.
        /// </summary>
        public ICommand EditUserCommand => new DelegateCommand(o =>
        {
            // A user given as command parameter takes precedence over the list selection; with
            // neither, no modal opens.
            var old = o as UserInfo ?? SelectedUser;
            if (old == null) return;
            // old goes to the service as the account to change and user as its new values. The
            // password call runs only after EditUser returned true, and only when a new password
            // was typed.
            _viewManager.ShowDeviceSettingsUserWindow(AccountSettings, new UserInfo(old), (ok, user) => Done(ok && _deviceSettingsService.EditUser(Device, old, user)
                && (user.Password == null || _deviceSettingsService.EditUserPassword(Device, old, user)), ok));
        });

        public ICommand DeleteUserCommand => new DelegateCommand(o => Delete(o as UserInfo ?? SelectedUser, u => _deviceSettingsService.DeleteUser(Device, u)));

        public ICommand NewGroupCommand => new DelegateCommand(o => _viewManager.ShowDeviceSettingsUserGroupWindow(AccountSettings, new GroupInfo(),
            (ok, group) => Done(ok && _deviceSettingsService.CreateNewUserGroup(Device, group), ok)));

        public ICommand EditGroupCommand => new DelegateCommand(o =>
        {
            var old = o as GroupInfo ?? SelectedGroup;
            if (old == null) return;
            // The modal gets a clone, while old still names the existing group for EditUserGroup.
            _viewManager.ShowDeviceSettingsUserGroupWindow(AccountSettings, (GroupInfo)old.Clone(), (ok, group) => Done(ok && _deviceSettingsService.EditUserGroup(Device, old, group), ok));
        });

        public ICommand DeleteGroupCommand => new DelegateCommand(o => Delete(o as GroupInfo ?? SelectedGroup, g => _deviceSettingsService.DeleteUserGroup(Device, g)));

        public override void Load()
        {
            base.Load();
            var read = _deviceSettingsService.GetDeviceAccountSettings(Device);
            // A null answer and an answer flagged invalid are treated the same.
            IsUnsupported = read == null || !read.IsValid;
            AccountSettings = IsUnsupported ? new AccountSettings() : read;
            OnPropertyChanged(nameof(AccountSettings));
        }

        /// <summary>
        /// Shared by both delete commands. A null item, meaning no parameter and no selection,
        /// shows no confirmation.
        /// </summary>
        private void Delete<T>(T item, System.Func<T, bool> delete) where T : class
        {
            if (item == null) return;
            // The delete delegate runs only when the confirmation returned true.
            _viewManager.ShowConfirmationModal("MODAL_REMOVE_TITLE", "MODAL_SETTINGS_REMOVE_LABEL", ok => Done(ok && delete(item), ok));
        }

        /// <summary>
        /// After a confirmed change: the failure message when the device refused it, and the
        /// lists read again.
        /// </summary>
        private void Done(bool saved, bool confirmed)
        {
            // A cancelled modal neither warns nor reloads.
            if (!confirmed) return;
            if (!saved) _viewManager.ShowWarningMessageModal("ErrorTitle", "Settings_Failed_To_Save_In_Device");
            Load();
        }
    }
}
