/*
 * Declares a modal that edits a device user account. It holds the user info and account settings,
 * the previous password, the new password and its confirmation, a group picked from an observable
 * list, a permission check tree and a save command. Get-only flags report existence, editability
 * and non-admin status.
 */
using System.Windows.Input;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.Devices;
using System.Collections.ObjectModel;

namespace ValvoTec.Core.ViewModel
{
    public interface IDeviceSettingsUserViewModel : IModalViewModel
    {
        AccountSettings AccountSettings { get; set; }

        bool IsNotAdmin { get; }

        UserInfo UserInfo { get; set; }

        bool IsExistingUser { get; }

        string TitleKey { get; }

        string LastPassword { get; set; }

        string Password { get; set; }

        bool CanEditUserInfo { get; }

        string PasswordConfirmation { get; set; }

        GroupInfo SelectedUserGroup { get; set; }

        ObservableCollection<GroupInfo> Groups { get; set; }

        CheckItemTree<PermissionType> Permissions { get; set; }

        ICommand SaveCommand { get; }
    }
}
