/*
 * Declares two asynchronous reporting operations tied to an installation id, one taking an
 * operation, login and browser type, the other an operation and browser.
 */
using System.Threading.Tasks;

namespace ValvoTec.Core.Service
{
    public interface ICallazoUniqueAccount
    {
        Task ReportCallazoUniqueAccountElasticSearch(string operation, string login, string installationId, string browserType);
        Task ReportCallazoUniqueAccountBrowserElasticSearch(string operation, string browser, string installationId);
    }
}
