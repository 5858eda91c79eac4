/*
 * Runs GuardianService against the local cloud test server that CloudServerTest provides. Most
 * tests start from SignedIn, which gets a grant from the server and exchanges it for tokens. The
 * test then checks token validation, refresh login, compatibility limits, video device create,
 * read, update and delete, error statuses, an unreachable server and the analytics report. Tests
 * change the server's state directly through Server (expiring tokens, raising the minimum version,
 * reading stored devices and reports) and read the results back through the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core.Enums;
using ValvoTec.Model.Guardian.Request;
using ValvoTec.Service;
using Xunit;

namespace ValvoTec.Tests
{
    public class GuardianServiceTests : CloudServerTest
    {
        /// <summary>
        /// A new service for each call, so no token or limit carries over between services.
        /// </summary>
        private static GuardianService NewService() => new GuardianService(new IBCloudReportService(new ReportIntegrationService(), new FakeRegistry()));

        /// <summary>
        /// Grant returns an authorization grant for the redirect URI, and GetRefreshToken exchanges
        /// it. The test stops here unless the exchange returns OK.
        /// </summary>
        private async Task<GuardianService> SignedIn()
        {
            var guardian = NewService();
            Assert.Equal(HttpStatusCode.OK, await guardian.GetRefreshToken(await Grant(RedirectUri)));
            return guardian;
        }

        /// <summary>
        /// One device with one channel; the serial number is what tells devices apart on the
        /// account.
        /// </summary>
        internal static VideoDevicesRequest Device(string serial, string name) => new VideoDevicesRequest
        {
            type = "NVR",
            serial_number = serial,
            data = new Data
            {
                name = name,
                ipv4 = "127.0.0.2",
                service_port = 37777,
                channels = new List<Channel> { new Channel { index = 1, name = "Gate", order = 1 } }
            }
        };

        [Fact]
        public async Task GetRefreshToken_GrantOfTheAccount_GivesATokenThatIsValid()
        {
            var guardian = await SignedIn();

            Assert.False(string.IsNullOrEmpty(guardian.Token));
            // The service keeps the access token from the token response as its Token, and takes
            // the account as its UserName.
            Assert.Equal(guardian.Token, guardian.TokenResponse.access_token);
            Assert.Equal(HttpStatusCode.OK, await guardian.CheckToken());
            Assert.Equal(Account, guardian.UserName);
        }

        [Fact]
        public async Task SignIn_WrongPassword_GivesNoGrant_AndAnInventedGrantIsRefused()
        {
            // Signing in with a bad password gives 401 and no redirect Location, so no grant
            // exists to exchange.
            var page = await SignInPage(Account, "wrong", RedirectUri, "state");
            var guardian = NewService();

            Assert.Equal(HttpStatusCode.Unauthorized, page.StatusCode);
            Assert.Null(page.Headers.Location);
            // An invented grant gets 400 and leaves Token null, and checking a missing token gives
            // 401.
            Assert.Equal(HttpStatusCode.BadRequest, await guardian.GetRefreshToken("invented"));
            Assert.Null(guardian.Token);
            Assert.Equal(HttpStatusCode.Unauthorized, await guardian.CheckToken());
        }

        [Fact]
        public async Task Login_AfterTheTokenExpired_GetsANewOne()
        {
            var guardian = await SignedIn();
            // Only the access token expires, so Login can still use the stored refresh token to
            // get a new one.
            Server.ExpireAccessTokens();

            Assert.Equal(HttpStatusCode.Unauthorized, await guardian.CheckToken());
            Assert.Equal(HttpStatusCode.OK, await guardian.Login());
            Assert.Equal(HttpStatusCode.OK, await guardian.CheckToken());
        }

        [Fact]
        public async Task Login_WithoutOrWithAnUnknownRefreshToken_IsRefused()
        {
            var guardian = NewService();

            // With no refresh token Login gives 401; with one the server does not know it gives
            // 400.
            Assert.Equal(HttpStatusCode.Unauthorized, await guardian.Login());
            guardian.RefreshToken = "unknown";
            Assert.Equal(HttpStatusCode.BadRequest, await guardian.Login());
        }

        [Fact]
        public async Task ValidateTokenCompatibilty_TakesTheServerLimits_OrRefusesOlderSoftware()
        {
            var guardian = await SignedIn();

            // A successful check also stores the server's limits, read here as 2 for both gets and
            // posts.
            Assert.True((bool)(await guardian.ValidateTokenCompatibilty())["status"]);
            Assert.Equal(2, guardian.Max_get);
            Assert.Equal(2, guardian.Max_post);

            // the parts are compared one by one: 1.1.10 is older than this software
            Server.MinVideoDevicesVersion = "1.1.10";
            Assert.True((bool)(await guardian.ValidateTokenCompatibilty())["status"]);

            // A minimum newer than this software is refused, with both status false and isError
            // true.
            Server.MinVideoDevicesVersion = "9.9.9";
            var refused = await guardian.ValidateTokenCompatibilty();
            Assert.False((bool)refused["status"]);
            Assert.True((bool)refused["isError"]);
        }

        [Fact]
        public async Task Compatibility_ReadsTheServerValues()
        {
            var compatibility = await (await SignedIn()).Compatibility();

            // These are the server's compatibility values: a minimum video device version of
            // "1.0.0" and an upload list size of 2.
            Assert.Equal("1.0.0", compatibility.valvotec_min_version_compatibility.video_devices);
            Assert.Equal(2, compatibility.valvotec_api_upload_max_list_size);
        }

        [Fact]
        public async Task PostVideoDevices_UploadsInChunks_AndGetVideoDevicesReadsEveryPage()
        {
            var guardian = await SignedIn();
            // Run first so the limits are 2. Three devices then go up as a chunk of two and a
            // chunk of one, and reading must follow more than one page.
            await guardian.ValidateTokenCompatibilty();

            var posted = await guardian.PostVideoDevices(new List<VideoDevicesRequest> { Device("SN1", "One"), Device("SN2", "Two"), Device("SN3", "Three") });
            var read = await guardian.GetVideoDevices();

            Assert.True((bool)posted["status"]);
            Assert.True(read.IsSucess);
            // The results come back in posting order, with the third device's channel intact and a
            // device_id assigned by the server to each one.
            Assert.Equal(new[] { "SN1", "SN2", "SN3" }, read.response.results.Select(r => r.serial_number).ToArray());
            Assert.Equal("Gate", read.response.results[2].data.channels[0].name);
            Assert.All(read.response.results, r => Assert.False(string.IsNullOrEmpty(r.device_id)));
        }

        [Fact]
        public async Task PostVideoDevices_DeviceAlreadyOnTheAccount_IsAnError()
        {
            var guardian = await SignedIn();
            await guardian.PostVideoDevices(new List<VideoDevicesRequest> { Device("SN1", "One") });

            var again = await guardian.PostVideoDevices(new List<VideoDevicesRequest> { Device("SN1", "One") });

            Assert.True((bool)again["isError"]);
            // The dictionary carries the server's Conflict status for a serial number already on
            // the account.
            Assert.Equal(HttpStatusCode.Conflict, again["statusCode"]);
        }

        [Fact]
        public async Task PutVideoDevices_ChangesTheAccountsDevice_AndRefusesAnUnknownOne()
        {
            var guardian = await SignedIn();
            await guardian.PostVideoDevices(new List<VideoDevicesRequest> { Device("SN1", "One") });

            var changed = await guardian.PutVideoDevices(new List<VideoDevicesRequest> { Device("SN1", "Renamed") });
            // SN9 was never posted, so its update fails while SN1's succeeds.
            var unknown = await guardian.PutVideoDevices(new List<VideoDevicesRequest> { Device("SN9", "Nine") });

            Assert.True((bool)changed["status"]);
            Assert.Equal("Renamed", (await guardian.GetVideoDevices()).response.results.Single().data.name);
            Assert.False((bool)unknown["status"]);
        }

        [Fact]
        public async Task GetVideoDevicesById_ReadsThatDevice()
        {
            var guardian = await SignedIn();
            await guardian.PostVideoDevices(new List<VideoDevicesRequest> { Device("SN1", "One"), Device("SN2", "Two") });
            // The second result's id, so the lookup must find SN2 and not simply the first device.
            var id = (await guardian.GetVideoDevices()).response.results[1].device_id;

            var found = await guardian.GetVideoDevicesById(id);

            Assert.Equal("SN2", found.results.Single().serial_number);
        }

        [Fact]
        public async Task DeleteVideoDevices_RemovesTheDevice_AndFailsOnAnUnknownOne()
        {
            var guardian = await SignedIn();
            await guardian.PostVideoDevices(new List<VideoDevicesRequest> { Device("SN1", "One") });
            var id = (await guardian.GetVideoDevices()).response.results[0].device_id;

            Assert.True((bool)(await guardian.DeleteVideoDevices(id))["status"]);
            Assert.Empty((await guardian.GetVideoDevices()).response.results);
            // Deleting the same id a second time fails, because the server no longer has it.
            Assert.False((bool)(await guardian.DeleteVideoDevices(id))["status"]);
        }

        [Fact]
        public async Task DeleteCallazoAccountVideoDevices_DeletesThem_AndNamesTheOnesNotFound()
        {
            var guardian = await SignedIn();
            await guardian.PostVideoDevices(new List<VideoDevicesRequest> { Device("SN1", "One") });
            var id = (await guardian.GetVideoDevices()).response.results[0].device_id;

            // One real id and one that does not exist: the overall status is still true, and only
            // the missing id is listed under "failed".
            var result = await guardian.DeleteCallazoAccountVideoDevices(new List<DeleteCallazoAccountVideoDevicesRequest>
            {
                new DeleteCallazoAccountVideoDevicesRequest { Id = "1", device_id = id },
                new DeleteCallazoAccountVideoDevicesRequest { Id = "2", device_id = "missing" }
            });

            Assert.True((bool)result["status"]);
            Assert.Equal(new List<string> { "missing" }, result["failed"]);
            // The server's own store confirms the real device was removed.
            Assert.Empty(Server.Devices);
        }

        [Fact]
        public async Task GetVideoDevices_WithoutAValidToken_Fails()
        {
            var guardian = NewService();
            // A token the server never issued: the read fails and returns no response body.
            guardian.Token = "invented";

            var result = await guardian.GetVideoDevices();

            Assert.False(result.IsSucess);
            Assert.Null(result.response);
        }

        [Fact]
        public async Task CheckToken_ServerUnreachable_GivesNoStatus()
        {
            var guardian = await SignedIn();
            // Points the services at a port from FreePort, which the test expects nothing to
            // answer. With no HTTP reply, the status comes back as 0.
            PointServicesAt("http://127.0.0.1:" + FreePort() + "/");

            Assert.Equal((HttpStatusCode)0, await guardian.CheckToken());
            Assert.False((await guardian.GetVideoDevices()).IsSucess);
        }

        [Fact]
        public async Task SendInformationElastic_ReportsTheOperationWithTheAccount()
        {
            var guardian = await SignedIn();
            guardian.AccountLogin = Account;
            guardian.InstalationId = "installation-1";

            // Not awaited here; the report is sent in the background, so WaitForReport polls for
            // it.
            guardian.SendInformationElastic(ElasticType.Export_UniqueAccountdevice);

            var report = await WaitForReport();
            Assert.Equal("callazo-cloud-analytics", (string)report["type"]);
            Assert.Equal("Export_UniqueAccountdevice", (string)report["event_type"]);
            Assert.Equal(Account, (string)report["account_login"]);
            Assert.Equal("installation-1", (string)report["installation_id"]);
        }

        /// <summary>
        /// Polls up to 100 times at 50 ms, about 5 seconds, while no report has arrived. Single
        /// then fails unless exactly one report came, and its body is returned.
        /// </summary>
        private async Task<Newtonsoft.Json.Linq.JObject> WaitForReport()
        {
            for (int i = 0; i < 100 && Server.Reports.Count == 0; i++)
            {
                await Task.Delay(50);
            }
            return (Newtonsoft.Json.Linq.JObject)Server.Reports.Single()["body"];
        }
    }
}
