namespace ValvoTec.Core.Service
{
    public interface ITelemetryReportService
    {
    }
}
