/*
 * Keeps one cached SystemSettings object, loaded from the context and shared by every caller, and
 * writes changes to it under the context's DbLock. The installation id is derived from that cached
 * row, and the cloud login is stored in it.
 */
using NLog;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    public class SystemSettingsService : ISystemSettingsService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly DatabaseContext _context;
        private SystemSettings _settings;

        public SystemSettingsService(DatabaseContext context)
        {
            _context = context;
        }

        public SystemSettings GetCurrentSettings()
        {
            lock (_context.DbLock)
            {
                // Loaded once; later calls return the same instance.
                return _settings ?? (_settings = _context.CurrentSystemSettings);
            }
        }

        public void ReloadSystemSettings()
        {
            lock (_context.DbLock)
            {
                if (_settings == null)
                {
                    _settings = _context.CurrentSystemSettings;
                }
                else
                {
                    // Refreshing the cached instance in place keeps references already handed out
                    // in step with the database.
                    _context.Reload(_settings);
                }
            }
        }

        /// <summary>
        /// The settings row keeps no column for it: the id is made from the salt the row gets once,
        /// when it is created, so it stays the same for the life of the database.
        /// </summary>
        public string GetInstallationId()
        {
            using (var sha = SHA256.Create())
            {
                // SHA-256 yields 32 bytes. The first 16 are exactly what the Guid constructor
                // needs, and ToString writes the hyphenated form.
                return new Guid(sha.ComputeHash(GetCurrentSettings().Salt).Take(16).ToArray()).ToString();
            }
        }

        public Task RememberCloudLogin(string userName, string password)
        {
            return Task.Run(() =>
            {
                lock (_context.DbLock)
                {
                    try
                    {
                        var settings = GetCurrentSettings();
                        // Empty strings are stored as null. This runs on a pool thread, and
                        // GetCurrentSettings takes DbLock again on the same thread, which lock
                        // allows. A failed save is only logged.
                        settings.CloudUsername = string.IsNullOrEmpty(userName) ? null : userName;
                        settings.SavedCloudPassword = string.IsNullOrEmpty(password) ? null : password;
                        _context.SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, "Error saving the cloud login");
                    }
                }
            });
        }
    }
}
