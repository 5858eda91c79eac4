/*
 * Sends one cloud operation event to Elasticsearch through the report integration service,
 * carrying the operation, the account login, the installation id and a machine id hashed from the
 * registry serial. Any failure while reading the registry or sending is logged under the
 * operation's name and swallowed, so an awaiting caller never gets an exception from it.
 */
using NLog;
using System;
using System.Threading.Tasks;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Model.Settings;

namespace ValvoTec.Service
{
    public class IBCloudReportService : IIBCloudReportService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly IReportIntegrationService _reportIntegrationService;
        private readonly IRegistryService _registryService;

        public IBCloudReportService(IReportIntegrationService reportIntegrationService, IRegistryService registryService)
        {
            _reportIntegrationService = reportIntegrationService;
            _registryService = registryService;
        }

        public async Task ReportCallazoCloudElasticSearch(string operation, string login, string installationId)
        {
            try
            {
                // The machine id is the hash of the registry serial; without one it is sent empty.
                var serial = _registryService.GetHKLMValue("Serial") as byte[];
                // The send is awaited inside the try, so a send that fails after it has started is
                // caught below too. A Serial value stored as anything but a byte array reads as
                // null through the cast and also sends an empty id.
                await _reportIntegrationService.SendElasticSearch(new ReportCloudData
                {
                    account_login = login,
                    event_type = operation,
                    InstallationId = installationId,
                    MachineIDbytes = serial != null ? CryptoUtils.GetHashFromSerial(serial) : new byte[0]
                });
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error reporting cloud operation {0}", operation);
            }
        }
    }
}
