/*
 * Declares the bindable state of a modal that recovers a cloud account password. It holds the
 * username and verification code with their validity flags, a Captcha image, progress flags for
 * checking the username and for loading the code, and confirm and reload commands.
 */
using System.Windows.Input;
using DrawingImage = System.Drawing.Image;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Settings;

namespace ValvoTec.Core.ViewModel
{
    public interface ICloudRecoverPasswordViewModel : IModalViewModel
    {
        string Username { get; set; }

        bool InvalidUsername { get; set; }

        string VerificationCode { get; set; }

        bool InvalidVerificationCode { get; set; }

        bool HasPendingValidation { get; set; }

        DrawingImage Captcha { get; set; }

        bool IsCheckingUsername { get; set; }

        bool IsLoadingVerificationCode { get; set; }

        bool IsLoading { get; set; }

        ICommand ConfirmCommand { get; }

        ICommand ReloadCommand { get; }
    }
}
