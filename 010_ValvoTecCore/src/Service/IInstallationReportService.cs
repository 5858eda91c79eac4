using System.Threading.Tasks;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Contract for collecting installation information and reporting it.
    /// </summary>
    public interface IInstallationReportService
    {
        /// <summary>
        /// Collects and reports installation information to Elasticsearch.
        /// </summary>
        Task ReportInstallationToElasticSearch();
    }
}
