using System.ComponentModel;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Authentication
{
    /// <summary>
    /// Asks the signed-in user's password again: the confirm-password modal, and the lock screen, which
    /// (HasClose false) cannot close until the password is given.
    /// </summary>
    public class ConfirmPasswordViewModel : ModalViewModelBase, IConfirmPasswordViewModel
    {
        private readonly IUserService _userService;
        private bool _invalidPassword;
        private bool _emptyPassword;
        private bool _confirmed;

        public ConfirmPasswordViewModel(IViewManager viewManager, IUserService userService) : base(viewManager)
        {
            _userService = userService;
        }

        public bool HasClose { get; set; } = true;

        public bool InvalidPassword
        {
            get => _invalidPassword;
            set
            {
                _invalidPassword = value;
                OnPropertyChanged();
            }
        }

        public bool EmptyPassword
        {
            get => _emptyPassword;
            set
            {
                _emptyPassword = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The parameter is the password box.
        /// </summary>
        public ICommand ConfirmCommand => new DelegateCommand(Confirm);

        /// <summary>
        /// Gets the window's closing event args; a lock screen not yet unlocked stays open.
        /// </summary>
        public ICommand ClosingEventCommand => new DelegateCommand(o =>
        {
            if (!HasClose && !_confirmed && o is CancelEventArgs e)
            {
                e.Cancel = true;
            }
        });

        private void Confirm(object parameter)
        {
            var password = PasswordOf(parameter);
            EmptyPassword = string.IsNullOrEmpty(password);
            InvalidPassword = !EmptyPassword && _userService.GetUserByUsername(UserState.LoggedUser?.UserName)?.Password != password;
            if (EmptyPassword || InvalidPassword)
            {
                return;
            }
            _confirmed = true;
            _viewManager.CloseModal(this, true);
        }
    }
}
