/*
 * Declares management of device groups: create or update, delete by id, listing, name lookups, and
 * DeviceGroupChanged notifications.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Persistence;
using ValvoTec.Model;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.Service
{
    public interface IDeviceGroupService
    {
        /// <summary>
        /// Returns nothing, so a failure cannot be reported here as a result value.
        /// </summary>
        void CreateOrUpdate(DeviceGroup deviceGroup);
        void Delete(Int64 id);
        List<DeviceGroup> GetAll();
        /// <summary>
        /// Lets callers test for a name clash before calling CreateOrUpdate.
        /// </summary>
        bool NameExists(string deviceGroupName);
        event EventHandler DeviceGroupChanged;
        /// <summary>
        /// Search returns a list, while GetDeviceGroupByName returns a single group.
        /// </summary>
        List<DeviceGroup> SearchDeviceGroupByName(string name);
        DeviceGroup GetDeviceGroupByName(string groupName);
        /// <summary>
        /// IDbContext also exposes a DefaultGroup property with the same role.
        /// </summary>
        DeviceGroup GetDefaultDeviceGroup();
    }
}
