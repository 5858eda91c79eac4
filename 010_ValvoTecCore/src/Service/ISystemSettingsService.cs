namespace ValvoTec.Core.Service
{
    public interface ISystemSettingsService
    {
    }
}
