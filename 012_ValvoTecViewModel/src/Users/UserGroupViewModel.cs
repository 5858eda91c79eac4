/*
 * Backs a modal editor for a user group: a list of check items for the system permission flags
 * and, for each channel permission type, lists of channels and devices shown in a shared device
 * tree. Assigning UserGroup fills the check items and the per-type lists from the group's
 * restrictions. Choosing a permission type first writes the tree's current unselected channels and
 * devices back under the previous type, then hands the tree the lists of the new type.
 * SaveUserGroup repeats that write-back, rebuilds the group's flags and restriction lists from
 * this state, and passes the group to the service before closing the modal.
 */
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
using static ValvoTec.ViewModel.Properties.Resources;

namespace ValvoTec.ViewModel.Users
{
    public class UserGroupViewModel : ModalViewModelBase, IUserGroupViewModel
    {
        #region Private fields

        private readonly IUserGroupService _userGroupService;
        private UserGroup _userGroup;
        /// <summary>
        /// Holds, under every ChannelPermissionType value (keys added in the constructor), the
        /// channels that become restrictions of that type on save; the entry for the selected type
        /// is only current after the tree's lists have been written back.
        /// </summary>
        private Dictionary<ChannelPermissionType, List<Channel>> _selectableChannelsPerType;
        /// <summary>
        /// Same per-type bookkeeping for devices; on save only devices without channels turn into
        /// template entries.
        /// </summary>
        private Dictionary<ChannelPermissionType, List<Device>> _selectableDevicesPerType;
        /// <summary>
        /// Null means no type is shown in the tree, so both the write-back and the tree refresh are
        /// skipped.
        /// </summary>
        private ChannelPermissionType? _selectedPermissionType;
        private IDeviceTreeViewModel<Channel> _deviceTreeViewModel;
        private ObservableCollection<CheckItem<SystemPermission>> _systemPermissions;
        private ObservableCollection<ChannelPermissionType> _devicePermissions;

        #endregion

        #region Properties

        public IDeviceTreeViewModel<Channel> DeviceTreeViewModel
        {
            get { return _deviceTreeViewModel; }
            set { _deviceTreeViewModel = value; }
        }

        /// <summary>
        /// A group with Id 0 counts as not yet stored and gets the new-group title; any other Id
        /// gets the edit title.
        /// </summary>
        public override string TitleKey => _userGroup != null && _userGroup.Id != 0 ? UserGroup_Title_Edit : UserGroup_Title_New;

        public UserGroup UserGroup
        {
            get { return _userGroup; }
            set
            {
                // The value must not be null, since its flags and restrictions are read right
                // below.
                _userGroup = value;

                // An item is checked when all bits of its flag are set in the group's flags, e.g.
                // flags A|B check items A and B and uncheck C.
                foreach (CheckItem<SystemPermission> s in SystemPermissions)
                {
                    s.IsChecked = value.SystemPermissions.HasFlag(s.Content);
                }

                // Rebuilds the per-type lists from this group's restrictions, so state left from a
                // previously assigned group is dropped.
                UpdateSelectableChannelsPerType();

                OnPropertyChanged(nameof(UserGroup));
            }
        }

        public bool IsExistingUserGroup
        {
            get { return UserGroup != null && UserGroup.Id != 0; }
        }

        public ObservableCollection<CheckItem<SystemPermission>> SystemPermissions
        {
            get { return _systemPermissions; }
            set { _systemPermissions = value; }
        }

        public ObservableCollection<ChannelPermissionType> DevicePermissions
        {
            get { return _devicePermissions; }
            set { _devicePermissions = value; }
        }

        public ChannelPermissionType? SelectedPermissionType
        {
            get { return _selectedPermissionType; }
            set
            {
                // the selected type is about to be changed, clean up before we change
                if (SelectedPermissionType != null)
                {
                    // The write-back has to happen before the field changes; otherwise edits made
                    // in the tree for the old type would be lost once the tree receives the new
                    // type's lists.
                    _selectableChannelsPerType[SelectedPermissionType.Value] =
                        DeviceTreeViewModel.UnselectedChannels;
                    _selectableDevicesPerType[SelectedPermissionType.Value] = DeviceTreeViewModel.UnselectedDevices;
                }


                _selectedPermissionType = value;
                UpdateVisibleChannelsAndDevices();
                OnPropertyChanged(nameof(SelectedPermissionType));
            }
        }

