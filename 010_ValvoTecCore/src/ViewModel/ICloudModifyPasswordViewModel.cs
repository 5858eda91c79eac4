/*
 * Declares the bindable state of a modal that changes a cloud account password. It holds the
 * username, the old password, the new password and its confirmation, and a verification code
 * entered against a Captcha image. Each field has its own validity flag, and there are loading
 * flags and confirm and reload commands.
 */
using System.Windows.Input;
using DrawingImage = System.Drawing.Image;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Settings;

namespace ValvoTec.Core.ViewModel
{
    public interface ICloudModifyPasswordViewModel : IModalViewModel
    {
        string Username { get; set; }
        string OldPassword { get; set; }
        string Password { get; set; }
        string ConfirmationPassword { get; set; }

        string VerificationCode { get; set; }

        bool InvalidPassword { get; set; }

        bool HasPasswordMismatching { get; set; }

        bool InvalidConfirmationPassword { get; set; }

        bool InvalidVerificationCode { get; set; }

        bool InvalidLogin { get; set; }

        bool HasPendingValidation { get; set; }

        DrawingImage Captcha { get; set; }

        bool IsLoadingVerificationCode { get; set; }

        bool IsLoading { get; set; }

        ICommand ConfirmCommand { get; }

        ICommand ReloadCommand { get; }
    }
}
