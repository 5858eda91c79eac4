using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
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
            return System.Web.HttpUtility.ParseQueryString(location.Query)["code"];
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("VALVOTEC_CLOUD_URL", null);
            Server.Dispose();
        }
    }

    public class FakeRegistry : IRegistryService
    {
        public byte[] Serial { get; set; } = { 1, 2, 3, 4 };

        public object GetHKLMValue(string value) => value == "Serial" ? Serial : null;
    }

    public class FakeSystemSettings : ISystemSettingsService
    {
        public int Reloads { get; private set; }

        public SystemSettings GetCurrentSettings() => SystemSettings.GetDefaultSettings();

        public void ReloadSystemSettings() => Reloads++;

        public string GetInstallationId() => "installation-1";

        public Task RememberCloudLogin(string userName, string password) => Task.CompletedTask;
    }

    /// <summary>
    /// A test that needs the database; skipped, with the reason, while the database cannot be made.
    /// </summary>
    public sealed class DatabaseFactAttribute : FactAttribute
    {
        public DatabaseFactAttribute()
        {
            if (CloudTestDatabase.Problem.Value != null)
            {
                Skip = "The database cannot be made: " + CloudTestDatabase.Problem.Value;
            }
        }
    }

    /// <summary>
    /// The database of the tests: one SQLite file through the SQL Server Compact stand-in.
    /// </summary>
    public static class CloudTestDatabase
    {
        private static readonly object Lock = new object();
        private static bool _configured;

        public static readonly Lazy<string> Problem = new Lazy<string>(() =>
        {
            Configure();
            try
            {
                using (var context = new ValvoTec.Persistence.DatabaseContext())
                {
                    context.SystemSettings.Any();
                }
                return null;
            }
            catch (Exception ex)
            {
                return ex.GetBaseException().Message;
            }
        });

        public static void Configure()
        {
            lock (Lock)
            {
                if (_configured)
                {
                    return;
                }
                var folder = Path.Combine(Path.GetTempPath(), "valvotec-tests-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                AppDomain.CurrentDomain.SetData("DataDirectory", folder);
                // The default settings row names a folder under Program Files, which Windows sets.
                foreach (var variable in new[] { "ProgramFiles", "ProgramFiles(x86)" })
                {
                    Environment.SetEnvironmentVariable(variable, Environment.GetEnvironmentVariable(variable) ?? folder);
                }
                DbConfiguration.SetConfiguration(new SqliteDbConfiguration());
                _configured = true;
            }
        }
    }
}
