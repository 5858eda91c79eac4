/*
 * Checks, against the shared test database, that a remembered cloud login can be read by a second
 * settings service on its own context. It then checks that remembering empty strings clears both
 * fields back to null while the installation id stays the same. Finally it checks that access
 * control with an empty server address answers InvalidSettings and reports itself as not running.
 */
using System.Threading.Tasks;
using ValvoTec.Model.Enums;
using ValvoTec.Service;
using Xunit;

namespace ValvoTec.Tests
{
    [Collection("Database")]
    public class SystemSettingsServiceTests
    {
        [Fact]
        public async Task TheCloudLoginIsRememberedAndForgottenAndTheInstallationIdStays()
        {
            var service = new SystemSettingsService(TestDatabase.NewContext());
            await service.RememberCloudLogin("ana@example.com", "cloud-pass");

            // A second service on a fresh context reads what the first one saved, so these asserts
            // show the login reached the database and did not just stay in one service's memory.
            var reloaded = new SystemSettingsService(TestDatabase.NewContext());
            Assert.Equal("ana@example.com", reloaded.GetCurrentSettings().CloudUsername);
            Assert.Equal("cloud-pass", reloaded.GetCurrentSettings().SavedCloudPassword);
            Assert.Equal(service.GetInstallationId(), reloaded.GetInstallationId());

            await service.RememberCloudLogin("", "");
            // The second service read its settings before they were cleared, so it reloads before
            // the null asserts.
            reloaded.ReloadSystemSettings();
            Assert.Null(reloaded.GetCurrentSettings().CloudUsername);
            Assert.Null(reloaded.GetCurrentSettings().SavedCloudPassword);
        }

        [Fact]
        public async Task AccessControlRefusesToSignInWithoutItsServer()
        {
            var service = new AccessControlService(new SystemSettingsService(TestDatabase.NewContext())) { ServerAddress = "", ServerPort = "8080", WebPagePort = "80" };

            Assert.Equal(AccessControlResponseStatus.InvalidSettings, await service.AuthenticateAsync());
            Assert.False(service.GetAccessControlServiceStatus());
        }
    }
}
