namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// The alarm settings of a device.
    /// </summary>
    public interface IAlarmSettingsViewModel : IModalViewModel
    {
    }
}
