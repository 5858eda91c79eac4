/*
 * Drives a modal dialog that creates a new device user or edits an existing one. Load copies
 * AccountSettings.DeviceGroups into Groups, picks the starting group and builds a tree of that
 * group's permissions, ticking the ones the user already holds. Choosing another group rebuilds
 * the tree through the SelectedUserGroup setter. Save checks the password fields, flattens the
 * ticked nodes into UserInfo.PermissionList and closes the modal with a true result only when at
 * least one permission is ticked. UserInfo and AccountSettings must be assigned before Load,
 * because the getters and Load read them without null checks.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Wrappers;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    public class DeviceSettingsUserViewModel : ModalViewModelBase, IDeviceSettingsUserViewModel
    {
        private UserInfo _userInfo;
        private AccountSettings accountSettings;
        #region Properties

        private string LastPasswordField;
        private string PasswordField;
        private string PasswordConfirmationField;
        private ObservableCollection<GroupInfo> GroupsField;

        private CheckItemTree<PermissionType> PermissionsField;


        public UserInfo UserInfo
        {
            get { return _userInfo; }
            // Replacing the user changes every value computed from it, so change notifications are
            // raised for each of those properties and bindings re-read them.
            set
            {
                _userInfo = value;
                OnPropertyChanged("SelectedUserGroup");
                OnPropertyChanged("IsExistingUser");
                OnPropertyChanged("TitleKey");
                OnPropertyChanged("IsNotAdmin");
                OnPropertyChanged("CanEditUserInfo");
            }
        }

        public AccountSettings AccountSettings
        {
            get { return accountSettings; }
            set { accountSettings = value; OnPropertyChanged("AccountSettings"); }
        }

        public bool IsNotAdmin
        {
            get { return UserInfo.Username != "Admin"; }
        }

        public bool IsExistingUser
        {
            // A user counts as existing when its Id is nonzero, or when its Id is 0 and its
            // Username is "Admin". For example, Id 0 with "Admin" gives true, and Id 0 with "bob"
            // gives false.
            get { return UserInfo != null && (UserInfo.Id != 0 || (UserInfo.Id == 0 && !IsNotAdmin)); }
        }

        public string TitleKey
        {
            // Uses the same test as IsExistingUser to choose the title resource key.
            get { return UserInfo != null && (UserInfo.Id != 0 || !IsNotAdmin) ? "EDIT_USER" : "CREATE_USER"; }
        }

        public bool CanEditUserInfo
        {
            // False both for the Admin account and for the user whose name equals
            // AccountSettings.CurrentDeviceUser.
            get { return IsNotAdmin && AccountSettings.CurrentDeviceUser != UserInfo.Username; }
        }

        public string LastPassword
        {
            get { return LastPasswordField; }
            set
            {
                LastPasswordField = value;
                OnPropertyChanged("LastPassword");
            }
        }

        public string Password
        {
            get { return PasswordField; }
            set
            {
                PasswordField = value;
                OnPropertyChanged("Password");
            }
        }

        public string PasswordConfirmation
        {
            get { return PasswordConfirmationField; }
            set
            {
                PasswordConfirmationField = value;
                OnPropertyChanged("PasswordConfirmation");
            }
        }



        public GroupInfo SelectedUserGroup
        {
            // Reads and writes UserInfo.GroupInfo directly. The setter rebuilds the permission
            // tree so that it always shows the chosen group's permissions.
            get { return UserInfo.GroupInfo; }
            set
            {
                UserInfo.GroupInfo = value;
                OnPropertyChanged("SelectedUserGroup");
                RefreshPermissions();
            }
        }

        public ObservableCollection<GroupInfo> Groups
        {
            get { return GroupsField; }
            set
            {
                GroupsField = value;
                OnPropertyChanged("Groups");
            }
        }

        public CheckItemTree<PermissionType> Permissions
        {
            get { return PermissionsField; }
            set
            {
                PermissionsField = value;
                OnPropertyChanged("Permissions");
            }
        }

        #endregion

        public ICommand SaveCommand
        {
            // A new DelegateCommand is built on every read of this property.
            get { return new DelegateCommand(Save); }
        }

        public DeviceSettingsUserViewModel(IViewManager viewManager)
            : base(viewManager)
        {
            _viewManager.SetBusy();
            Groups = new ObservableCollection<ValvoTec.Model.DeviceSettings.GroupInfo>();
            Permissions = new CheckItemTree<PermissionType>();
        }

        public override void Load()
        {
            base.Load();
            // Groups is appended to, not replaced.
            AccountSettings.DeviceGroups.ForEach(a => Groups.Add(a));

            // For a new user, the name and description are blanked and the first group is taken.
            // This needs at least one entry in DeviceGroups.
            if (!IsExistingUser)
            {
                UserInfo.Username = "";
                UserInfo.Description = "";
                SelectedUserGroup = Groups[0];
            }
            else
                SelectedUserGroup = Groups.FirstOrDefault(group => group.GroupName == UserInfo.GroupInfo.GroupName);

            RefreshPermissions();
        }

        /// <summary>
        /// Walks the tree depth first and adds each checked node before its descendants. An
        /// unchecked node's whole subtree is skipped, even if children are checked. For example,
        /// Setup checked with a checked child "Setup X" yields [Setup, Setup X], while an unchecked
        /// Setup yields neither.
        /// </summary>
        private List<PermissionType> RefreshPermissionsList(ObservableCollection<CheckItemTree<PermissionType>> items)
        {
            List<PermissionType> permissions = new List<PermissionType>();

            foreach (CheckItemTree<PermissionType> item in items)
            {
                if (item.IsChecked == false) continue;

                permissions.Add(item.Content);

                foreach (PermissionType type in RefreshPermissionsList(item.Children))
                {
                    permissions.Add(type);
                }
            }

            return permissions;
        }


        private void RefreshPermissions()
        {
            ObservableCollection<CheckItemTree<PermissionType>> listPermissions = new ObservableCollection<CheckItemTree<PermissionType>>();
            // The group is looked up by name in AccountSettings.DeviceGroups, not in Groups.
            GroupInfo group = AccountSettings.DeviceGroups.FirstOrDefault(i => i.GroupName == SelectedUserGroup.GroupName);

            if (group != null)
            {
                // One node is created for each permission of the group. Only the user permissions
                // whose Name matches one of these nodes get ticked, so user permissions outside
                // the group are dropped from the tree.
                group.PermissionList.ForEach(permission => listPermissions.Add(new CheckItemTree<PermissionType>(permission)));

                if (UserInfo.PermissionList != null)
                    UserInfo.PermissionList.ForEach(userPermission => {
                        CheckItemTree<PermissionType> findPermission = listPermissions.FirstOrDefault(permission => permission.Content.Name == userPermission.Name);
                        if (findPermission != null)
                            findPermission.IsChecked = true;
                    });
            }

            CheckItemTree<PermissionType> deviceSettingsPermission = null;
            ObservableCollection<CheckItemTree<PermissionType>> deviceSettingsChildren = new ObservableCollection<ValvoTec.Core.Wrappers.CheckItemTree<ValvoTec.Model.DeviceSettings.PermissionType>>();
            CheckItemTree<PermissionType> setupPermission = null;
            ObservableCollection<CheckItemTree<PermissionType>> setupChildren = new ObservableCollection<ValvoTec.Core.Wrappers.CheckItemTree<ValvoTec.Model.DeviceSettings.PermissionType>>();

            // Nests nodes by name, comparing in lower case. A name containing "device settings"
            // goes under the node named exactly "device settings", and a name containing "setup"
            // goes under "setup". Since the "device settings" test comes first, a name containing
            // both ends up under device settings. Trim is used only for the exact-name match.
            foreach (var item in listPermissions.ToList())
            {
                if (item.Content.Name.ToLower().Contains("device settings"))
                {
                    if (item.Content.Name.ToLower().Trim() == "device settings")
                        deviceSettingsPermission = item;
                    else
                        deviceSettingsChildren.Add(item);
                }
                else if (item.Content.Name.ToLower().Contains("setup"))
                {
                    if (item.Content.Name.ToLower().Trim() == "setup")
                        setupPermission = item;
                    else
                        setupChildren.Add(item);
                }
            }

            // The children are moved from the top level only when the parent node exists.
            // Otherwise they stay at the top level.
            if (deviceSettingsPermission != null)
            {
                deviceSettingsPermission.Children = deviceSettingsChildren;

                foreach (CheckItemTree<PermissionType> child in deviceSettingsChildren)
                {
                    listPermissions.Remove(child);
                }
            }

            if (setupPermission != null)
            {
                setupPermission.Children = setupChildren;

                foreach (CheckItemTree<PermissionType> child in setupChildren)
                {
                    listPermissions.Remove(child);
                }
            }
            // Only the root's Children is replaced. The Permissions object itself stays the same
            // instance.
            Permissions.Children = listPermissions;
        }

        private void Save(object obj)
        {
            // A password is required for a new user, and for an existing user once LastPassword
            // has been entered.
            if (!IsExistingUser || LastPassword != null)
            {

                if (Password == null || PasswordConfirmation == null)
                {
                    _viewManager.ShowWarningMessageModal("USER_ERROR_PASSWORD", "WARNING", null);
                    return;
                }
            }

            // This comparison runs even when no password is required. Two nulls pass.
            if (Password != PasswordConfirmation)
            {
                _viewManager.ShowWarningMessageModal("USER_ERROR_PASSWORD_DIFF", "ERROR", null);
                return;
            }

            // At this point both fields are either null or equal. The stored password is
            // overwritten only when a new one was typed.
            if (Password != null || PasswordConfirmation != null)
            {
                UserInfo.Password = Password;
            }

            if (IsExistingUser)
            {
                // For an existing user, LastPassword is copied even when it is null.
                UserInfo.LastPassword = LastPassword;
            }

            // The list is assigned before the empty check, so UserInfo keeps it even when the save
            // is rejected.
            UserInfo.PermissionList = RefreshPermissionsList(Permissions.Children);

            if (UserInfo.PermissionList.Count == 0)
            {
                _viewManager.ShowWarningMessageModal("USER_ERROR_NO_PERMISSION", "ERROR", null);
                return;
            }

            // Nothing is persisted here. The modal is closed with a true result.
            _viewManager.CloseModal(this, true);
        }
    }
}
