/*
 * Declares a password confirmation modal: whether it can be closed, confirm and closing commands,
 * and flags for an invalid or empty password.
 */
using System.Windows.Input;
using ValvoTec.Model;

namespace ValvoTec.Core.ViewModel
{
    public interface IConfirmPasswordViewModel : IModalViewModel
    {
        bool HasClose { get; set; }
        ICommand ConfirmCommand { get; }
        ICommand ClosingEventCommand { get; }
        bool InvalidPassword { get; set; }
        bool EmptyPassword { get; set; }
    }
}