        public ICommand SelectedPermissionCommand
        {
            // Each read builds a fresh command instance.
            get { return new DelegateCommand(SelectedPermission); }
        }

        void SelectedPermission(object parameter)
        {
            // A parameter that is not a boxed ChannelPermissionType, null included, yields null
            // and clears the selection, though the old type's lists are still written back first.
            this.SelectedPermissionType = parameter as ChannelPermissionType?;
        }

        public UserGroupViewModel(IViewManager viewManager, IUserGroupService userGroupService, IDeviceTreeViewModel<Channel> deviceTreeViewModel) : base(viewManager)
        {
            _userGroupService = userGroupService;

            SystemPermissions = new ObservableCollection<CheckItem<SystemPermission>>();
            // All is skipped so it has no check item of its own; every other value gets one.
            foreach (SystemPermission _type in System.Enum.GetValues(typeof(SystemPermission)))
            {
                if (_type == SystemPermission.All)
                {
                    continue;
                }

                SystemPermissions.Add(new CheckItem<SystemPermission>(_type, true, true));
            }

            _selectableChannelsPerType = new Dictionary<ChannelPermissionType, List<Channel>>();
            _selectableDevicesPerType = new Dictionary<ChannelPermissionType, List<Device>>();
           

            DevicePermissions = new ObservableCollection<ChannelPermissionType>();

            // Every enum value gets a key with empty lists here, which the indexers elsewhere rely
            // on, as a missing key would throw KeyNotFoundException.
            foreach (ChannelPermissionType type in System.Enum.GetValues(typeof(ChannelPermissionType)))
            {
                DevicePermissions.Add(type);
                _selectableChannelsPerType[type] = new List<Channel>();
                _selectableDevicesPerType[type] = new List<Device>();
            }

            this.DeviceTreeViewModel = deviceTreeViewModel;
            Children.Add(deviceTreeViewModel);
        }

        #endregion

        #region Public methods

        public void SaveUserGroup(UserGroup userGroup)
        {
            try
            {
                // Example: while editing the group with Id 5, a lookup returning Id 5 passes and
                // one returning Id 7 is rejected; when IsExistingUserGroup is false any match is
                // rejected. IsExistingUserGroup reads the UserGroup property, not this parameter.
                var existingUserGroup = _userGroupService.GetUserGroupByName(userGroup.Name);

                // A user group must not reuse the name of another existing one.
                if (existingUserGroup != null && (!IsExistingUserGroup || existingUserGroup.Id != userGroup.Id))
                {
                    _viewManager.ShowWarningMessageModal(UserGroup_Validation_GroupExists, Validation_Validation,
                        null);
                    // Returns without saving, and the modal stays open.
                    return;
                }
                // store the current selection of the selected type before saving
                if (SelectedPermissionType != null)
                {
                    // Without this write-back, changes to the currently shown type would not reach
                    // the lists read below.
                    _selectableChannelsPerType[SelectedPermissionType.Value] =
                        DeviceTreeViewModel.UnselectedChannels;
                    _selectableDevicesPerType[SelectedPermissionType.Value] = DeviceTreeViewModel.UnselectedDevices;
                }

                // Flags are rebuilt from zero, so unchecking an item clears a bit that was set
                // before.
                userGroup.SystemPermissions = SystemPermission.None;

                foreach (CheckItem<SystemPermission> checkItem in SystemPermissions)
                {
                    if (checkItem.IsChecked)
                    {
                        userGroup.SystemPermissions = userGroup.SystemPermissions | checkItem.Content;
                    }
                }

                var finalPermissions = new List<UserGroupChannelPermission>();
                var finalPermissionTemplate = new List<UserGroupChannelPermissionTemplate>();
                foreach (ChannelPermissionType type in System.Enum.GetValues(typeof(ChannelPermissionType)))
                {
                    foreach (var c in _selectableChannelsPerType[type])
                    {
                        // An existing restriction with the same channel and type is reused and
                        // only missing pairs get new objects; restrictions whose channel is in no
                        // list are left out of the new list.
                        var permission = userGroup.ChannelRestrictions.FirstOrDefault(p => (p.Channel.Equals(c) && p.Type.Equals(type)));
                        if(permission == null)
                        {
                            permission = new UserGroupChannelPermission(userGroup, type, c);
                        }

                        finalPermissions.Add(permission);

                    }

                    foreach (var d in _selectableDevicesPerType[type])
                    {
                        // Devices that have channels are skipped; channel-less devices become
                        // template entries, reusing a matching existing one when present.
                        if (d.Channels.Count == 0)
                        {
                            var permission = userGroup.ChannelRestrictionsTemplate.FirstOrDefault(c => (c.Device.Equals(d) && c.Type.Equals(type)));
                            if (permission == null)
                            {
                                permission = new UserGroupChannelPermissionTemplate(userGroup, type, d);
                            }

                            finalPermissionTemplate.Add(permission);
                        }
                    }
                }

                userGroup.ChannelRestrictions = finalPermissions;
                
                userGroup.ChannelRestrictionsTemplate = finalPermissionTemplate;


                // Storing and closing happen only when nothing above threw.
                _userGroupService.CreateOrUpdate(userGroup);
                _viewManager.CloseModal(this, true, false);
            }
            catch (ValidationException ex)
            {
                // Shows the property name of each validation error and leaves the modal open;
                // other exception types are not caught here.
                _viewManager.ShowErrorModal(Misc_ValidationException_Title, Misc_ValidationException_Message, ex.ValidationErrors.Select(o => o.PropertyName).ToList(), true);
            }
        }
        #endregion

