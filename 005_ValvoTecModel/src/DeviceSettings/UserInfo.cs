/*
 * Models a user account with credentials, group, description, permissions and revision data, and
 * offers two ways to copy it. Clone and the copy constructor both give the copy its own permission
 * list but fill it with the same PermissionType objects and assign the same GroupInfo. Both also
 * set LastPassword from the source's current Password.
 */
using System;
using System.Collections.Generic;

namespace ValvoTec.Model.DeviceSettings
{
    public class UserInfo : ICloneable
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string LastPassword { get; set; }
        public GroupInfo GroupInfo { get; set; }
        public string Description { get; set; }
        public List<PermissionType> PermissionList { get; set; }

        /// <summary>
        /// Define if the user and password can be reused or not
        /// </summary>
        public bool IsReusable { get; set; }

        /// <summary>
        /// Date and time of the user's last revision
        /// </summary>
        public DateTime LastRevision { get; set; }
        public bool HasAnonymousLogin { get; set; }

        public object Clone()
        {
            var clone = new UserInfo()
            {
                Id = Id,
                Username = Username,
                Password = Password,
                LastPassword = Password,
                GroupInfo = GroupInfo,
                Description = Description,
                PermissionList = new List<PermissionType>(),
                IsReusable = IsReusable,
                LastRevision = LastRevision,
                HasAnonymousLogin = HasAnonymousLogin
            };
            // Each element is added by reference, so enabling a permission on the clone also
            // changes it on the source; only list membership is independent.
            PermissionList.ForEach(p => clone.PermissionList.Add(p));
            return clone;
        }

        public UserInfo()
        {
            Id = 0;
            Username = string.Empty;
            Password = string.Empty;
            LastPassword = string.Empty;
            GroupInfo = new GroupInfo();
            Description = string.Empty;
            PermissionList = new List<PermissionType>();
            IsReusable = true;
            // A new user's revision time is the local clock at construction, and IsReusable starts
            // true.
            LastRevision = DateTime.Now;
            HasAnonymousLogin = false;
        }

        public UserInfo(UserInfo oldUserInfo)
        {
            Id = oldUserInfo.Id;
            Username = oldUserInfo.Username;
            Password = oldUserInfo.Password;
            // The old Password becomes LastPassword, so the copy records the source's current
            // password as its previous one.
            LastPassword = oldUserInfo.Password;
            GroupInfo = oldUserInfo.GroupInfo;
            Description = oldUserInfo.Description;
            PermissionList = new List<PermissionType>();
            PermissionList.AddRange(oldUserInfo.PermissionList);
            IsReusable = oldUserInfo.IsReusable;
            LastRevision = oldUserInfo.LastRevision;
            HasAnonymousLogin = oldUserInfo.HasAnonymousLogin;
        }
    }
}
