using System;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Persistence;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Authentication
{
    /// <summary>
    /// The login: checks the user name and password through the user service and signs the user in.
    /// </summary>
    public class LoginWindowViewModel : ViewModelBase, ILoginWindowViewModel
    {
        private readonly IUserService _userService;
        private readonly ISystemSettingsService _systemSettingsService;
        private readonly IDbContext _dbContext;
        private string _errorMessage;

        public LoginWindowViewModel(IUserService userService, ISystemSettingsService systemSettingsService, IDbContext dbContext)
        {
            _userService = userService;
            _systemSettingsService = systemSettingsService;
            _dbContext = dbContext;
            var savedUser = systemSettingsService.GetCurrentSettings().SavedUser;
            RememberPassword = savedUser != null;
            Username = savedUser?.UserName;
        }

        /// <summary>
        /// Raised with true once the user is signed in, with false on exit; the window closes on it.
        /// </summary>
        public event Action<bool> RequestClose;

        public string Username { get; set; }
        public string Password { get; set; }
        public bool RememberPassword { get; set; }
        /// <summary>
        /// Windows 7 is NT 6.1.
        /// </summary>
        public bool IsWin7 => Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor == 1;

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The parameter is the password box; without one the bound Password is used.
        /// </summary>
        public ICommand LoginCommand => new DelegateCommand(Login);
        public ICommand ExitCommand => new DelegateCommand(o => RequestClose?.Invoke(false));

        private void Login(object parameter)
        {
            var password = PasswordOf(parameter) ?? Password;
            if (string.IsNullOrWhiteSpace(Username) || string.IsNullOrEmpty(password))
            {
                ErrorMessage = Localize("EmptyFieldsError");
                return;
            }
            var user = _userService.GetUserByUsername(Username.Trim());
            if (user == null || user.Password != password)
            {
                ErrorMessage = Localize("InvalidLoginError");
                return;
            }
            ErrorMessage = null;
            UserState.LoggedUser = user;
            RememberUser(user);
            RequestClose?.Invoke(true);
        }

        /// <summary>
        /// "Lembrar senha" keeps the user signed in as the one the next start signs in; unticked, the
        /// next start asks again.
        /// </summary>
        private void RememberUser(Model.User user)
        {
            var settings = _systemSettingsService.GetCurrentSettings();
            settings.AutoLogin = RememberPassword;
            settings.SavedUser = RememberPassword ? _dbContext.User.Find(user.Id) : null;
            _dbContext.SaveChanges();
        }
    }
}
