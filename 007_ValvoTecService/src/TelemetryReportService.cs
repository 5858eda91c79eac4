using ValvoTec.Core.Service;

namespace ValvoTec.Service
{
    /// <summary>
    /// Registered by the local recording service; its contract has no members yet.
    /// </summary>
    public class TelemetryReportService : ITelemetryReportService
    {
    }
}
