using System.Threading.Tasks;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Contract for reporting cloud operations together with the login and installation they belong
    /// to.
    /// </summary>
    public interface IIBCloudReportService
    {
        /// <summary>
        /// Reports IB Cloud operation to Elastic Search.
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="login"></param>
        /// <param name="installationId"></param>
        /// <returns></returns>
        Task ReportCallazoCloudElasticSearch(string operation, string login, string installationId);
    }
}
