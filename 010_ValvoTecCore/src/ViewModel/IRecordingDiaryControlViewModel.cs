namespace ValvoTec.Core.ViewModel
{
    public interface IRecordingDiaryControlViewModel
    {
    }
}
