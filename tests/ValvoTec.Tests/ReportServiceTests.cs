/*
 * Tests the report integration service and the cloud report service against the stub cloud server
 * set up by CloudServerTest. Each test sends one report and reads it back from Server.Reports,
 * where every request is recorded as its path and JSON body. Single also checks that exactly one
 * request went out.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using ValvoTec.Core.Utils;
using ValvoTec.Model.Settings;
using ValvoTec.Service;
using Xunit;

namespace ValvoTec.Tests
{
    public class ReportServiceTests : CloudServerTest
    {
        [Fact]
        public async Task SendElasticSearch_PostsTheDocumentWithItsJsonNames()
        {
            // The document's property names are sent as they are, so event_type appears in the
            // body under that name.
            await new ReportIntegrationService().SendElasticSearch(new ReportUniqueAccountData { account_login = Account, event_type = "Login" });

            var report = Server.Reports.Single();
            Assert.Equal("report/elastic", (string)report["path"]);
            Assert.Equal("callazo-UniqueAccount-analytics", (string)report["body"]["type"]);
            Assert.Equal("Login", (string)report["body"]["event_type"]);
        }

        [Fact]
        public async Task Send_Accepted_SendsThePayload_AndHandsTheReportOnWithTheVersion()
        {
            LegacyInstallationReport saved = null;
            var report = new LegacyInstallationReport { LastReportedVersion = "1.0.0.0" };

            // The callback receives the report only after the server accepts it; the third byte
            // array is sent as the data field.
            await new ReportIntegrationService().Send(r => saved = r, report, true, new Version(1, 2, 3, 4), false,
                new byte[] { 1 }, new byte[] { 2 }, new byte[] { 3 }, "computer", "devices", null);

            Assert.Same(report, saved);
            // The report handed back carries the running version, while the body still reports the
            // version it had before.
            Assert.Equal("1.2.3.4", saved.LastReportedVersion);
            var body = Server.Reports.Single()["body"];
            Assert.Equal("1.0.0.0", (string)body["last_reported_version"]);
            Assert.Equal(Convert.ToBase64String(new byte[] { 3 }), (string)body["data"]);
            Assert.True((bool)body["has_recording_configuration"]);
        }

        [Fact]
        public async Task Send_ServerUnreachable_DoesNotHandTheReportOn()
        {
            // A free port with nothing listening makes the post fail.
            PointServicesAt("http://127.0.0.1:" + FreePort() + "/");
            var called = false;
            var report = new LegacyInstallationReport { LastReportedVersion = "1.0.0.0" };

            await new ReportIntegrationService().Send(r => called = true, report, false, new Version(1, 2), true, null, null, null, null, null, null);

            // On failure the callback is never called and the report keeps its old version.
            Assert.False(called);
            Assert.Equal("1.0.0.0", report.LastReportedVersion);
        }

        [Fact]
        public async Task ReportCallazoCloudElasticSearch_SendsTheOperationAndTheMachineId()
        {
            var registry = new FakeRegistry();

            await new IBCloudReportService(new ReportIntegrationService(), registry).ReportCallazoCloudElasticSearch("Import", Account, "installation-1");

            var body = Server.Reports.Single()["body"];
            Assert.Equal("Import", (string)body["event_type"]);
            Assert.Equal(Account, (string)body["account_login"]);
            // The machine id is the Base64 of the hash CryptoUtils derives from the registry
            // serial.
            Assert.Equal(Convert.ToBase64String(CryptoUtils.GetHashFromSerial(registry.Serial)), (string)body["client_id"]);
        }

        [Fact]
        public async Task ReportCallazoCloudElasticSearch_WithoutSerial_SendsAnEmptyMachineId()
        {
            await new IBCloudReportService(new ReportIntegrationService(), new FakeRegistry { Serial = null }).ReportCallazoCloudElasticSearch("Import", Account, "installation-1");

            // With no serial the client_id is sent as an empty string, not left out.
            Assert.Equal("", (string)Server.Reports.Single()["body"]["client_id"]);
        }
    }
}
