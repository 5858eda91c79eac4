/*
 * Declares a modal that edits a device user group. It holds the group info and account settings,
 * get-only flags for title, existence, admin status and editability, a permission check tree and a
 * save command.
 */
using System.Windows.Input;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel
{
    public interface IDeviceSettingsUserGroupViewModel : IModalViewModel
    {
        GroupInfo GroupInfo { get; set; }
        AccountSettings AccountSettings { get; set; }

        string TitleKey { get; }

        bool IsExistingGroup { get; }

        bool IsNotAdmin { get; }

        bool CanEditGroupInfo { get; }

        CheckItemTree<PermissionType> Permissions { get; set; }

        ICommand SaveCommand { get; }
    }
}
