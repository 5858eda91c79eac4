/*
 * Reports a process firing result for a service and installation to Elasticsearch.
 */
using System.Threading.Tasks;

namespace ValvoTec.Core.Service
{
    public interface ILiveFeedReportService
    {
        Task ReportToElasticSearch(Enums.ProcessFiringResult operation, string service, string installationId);
    }
}
