/*
 * Runs the cloud sign-in view model and the device export view model against the base class's
 * Server and the test database. The sign-in test checks that a wrong password returns false and
 * that a good login saves the user name and password in the system settings. The export test
 * obtains tokens directly, saves them in the settings, creates a uniquely named device, then ticks
 * and exports it. It polls because loading and exporting finish in the background. It then removes
 * the device and blanks the tokens again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.Service;
using ValvoTec.ViewModel.ImportDevice;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The cloud sign-in and the export of the device list to the ValvoTec account, over the
    /// cloud stand-in and the test database.
    /// </summary>
    public class CloudLoginViewModelTests : CloudServerTest
    {
        private readonly Mock<IViewManager> _viewManager = ViewManagerMock.New();

        public CloudLoginViewModelTests()
        {
            Assert.NotNull(TestDatabase.Directory);
        }

        /// <summary>
        /// Each call builds a new service over a new context, so reads see what was saved, not
        /// cached entities.
        /// </summary>
        private static SystemSettingsService Settings() => new SystemSettingsService(TestDatabase.NewContext());

        [Fact]
        public async Task IntegrationLogin_SignsInWithTheAccountAndRemembersIt_AndRefusesAWrongPassword()
        {
            var login = new IntegrationLoginViewModel(new CallazoCloudService(), Settings(), null, null) { UserName = Account, Password = "wrong" };
            // Credentials are cleared before and after, so none saved earlier can affect this
            // login and none are left behind.
            login.clearPasswordAndUser();
            Assert.False(await login.Login());

            login.Password = AccountPassword;
            Assert.True(await login.Login());

            var remembered = Settings().GetCurrentSettings();
            Assert.True(login.IsValid);
            // Both remembered values are compared at once as a tuple.
            Assert.Equal((Account, AccountPassword), (remembered.CloudUsername, remembered.SavedCloudPassword));
            login.clearPasswordAndUser();
        }

        [Fact]
        public async Task ExportToTheAccount_SendsTheTickedDeviceWithItsConnection()
        {
            var guardian = new GuardianService(new IBCloudReportService(new ReportIntegrationService(), new FakeRegistry()));
            // The grant from the sign-in page is exchanged directly, with no browser step, and
            // must give OK.
            Assert.Equal(HttpStatusCode.OK, await guardian.GetRefreshToken(await Grant(RedirectUri)));
            using (var context = TestDatabase.NewContext())
            {
                context.CurrentSystemSettings.GuardianToken = guardian.Token;
                context.CurrentSystemSettings.GuardianRefreshToken = guardian.RefreshToken;
                context.SaveChanges();
            }
            // No adapters: the device is only stored.
            var devices = new DeviceService(TestDatabase.NewContext, Mock.Of<Autofac.Features.Indexed.IIndex<ManufacturerType, ICameraSDK>>());
            // A random serial, "SN" plus ten upper-case hex digits, makes the Single lookups below
            // match only this device.
            var serial = "SN" + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant();
            devices.CreateOrUpdate(new Device { Name = "E-" + serial, SerialNumber = serial, Address = "10.9.8.7", Port = 37777, Password = "pw", ConnectionMethod = DeviceConnectionMethod.Ip, DeviceGroup = new DeviceGroup { Name = "G-" + serial } });
            var login = new Mock<ILoginWebViewModel>();
            // The sign-in view model reports the account email, and the confirmation list modal is
            // accepted at once through confirm(true).
            login.Setup(l => l.GetUserInformation(It.IsAny<string>())).Returns(new Hashtable { ["email"] = Account });
            _viewManager.Setup(v => v.GetLoginWebViewModel()).Returns(login.Object);
            _viewManager.Setup(v => v.ShowConfirmationListMessageModal(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<List<string>>(), It.IsAny<Action<bool>>(), It.IsAny<bool>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()))
                .Callback<string, string, List<string>, Action<bool>, bool, string, string, string>((t, m, l, confirm, b, c, m1, m2) => confirm(true));
            var export = new ExportDeviceValvoTecViewModel(new ExportService(TestDatabase.NewContext, Settings()), guardian, _viewManager.Object, Settings());
            // Polls up to 100 times at 100 ms, about ten seconds, until loading ends and the new
            // serial appears. If it never does, the Single below fails.
            for (var i = 0; i < 100 && (export.IsLoading || export.ListDeviceDto.All(d => d.SerialNumber != serial)); i++)
                Thread.Sleep(100);

            export.ListDeviceDto.Single(d => d.SerialNumber == serial).IsSelectedItem = true;
            export.ExportCommand.Execute(null);
            // The message comes after the server has the device.
            for (var i = 0; i < 100 && _viewManager.Invocations.All(c => c.Method.Name != nameof(IViewManager.ShowWarningMessageModal)); i++)
                Thread.Sleep(100);

            // The server must hold the device with its address as ipv4, its connection method as
            // "ipv4" and its local name.
            var sent = Server.Devices.Single(d => (string)d["serial_number"] == serial)["data"];
            Assert.Equal(("10.9.8.7", "ipv4", "E-" + serial), ((string)sent["ipv4"], (string)sent["connection_method"], (string)sent["name"]));
            _viewManager.Verify(v => v.ShowWarningMessageModal("NameHub", "ExportSucessful", null, false, null, null, "ConfirmButton", true));
            // Cleanup deletes the device and blanks both tokens so later tests start without them.
            devices.Delete(devices.GetAll().Single(d => d.SerialNumber == serial).Id);
            using (var context = TestDatabase.NewContext())
            {
                context.CurrentSystemSettings.GuardianToken = context.CurrentSystemSettings.GuardianRefreshToken = string.Empty;
                context.SaveChanges();
            }
        }
    }
}
