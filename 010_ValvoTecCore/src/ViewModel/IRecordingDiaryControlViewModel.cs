namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// The schedule editor of one day of the recording settings.
    /// </summary>
    public interface IRecordingDiaryControlViewModel : IDiaryControlViewModel
    {
    }
}
