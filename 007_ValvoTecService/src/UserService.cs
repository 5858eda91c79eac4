/*
 * Reads and writes users and their channel restrictions through one DatabaseContext. Every method
 * takes the context's DbLock, so calls from several threads use the context one at a time. GetAll
 * returns detached copies, while GetUserByUsername returns an object this context tracks.
 * CreateOrUpdate links the user's group, channels and devices to the context, deletes the stored
 * restrictions the user no longer lists and then saves. Delete and AddUserAdmin also change the
 * current settings row in the same save.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using ValvoTec.Model.Permissions;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    public class UserService : IUserService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly DatabaseContext _context;

        public UserService(DatabaseContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Read afresh each time and not kept by this context, so a list shows what others saved since
        /// and its users can be saved by another service; with their restrictions' channels and devices,
        /// as plain objects that load nothing more.
        /// </summary>
        public List<User> GetAll()
        {
            lock (_context.DbLock)
            {
                return _context.WithoutProxies(() => _context.User.AsNoTracking().Include(u => u.UserGroup)
                    .Include(u => u.ChannelRestrictions.Select(p => p.Channel)).Include(u => u.ChannelRestrictionsTemplate.Select(p => p.Device)).ToList());
            }
        }

        public User GetUserByUsername(string userName)
        {
            lock (_context.DbLock)
            {
                // There is no AsNoTracking here: the user and its group stay tracked, so changes
                // made to them go out with this context's next SaveChanges.
                return _context.User.Include(u => u.UserGroup).FirstOrDefault(u => u.UserName == userName);
            }
        }

        /// <summary>
        /// A name another user has is refused by the database; that comes back as a
        /// ValidationException on UserName, and the user is left unsaved.
        /// </summary>
        public void CreateOrUpdate(User user)
        {
            lock (_context.DbLock)
            {
                _context.ForgetOwnCopy(user);
                // The group, channels and devices are replaced by what Tracked returns before the
                // attach below. Each restriction's back-reference is set to this user object, so
                // its row points at the user being saved.
                user.UserGroup = _context.Tracked(user.UserGroup);
                foreach (var permission in user.ChannelRestrictions)
                {
                    permission.User = user;
                    permission.Channel = _context.Tracked(permission.Channel);
                }
                foreach (var permission in user.ChannelRestrictionsTemplate)
                {
                    permission.User = user;
                    permission.Device = _context.Tracked(permission.Device);
                }

                // Only a user that already exists can have stored rows. ToList runs the Id query
                // in the database, and the Contains test against the new lists then runs in
                // memory.
                if (user.Id != 0)
                {
                    // Restrictions left out of the new lists are deleted, and so are the rows of those
                    // another context loaded (they are added again below).
                    _context.UserChannelPermission.RemoveRange(_context.UserChannelPermission.Where(p => p.UserId == user.Id).ToList()
                        .Where(p => !user.ChannelRestrictions.Contains(p)));
                    _context.UserChannelPermissionTemplate.RemoveRange(_context.UserChannelPermissionTemplate.Where(p => p.UserId == user.Id).ToList()
                        .Where(p => !user.ChannelRestrictionsTemplate.Contains(p)));
                }

                _context.AttachWithNewChildren(user, user.ChannelRestrictions, user.ChannelRestrictionsTemplate);

                try
                {
                    // One call saves the user, its restrictions and the deletions above together.
                    _context.SaveChanges();
                }
                catch (DbUpdateException ex)
                {
                    _logger.Error(ex, "Error saving user {0}", user.UserName);
                    // Only DbUpdateException is turned into a ValidationException; any other error
                    // leaves the method unchanged.
                    _context.RejectChanges();
                    throw new ValidationException(ex.Message, ex) { ValidationErrors = new List<ValidationError> { new ValidationError(nameof(User.UserName), ex.Message) } };
                }
            }
        }

        public void Delete(long id)
        {
            lock (_context.DbLock)
            {
                try
                {
                    var user = _context.User.Find(id);
                    if (user == null)
                        return;

                    // The settings row may keep the user for automatic login.
                    var settings = _context.CurrentSystemSettings;
                    // If the settings keep the user that Find returned, the saved login is
                    // cleared, and that change goes out in the same SaveChanges as the removal.
                    if (settings.SavedUser == user)
                    {
                        settings.SavedUser = null;
                        settings.EncryptedPassword = null;
                    }

                    _context.User.Remove(user);
                    _context.SaveChanges();
                }
                catch (Exception ex)
                {
                    // Errors are only logged, so the caller is not told when the user still
                    // exists.
                    _logger.Error(ex, "Error deleting user {0}", id);
                }
            }
        }

        public void AddUserAdmin(string password, bool autoLogin = false)
        {
            lock (_context.DbLock)
            {
                // The first group flagged as administrator is reused. A new group is created only
                // when none exists, and it is saved together with the user.
                var group = _context.UserGroup.FirstOrDefault(g => g.Administrator != 0);
                if (group == null)
                {
                    group = new UserGroup { Name = "Administrators", Administrator = 1, SystemPermissions = SystemPermission.All };
                    _context.UserGroup.Add(group);
                }

                var user = new User { UserName = "admin", FullName = "Administrator", Password = password, SystemPermissions = SystemPermission.All, UserGroup = group };
                _context.User.Add(user);

                var settings = _context.CurrentSystemSettings;
                // AutoLogin is always overwritten. When it is false, the saved user and password
                // are left as they were.
                settings.AutoLogin = autoLogin;
                if (autoLogin)
                {
                    settings.SavedUser = user;
                    settings.SavedPassword = password;
                }

                // Saves the group, the user and the settings together; errors are not caught here.
                _context.SaveChanges();
            }
        }
    }
}
