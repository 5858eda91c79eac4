/*
 * Groups a device's current user name with its users, groups and permissions; the constructor sets
 * the name to empty and all three lists to new empty lists, so none of them starts null.
 */
using System.Collections.Generic;

namespace ValvoTec.Model.DeviceSettings
{
    public class AccountSettings : BaseDeviceSettings
    {
        public string CurrentDeviceUser { get; set; }
        public List<UserInfo> DeviceUsers { get; set; }
        public List<GroupInfo> DeviceGroups { get; set; }
        public List<PermissionType> PermissionList { get; set; }
        public AccountSettings()
        {
            CurrentDeviceUser = "";
            DeviceUsers = new List<UserInfo>();
            DeviceGroups = new List<GroupInfo>();
            PermissionList = new List<PermissionType>();
        }
    }
}
