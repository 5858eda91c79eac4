/*
 * Opens each other tab through the view manager, passing the home view model itself. The chat, FAQ
 * and manual are opened from settings read on each use, with a warning when the manual cannot be
 * shown. The survey flag is computed on construction and again whenever IsEneabledSurvey is
 * called.
 */
using System;
using System.IO;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Core.ViewModel;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Main
{
    /// <summary>
    /// The home page: each command opens its tab through the view manager; chat and FAQ open their
    /// address, the manual its file.
    /// </summary>
    public class HomeViewModel : ViewModelBase, IHomeViewModel
    {
        private readonly IViewManager _viewManager;
        private readonly ISystemSettingsService _systemSettingsService;
        private bool _isSurveyEnabled;

        public HomeViewModel(IViewManager viewManager, ISystemSettingsService systemSettingsService)
        {
            _viewManager = viewManager;
            _systemSettingsService = systemSettingsService;
            IsEneabledSurvey();
        }

        /// <summary>
        /// The addresses, kept as settings: an environment variable, when set, points each elsewhere.
        /// </summary>
        public static string ChatbotUrl => Setting("VALVOTEC_CHATBOT_URL", "https://chat.example/");
        public static string FaqUrl => Setting("VALVOTEC_FAQ_URL", "https://support.example/faq");
        /// <summary>
        /// The manual defaults to Manual.pdf in the application's base directory.
        /// </summary>
        public static string ManualFile => Setting("VALVOTEC_MANUAL_FILE", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Manual.pdf"));

        private static string Setting(string variable, string fallback)
        {
            // Each property reads the variable on every access, so a change to the process
            // environment applies on the next command.
            var value = Environment.GetEnvironmentVariable(variable);
            // A variable holding only whitespace counts as unset.
            return string.IsNullOrWhiteSpace(value) ? fallback : value;
        }

        public bool IsSurveyEnabled
        {
            get => _isSurveyEnabled;
            private set
            {
                _isSurveyEnabled = value;
                OnPropertyChanged();
            }
        }

        public ICommand OpenVisualizationWindowCommand => new DelegateCommand(o => _viewManager.AddVisualizationTab(this));
        public ICommand OpenPlaybackWindowCommand => new DelegateCommand(o => _viewManager.AddPlaybackTab(this));
        public ICommand OpenAlarmWindowCommand => new DelegateCommand(o => _viewManager.AddAlarmTab(this));
        public ICommand OpenMapWindowCommand => new DelegateCommand(o => _viewManager.AddMapTab(this));
        public ICommand OpenVideosGridSequenceWindowCommand => new DelegateCommand(o => _viewManager.AddLayoutPlaylistTab(this));
        public ICommand OpenDeviceWindowCommand => new DelegateCommand(o => _viewManager.AddDeviceTab(this));
        public ICommand OpenDeviceConfigWindowCommand => new DelegateCommand(o => _viewManager.AddDeviceSettingsTab(this));
        public ICommand OpenAlarmConfigurationWindowCommand => new DelegateCommand(o => _viewManager.AddAlarmConfigurationTab(this));
        public ICommand OpenLocalRecordingWindowCommand => new DelegateCommand(o => _viewManager.AddLocalRecordingTab(this));
        public ICommand OpenLocalMediaWindowCommand => new DelegateCommand(o => _viewManager.AddLocalMediaTab(this));
        public ICommand OpenLogWindowCommand => new DelegateCommand(o => _viewManager.AddLogTab(this));
        public ICommand OpenAccountWindowCommand => new DelegateCommand(o => _viewManager.AddUserTab(this));
        public ICommand OpenSettingsWindowCommand => new DelegateCommand(o => _viewManager.AddSettingsTab(this));
        /// <summary>
        /// Chat and FAQ pass OpenLink the address read at that moment.
        /// </summary>
        public ICommand OpenChatbotCommand => new DelegateCommand(o => _viewManager.OpenLink(ChatbotUrl));
        public ICommand OpenFAQCommand => new DelegateCommand(o => _viewManager.OpenLink(FaqUrl));
        public ICommand OpenManualFileCommand => new DelegateCommand(o =>
        {
            // When the file cannot be shown, the warning names the path that was tried, whether it
            // came from the variable or the fallback.
            if (!_viewManager.ShowFile(ManualFile))
                _viewManager.ShowWarningMessageModal("ManualTitle", "ManualNotFound", message1: ManualFile);
        });

        /// <summary>
        /// The survey is offered while this version has not answered it.
        /// </summary>
        public void IsEneabledSurvey()
        {
            // Any stored value other than the current version, such as one saved for an earlier
            // version, turns the survey on. Once the current version is stored, a new call turns
            // it off.
            IsSurveyEnabled = _systemSettingsService.GetCurrentSettings().LastSurveyVersion != VersionUtils.Version;
        }
    }
}
