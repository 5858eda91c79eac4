/*
 * Holds login fields and screen-state strings for a login view, raising a change notification on
 * each property set. The constructor marks ExportScreen "active" and ImportScreen "inactive" when
 * IsExport is true, and the reverse otherwise.
 */
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.ViewModel.ImportDevice
{
    public class IntegrationLoginValvoTecViewModel : ViewModelBase, IIntegrationLoginValvoTecViewModel
    {
        /// <summary>
        /// Kept from the constructor; no member in this class uses either service.
        /// </summary>
        private readonly IGuardianService _serviceGuardian;
        private readonly ISystemSettingsService _systemConfigService;
        private string _userName;
        private string _password;
        /// <summary>
        /// Set through the field in the constructor, so neither initial false raises a
        /// notification.
        /// </summary>
        private bool _isValid;
        private bool _error;
        private string _guardianScreen;
        private string _exportScreen;

        public string ImportScreen { get => _guardianScreen; set { _guardianScreen = value; OnPropertyChanged(nameof(ImportScreen)); } }
        public string ExportScreen { get => _exportScreen; set { _exportScreen = value; OnPropertyChanged(nameof(ExportScreen)); } }

        public bool IsValidLogin
        {
            get => _isValid;
            set
            {
                _isValid = value;
                OnPropertyChanged(nameof(IsValidLogin));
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
        /// Both screen properties go through their setters and raise PropertyChanged; a binding has
        /// to match the lowercase "active" and "inactive" values.
        /// </summary>
        public IntegrationLoginValvoTecViewModel(IGuardianService service, ISystemSettingsService systemSettingsService, bool IsExport = false)
        {
            _serviceGuardian = service;
            _isValid = false;
            _error = false;
            _systemConfigService = systemSettingsService;
            if (IsExport == true)
            {
                ExportScreen = "active";
                ImportScreen = "inactive";
            }
            else if (IsExport == false)
            {
                ExportScreen = "inactive";
                ImportScreen = "active";
            }
        }


        /// <summary>
        /// A stored flag with notification; nothing in this class sets it.
        /// </summary>
        public bool ErrorLogin { get => _error; set { _error = value; OnPropertyChanged(nameof(ErrorLogin)); } }
    }
}
