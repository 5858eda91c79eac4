/*
 * Changes the password in a fixed order: local field checks, then the old password against the
 * cloud, then the verification code, then the change itself. Each step returns early on failure
 * and leaves its flag set for the view. Success closes the modal and then shows a success message.
 */
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.ViewModel.Cloud
{
    /// <summary>
    /// Changes the cloud account's password, given the current one.
    /// </summary>
    public class CloudModifyPasswordViewModel : CloudPasswordViewModelBase, ICloudModifyPasswordViewModel
    {
        public CloudModifyPasswordViewModel(IViewManager viewManager, ICallazoCloudService cloudService) : base(viewManager, cloudService)
        {
        }

        public string OldPassword { get; set; }
        public string Password { get; set; }
        public string ConfirmationPassword { get; set; }
        public bool InvalidPassword { get; set; }
        public bool HasPasswordMismatching { get; set; }
        public bool InvalidConfirmationPassword { get; set; }
        public bool InvalidLogin { get; set; }

        protected override async Task Confirm()
        {
            // All three flags are set before any return, so every failing field shows its error at
            // once; for example, both fields empty sets both Invalid flags, and the mismatch flag
            // stays false.
            InvalidPassword = string.IsNullOrEmpty(Password);
            InvalidConfirmationPassword = string.IsNullOrEmpty(ConfirmationPassword);
            HasPasswordMismatching = Password != ConfirmationPassword;
            if (InvalidPassword || InvalidConfirmationPassword || HasPasswordMismatching)
                return;
            // A wrong old password returns before the code is checked, so the verification image
            // is not reloaded in that case.
            InvalidLogin = !await _cloudService.CheckUserPassword(Username, OldPassword);
            if (InvalidLogin || !await CheckVerificationCode())
                return;
            if (await _cloudService.ModifyUserPassword(Username, OldPassword, Password, VerificationCode))
            {
                // The modal is closed before the success message is shown.
                _viewManager.CloseModal(this, true);
                _viewManager.ShowSuccessModal("Success", "ModifyPasswordSuccess");
            }
            else
            {
                _viewManager.ShowErrorModal("ErrorTitle", "ModifyPasswordError");
            }
        }
    }
}
