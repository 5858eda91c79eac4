/*
 * Drives the unique-account service end to end against the base class's Server. Each test signs in
 * through a browser-like HTTP round trip and then exchanges the captured grant for tokens. It then
 * checks the status, the saved settings, the raised events and what the server now holds. The
 * constructor gives the service the same GuardianService the tests hold, so setting
 * _guardian.Token or RefreshToken changes what the service itself sends. Every feedback and status
 * event is recorded in order, and tests compare those lists as exact sequences. Settings are read
 * back through new database contexts, so a test sees what the service saved and not only objects
 * in memory.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using ValvoTec.Core.Enums;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Guardian.Request;
using ValvoTec.Persistence;
using ValvoTec.Service;
using Channel = ValvoTec.Model.Devices.Channel;
using Xunit;

namespace ValvoTec.Tests
{
    public class CallazoUniqueAccountServiceTests : CloudServerTest
    {
        /// <summary>
        /// Shared with _account, so tampering with its tokens here changes the tokens the service
        /// uses.
        /// </summary>
        private readonly GuardianService _guardian;
        /// <summary>
        /// Handed to the service; tests read _settings.Current to see the settings the service
        /// keeps in memory, apart from the database copy.
        /// </summary>
        private readonly FakeSystemSettings _settings = new FakeSystemSettings();
        private readonly CallazoUniqueAccountService _account;
        /// <summary>
        /// These lists are filled by the handlers below in the order the events are raised; xUnit
        /// builds a new instance per test, so they start empty in every test.
        /// </summary>
        private readonly List<UniqueAccountFeedback> _feedback = new List<UniqueAccountFeedback>();
        private readonly List<UniqueAccountConnectionStatus> _statuses = new List<UniqueAccountConnectionStatus>();

        public CallazoUniqueAccountServiceTests()
        {
            _guardian = new GuardianService(new IBCloudReportService(new ReportIntegrationService(), new FakeRegistry()));
            // The context factory is a lambda, so the service opens its own new context for each
            // use instead of sharing one with the test.
            _account = new CallazoUniqueAccountService(_guardian, () => TestDatabase.NewContext(), _settings, new ReportIntegrationService(), new FakeRegistry());
            _account.UniqueAccountFeedbackChanged += (s, e) => _feedback.Add(e.FeedbackStatus);
            _account.UniqueAccountStatusChanged += (s, e) => _statuses.Add(e.Status);
        }

        /// <summary>
        /// Blanks the saved tokens and user name with empty strings, not null, so a test starts
        /// without a stored sign-in.
        /// </summary>
        private static void ClearSettings()
        {
            WithSettings(s =>
            {
                s.GuardianToken = s.GuardianRefreshToken = s.ValvoTecUserName = "";
            });
        }

        /// <summary>
        /// Loads CurrentSystemSettings in a new context, applies the optional change, saves and
        /// returns the entity. With no change it only reads the saved values. The context is
        /// disposed before returning, so treat the result as a snapshot to read.
        /// </summary>
        private static SystemSettings WithSettings(Action<SystemSettings> change = null)
        {
            using (var context = TestDatabase.NewContext())
            {
                var settings = context.CurrentSystemSettings;
                change?.Invoke(settings);
                context.SaveChanges();
                return settings;
            }
        }

        /// <summary>
        /// The browser's part of signing in: the sign-in page, then back to the service's listener.
        /// </summary>
        private async Task<HttpStatusCode> SignInWithBrowser(string password, string state = null)
        {
            // The request is generated first because its RedirectURI and State go into the sign-in
            // page call. The listener starts before the page is asked, so the later redirect has
            // somewhere to land.
            var request = _account.GenerateUriRequest();
            var listening = _account.StartListener();
            // A caller-given state replaces request.State to simulate the answer to a different
            // request.
            var page = await SignInPage(Account, password, request.RedirectURI, state ?? request.State);
            // Anything but a redirect means the page refused the credentials. The listener is then
            // stopped, and its task must complete with null, meaning no grant was captured.
            if (page.StatusCode != HttpStatusCode.Redirect)
            {
                _account.StopListener();
                Assert.Null(await listening);
                return page.StatusCode;
            }
            using (var browser = new HttpClient())
            {
                // Following the Location header plays the browser's redirect back to the listener.
                // The listener task must then give a non-null result, and the status of this call
                // is what the method returns.
                var back = await browser.GetAsync(page.Headers.Location);
                Assert.NotNull(await listening);
                return back.StatusCode;
            }
        }

        [Fact]
        public async Task SigningIn_ExchangesTheGrantForTokens()
        {
            Assert.Equal(HttpStatusCode.OK, await SignInWithBrowser(AccountPassword));

            // With a captured grant, ExchangeToken(false) returns true and raises AccountLoggedIn
            // and Linked exactly once each.
            Assert.True(await _account.ExchangeToken(false));

            Assert.Equal(UniqueAccountConnectionStatus.Linked, _account.GetUniqueAccountStatus());
            Assert.Equal(HttpStatusCode.OK, await _guardian.CheckToken());
            Assert.Equal(Account, _account.AccountEmail());
            Assert.Equal(new[] { UniqueAccountFeedback.AccountLoggedIn }, _feedback.ToArray());
            Assert.Equal(new[] { UniqueAccountConnectionStatus.Linked }, _statuses.ToArray());
        }

        [Fact]
        public async Task SigningIn_KeepsTheTokensInTheSettings()
        {
            // Clearing first makes the comparisons below prove that the exchange wrote these
            // values, not that older ones remained.
            ClearSettings();
            await SignInWithBrowser(AccountPassword);

            await _account.ExchangeToken(false);

            var settings = WithSettings();
            Assert.Equal(_guardian.Token, settings.GuardianToken);
            Assert.Equal(_guardian.RefreshToken, settings.GuardianRefreshToken);
            Assert.Equal(Account, settings.ValvoTecUserName);
            // The token must reach both the database and the service's in-memory settings, and
            // ContaCallazoStatus must turn true.
            Assert.Equal(_guardian.Token, _settings.Current.GuardianToken);
            Assert.True(_settings.Current.ContaCallazoStatus);
        }

        [Fact]
        public async Task SigningIn_WrongPassword_LeavesNoGrant()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, await SignInWithBrowser("wrong"));

            // As asserted, the call with true reports nothing, while the same failure with false
            // raises AuthorizationResponseError; the flag decides only whether the failure is
            // reported.
            Assert.False(await _account.ExchangeToken(true));
            Assert.Empty(_feedback);
            Assert.False(await _account.ExchangeToken(false));
            Assert.Equal(new[] { UniqueAccountFeedback.AuthorizationResponseError }, _feedback.ToArray());
            Assert.Equal(UniqueAccountConnectionStatus.NotLinked, _account.GetUniqueAccountStatus());
        }

        [Fact]
        public async Task SigningIn_AnswerOfAnotherRequest_IsRefused()
        {
            await SignInWithBrowser(AccountPassword, "other-state");

            Assert.False(await _account.ExchangeToken(false));
            // A state mismatch yields two events in this order: InvalidStateError first, then
            // AuthorizationResponseError.
            Assert.Equal(new[] { UniqueAccountFeedback.InvalidStateError, UniqueAccountFeedback.AuthorizationResponseError }, _feedback.ToArray());
        }

        [Fact]
        public async Task TokenValidate_RefreshesAnExpiredToken()
        {
            await SignInWithBrowser(AccountPassword);
            await _account.ExchangeToken(false);
            var oldToken = _guardian.Token;
            // After the server expires access tokens, TokenValidate must obtain a different token,
            // keep the status Linked and set a last-checked time other than default(DateTime).
            Server.ExpireAccessTokens();

            Assert.True(await _account.TokenValidate());

            Assert.NotEqual(oldToken, _guardian.Token);
            Assert.Equal(UniqueAccountConnectionStatus.Linked, _account.GetUniqueAccountStatus());
            Assert.Equal(2, _guardian.Max_get);
            Assert.NotEqual(default(DateTime), _account.GetLastCheckedTime());
        }

        [Fact]
        public async Task TokenValidate_ReadsTheTokensFromTheSettings_AndKeepsTheRefreshedOnes()
        {
            ClearSettings();
            await SignInWithBrowser(AccountPassword);
            await _account.ExchangeToken(false);
            Server.ExpireAccessTokens();
            // With the in-memory token nulled, TokenValidate can only use the tokens saved by the
            // exchange, and the refreshed token must be written back to the settings.
            _guardian.Token = null;

            Assert.True(await _account.TokenValidate());

            Assert.Equal(_guardian.Token, WithSettings().GuardianToken);
        }

        [Fact]
        public async Task TokenValidate_WithoutTokens_IsNotLinked()
        {
            // With empty saved tokens, validation returns false and the status is NotLinked.
            ClearSettings();

            Assert.False(await _account.TokenValidate());
            Assert.Equal(UniqueAccountConnectionStatus.NotLinked, _account.GetUniqueAccountStatus());
        }

        [Fact]
        public async Task TokenValidate_RevokedTokens_AreInvalidAuthentication()
        {
            // Tokens the server never issued lead to InvalidAuthentication, a single
            // DeviceRequestTokenExpired event and a recorded time of the failed attempt.
            _guardian.Token = _guardian.RefreshToken = "revoked";

            Assert.False(await _account.TokenValidate());

            Assert.Equal(UniqueAccountConnectionStatus.InvalidAuthentication, _account.GetUniqueAccountStatus());
            Assert.Equal(new[] { UniqueAccountFeedback.DeviceRequestTokenExpired }, _feedback.ToArray());
            Assert.NotEqual(default(DateTime), _account.GetLastFailedAuthenticationAttempt());
        }

        [Fact]
        public async Task TokenValidate_ServerUnreachable_AuthenticationFailed()
        {
            _guardian.Token = "token";
            // Pointing the services at a local port from FreePort makes the request fail to
            // connect. This is reported as ConnectionFailed with status AuthenticationFailed,
            // unlike the rejected tokens above.
            PointServicesAt("http://127.0.0.1:" + FreePort() + "/");

            Assert.False(await _account.TokenValidate());

            Assert.Equal(UniqueAccountConnectionStatus.AuthenticationFailed, _account.GetUniqueAccountStatus());
            Assert.Equal(new[] { UniqueAccountFeedback.ConnectionFailed }, _feedback.ToArray());
        }

        [Fact]
        public async Task TokenValidate_SoftwareOlderThanTheServerWants_AsksForAnUpdate()
        {
            await SignInWithBrowser(AccountPassword);
            await _account.ExchangeToken(false);
            // Raising the server's minimum version makes validation fail. Contains is used because
            // other events may be raised along with SoftwareUpdateRequired.
            Server.MinVideoDevicesVersion = "9.9.9";

            Assert.False(await _account.TokenValidate());
            Assert.Contains(UniqueAccountFeedback.SoftwareUpdateRequired, _feedback);
        }

        [Fact]
        public async Task ReconnectAccount_WithTheSavedTokens_IsLinked()
        {
            ClearSettings();
            await SignInWithBrowser(AccountPassword);
            await _account.ExchangeToken(false);
            // A second service with its own GuardianService, built with null, holds no tokens in
            // memory, so ReconnectAccount must rely on what the first sign-in saved.
            var other = new CallazoUniqueAccountService(new GuardianService(null), () => TestDatabase.NewContext(), _settings, new ReportIntegrationService(), new FakeRegistry());

            Assert.True(await other.ReconnectAccount());
            Assert.Equal(UniqueAccountConnectionStatus.Linked, other.GetUniqueAccountStatus());
            Assert.Equal(Account, other.AccountEmail());
            // Logging out at the end keeps the saved tokens from staying in the settings after
            // this test.
            other.LogoutAccount().Wait();
        }

        [Fact]
        public async Task LogoutAccount_ForgetsTheTokens_HereAndAtTheServer()
        {
            await SignInWithBrowser(AccountPassword);
            await _account.ExchangeToken(false);
            // The refresh token is kept so the test can later check that the server no longer
            // accepts it.
            var refreshToken = _guardian.RefreshToken;

            await _account.LogoutAccount();

            Assert.Null(_guardian.Token);
            Assert.Equal(UniqueAccountConnectionStatus.NotLinked, _account.GetUniqueAccountStatus());
            Assert.Contains(UniqueAccountFeedback.AccountLoggedOut, _feedback);
            // Putting the old refresh token back and calling Login shows whether the server
            // revoked it; any status but OK means it did.
            _guardian.RefreshToken = refreshToken;
            Assert.NotEqual(HttpStatusCode.OK, await _guardian.Login());
        }

        [Fact]
        public async Task LogoutAccount_EmptiesTheSettings()
        {
            await SignInWithBrowser(AccountPassword);
            await _account.ExchangeToken(false);

            await _account.LogoutAccount();

            var settings = WithSettings();
            // Logout writes empty strings, as ClearSettings does, and turns ContaCallazoStatus off
            // in memory.
            Assert.Equal("", settings.GuardianToken);
            Assert.Equal("", settings.GuardianRefreshToken);
            Assert.False(_settings.Current.ContaCallazoStatus);
        }

        [Fact]
        public async Task CreateOrUpdateDevices_UploadsThenUpdates()
        {
            await SignInWithBrowser(AccountPassword);
            await _account.ExchangeToken(false);

            // The first call creates SN1, and the second call, with true, updates it. The third
            // call, without the flag, targets the same serial and fails with ExportFailed. The
            // server ends up with one device named Renamed.
            Assert.True(await _account.CreateOrUpdateDevices(new List<VideoDevicesRequest> { GuardianServiceTests.Device("SN1", "One") }));
            Assert.True(await _account.CreateOrUpdateDevices(new List<VideoDevicesRequest> { GuardianServiceTests.Device("SN1", "Renamed") }, true));
            Assert.False(await _account.CreateOrUpdateDevices(new List<VideoDevicesRequest> { GuardianServiceTests.Device("SN1", "Again") }));

            Assert.Equal("Renamed", (string)Server.Devices.Single()["data"]["name"]);
            Assert.Equal(new[] { UniqueAccountFeedback.AccountLoggedIn, UniqueAccountFeedback.ExportSuccess, UniqueAccountFeedback.ExportSuccess, UniqueAccountFeedback.ExportFailed }, _feedback.ToArray());
        }

        [Fact]
        public async Task ReloadDevices_KeepsTheAccountsDevices_AndRenamesTheLocalOnes()
        {
            await SignInWithBrowser(AccountPassword);
            await _account.ExchangeToken(false);
            // A random serial keeps this device apart from other rows in the test database, e.g.
            // "RL" plus the first eight hex digits of a new Guid in upper case.
            var serial = "RL" + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpper();
            long id;
            using (var context = TestDatabase.NewContext())
            {
                // The default group is reused when one exists; otherwise a new group is saved
                // along with the device.
                var device = new Device { Name = "Local name", SerialNumber = serial, DeviceGroup = context.DefaultGroup ?? new DeviceGroup { Name = "DefaultGroup" } };
                device.Channels.Add(new Channel { Name = "Local channel", Number = 1 });
                context.Device.Add(device);
                context.SaveChanges();
                id = device.Id;
            }
            // The account gets two devices: one with the local serial under a different name, and
            // one with no local match.
            await _guardian.PostVideoDevices(new List<VideoDevicesRequest> { GuardianServiceTests.Device(serial, "Cloud name"), GuardianServiceTests.Device("OTHER", "Other") });

            // Reloading must list both account devices and rename the matching local device and
            // its single channel from the account's data.
            Assert.True(await _account.ReloadDevices());

            Assert.Equal(2, _account.CurrentDevices().Count);
            using (var context = TestDatabase.NewContext())
            {
                var device = context.Device.Include(d => d.Channels).Single(d => d.Id == id);
                Assert.Equal("Cloud name", device.Name);
                Assert.Equal("Gate", device.Channels.Single().Name);
            }
        }

        [Fact]
        public async Task ReloadDevices_WithoutValidToken_Fails()
        {
            // A token the server never issued makes reloading fail with GetDevicesFailed as the
            // only event.
            _guardian.Token = "invented";

            Assert.False(await _account.ReloadDevices());
            Assert.Equal(new[] { UniqueAccountFeedback.GetDevicesFailed }, _feedback.ToArray());
        }

        [Fact]
        public async Task DeleteDevices_RemovesThem_AndNamesTheOnesNotFound()
        {
            await SignInWithBrowser(AccountPassword);
            await _account.ExchangeToken(false);
            await _guardian.PostVideoDevices(new List<VideoDevicesRequest> { GuardianServiceTests.Device("SN1", "One") });
            Assert.True(await _account.HasDevice());
            // The id the server assigned is read back from CurrentDevices, so the delete requests
            // use the server's own value.
            var id = _account.CurrentDevices().Single().device_id;

            var deleted = await _account.DeleteDevices(new List<DeleteCallazoAccountVideoDevicesRequest> { new DeleteCallazoAccountVideoDevicesRequest { device_id = id } });
            // Deleting the same id a second time returns false in Item1 and lists that id in
            // Item2.
            var notFound = await _account.DeleteDevices(new List<DeleteCallazoAccountVideoDevicesRequest> { new DeleteCallazoAccountVideoDevicesRequest { device_id = id } });

            Assert.True(deleted.Item1);
            Assert.Empty(_account.CurrentDevices());
            Assert.False(notFound.Item1);
            Assert.Equal(new List<string> { id }, notFound.Item2);
        }

        [Fact]
        public async Task HasDevice_EmptyAccount_IsFalse()
        {
            await SignInWithBrowser(AccountPassword);
            await _account.ExchangeToken(false);

            Assert.False(await _account.HasDevice());
        }

        [Fact]
        public void UpdateInstance_TakesTheStatusAndTime()
        {
            var checkedAt = new DateTime(2024, 5, 6, 7, 8, 9);

            // UpdateInstance sets the status and the last-checked time directly and raises one
            // status event.
            _account.UpdateInstance(UniqueAccountConnectionStatus.Linked, checkedAt);

            Assert.Equal(UniqueAccountConnectionStatus.Linked, _account.GetUniqueAccountStatus());
            Assert.Equal(checkedAt, _account.GetLastCheckedTime());
            Assert.Equal(new[] { UniqueAccountConnectionStatus.Linked }, _statuses.ToArray());
        }

        [Fact]
        public async Task ReportCallazoUniqueAccountElasticSearch_SendsTheOperationOfTheAccount()
        {
            await SignInWithBrowser(AccountPassword);
            await _account.ExchangeToken(false);

            // The report must carry its type, the signed-in email, the installation id and the
            // browser passed here.
            await _account.ReportCallazoUniqueAccountElasticSearch("Login", "GoogleChrome");

            var body = Server.Reports.Single()["body"];
            Assert.Equal("callazo-UniqueAccount-analytics", (string)body["type"]);
            Assert.Equal(Account, (string)body["account_login"]);
            Assert.Equal("installation-1", (string)body["installation_id"]);
            Assert.Equal("GoogleChrome", (string)body["browser_type"]);
        }
    }
}
