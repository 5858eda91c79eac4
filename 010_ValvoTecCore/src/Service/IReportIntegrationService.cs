/*
 * Declares how to send a legacy installation report and how to send any report object to
 * Elasticsearch.
 */
using ValvoTec.Model.Settings;
using System;
using System.Threading.Tasks;

namespace ValvoTec.Core.Service
{
    public interface IReportIntegrationService
    {
        /// <summary>
        /// Saving the report is handed in as a callback instead of being done by this interface.
        /// </summary>
        Task Send(Action<LegacyInstallationReport> createOrUpdateInstallReport, LegacyInstallationReport installationReport, bool hasRecordingConfiguration, Version version, bool updateStatusOnly, byte[] hash, byte[] iv, byte[] encrypted, string computerInfo, string devicesInformation, DateTime? lastLiveVideoUsage);
        Task SendElasticSearch<TEntity>(TEntity reportData);
    }
}
