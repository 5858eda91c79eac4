/*
 * Declares the home screen's command set, one command for each window, help resource or manual it
 * opens, plus survey state.
 */
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface IHomeViewModel : IViewModelBase
    {
        /// <summary>
        /// This flag has no setter in this contract, so bindings can only read it, and any change
        /// must come from the implementation itself, for instance through IsEneabledSurvey.
        /// </summary>
        bool IsSurveyEnabled { get; }
        ICommand OpenVisualizationWindowCommand { get; }
        ICommand OpenPlaybackWindowCommand { get; }

        ICommand OpenAlarmWindowCommand { get; }

        ICommand OpenMapWindowCommand { get; }

        ICommand OpenVideosGridSequenceWindowCommand { get; }

        ICommand OpenDeviceWindowCommand { get; }

        ICommand OpenDeviceConfigWindowCommand { get; }

        ICommand OpenAlarmConfigurationWindowCommand { get; }

        ICommand OpenLocalRecordingWindowCommand { get; }

        ICommand OpenLocalMediaWindowCommand { get; }

        ICommand OpenLogWindowCommand { get; }

        ICommand OpenAccountWindowCommand { get; }

        ICommand OpenSettingsWindowCommand { get; }

        ICommand OpenChatbotCommand { get; }

        ICommand OpenFAQCommand { get; }

        ICommand OpenManualFileCommand { get; }

        void IsEneabledSurvey();
    }
}
