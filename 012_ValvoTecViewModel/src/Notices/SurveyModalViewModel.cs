using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Persistence;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;

namespace ValvoTec.ViewModel.Notices
{
    /// <summary>
    /// The survey modal: the release server names the current survey and its link; a survey the
    /// user asked not to see again (its version kept in the settings) is not offered.
    /// </summary>
    public class SurveyModalViewModel : ModalViewModelBase, ISurveyModalViewModel
    {
        private readonly ISystemSettingsService _settingsService;
        private readonly IDbContext _dbContext;
        private string _surveyVersion;

        public SurveyModalViewModel(IViewManager viewManager, ISystemSettingsService settingsService, IDbContext dbContext) : base(viewManager)
        {
            _settingsService = settingsService;
            _dbContext = dbContext;
        }

        public bool OldCheckDontShow { get; set; }

        public CustomTabItem CustomTabItem { get; set; }

        public void AddCustomTabItem(CustomTabItem customTabItem)
        {
            CustomTabItem = customTabItem;
            OnPropertyChanged(nameof(CustomTabItem));
        }

        /// <summary>
        /// Reads the current survey; tells whether it is to be shown.
        /// </summary>
        public async Task<bool> LoadSurvey()
        {
            try
            {
                await VersionUtils.SetCronosSearch();
                var survey = JObject.Parse(VersionUtils.CronosSearchResponse);
                _surveyVersion = (string)survey["version"];
                if (string.IsNullOrEmpty(_surveyVersion) || _surveyVersion == _settingsService.GetCurrentSettings().LastSurveyVersion)
                    return false;
                var link = (string)survey["link"];
                AddCustomTabItem(new CustomTabItem
                {
                    Header = "SurveyTitle",
                    BodyTitle = (string)survey["title"],
                    Description = (string)survey["changelog"],
                    LinkContent = link,
                    IsLinkVisible = !string.IsNullOrEmpty(link),
                    LinkAction = () => _viewManager.OpenLink(link),
                    ToggleAction = dontShow => OldCheckDontShow = dontShow is bool b && b
                });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The survey is not offered again once the user asked so.
        /// </summary>
        public override void OnClosed()
        {
            if (OldCheckDontShow && _surveyVersion != null)
            {
                _settingsService.GetCurrentSettings().LastSurveyVersion = _surveyVersion;
                _dbContext.SaveChanges();
            }
            base.OnClosed();
        }
    }
}
