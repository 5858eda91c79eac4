/*
 * Contract for the user group editor modal. It has the same permission members as the user editor:
 * system permissions as check items and a nullable channel permission type used with a device
 * tree. It has no user list and no password methods.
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
    /// Contract for UserGroupViewModel
    /// </summary>
    public interface IUserGroupViewModel : IModalViewModel,
        IViewModelBase
    {
        //Properties
        string TitleKey { get; }
        UserGroup UserGroup { get; set; }
        /// <summary>
        /// Each system permission is wrapped in a check item so it can be toggled on its own.
        /// </summary>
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
        ICommand SelectAllCommand { get; }
    }
}
