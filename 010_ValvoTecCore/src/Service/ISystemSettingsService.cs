using System.Threading.Tasks;
using ValvoTec.Model;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// The application's settings row, kept in the database.
    /// </summary>
    public interface ISystemSettingsService
    {
        /// <summary>
        /// The settings as last loaded; the row is made with its defaults when there is none.
        /// </summary>
        SystemSettings GetCurrentSettings();

        /// <summary>
        /// Reads the settings again from the database, dropping what was loaded before.
        /// </summary>
        void ReloadSystemSettings();

        /// <summary>
        /// The id of this installation, made once and kept in the settings.
        /// </summary>
        string GetInstallationId();

        /// <summary>
        /// Remembers the cloud account's login; empty values forget it.
        /// </summary>
        Task RememberCloudLogin(string userName, string password);
    }
}
