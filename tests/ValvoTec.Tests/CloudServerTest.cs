/*
 * Gives each test of the cloud-server collection a running server on a port the operating system
 * picked, and points the services at it through the VALVOTEC_CLOUD_URL environment variable.
 * Dispose clears that variable and then disposes the server. SignInPage posts the account form to
 * the server's oauth2/authorize endpoint without following redirects. Grant uses it to read the
 * code from the query of the redirect's Location header. The collection runs without parallelism
 * because the environment variable is process-wide state that every test here rewrites.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using ValvoTec.Stubs.CloudServer;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// DisableParallelization keeps this collection from running alongside other collections, so no
    /// other test reads VALVOTEC_CLOUD_URL while it points at a server of this class.
    /// </summary>
    [CollectionDefinition("Cloud server", DisableParallelization = true)]
    public class CloudServerCollection
    {
    }

    /// <summary>
    /// Starts the cloud stand-in on a free loopback port for each test and points the services at
    /// it; the tests of this collection run one at a time.
    /// </summary>
    [Collection("Cloud server")]
    public abstract class CloudServerTest : IDisposable
    {
        protected const string Account = "ana@example.com";
        protected const string AccountPassword = "Senha-123";

        /// <summary>
        /// The server is started before the services are pointed at its BaseUrl, so a service read
        /// of the variable never finds a server that is not yet listening.
        /// </summary>
        protected CloudServerTest()
        {
            Server = new CloudServer(FreePort(), Account, AccountPassword);
            Server.Start();
            PointServicesAt(Server.BaseUrl);
        }

        protected CloudServer Server { get; }

        protected static void PointServicesAt(string url)
        {
            Environment.SetEnvironmentVariable("VALVOTEC_CLOUD_URL", url);
        }

        /// <summary>
        /// Binding to port 0 makes the operating system choose an unused loopback port. Stopping
        /// the listener releases that port for the server to bind.
        /// </summary>
        protected static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// What a browser does on the sign-in page: posts the account; a grant comes back as a
        /// redirect, which is not followed here.
        /// </summary>
        protected async Task<HttpResponseMessage> SignInPage(string user, string password, string redirectUri, string state)
        {
            // AllowAutoRedirect is off so that the 3xx answer, with its Location header, comes
            // back to the caller instead of being followed to the redirect URI.
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                return await client.PostAsync(Server.BaseUrl + "oauth2/authorize", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["username"] = user,
                    ["password"] = password,
                    ["redirect_uri"] = redirectUri,
                    ["state"] = state,
                    ["client_id"] = "valvotec-desktop"
                }));
            }
        }

        /// <summary>
        /// The loopback address the services give the sign-in page for its answer.
        /// </summary>
        protected static string RedirectUri => new ValvoTec.Service.CallazoUniqueAccountService(null, null, new FakeSystemSettings(), new ValvoTec.Service.ReportIntegrationService(), new FakeRegistry()).GenerateUriRequest().RedirectURI;

        protected async Task<string> Grant(string redirectUri)
        {
            var location = (await SignInPage(Account, AccountPassword, redirectUri, "state")).Headers.Location;
            // The grant is the "code" parameter of the redirect's query. For example, a Location
            // ending "?code=abc&state=state" gives "abc".
            return System.Web.HttpUtility.ParseQueryString(location.Query)["code"];
        }

        public void Dispose()
        {
            // The variable is cleared before the server goes away, so services built after this
            // test fall back to their own default URL.
            Environment.SetEnvironmentVariable("VALVOTEC_CLOUD_URL", null);
            Server.Dispose();
        }
    }

    /// <summary>
    /// Answers only the "Serial" value, with the settable Serial bytes; any other name reads as
    /// null.
    /// </summary>
    public class FakeRegistry : IRegistryService
    {
        public byte[] Serial { get; set; } = { 1, 2, 3, 4 };

        public object GetHKLMValue(string value) => value == "Serial" ? Serial : null;
    }

    /// <summary>
    /// Serves one fixed SystemSettings instance and a fixed installation id. It counts reload
    /// requests so tests can check them, and completes RememberCloudLogin at once.
    /// </summary>
    public class FakeSystemSettings : ISystemSettingsService
    {
        public int Reloads { get; private set; }

        public SystemSettings Current { get; } = new SystemSettings();

        public SystemSettings GetCurrentSettings() => Current;

        public void ReloadSystemSettings() => Reloads++;

        public string GetInstallationId() => "installation-1";

        public Task RememberCloudLogin(string userName, string password) => Task.CompletedTask;
    }
}
