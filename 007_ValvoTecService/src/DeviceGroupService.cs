/*
 * Stores device groups and treats the group named DefaultGroup as the permanent fallback home for
 * devices. Each method opens and disposes its own context from the factory, so every group it
 * returns is detached from the database. CreateOrUpdate and Delete raise DeviceGroupChanged only
 * after their context is closed and the change is saved. The name lookups all read the full list
 * through GetAll and filter it in memory.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Service;
using ValvoTec.Model.Devices;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    /// <summary>
    /// Device groups in the database; each call uses a context of its own, as DeviceService does.
    /// </summary>
    public class DeviceGroupService : IDeviceGroupService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly Func<DatabaseContext> _contextFactory;

        /// <summary>
        /// Raised after a successful save or delete. It is not raised when a call throws, or when
        /// Delete finds nothing to remove.
        /// </summary>
        public event EventHandler DeviceGroupChanged;

        public DeviceGroupService(Func<DatabaseContext> contextFactory)
        {
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// A name another group has is refused with a ValidationException on Name, and so is a new
        /// name for the default group, which is known by its name.
        /// </summary>
        public void CreateOrUpdate(DeviceGroup deviceGroup)
        {
            using (var context = _contextFactory())
            {
                // There are two refusals. The first is when another group, with a different Id,
                // already has the name. The second is when an existing group that is the context's
                // default group would be renamed away from DefaultGroup. A new group (Id 0) never
                // trips the second check, and neither does anything when the context has no
                // default group.
                if (context.DeviceGroup.Any(g => g.Name == deviceGroup.Name && g.Id != deviceGroup.Id) || deviceGroup.Id != 0 && deviceGroup.Id == context.DefaultGroup?.Id && deviceGroup.Name != "DefaultGroup")
                {
                    _logger.Error("Device group name {0} already exists", deviceGroup.Name);
                    throw new ValidationException("DuplicateName", null) { ValidationErrors = new List<ValidationError> { new ValidationError(nameof(DeviceGroup.Name), "DuplicateName") } };
                }
                // Id 0 adds a new row; any other id must exist, or Single throws. Only Name is
                // copied onto the stored row.
                var stored = deviceGroup.Id == 0 ? context.DeviceGroup.Add(new DeviceGroup()) : context.DeviceGroup.Single(g => g.Id == deviceGroup.Id);
                stored.Name = deviceGroup.Name;
                context.SaveChanges();
                // The generated id is written back so the caller's object matches the stored row.
                deviceGroup.Id = stored.Id;
            }
            DeviceGroupChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The group's devices go to the default group, which itself stays.
        /// </summary>
        public void Delete(long id)
        {
            using (var context = _contextFactory())
            {
                // The devices are loaded together with the group so they can be reassigned before
                // the row is removed.
                var group = context.DeviceGroup.Include(g => g.Devices).SingleOrDefault(g => g.Id == id);
                var defaultGroup = context.DefaultGroup;
                // Unknown ids and the default group itself are ignored silently, and no event is
                // raised.
                if (group == null || group.Id == defaultGroup?.Id)
                    return;
                // Iterates over a snapshot because reassigning a device changes group.Devices.
                // When the context has no default group, the devices are left with no group.
                foreach (var device in group.Devices.ToList())
                    device.DeviceGroup = defaultGroup;
                context.DeviceGroup.Remove(group);
                context.SaveChanges();
            }
            DeviceGroupChanged?.Invoke(this, EventArgs.Empty);
        }

        public List<DeviceGroup> GetAll()
        {
            using (var context = _contextFactory())
            {
                // Ordered by name, with each group's devices and their channels loaded.
                return context.DeviceGroup.Include(g => g.Devices.Select(d => d.Channels)).OrderBy(g => g.Name).ToList();
            }
        }

        public bool NameExists(string deviceGroupName)
        {
            using (var context = _contextFactory())
            {
                return context.DeviceGroup.Any(g => g.Name == deviceGroupName);
            }
        }

        public List<DeviceGroup> SearchDeviceGroupByName(string name)
        {
            // Case-insensitive substring match, so a null or empty name matches every group.
            return GetAll().Where(g => g.Name.IndexOf(name ?? "", StringComparison.OrdinalIgnoreCase) >= 0).ToList();
        }

        public DeviceGroup GetDeviceGroupByName(string groupName)
        {
            // Exact, case-sensitive match in memory; null when no group has the name.
            return GetAll().FirstOrDefault(g => g.Name == groupName);
        }

        public DeviceGroup GetDefaultDeviceGroup()
        {
            return GetDeviceGroupByName("DefaultGroup");
        }
    }
}
