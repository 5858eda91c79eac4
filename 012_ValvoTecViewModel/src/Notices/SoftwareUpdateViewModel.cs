using Newtonsoft.Json.Linq;
using System;
using ValvoTec.Core;
using ValvoTec.Core.Persistence;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.ViewModel.Notices
{
    /// <summary>
    /// The software update modal: offers the release server's latest version when it is newer
    /// than this one and the user did not ignore it.
    /// </summary>
    public class SoftwareUpdateViewModel : ModalViewModelBase, ISoftwareUpdateViewModel
    {
        private readonly ISystemSettingsService _settingsService;
        private readonly IDbContext _dbContext;

        public SoftwareUpdateViewModel(IViewManager viewManager, ISystemSettingsService settingsService, IDbContext dbContext) : base(viewManager)
        {
            _settingsService = settingsService;
            _dbContext = dbContext;
        }

        public string UpdateLink { get; set; }

        public bool IgnoreVersion { get; set; }

        public Version RemoteVersion { get; private set; }

        public string Changelog { get; private set; }

        /// <summary>
        /// Tells whether a newer version is to be offered; an ignored one is, when disableIgnore.
        /// </summary>
        public bool CheckForUpdate(bool disableIgnore)
        {
            var remote = VersionUtils.GetRemoteVersion();
            if (remote == null || new Version(VersionUtils.Version).IsVersionUpdated(remote))
                return false;
            var settings = _settingsService.GetCurrentSettings();
            if (!disableIgnore && settings.IgnoreVersion && settings.IgnoredVersionNum == remote.ToSimpleString())
                return false;
            RemoteVersion = remote;
            Changelog = VersionUtils.GetLastestVersionChangelog();
            UpdateLink = (string)JObject.Parse(VersionUtils.CronosResponse)["link"];
            return true;
        }

        /// <summary>
        /// An ignored version is kept in the settings, so it is not offered again.
        /// </summary>
        public override void OnClosed()
        {
            if (RemoteVersion != null)
            {
                var settings = _settingsService.GetCurrentSettings();
                settings.IgnoreVersion = IgnoreVersion;
                settings.IgnoredVersionNum = IgnoreVersion ? RemoteVersion.ToSimpleString() : null;
                _dbContext.SaveChanges();
            }
            base.OnClosed();
        }
    }
}
