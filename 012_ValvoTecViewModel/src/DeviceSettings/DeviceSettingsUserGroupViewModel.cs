/*
 * Edits, in place, the group object it is given, and closes with a true result only after its
 * checks pass. The caller must set GroupInfo and AccountSettings before Load. Load turns the
 * device's full permission list into a flat checkable tree, and Save reads the checked items back
 * into GroupInfo.PermissionList. For a group named admin the permission items are disabled.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// Creates or edits a device's user group: its name, description and the permissions of the
    /// device it grants; the account settings modal sends it to the device.
    /// </summary>
    public class DeviceSettingsUserGroupViewModel : ModalViewModelBase, IDeviceSettingsUserGroupViewModel
    {
        private GroupInfo _groupInfo;

        public DeviceSettingsUserGroupViewModel(IViewManager viewManager) : base(viewManager)
        {
        }

        public GroupInfo GroupInfo
        {
            get { return _groupInfo; }
            set
            {
                _groupInfo = value;
                // An empty property name tells bindings that everything changed, since the title,
                // the admin state and the existing-group state all derive from the group.
                OnPropertyChanged(string.Empty);
            }
        }

        public AccountSettings AccountSettings { get; set; }

        /// <summary>
        /// Both id and name must match. A group whose name was edited therefore counts as new: the
        /// title switches to CREATE_GROUP, and Save checks the new name against existing groups.
        /// </summary>
        public bool IsExistingGroup => GroupInfo != null && AccountSettings?.DeviceGroups?.Any(g => g.Id == GroupInfo.Id && g.GroupName == GroupInfo.GroupName) == true;

        public override string TitleKey => IsExistingGroup ? "EDIT_GROUP" : "CREATE_GROUP";

        /// <summary>
        /// ToLower makes the test case-insensitive, so Admin and ADMIN match too. A null group or
        /// null name counts as not admin.
        /// </summary>
        public bool IsNotAdmin => GroupInfo?.GroupName?.ToLower() != "admin";

        public bool CanEditGroupInfo => IsNotAdmin;

        public CheckItemTree<PermissionType> Permissions { get; set; } = new CheckItemTree<PermissionType>(null);

        public ICommand SaveCommand => new DelegateCommand(Save);

        /// <summary>
        /// The tree holds every permission the device has, those of the group checked.
        /// </summary>
        public override void Load()
        {
            var children = new ObservableCollection<CheckItemTree<PermissionType>>();
            foreach (var permission in AccountSettings?.PermissionList ?? new List<PermissionType>())
            {
                var item = new CheckItemTree<PermissionType>(permission);
                // Permissions are matched by Name, not by reference. GroupInfo must not be null
                // here.
                item.IsChecked = GroupInfo.PermissionList?.Any(p => p.Name == permission.Name) == true;
                item.IsEnabled = CanEditGroupInfo;
                children.Add(item);
            }
            Permissions.Children = children;
            OnPropertyChanged(string.Empty);
        }

        private void Save(object obj)
        {
            if (string.IsNullOrWhiteSpace(GroupInfo.GroupName))
            {
                _viewManager.ShowWarningMessageModal("ERROR", "ERROR_INVALID_FIELD");
                return;
            }
            // The duplicate check uses exact, case-sensitive names and applies only to groups that
            // count as new.
            if (!IsExistingGroup && AccountSettings?.DeviceGroups?.Any(g => g.GroupName == GroupInfo.GroupName) == true)
            {
                _viewManager.ShowWarningMessageModal("ERROR", "ALREADY_EXISTS_DEVICE");
                return;
            }
            // The checked permissions are written into the group before the empty check, so a
            // rejected save still leaves the group's list changed.
            GroupInfo.PermissionList = Permissions.Children.Where(c => c.IsChecked == true).Select(c => c.Content).ToList();
            if (GroupInfo.PermissionList.Count == 0)
            {
                _viewManager.ShowWarningMessageModal("USER_ERROR_NO_PERMISSION", "ERROR", null);
                return;
            }
            _viewManager.CloseModal(this, true);
        }
    }
}
