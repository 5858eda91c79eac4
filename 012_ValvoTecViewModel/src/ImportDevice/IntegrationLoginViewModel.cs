/*
 * Signs a user in to the cloud service, either with the name and password typed into the view or
 * with credentials saved in the system settings. Login reads the current settings to choose
 * between the two and stores the check result in ErrorLogin. On success it sets IsValid, then
 * saves typed credentials, or copies saved ones into the fields and runs the settings window's
 * cloud login command. clearPasswordAndUser writes empty saved credentials, so the next Login goes
 * back to the typed path.
 */
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using System;
using System.Threading.Tasks;

namespace ValvoTec.ViewModel.ImportDevice
{
    public class IntegrationLoginViewModel : ViewModelBase, IIntegrationLoginViewModel, IViewModelBase
    {
        private string _userName;
        private string _password;
        private bool _isValid;
        private bool _error;
        /// <summary>
        /// Backs RememberPassword; Login saves typed credentials whether or not it is set.
        /// </summary>
        private bool _remenberPassword;
        private string _importScreen;
        private string _exportScreen;
        private readonly ISystemSettingsService _systemConfigService;
        private readonly ICallazoCloudService _serviceCallazo;
        private IDeviceWindowViewModel _model;
        private readonly ISettingsWindowViewModel _settingsModel;

        /// <summary>
        /// Plain auto-property: setting it raises no notification and does not change ImportScreen
        /// or ExportScreen.
        /// </summary>
        public bool IsExport { get; set; }

        #region Public Property

        public string ImportScreen
        {
            get => _importScreen;
            set
            {
                _importScreen = value;
                OnPropertyChanged(nameof(ImportScreen));
            }
        }
        public string ExportScreen
        {
            get => _exportScreen;
            set
            {
                _exportScreen = value;
                OnPropertyChanged(nameof(ExportScreen));
            }
        }
        public bool RememberPassword
        {
            get => _remenberPassword;
            set
            {
                _remenberPassword = value;
                OnPropertyChanged(nameof(RememberPassword));
            }
        }
        public bool ErrorLogin { get => _error; set { _error = value; OnPropertyChanged(nameof(ErrorLogin)); } }

        public bool IsValid
        {
            get => _isValid;
            set
            {
                _isValid = value;
                OnPropertyChanged(nameof(IsValid));
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// The setter replaces the device window model without a change notification.
        /// </summary>
        public IDeviceWindowViewModel DeviceModel
        {
            get { return _model; }
            set { _model = value; }
        }

        #endregion Public Property


        #region Constructor

        /// <summary>
        /// Only ImportScreen is set, to "active"; ExportScreen stays null until it is assigned.
        /// </summary>
        public IntegrationLoginViewModel(ICallazoCloudService service, ISystemSettingsService systemSettingsService, IDeviceWindowViewModel model, ISettingsWindowViewModel settingsModel)
        {
            _serviceCallazo = service;
            _systemConfigService = systemSettingsService;
            _model = model;
            _settingsModel = settingsModel;
            ImportScreen = "active";
        }

        #endregion

        public void clearPasswordAndUser()
        {
            // The task returned by RememberCloudLogin is not awaited, so this method returns
            // before the write finishes.
            _systemConfigService.RememberCloudLogin("", "");
        }

        #region Public Methods

        /// <summary>
        /// Returns true only when CheckUserPassword returns true. The saved settings choose the
        /// path. Both saved values empty uses the typed fields, and both present uses the saved
        /// pair. Exactly one present, for example a saved user name with no password, sets
        /// ErrorLogin to false and returns false without a check.
        /// </summary>
        public async Task<bool> Login()
        {
            var settings = _systemConfigService.GetCurrentSettings();

            if (string.IsNullOrEmpty(settings.SavedCloudPassword) && string.IsNullOrEmpty(settings.CloudUsername))
            {
                // With empty input the check is skipped and ErrorLogin is set to false, so an
                // earlier success does not carry over.
                if (!string.IsNullOrEmpty(UserName) && !string.IsNullOrEmpty(Password))
                {
                    ErrorLogin = await _serviceCallazo.CheckUserPassword(UserName, Password);
                }
                else
                {
                    ErrorLogin = false;
                }
                if (ErrorLogin)
                {
                    // The credentials are saved before IsValid is set, so a later Login takes the
                    // saved-credentials path.
                    await _systemConfigService.RememberCloudLogin(UserName, Password);
                    IsValid = true;
                    return IsValid;
                }
                else
                {
                    return false;
                }

            }
            else if (!string.IsNullOrEmpty(settings.CloudUsername) && !string.IsNullOrEmpty(settings.SavedCloudPassword))
            {
                ErrorLogin = await _serviceCallazo.CheckUserPassword(settings.CloudUsername, settings.SavedCloudPassword);
                if (ErrorLogin)
                {
                    UserName = settings.CloudUsername;
                    Password = settings.SavedCloudPassword;
                    IsValid = true;
                    // Only the saved-credentials path runs the settings window's
                    // CloudLoginCommand, with a null parameter.
                    _settingsModel.CloudLoginCommand.Execute(null);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                ErrorLogin = false;
                return false;
            }
        }

        #endregion
    }
}
