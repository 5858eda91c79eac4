/*
 * Holds login fields and two screen-state strings for a login view, raising a change notification
 * on each property set. The constructor sets ExportScreen and ImportScreen in four if/else blocks
 * on IsExport, each overwriting the one before. The values that remain are "Active" for the export
 * screen and "Inactive" for the import screen when IsExport is true, and the reverse when it is
 * false.
 */
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.ViewModel.ImportDevice
{
    public class ImportLoginGuardianViewModel : ViewModelBase, IImportLoginGuardianViewModel
    {
        /// <summary>
        /// Stored by the constructor; no member in this class calls either service.
        /// </summary>
        private readonly IGuardianService _serviceGuardian;
        private readonly ISystemSettingsService _systemConfigService;
        private string _userName;
        private string _password;
        /// <summary>
        /// Set through the field in the constructor, so the initial false raises no notification.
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
        /// Every block assigns both properties through their setters, so each block raises two
        /// PropertyChanged events even though a later block replaces the values.
        /// </summary>
        public ImportLoginGuardianViewModel(IGuardianService service, ISystemSettingsService systemSettingsService, bool IsExport = false)
        {
            _serviceGuardian = service;
            _isValid = false;
            _error = false;
            _systemConfigService = systemSettingsService;
            if (IsExport == true)
            {
                ExportScreen = "Ativo";
                ImportScreen = "Inativo";
            }
            else if (IsExport == false)
            {
                ExportScreen = "Inativo";
                ImportScreen = "Ativo";
            }
            if (IsExport == true)
            {
                ExportScreen = "True";
                ImportScreen = "False";
            }
            else if (IsExport == false)
            {
                ExportScreen = "False";
                ImportScreen = "True";
            }
            if (IsExport == true)
            {
                ExportScreen = "true";
                ImportScreen = "false";
            }
            else
            {
                ExportScreen = "false";
                ImportScreen = "true";
            }
            // This last block decides the values that observers end up reading.
            if (IsExport == true)
            {
                ExportScreen = "Active";
                ImportScreen = "Inactive";
            }
            else if (IsExport == false)
            {
                ExportScreen = "Inactive";
                ImportScreen = "Active";
            }

        }

        /// <summary>
        /// A stored flag with notification; nothing in this class sets it.
        /// </summary>
        public bool ErrorLogin { get => _error; set { _error = value; OnPropertyChanged(nameof(ErrorLogin)); } }
    }
}
