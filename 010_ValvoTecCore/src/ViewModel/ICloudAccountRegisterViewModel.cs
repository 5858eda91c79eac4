/*
 * Contract for a modal account-registration view model that holds credential, email and
 * verification-code fields, one invalid flag per field plus a password-mismatch flag, busy flags,
 * a captcha image, and confirm and reload commands for a view to bind.
 */
using System.Drawing;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface ICloudAccountRegisterViewModel : IModalViewModel
    {
        string Username { get; set; }
        string Password { get; set; }
        string ConfirmationPassword { get; set; }
        string Email { get; set; }
        string VerificationCode { get; set; }

        bool InvalidUsername { get; set; }
        bool InvalidPassword { get; set; }
        bool InvalidConfirmationPassword { get; set; }
        bool HasPasswordMismatching { get; set; }
        bool InvalidVerificationCode { get; set; }

        bool IsCheckingUsername { get; set; }
        bool IsLoadingVerificationCode { get; set; }
        bool IsLoading { get; set; }

        Image Captcha { get; set; }

        /// <summary>
        /// Only a getter is declared, so callers of this interface can read the pending-validation
        /// state but cannot set it.
        /// </summary>
        bool HasPendingValidation { get; }

        ICommand ConfirmCommand { get; }
        ICommand ReloadCommand { get; }
    }

}
