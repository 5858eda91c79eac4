/*
 * Posts JSON bodies through RestSharp to the report server at CloudEndpoints.Report. Send builds
 * the installation report body; only when the server accepts it does Send record the new version
 * and hand the report to the caller's save callback. SendElasticSearch posts any object as it is.
 * Both methods catch and log every exception, so their tasks complete without faulting.
 */
using Newtonsoft.Json;
using NLog;
using RestSharp;
using System;
using System.Threading.Tasks;
using ValvoTec.Core.Service;
using ValvoTec.Model.Settings;

namespace ValvoTec.Service
{
    /// <summary>
    /// Sends installation reports and usage documents to the report server.
    /// </summary>
    public class ReportIntegrationService : IReportIntegrationService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// On success the report takes the version just sent and goes to the callback to be saved.
        /// </summary>
        public async Task Send(Action<LegacyInstallationReport> createOrUpdateInstallReport, LegacyInstallationReport installationReport, bool hasRecordingConfiguration, Version version, bool updateStatusOnly, byte[] hash, byte[] iv, byte[] encrypted, string computerInfo, string devicesInformation, DateTime? lastLiveVideoUsage)
        {
            try
            {
                // Property names become the JSON keys, and Json.NET writes the byte arrays hash,
                // iv and data as Base64 strings. last_reported_version still holds the version
                // from the previous successful send.
                var body = new
                {
                    installation_date = installationReport.InstallationDate,
                    last_reported_version = installationReport.LastReportedVersion,
                    version = version.ToString(),
                    has_recording_configuration = hasRecordingConfiguration,
                    update_status_only = updateStatusOnly,
                    hash,
                    iv,
                    data = encrypted,
                    computer_info = computerInfo,
                    devices_information = devicesInformation,
                    last_live_video_usage = lastLiveVideoUsage
                };
                if (await Post("report/installation", body))
                {
                    installationReport.LastReportedVersion = version.ToString();
                    createOrUpdateInstallReport(installationReport);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error sending the installation report");
            }
        }

        public async Task SendElasticSearch<TEntity>(TEntity reportData)
        {
            try
            {
                // The bool result is not checked here, because Post has already logged a refusal.
                await Post("report/elastic", reportData);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error sending the {0} report", typeof(TEntity).Name);
            }
        }

        private static async Task<bool> Post(string resource, object body)
        {
            var request = new RestRequest(resource, Method.POST);
            request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            // A new client is made for each call, so nothing is kept between requests.
            var response = await new RestClient(CloudEndpoints.Report).ExecuteAsync(request);
            if (!response.IsSuccessful)
            {
                // ErrorException holds a transport failure, while a refused request shows in the
                // status code and the content.
                logger.Error(response.ErrorException, "Report to {0} refused: {1} {2}", resource, (int)response.StatusCode, response.Content);
            }
            return response.IsSuccessful;
        }
    }
}
