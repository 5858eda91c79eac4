/*
 * Runs the cloud service's account, verification-code and device import and export calls against
 * the server the base class provides. Each test then checks the service's answers and what the
 * server last issued or stored. Each test gets its own service instance from the constructor. The
 * last test points services at a port from FreePort and expects every call to fail without
 * throwing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValvoTec.Model.Devices;
using ValvoTec.Service;
using Xunit;

namespace ValvoTec.Tests
{
    public class CallazoCloudServiceTests : CloudServerTest
    {
        private readonly CallazoCloudService _cloud;

        public CallazoCloudServiceTests()
        {
            _cloud = new CallazoCloudService();
        }

        /// <summary>
        /// The port is derived from the serial's digits after its first two characters: "SN1" gives
        /// 1, so the port is 37777, which the import test expects back. A serial of two characters
        /// or fewer makes Substring or the parse throw.
        /// </summary>
        private static Device NewDevice(string serial, string name, string password)
        {
            var device = new Device { Name = name, SerialNumber = serial, Address = "127.0.0.2", Port = 37776 + int.Parse(serial.Substring(2)), UserName = "admin", Type = DeviceType.NVR };
            device.Password = password;
            device.Channels.Add(new Channel { Name = "Gate", Number = 1 });
            return device;
        }

        [Fact]
        public async Task CheckUserPassword_AcceptsOnlyTheAccount()
        {
            // Only the exact pair of account and password is accepted.
            Assert.True(await _cloud.CheckUserPassword(Account, AccountPassword));
            Assert.False(await _cloud.CheckUserPassword(Account, "wrong"));
            Assert.False(await _cloud.CheckUserPassword("other@example.com", AccountPassword));
        }

        [Fact]
        public async Task GetVerificationCode_GivesAnImage_WhoseCodeTheCheckAccepts()
        {
            var image = await _cloud.GetVerificationCode();

            Assert.Equal(120, image.Width);
            // A wrong code is refused, and the code the server last issued is accepted.
            Assert.False(await _cloud.VerificationCodeCheck("0"));
            Assert.True(await _cloud.VerificationCodeCheck(Server.LastVerificationCode));
        }

        [Fact]
        public async Task VerificationCodeCheck_WithoutACodeShown_IsRefused()
        {
            // No GetVerificationCode call came first, so any code is refused.
            Assert.False(await _cloud.VerificationCodeCheck("1234"));
        }

        [Fact]
        public async Task IsExistingUser_KnowsOnlyTheAccount()
        {
            Assert.True(await _cloud.IsExistingUser(Account));
            Assert.False(await _cloud.IsExistingUser("other@example.com"));
        }

        [Fact]
        public async Task ResetUserPassword_NeedsTheCodeShown()
        {
            await _cloud.GetVerificationCode();

            // A wrong code fails, the issued code resets the password once, and the same code is
            // refused the second time.
            Assert.False(await _cloud.ResetUserPassword(Account, "0"));
            Assert.True(await _cloud.ResetUserPassword(Account, Server.LastVerificationCode));
            Assert.False(await _cloud.ResetUserPassword(Account, Server.LastVerificationCode));
        }

        [Fact]
        public async Task ModifyUserPassword_ChangesIt_WhenTheOldOneIsRight()
        {
            // Each change needs a freshly issued code. With a wrong old password the change is
            // refused.
            await _cloud.GetVerificationCode();
            Assert.False(await _cloud.ModifyUserPassword(Account, "wrong", "Nova-456", Server.LastVerificationCode));

            await _cloud.GetVerificationCode();
            Assert.True(await _cloud.ModifyUserPassword(Account, AccountPassword, "Nova-456", Server.LastVerificationCode));
            // After the change, the new password works and the old one no longer does.
            Assert.True(await _cloud.CheckUserPassword(Account, "Nova-456"));
            Assert.False(await _cloud.CheckUserPassword(Account, AccountPassword));
        }

        [Fact]
        public async Task ExportDevices_ThenImportDevices_BringsTheDevicesBack()
        {
            // The devices are exported without merging, then imported back. Name, address, port,
            // type, password and channel must all come back as sent.
            var exported = await _cloud.ExportDevices(Account, AccountPassword, false, new List<Device> { NewDevice("SN1", "Lobby", "cam-pass") });
            var imported = await _cloud.ImportDevices(Account, AccountPassword);

            Assert.Equal("SN1", exported.Single().SerialNumber);
            var device = imported.Single();
            Assert.Equal("Lobby", device.Name);
            Assert.Equal("127.0.0.2", device.Address);
            Assert.Equal(37777, device.Port);
            Assert.Equal(DeviceType.NVR, device.Type);
            Assert.Equal("cam-pass", device.Password);
            Assert.Equal("Gate", device.Channels.Single().Name);
            // The server's stored record must not hold the password in the form it was given.
            Assert.NotEqual("cam-pass", (string)Server.Devices.Single()["data"]["password"]);
        }

        [Fact]
        public async Task ExportDevices_Merging_KeepsTheCloudsOtherDevices_AndReplacesTheSameOne()
        {
            // Seeds the cloud with SN1 and SN2.
            await _cloud.ExportDevices(Account, AccountPassword, false, new List<Device> { NewDevice("SN1", "Lobby", "a"), NewDevice("SN2", "Yard", "b") });

            // Merging keeps SN1 and replaces SN2 by serial with its new name. The later export
            // without merging leaves only SN3.
            var merged = await _cloud.ExportDevices(Account, AccountPassword, true, new List<Device> { NewDevice("SN2", "Back yard", "b") });
            var replaced = await _cloud.ExportDevices(Account, AccountPassword, false, new List<Device> { NewDevice("SN3", "Office", "c") });

            Assert.Equal(new[] { "Back yard", "Lobby" }, merged.Select(d => d.Name).OrderBy(n => n).ToArray());
            Assert.Equal("Office", replaced.Single().Name);
        }

        [Fact]
        public async Task ImportAndExport_WrongPassword_GiveNothing()
        {
            // A wrong password gives null for both calls, and the server must have stored nothing.
            Assert.Null(await _cloud.ImportDevices(Account, "wrong"));
            Assert.Null(await _cloud.ExportDevices(Account, "wrong", true, new List<Device> { NewDevice("SN1", "Lobby", "a") }));
            Assert.Empty(Server.Devices);
        }

        [Fact]
        public async Task CloudCalls_ServerUnreachable_AreRefused()
        {
            // The shared instance was built before the services were pointed at the new port, so a
            // new service is created afterwards. Its calls give null or false instead of throwing.
            PointServicesAt("http://127.0.0.1:" + FreePort() + "/");
            var cloud = new CallazoCloudService();

            Assert.Null(await cloud.GetVerificationCode());
            Assert.False(await cloud.CheckUserPassword(Account, AccountPassword));
            Assert.Null(await cloud.ImportDevices(Account, AccountPassword));
        }
    }
}
