/*
 * Resets the password in order: the username must exist on the cloud, the verification code must
 * match, and then the cloud resets the password. Each failure returns early with its flag set.
 * Success closes the modal and then shows a message.
 */
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.ViewModel.Cloud
{
    /// <summary>
    /// Recovers the cloud account's password: the cloud sends a new one to the account.
    /// </summary>
    public class CloudRecoverPasswordViewModel : CloudPasswordViewModelBase, ICloudRecoverPasswordViewModel
    {
        public CloudRecoverPasswordViewModel(IViewManager viewManager, ICallazoCloudService cloudService) : base(viewManager, cloudService)
        {
        }

        public bool InvalidUsername { get; set; }
        public bool IsCheckingUsername { get; set; }

        protected override async Task Confirm()
        {
            IsCheckingUsername = true;
            // An empty username fails without asking the cloud service.
            InvalidUsername = string.IsNullOrEmpty(Username) || !await _cloudService.IsExistingUser(Username);
            IsCheckingUsername = false;
            // The code is checked only after the username passes, so an unknown username does not
            // reload the verification image.
            if (InvalidUsername || !await CheckVerificationCode())
                return;
            if (await _cloudService.ResetUserPassword(Username, VerificationCode))
            {
                _viewManager.CloseModal(this, true);
                _viewManager.ShowSuccessModal("Success", "RecoverPasswordSuccess");
            }
            else
            {
                _viewManager.ShowErrorModal("ErrorTitle", "RecoverPasswordError");
            }
        }
    }
}
