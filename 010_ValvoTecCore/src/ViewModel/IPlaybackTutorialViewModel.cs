/*
 * Modal view model contract with one settable flag that controls showing the timeline tutorial.
 */
namespace ValvoTec.Core.ViewModel
{
    public interface IPlaybackTutorialViewModel : IModalViewModel
    {
        bool ShowTimelineTutorial { get; set; }
    }
}
