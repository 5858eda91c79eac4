namespace ValvoTec.Core.ViewModel
{
    public interface IAlarmSettingsViewModel
    {
    }
}
