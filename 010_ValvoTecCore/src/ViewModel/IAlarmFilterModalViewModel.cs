namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// The modal that filters the alarm log.
    /// </summary>
    public interface IAlarmFilterModalViewModel : IModalViewModel
    {
    }
}
