/*
 * Holds what the password modals share: the username, the typed code, and the verification image
 * fetched from the cloud service. Load fetches the first image. ConfirmCommand runs the subclass's
 * Confirm with IsLoading set around it. Subclasses call CheckVerificationCode, which reloads the
 * image whenever the code fails.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.ViewModel.Commands;
using DrawingImage = System.Drawing.Image;

namespace ValvoTec.ViewModel.Cloud
{
    /// <summary>
    /// What the cloud account's password modals share: the verification image the cloud draws,
    /// reloaded on request, and the busy flags.
    /// </summary>
    public abstract class CloudPasswordViewModelBase : ModalViewModelBase
    {
        protected readonly ICallazoCloudService _cloudService;
        private DrawingImage _captcha;
        private bool _isLoading;
        private bool _isLoadingVerificationCode;

        protected CloudPasswordViewModelBase(IViewManager viewManager, ICallazoCloudService cloudService) : base(viewManager)
        {
            _cloudService = cloudService;
        }

        /// <summary>
        /// These auto-properties raise no change of their own; Run's final notification is what
        /// refreshes them in the view.
        /// </summary>
        public string Username { get; set; }
        public string VerificationCode { get; set; }
        public bool InvalidVerificationCode { get; set; }
        public bool HasPendingValidation { get; set; }
        public DrawingImage Captcha { get => _captcha; set { _captcha = value; OnPropertyChanged(); } }
        public bool IsLoading { get => _isLoading; set { _isLoading = value; OnPropertyChanged(); } }
        public bool IsLoadingVerificationCode { get => _isLoadingVerificationCode; set { _isLoadingVerificationCode = value; OnPropertyChanged(); } }

        public ICommand ReloadCommand => new DelegateCommand(async o => await ReloadCaptcha());
        public ICommand ConfirmCommand => new DelegateCommand(async o => await Run(Confirm));

        public override void Load()
        {
            // Not awaited, so Load returns before the image arrives; IsLoadingVerificationCode
            // covers the wait.
            _ = ReloadCaptcha();
        }

        protected abstract Task Confirm();

        private async Task Run(System.Func<Task> action)
        {
            IsLoading = true;
            try
            {
                await action();
            }
            finally
            {
                IsLoading = false;
                // A null property name signals that every property changed, which refreshes the
                // plain flags that Confirm set without notifying.
                OnPropertyChanged(null);
            }
        }

        public async Task ReloadCaptcha()
        {
            IsLoadingVerificationCode = true;
            try
            {
                Captcha = await _cloudService.GetVerificationCode();
            }
            finally
            {
                // Cleared in finally even if the fetch throws; in that case Captcha keeps its
                // previous image.
                IsLoadingVerificationCode = false;
            }
        }

        /// <summary>
        /// Checks the code typed against the image; a wrong one draws a new image.
        /// </summary>
        protected async Task<bool> CheckVerificationCode()
        {
            // An empty code fails without calling the cloud service.
            InvalidVerificationCode = string.IsNullOrEmpty(VerificationCode) || !await _cloudService.VerificationCodeCheck(VerificationCode);
            if (InvalidVerificationCode)
                await ReloadCaptcha();
            return !InvalidVerificationCode;
        }
    }
}
