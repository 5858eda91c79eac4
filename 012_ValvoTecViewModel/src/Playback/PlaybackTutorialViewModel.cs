/*
 * Backs the playback tutorial modal; its one property reads and writes the timeline tutorial
 * setting straight on the current settings object.
 */
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.ViewModel.Playback
{
    /// <summary>
    /// The playback tutorial; unchecking its box stops it opening with the playback tab.
    /// </summary>
    public class PlaybackTutorialViewModel : ModalViewModelBase, IPlaybackTutorialViewModel
    {
        private readonly ISystemSettingsService _systemSettingsService;

        public PlaybackTutorialViewModel(IViewManager viewManager, ISystemSettingsService systemSettingsService) : base(viewManager)
        {
            _systemSettingsService = systemSettingsService;
        }

        /// <summary>
        /// Each read fetches the current settings again, so a change made elsewhere shows here at
        /// once.
        /// </summary>
        public bool ShowTimelineTutorial
        {
            get => _systemSettingsService.GetCurrentSettings().ShowTimelineTutorial;
            set { _systemSettingsService.GetCurrentSettings().ShowTimelineTutorial = value; OnPropertyChanged(); }
        }
    }
}
