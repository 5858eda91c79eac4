namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Reports the installation's use to the telemetry service; the local recording service
    /// registers it.
    /// </summary>
    public interface ITelemetryReportService
    {
    }
}
