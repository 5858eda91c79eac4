/*
 * Describes a user group by id, name, description and permissions, and Clone produces a copy whose
 * permission list is separate from the original's.
 */
using System;
using System.Collections.Generic;

namespace ValvoTec.Model.DeviceSettings
{
    public class GroupInfo : ICloneable
    {
        public int Id { get; set; }
        public string GroupName { get; set; }
        public string Description { get; set; }
        public List<PermissionType> PermissionList { get; set; }

        public object Clone()
        {
            GroupInfo gInfo = new GroupInfo()
            {
                Id = this.Id,
                GroupName = this.GroupName,
                Description = this.Description
            };
            // A fresh list is built, so adding or removing permissions on the clone leaves the
            // original's list alone; a null source list gives the clone an empty list.
            gInfo.PermissionList = new List<PermissionType>();
            this.PermissionList?.ForEach(p => gInfo.PermissionList.Add(p));
            return gInfo;
        }
    }
}
