namespace ValvoTec.Core.ViewModel
{
    public interface IAlarmFilterModalViewModel
    {
    }
}
