/*
 * Contract for the user editor modal. It holds the user, the available groups, system permissions
 * wrapped as check items, and per-channel permission types picked through a device tree. Saving
 * the password and creating the first admin are separate methods that take the password directly.
 */
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Permissions;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvoTec.Core.ViewModel.Visualization;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Contract for UserDetailViewModel
    /// </summary>
    public interface IUserDetailViewModel : IModalViewModel,
        IViewModelBase
    {
        //Properties
        string TitleKey { get; }        
        User User { get; set; }
        bool IsExistingUser { get; }
        ObservableCollection<UserGroup> UserGroups { get; }
        ObservableCollection<Wrappers.CheckItem<SystemPermission>> SystemPermissions { get; }
        ObservableCollection<ChannelPermissionType> DevicePermissions { get; }

        /// <summary>
        /// Null means no permission type is chosen.
        /// </summary>
        ChannelPermissionType? SelectedPermissionType { get; set; }
        IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }

        //Commands
        ICommand SelectedPermissionCommand { get; }
        ICommand SaveCommand { get; }
        ICommand UserGroupCommand { get; }
        ICommand SelectAllCommand { get; }
        /// <summary>
        /// When autoLogin is omitted it is false.
        /// </summary>
        void SavedUserPassword(string password, bool autoLogin = false);
        bool IsFirstUser();
        /// <summary>
        /// Same optional autoLogin default as SavedUserPassword.
        /// </summary>
        void SaveNewAdminFirstUser(string password, bool autoLogin = false);
    }
}
