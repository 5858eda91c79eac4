using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Settings;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Authentication
{
    /// <summary>
    /// The unique-account step of the login: link the account in the browser or skip it ("don't show
    /// again"), then finish the login; the language of the client can be chosen here too.
    /// </summary>
    public class UniqueAccountCleanViewModel : ModalViewModelBase, IUniqueAccountCleanViewModel
    {
        private readonly ISystemSettingsService _systemSettingsService;
        private readonly IUserService _userService;

        public UniqueAccountCleanViewModel(IViewManager viewManager, ISystemSettingsService systemSettingsService, IUserService userService) : base(viewManager)
        {
            _systemSettingsService = systemSettingsService;
            _userService = userService;
            AutoLogin = systemSettingsService.GetCurrentSettings().AutoLogin;
        }

        public string UserName { get; set; }
        public string Password { get; set; }
        public bool AutoLogin { get; set; }

        public IdiomOptions SelectLanguage
        {
            get => _systemSettingsService.GetCurrentSettings().SelectedLanguage;
            set
            {
                var settings = _systemSettingsService.GetCurrentSettings();
                settings.SelectedLanguage = value;
                settings.UpdateSoundFilePathsForSelectedLanguage();
                SaveSettings();
                Thread.CurrentThread.CurrentUICulture = CultureOf(value);
                OnPropertyChanged();
            }
        }

        public ICommand CheckDontShow => new DelegateCommand(o =>
        {
            _systemSettingsService.GetCurrentSettings().CheckDontShow = true;
            SaveSettings();
        });

        public Task<bool> CallazoAccountLogin()
        {
            return _viewManager.ShowLoginUniqueAccountIntegration();
        }

        /// <summary>
        /// Finishes the login with the name and password the login screen took.
        /// </summary>
        public void Login()
        {
            var user = _userService.GetUserByUsername(UserName);
            if (user != null && user.Password == Password)
            {
                UserState.LoggedUser = user;
            }
        }

        /// <summary>
        /// The culture of a language of the settings.
        /// </summary>
        public static CultureInfo CultureOf(IdiomOptions language)
        {
            return new CultureInfo(language == IdiomOptions.English ? "en-US" : language == IdiomOptions.Spanish ? "es-UY" : "pt-BR");
        }

        /// <summary>
        /// The settings service saves the settings row only with the cloud login; it is saved unchanged.
        /// </summary>
        private void SaveSettings()
        {
            var settings = _systemSettingsService.GetCurrentSettings();
            _systemSettingsService.RememberCloudLogin(settings.CloudUsername, settings.SavedCloudPassword).Wait();
        }
    }
}
