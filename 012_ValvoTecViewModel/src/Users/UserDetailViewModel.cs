/*
 * Edits one user in a modal: the password fields, the user group, the system permission checkboxes
 * and, for each ChannelPermissionType, the channels and devices held in the user's restrictions.
 * Assigning User loads all of this. It picks a group, and every group change runs
 * RefreshPermissions, which rebuilds the checkboxes and the per-type lists and hands the selected
 * type's lists to the device tree. Switching SelectedPermissionType first copies the tree's lists
 * back, so edits made under each type stay in the dictionaries until SaveUser writes them onto the
 * User. SaveUser also checks the passwords and username, sets the permission flags and saves
 * through the user service. User must be set before any group change, because the refresh reads
 * it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Permissions;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Users
{
    public class UserDetailViewModel : ModalViewModelBase, IUserDetailViewModel
    {
        private readonly IUserService _UserService;
        private readonly IUserGroupService _UserGroupService;
        private User _User;
        private string _NewPassword;
        private string _OldPassword;
        private string _NewPasswordConfirmation;
        private UserGroup _SelectedUserGroup;
        /// <summary>
        /// One list per ChannelPermissionType, all created in the constructor, so indexing by any
        /// enum value never misses; each list holds the channels restricted for that type.
        /// </summary>
        private Dictionary<ChannelPermissionType, List<Channel>> _ChannelPermissions;
        /// <summary>
        /// Devices restricted per type; only devices without channels are saved from it, as
        /// template entries.
        /// </summary>
        private Dictionary<ChannelPermissionType, List<Device>> _DevicePermissions;
        private ChannelPermissionType? _SelectedPermissionType;
        private ObservableCollection<UserGroup> _UserGroups;
        private ObservableCollection<CheckItem<SystemPermission>> _SystemPermissions;
        private ObservableCollection<ChannelPermissionType> _DevicePermissionTypes;
        private IDeviceTreeViewModel<Channel> _DeviceTreeViewModel;

        public string TitleKey
        {
            get
            {
                // An Id of 0 marks a user that has not been saved yet, so it gets the add title;
                // IsExistingUser uses the same rule.
                if (_User != null && _User.Id != 0)
                {
                    return StringResources.Edit_User;
                }
                return StringResources.Add_New_User;
            }
        }

        public User User
        {
            get { return _User; }
            set
            {

                _User = value;

                // Copying the stored password into both fields lets an unchanged save pass both
                // password checks in SaveUser. The setter dereferences value at once, so it must
                // not be null.
                if (_User.Password != null)
                {
                    NewPassword = _User.Password;
                    NewPasswordConfirmation = _User.Password;
                }

                if (_User.UserGroup == null)
                {
                    // deleted since the start: made again as the start's seed makes it
                    if (_UserGroupService.GetUserGroupByName(StringResources.NoneUserGroupName) == null)
                    {
                        _UserGroupService.CreateOrUpdate(new UserGroup { Name = StringResources.NoneUserGroupName });
                        UserGroups.Add(_UserGroupService.GetUserGroupByName(StringResources.NoneUserGroupName));
                    }
                    SelectedUserGroup = _UserGroupService.GetUserGroupByName(StringResources.NoneUserGroupName);
                    _User.UserGroup = SelectedUserGroup;
                }
                else
                {
                    SelectedUserGroup = _User.UserGroup;
                }
                // the list's own instance, so the group list shows it selected
                SelectedUserGroup = UserGroups.FirstOrDefault(g => g.Id == SelectedUserGroup.Id) ?? SelectedUserGroup;

                // Setting SelectedUserGroup above has already refreshed, so this call repeats the
                // refresh with the final group.
                RefreshPermissions();
                OnPropertyChanged("User");
            }
        }

        public bool IsExistingUser => User != null && User.Id != 0;

        public string OldPassword
        {
            get => _OldPassword;
            set
            {
                _OldPassword = value;
                OnPropertyChanged("OldPassword");
            }
        }

        public string NewPassword
        {
            get => _NewPassword;
            set
            {
                _NewPassword = value;
                OnPropertyChanged("NewPassword");
            }
        }

        public string NewPasswordConfirmation
        {
            get => _NewPasswordConfirmation;
            set
            {
                _NewPasswordConfirmation = value;
                OnPropertyChanged("NewPasswordConfirmation");
            }
        }

        /// <summary>
        /// True only when the user is not an admin and the group grants at least one permission. It
        /// is raised on group changes, not on every checkbox change.
        /// </summary>
        public bool IsEnabledSystemPermissions => SystemPermissions.Count(q => q.IsEnabled) > 0 && User.IsNotAdmin;

        public ObservableCollection<UserGroup> UserGroups
        {
            get { return _UserGroups; }
            set { _UserGroups = value; }
        }

        public ObservableCollection<CheckItem<SystemPermission>> SystemPermissions
        {
            get { return _SystemPermissions; }
            set { _SystemPermissions = value; }
        }

        public ObservableCollection<ChannelPermissionType> DevicePermissions
        {
            get { return _DevicePermissionTypes; }
            set { _DevicePermissionTypes = value; }
        }

        public ChannelPermissionType? SelectedPermissionType
        {
            get { return _SelectedPermissionType; }
            set
            {
                // Before the type changes, the tree's current lists are stored under the old type
                // so its edits survive. For example, with type A shown and channel X unticked,
                // switching to B saves the tree's list, with X in it, under A, and the tree then
                // shows B's list.
                if (SelectedPermissionType.HasValue)
                {
                    if (SelectedPermissionType.HasValue)
                    {
                        _ChannelPermissions[SelectedPermissionType.Value] = _DeviceTreeViewModel.UnselectedChannels;
                        _DevicePermissions[SelectedPermissionType.Value] = _DeviceTreeViewModel.UnselectedDevices;
                    }
                }
                _SelectedPermissionType = value;
                ChangePermissionType();
                OnPropertyChanged("SelectedPermissionType");
            }
        }

        public IDeviceTreeViewModel<Channel> DeviceTreeViewModel
        {
            get { return _DeviceTreeViewModel; }
            set { _DeviceTreeViewModel = value; }
        }

        public UserGroup SelectedUserGroup
        {
            get { return _SelectedUserGroup; }
            set
            {
                // Every group change reloads checkboxes and per-type lists from User, so tree
                // edits not yet saved onto User are replaced.
                _SelectedUserGroup = value;
                RefreshPermissions();
                OnPropertyChanged("SelectedUserGroup");
                OnPropertyChanged("IsEnabledSystemPermissions");
            }
        }

        public ICommand SelectedPermissionCommand
        {
            // Each read creates a new DelegateCommand instance; the same holds for the commands
            // below.
            get { return new DelegateCommand(SelectPermission); }
        }

        public ICommand SaveCommand
        {
            get { return new DelegateCommand(Save); }
        }

        public ICommand UserGroupCommand
        {
            get { return new DelegateCommand(OpenUserGroupWindow); }
        }

        public ICommand SelectAllCommand
        {
            get { return new DelegateCommand(SelectAll); }
        }

        public UserDetailViewModel(IViewManager viewManager, IUserService userService, IUserGroupService userGroupService, IDeviceTreeViewModel<Channel> deviceTreeViewModel)
        : base(viewManager)
        {
            _UserService = userService;
            _UserGroupService = userGroupService;
            // The group list is read once here; groups made later reach it only through
            // UserGroupCreated or the none-group path in the User setter.
            UserGroups = new ObservableCollection<UserGroup>(userGroupService.GetAll());


            SystemPermissions = new ObservableCollection<CheckItem<SystemPermission>>();
            foreach (SystemPermission permission in Enum.GetValues(typeof(SystemPermission)))
            {
                // All is left out, so each checkbox stands for one flag.
                if (permission != SystemPermission.All)
                {
                    SystemPermissions.Add(new CheckItem<SystemPermission>(permission, true, true));
                }
            }

            _ChannelPermissions = new Dictionary<ChannelPermissionType, List<Channel>>();
            _DevicePermissions = new Dictionary<ChannelPermissionType, List<Device>>();
            DevicePermissions = new ObservableCollection<ChannelPermissionType>();
            foreach (ChannelPermissionType permissionType in Enum.GetValues(typeof(ChannelPermissionType)))
            {
                DevicePermissions.Add(permissionType);
                _ChannelPermissions[permissionType] = new List<Channel>();
                _DevicePermissions[permissionType] = new List<Device>();
            }

            DeviceTreeViewModel = deviceTreeViewModel;
            // Adding the tree to Children ties it to this modal's lifetime in the base class.
            Children.Add(deviceTreeViewModel);
        }

        public void SaveUser(User user)
        {
            // Only for an existing user: if the new password differs from the stored one, the old
            // password must match the stored one. Example: stored "abc" and new "abc" passes
            // without an old password; stored "abc", new "xyz" and old "abc" passes; old "q" warns
            // and stops.
            if (IsExistingUser && NewPassword != user.Password && !user.Password.Equals(OldPassword))
            {
                _viewManager.ShowWarningMessageModal(StringResources.Wrong_Password, StringResources.Wrong_Password_Detail, null);
                return;
            }

            // A null new password skips the confirmation check; otherwise both fields must be
            // equal.
            if (NewPassword != null && !NewPassword.Equals(NewPasswordConfirmation))
            {
                _viewManager.ShowWarningMessageModal(StringResources.Password_Does_Not_Match, StringResources.Password_Does_Not_Match_Details, null);
                return;
            }


            // The tree holds the live edits for the type on screen, so they are flushed into the
            // dictionaries before the restrictions are built from them.
            if (SelectedPermissionType.HasValue)
            {
                _ChannelPermissions[SelectedPermissionType.Value] = _DeviceTreeViewModel.UnselectedChannels;
                _DevicePermissions[SelectedPermissionType.Value] = _DeviceTreeViewModel.UnselectedDevices;
            }

            user.Password = NewPassword;
            user.UserGroup = SelectedUserGroup;

            try
            {
                User userWithSavedUsername = _UserService.GetUserByUsername(user.UserName);
                // The duplicate-name warning applies only to a new user, since an existing user's
                // lookup finds its own record.
                if (!IsExistingUser && userWithSavedUsername != null)
                {
                    _viewManager.ShowWarningMessageModal(StringResources.Duplicate_Username, StringResources.Has_To_Choose_Other_Username, null);
                    return;
                }

                // A checked box sets its flag bit and an unchecked one clears it, leaving the
                // other bits alone. Boxes the group does not grant are unchecked by
                // RefreshPermissions, so their bits get cleared here.
                foreach (CheckItem<SystemPermission> systemPermission in this.SystemPermissions)
                {
                    if (systemPermission.IsChecked)
                    {
                        user.SystemPermissions |= systemPermission.Content;
                    } else
                    {
                        user.SystemPermissions &= ~systemPermission.Content;
                    }
                }


                List<UserChannelPermission> channelPermissions = new List<UserChannelPermission>();
                List<UserChannelPermissionTemplate> devicePermissions = new List<UserChannelPermissionTemplate>();

                foreach (var type in Enum.GetValues(typeof(ChannelPermissionType)))
                {
                    ChannelPermissionType permissionType = (ChannelPermissionType)type;
                    foreach (Channel channel in _ChannelPermissions[permissionType])
                    {
                        // An existing restriction with the same channel and type is reused, so
                        // records already on the user keep their instances; a new one is created
                        // only for pairs not yet present.
                        UserChannelPermission channelPermission = user.ChannelRestrictions
                            .FirstOrDefault(c => c.Channel.Equals(channel) && c.Type.Equals(permissionType));
                        if (channelPermission == null)
                        {
                            channelPermission = new UserChannelPermission(user, permissionType, channel);
                        }
                        channelPermissions.Add(channelPermission);
                    }

                    foreach (Device device in _DevicePermissions[permissionType])
                    {
                        // Devices that have channels are skipped, because those channels carry the
                        // restriction; only channel-less devices need a template entry.
                        if (device.Channels.Count == 0)
                        {
                            UserChannelPermissionTemplate devicePermission = user.ChannelRestrictionsTemplate
                                .FirstOrDefault(c => c.Device.Equals(device) && c.Type.Equals(permissionType));
                            if (devicePermission == null)
                            {
                                devicePermission = new UserChannelPermissionTemplate(user, permissionType, device);
                            }
                            devicePermissions.Add(devicePermission);
                        }
                    }
                }

                // Both collections are replaced as a whole, so any restriction not in the
                // dictionaries is dropped from the user.
                user.ChannelRestrictions = channelPermissions;
                user.ChannelRestrictionsTemplate = devicePermissions;

                _UserService.CreateOrUpdate(user);
                // The signed-in user follows its saved name and password (the lock asks by name).
                if (UserState.LoggedUser?.Id == user.Id)
                    UserState.LoggedUser = user;
                // The modal closes only after a save that threw no error; a ValidationException
                // keeps it open and lists the failing property names.
                _viewManager.CloseModal(this, true, false);
            }
            catch (ValidationException exception)
            {
                _viewManager.ShowErrorModal(StringResources.Error_Saving_User, StringResources.Wrong_User_Detail, exception.ValidationErrors.Select(o => o.PropertyName).ToList(), true);
            }
        }

        private void UserGroupCreated(UserGroup userGroup)
        {
            // A null group means none came back from the group window, and it is ignored.
            // Otherwise the group is listed and selected, which also refreshes the permissions.
            if (userGroup != null)
            {
                UserGroups.Add(userGroup);
                SelectedUserGroup = userGroup;
            }
        }

        private void RefreshPermissions()
        {
            foreach (CheckItem<SystemPermission> systemPermission in SystemPermissions)
            {
                // A box is checked when the group grants the flag and either the user has it or
                // the user is an admin; it is enabled only when the group grants it and the user
                // is not an admin. An admin therefore sees every granted box checked and locked.
                systemPermission.IsChecked = SelectedUserGroup.SystemPermissions.HasFlag(systemPermission.Content)
                    && (_User.HasSystemPermission(systemPermission.Content) || !_User.IsNotAdmin);
                systemPermission.IsEnabled = SelectedUserGroup.SystemPermissions.HasFlag(systemPermission.Content) && _User.IsNotAdmin;
            }
            foreach (ChannelPermissionType permissionType in Enum.GetValues(typeof(ChannelPermissionType)))
            {
                // The lists are cleared in place rather than replaced, and then filled again from
                // the user's saved restrictions, grouped by type.
                _ChannelPermissions[permissionType].Clear();
                _DevicePermissions[permissionType].Clear();
            }

            foreach (UserChannelPermission channelRestriction in User.ChannelRestrictions)
            {
                _ChannelPermissions[channelRestriction.Type].Add(channelRestriction.Channel);
            }

            foreach (UserChannelPermissionTemplate devicePermission in User.ChannelRestrictionsTemplate)
            {
                _DevicePermissions[devicePermission.Type].Add(devicePermission.Device);
            }

            ChangePermissionType();
        }

        private void ChangePermissionType()
        {
            // With no type selected the tree is left unchanged.
            if (SelectedPermissionType.HasValue)
            {
                if (SelectedPermissionType.HasValue)
                {
                    List<Channel> disabledChannels = new List<Channel>();
                    // The group's own restrictions for the selected type become the tree's
                    // disabled channels and devices.
                    foreach (UserGroupChannelPermission restriction in SelectedUserGroup.ChannelRestrictions)
                    {
                        if (restriction.Type.Equals(SelectedPermissionType))
                        {
                            disabledChannels.Add(restriction.Channel);
                        }
                    }

                    List<Device> disabledDevices = new List<Device>();
                    foreach (UserGroupChannelPermissionTemplate restriction in SelectedUserGroup.ChannelRestrictionsTemplate)
                    {
                        if (restriction.Type.Equals(SelectedPermissionType))
                        {
                            disabledDevices.Add(restriction.Device);
                        }
                    }
                    DeviceTreeViewModel.ChangeDisabledDevices(disabledDevices);
                    DeviceTreeViewModel.ChangeDisabledChannels(disabledChannels);
                    // The tree is given the dictionary's own lists for this type; the
                    // SelectedPermissionType setter and SaveUser later read the tree's lists back.
                    DeviceTreeViewModel.UnselectedDevices = _DevicePermissions[SelectedPermissionType.Value];
                    DeviceTreeViewModel.UnselectedChannels = _ChannelPermissions[SelectedPermissionType.Value];
                }
            }

        }

        public void SavedUserPassword(string password, bool autoLogin = false)
        {
            // When no user with that name exists, the call falls through to creating the first
            // admin; otherwise only the password is overwritten and saved.
            User user = _UserService.GetUserByUsername("admin"); //User default

            if (user == null)
            {
                SaveNewAdminFirstUser(password, autoLogin);
                return;
            }

            user.Password = password;
            _UserService.CreateOrUpdate(user);
        }

        public void SaveNewAdminFirstUser(string password, bool autoLogin = false) //User default in first use
        {
            _UserService.AddUserAdmin(password, autoLogin);
        }

        public bool IsFirstUser()
        {
            User user = _UserService.GetUserByUsername("admin"); //User default
            // True exactly when no user with the admin username has been saved.
            return user == null;
        }

        void SelectPermission(object parameter)
        {
            // A parameter that is not a ChannelPermissionType becomes null, which clears the
            // selection after the setter has stored the old type's lists.
            SelectedPermissionType = parameter as ChannelPermissionType?;
        }

        void Save(object parameter)
        {
            SaveUser(User);
        }

        void OpenUserGroupWindow(object parameter)
        {
            _viewManager.ShowUserGroupWindow(new UserGroup(), UserGroupCreated);
        }

        void SelectAll(object parameter)
        {
            // Only a boxed true selects all; null or false clears. Disabled boxes keep their state
            // either way.
            bool selectAllMode = (bool?)parameter == true;
            foreach (CheckItem<SystemPermission> systemPermission in SystemPermissions)
            {
                if (systemPermission.IsEnabled)
                {
                    systemPermission.IsChecked = selectAllMode;
                }
            }
        }
    }
}
