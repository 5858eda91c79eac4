using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    public class UserGroupService : IUserGroupService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly DatabaseContext _context;

        public UserGroupService(DatabaseContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Read afresh each time and not kept by this context, so a list shows what others saved since
        /// and its groups can be saved by another service; with their restrictions' channels and devices,
        /// as plain objects that load nothing more.
        /// </summary>
        public List<UserGroup> GetAll()
        {
            lock (_context.DbLock)
            {
                return _context.WithoutProxies(() => _context.UserGroup.AsNoTracking().Include(g => g.Users)
                    .Include(g => g.ChannelRestrictions.Select(p => p.Channel)).Include(g => g.ChannelRestrictionsTemplate.Select(p => p.Device)).ToList());
            }
        }

        public UserGroup GetUserGroupByName(string name)
        {
            lock (_context.DbLock)
            {
                return _context.UserGroup.FirstOrDefault(g => g.Name == name);
            }
        }

        /// <summary>
        /// A name another group has is refused by the database; that comes back as a
        /// ValidationException on Name, and the group is left unsaved.
        /// </summary>
        public void CreateOrUpdate(UserGroup userGroup)
        {
            lock (_context.DbLock)
            {
                _context.ForgetOwnCopy(userGroup);
                foreach (var permission in userGroup.ChannelRestrictions)
                {
                    permission.UserGroup = userGroup;
                    permission.Channel = _context.Tracked(permission.Channel);
                }
                foreach (var permission in userGroup.ChannelRestrictionsTemplate)
                {
                    permission.UserGroup = userGroup;
                    permission.Device = _context.Tracked(permission.Device);
                }

                if (userGroup.Id != 0)
                {
                    // Restrictions left out of the new lists are deleted, and so are the rows of those
                    // another context loaded (they are added again below).
                    _context.UserGroupChannelPermission.RemoveRange(_context.UserGroupChannelPermission.Where(p => p.UserGroup.Id == userGroup.Id).ToList()
                        .Where(p => !userGroup.ChannelRestrictions.Contains(p)));
                    _context.UserGroupChannelPermissionTemplate.RemoveRange(_context.UserGroupChannelPermissionTemplate.Where(p => p.UserGroup.Id == userGroup.Id).ToList()
                        .Where(p => !userGroup.ChannelRestrictionsTemplate.Contains(p)));
                }

                _context.AttachWithNewChildren(userGroup, userGroup.ChannelRestrictions, userGroup.ChannelRestrictionsTemplate);

                try
                {
                    _context.SaveChanges();
                }
                catch (DbUpdateException ex)
                {
                    _logger.Error(ex, "Error saving user group {0}", userGroup.Name);
                    _context.RejectChanges();
                    throw new ValidationException(ex.Message, ex) { ValidationErrors = new List<ValidationError> { new ValidationError(nameof(UserGroup.Name), ex.Message) } };
                }
            }
        }

        public void Delete(long id)
        {
            lock (_context.DbLock)
            {
                try
                {
                    var userGroup = _context.UserGroup.Find(id);
                    if (userGroup != null)
                    {
                        _context.UserGroup.Remove(userGroup);
                        _context.SaveChanges();
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error deleting user group {0}", id);
                }
            }
        }
    }
}
