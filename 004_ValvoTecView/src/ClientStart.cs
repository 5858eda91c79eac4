using Autofac;
using NLog;
using System;
using System.IO;
using System.Linq;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Core.ViewModel;
using ValvoTec.Persistence;

namespace ValvoTec.View
{
    /// <summary>
    /// The steps of the client's start that need no view, in the order the App runs them.
    /// </summary>
    public static class ClientStart
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The database's folder, as the recording service and the importer set it, before any context.
        /// </summary>
        public static void SetDataDirectory()
        {
            string dataDirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Callazo", "ValvoTec");
            Directory.CreateDirectory(dataDirectoryPath);
            AppDomain.CurrentDomain.SetData("DataDirectory", dataDirectoryPath);
        }

        /// <summary>
        /// Opens the database; when it cannot be read, or has grown past the warning size, the user is asked
        /// to repair it. False when it could not be read. progress gets the percentage of the steps done.
        /// </summary>
        public static bool CheckDatabase(IComponentContext context, IViewManager viewManager, Action<int> progress = null)
        {
            var size = FileUtils.GetDatabaseSizeInMB();
            progress?.Invoke(10);
            try
            {
                using (var database = context.Resolve<DatabaseContext>())
                {
                    database.Database.Initialize(false);
                    progress?.Invoke(80);
                    database.User.Any();
                }
                progress?.Invoke(100);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "The database could not be read");
                viewManager.PromptAndRepairDatabase("DatabaseCorruptedMessage", size);
                return false;
            }
            if (size > VersionUtils.WarningDatabaseSizeMB)
            {
                viewManager.PromptAndRepairDatabase("DatabaseSizeMessage", size);
            }
            return true;
        }

        /// <summary>
        /// On the first run there is no administrator: its password is asked and the administrator made,
        /// signed in automatically from then on. True when the administrator exists.
        /// </summary>
        public static bool CreateFirstAdministrator(IComponentContext context, IViewManager viewManager)
        {
            // The user service, as the user detail's IsFirstUser and SaveNewAdminFirstUser do: that view
            // model's device tree would start the adapters, whose settings would be read before the
            // administrator's auto-login is written.
            var users = context.Resolve<IUserService>();
            if (users.GetUserByUsername("admin") != null)
            {
                return true;
            }
            var created = false;
            viewManager.ShowTextfieldModal("FirstAccessTitle", "AdminPasswordLabel", "FirstAccessMessage", (ok, password) =>
            {
                if (ok && users.GetUserByUsername("admin") == null)
                {
                    users.AddUserAdmin(password, true);
                    created = true;
                }
            }, false, true);
            return created;
        }

        /// <summary>
        /// With AutoLogin on and a user saved, that user is signed in without the login window.
        /// </summary>
        public static bool AutoLogin(IComponentContext context)
        {
            var settings = context.Resolve<ISystemSettingsService>().GetCurrentSettings();
            if (!settings.AutoLogin || settings.SavedUser == null)
            {
                return false;
            }
            UserState.LoggedUser = context.Resolve<IUserService>().GetUserByUsername(settings.SavedUser.UserName);
            return UserState.LoggedUser != null;
        }

        /// <summary>
        /// The work that runs behind the main window: the alarm and plate events, the devices connected,
        /// the devices' clocks kept, the old logs cleaned, the update, survey and news notices, and this
        /// instance hosted.
        /// </summary>
        public static void StartBackgroundWork(IComponentContext context, IViewManager viewManager)
        {
            context.Resolve<IBackgroundEventManager>();
            viewManager.ConnectAllDevices();
            viewManager.ScheduleDeviceTimeSync();
            viewManager.OnCleanOldLogs();
            viewManager.OnCleanLPROldLogs();
            viewManager.OnCleanFaceRecognitionOldLogs();
            viewManager.CheckSoftwareUpdate();
            viewManager.CheckAvailableSurvey();
            viewManager.HandleTabsNews();
            context.Resolve<IValvoTecConnectionManager>().StartHost(context.Resolve<ICallazoUniqueAccountService>());
        }

        /// <summary>
        /// What the unique account reports from then on (a sign-in refused, a token expired, linked,
        /// unlinked) is shown under its own text key.
        /// </summary>
        public static void ShowUniqueAccountFeedback(IComponentContext context, IViewManager viewManager)
        {
            context.Resolve<ICallazoUniqueAccountService>().UniqueAccountFeedbackChanged +=
                (sender, e) => viewManager.ShowMessageModal("UniqueAccountTitle", e.FeedbackStatus.ToString());
        }

        /// <summary>
        /// A unique account linked before (its tokens saved in the settings) is linked again with them
        /// (which starts their timed validation). True when it is linked.
        /// </summary>
        public static bool ReconnectUniqueAccount(IComponentContext context)
        {
            var uniqueAccount = context.Resolve<ICallazoUniqueAccountService>();
            return !string.IsNullOrEmpty(context.Resolve<ISystemSettingsService>().GetCurrentSettings().GuardianToken)
                && System.Threading.Tasks.Task.Run(() => uniqueAccount.ReconnectAccount()).Result;
        }
    }
}