        #region Private methods

        private void UpdateSelectableChannelsPerType()
        {
            // Clean up all device permission references.
            foreach (ChannelPermissionType permissionType in System.Enum.GetValues(typeof(ChannelPermissionType)))
            {
                _selectableChannelsPerType[permissionType].Clear();
                _selectableDevicesPerType[permissionType].Clear();
            }

            // Update the references.
            foreach (UserGroupChannelPermission channelPermission in UserGroup.ChannelRestrictions)
            {
                // Each restriction's channel goes into the list of its own type; duplicates are
                // kept as they are.
                _selectableChannelsPerType[channelPermission.Type].Add(channelPermission.Channel);
            }
            // Update the references.
            foreach (UserGroupChannelPermissionTemplate channelPermission in UserGroup.ChannelRestrictionsTemplate)
            {
                _selectableDevicesPerType[channelPermission.Type].Add(channelPermission.Device);
            }

            // The tree is only refreshed when a type is selected.
            UpdateVisibleChannelsAndDevices();
        }

        private void UpdateVisibleChannelsAndDevices()
        {
            // We have no permission type selected. Nothing to show.
            if (SelectedPermissionType == null)
            {
                return;
            }

            // The tree receives the dictionary's list objects themselves, not copies.
            DeviceTreeViewModel.UnselectedDevices = _selectableDevicesPerType[SelectedPermissionType.Value];
            DeviceTreeViewModel.UnselectedChannels = _selectableChannelsPerType[SelectedPermissionType.Value];

        }

        #endregion

        #region Commands

        public ICommand SaveCommand
        {
            get { return new DelegateCommand(Save); }
        }

        private void Save(object permission)
        {
            // Saves the current UserGroup; the command parameter is ignored.
            SaveUserGroup(UserGroup);
        }

        public ICommand SelectAllCommand
        {
            get { return new DelegateCommand(SelectAll); }
        }

        private void SelectAll(object parameter)
        {
            // The parameter is unboxed as bool?: true checks, null or false unchecks, and any
            // other boxed type throws InvalidCastException.
            var enabled = (bool?)parameter == true;
            foreach (var s in SystemPermissions)
            {
                // Disabled items keep their current state.
                if (s.IsEnabled)
                {
                    s.IsChecked = enabled;
                }
            }
             
        }
        #endregion
    }
}
