/*
 * Round-trips devices through the import window in two ways: a device exported to a
 * password-protected file and then deleted comes back from that file, and a device posted to the
 * account in the cloud is imported and then removed from the cloud again. The constructor builds
 * an Autofac container over the test database. Its view manager is a Moq mock that answers every
 * text prompt with "export-pw" and accepts every list confirmation, so the export, import and
 * delete commands run through without a user. Each test names its devices with a "T-" prefix, and
 * Dispose deletes every device that carries it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Autofac;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Guardian.Request;
using ValvoTec.Persistence;
using ValvoTec.Service;
using ValvoTec.ViewModel.ImportDevice;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The import window over the test database: a device list the export wrote to a file, and the
    /// ValvoTec account's devices in the cloud stand-in (which the delete window empties).
    /// </summary>
    public class ImportDeviceViewModelTests : CloudServerTest, IDisposable
    {
        /// <summary>
        /// Every modal the view models open goes to this mock. The constructor sets up the prompts
        /// that every test needs, and each test adds the dialogs it uses.
        /// </summary>
        private readonly Mock<IViewManager> _viewManager = new Mock<IViewManager>();
        /// <summary>
        /// Registered as the container's instance, so the token and device the cloud test set up
        /// directly on it are seen by the view models the container resolves.
        /// </summary>
        private readonly GuardianService _guardian = new GuardianService(new IBCloudReportService(new ReportIntegrationService(), new FakeRegistry()));
        private readonly IContainer _container;
        private readonly IDeviceService _devices;

        public ImportDeviceViewModelTests()
        {
            // A null directory fails the test here, before any service or file path depends on it.
            Assert.NotNull(TestDatabase.Directory);
            PresentationFrameworkShim.Install();
            var builder = new ContainerBuilder();
            // Each resolve gets a new context that the container does not dispose, because it is
            // registered as externally owned.
            builder.RegisterType<DatabaseContext>().AsSelf().InstancePerDependency().ExternallyOwned();
            builder.RegisterType<SystemSettingsService>().As<ISystemSettingsService>().SingleInstance();
            builder.RegisterType<DeviceService>().As<IDeviceService>().SingleInstance();
            builder.RegisterType<ExportService>().As<IExportService>().SingleInstance();
            builder.RegisterInstance(_guardian).As<IGuardianService>();
            builder.RegisterInstance(_viewManager.Object);
            // Registers every class in the import view model's namespace as itself, which lets the
            // test resolve its windows with their dependencies filled in.
            builder.RegisterAssemblyTypes(typeof(ImportDeviceViewModel).Assembly).Where(t => t.Namespace == typeof(ImportDeviceViewModel).Namespace).AsSelf();
            _container = builder.Build();
            _devices = _container.Resolve<IDeviceService>();
            // Any text-field prompt is accepted at once with "export-pw", so a password asked by
            // the export and one asked by the import match.
            _viewManager.Setup(v => v.ShowTextfieldModal(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<Action<bool, string>>(), It.IsAny<bool>(), It.IsAny<bool>()))
                .Callback<string, string, string, Action<bool, string>, bool, bool>((t, f, m, answer, e, p) => answer(true, "export-pw"));
            // Any list confirmation is accepted at once, so commands that ask before acting go
            // ahead.
            _viewManager.Setup(v => v.ShowConfirmationListMessageModal(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<List<string>>(), It.IsAny<Action<bool>>(), It.IsAny<bool>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()))
                .Callback<string, string, List<string>, Action<bool>, bool, string, string, string>((t, m, l, confirm, b, c, m1, m2) => confirm(true));
        }

        void IDisposable.Dispose()
        {
            // Removes every device named with the "T-" prefix, including ones left behind when an
            // assertion failed midway; devices with other names are kept.
            _devices.GetAll().Where(d => d.Name?.StartsWith("T-") == true).ToList().ForEach(d => _devices.Delete(d.Id));
            _container.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// The cleanup prefix plus the first 12 hex characters of a new GUID, for example
        /// "T-3f2a9c0d1e4b", so repeated runs do not clash on names.
        /// </summary>
        private static string NewName() => "T-" + Guid.NewGuid().ToString("N").Substring(0, 12);

        private static void WaitUntil(Func<bool> condition)
        {
            // Polls up to 200 times at 50 ms intervals, about 10 seconds, then asserts once more
            // so a timeout fails the test.
            for (var i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void DeviceListExportedToAFile_ComesBackOnImport_AWrongPasswordIsRefused()
        {
            var name = NewName();
            var device = new Device { Name = name, Address = "10.1.2.3", Port = 37001, Password = "secret-1", Manufacturer = ManufacturerType.Melnevel };
            _devices.CreateOrUpdate(device);
            var file = Path.Combine(TestDatabase.Directory, name + ".devices");
            // The save and open dialogs return the same path, so the import reads the file the
            // export wrote.
            _viewManager.Setup(v => v.ShowSaveDialog(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>())).Returns(file);
            _viewManager.Setup(v => v.ShowOpenFileDialog(It.IsAny<string>(), It.IsAny<string>())).Returns(file);
            var export = new ExportDeviceViewModel(_viewManager.Object, _container.Resolve<IExportService>(), _devices);
            // Deselects every other stored device so that the file holds only this one.
            export.ListDeviceDto.Where(d => d.Id != device.Id).ToList().ForEach(d => d.IsSelectedItem = false);
            export.ExportDevices.Execute(null);
            // Deleting the original means the lookup by name after the import can only find the
            // imported copy.
            _devices.Delete(device.Id);

            var window = _container.Resolve<ImportDeviceViewModel>();
            // A wrong password makes ReadFile return false; the ErrorPassword modal verified at
            // the end is expected from this call.
            Assert.False(window.MyComputer.ReadFile(file, "wrong"));
            // Choosing the computer as origin opens the file through the open dialog and the
            // prompted password, and lists the device already selected.
            window.SelectOriginCommand.Execute(ImportExportType.MyComputer);
            Assert.True(window.ListDeviceDto.Single(d => d.Name == name).IsSelectedItem);
            window.Import.Execute(null);

            var imported = _devices.GetAll().Single(d => d.Name == name);
            // All four stored fields are compared as one tuple, so a failure shows every value at
            // once.
            Assert.Equal(("10.1.2.3", 37001, "secret-1", ManufacturerType.Melnevel), (imported.Address, imported.Port, imported.Password, imported.Manufacturer));
            _viewManager.Verify(v => v.ShowErrorModal("ErrorTitle", "ErrorPassword", null, true, false, "ConfirmButton", null, null));
            // After the import the device's row is no longer enabled in the list.
            Assert.False(window.ListDeviceDto.Single(d => d.Name == name).IsEnable);
        }

        [Fact]
        public async Task AccountDevices_AreImportedFromTheCloud_AndDeletedFromIt()
        {
            // Gets a refresh token through an authorization grant on the cloud server; the later
            // cloud calls need it.
            Assert.Equal(HttpStatusCode.OK, await _guardian.GetRefreshToken(await Grant(RedirectUri)));
            var name = NewName();
            // For example, name "T-3f2a9c0d1e4b" gives serial "SNT-3F2A9C0D1E4B".
            var serial = ("SN" + name).ToUpperInvariant();
            var request = GuardianServiceTests.Device(serial, name);
            request.data.password = "cloud-pw";
            await _guardian.PostVideoDevices(new List<VideoDevicesRequest> { request });

            var window = _container.Resolve<ImportDeviceViewModel>();
            // The account's devices load in the background, so the test waits for this device to
            // appear before importing.
            window.SelectOriginCommand.Execute(ImportExportType.CallazoAccount);
            WaitUntil(() => window.ListDeviceDto.Any(d => d.Name == name));
            window.Import.Execute(null);

            var imported = _devices.GetAll().Single(d => d.Name == name);
            // The imported device takes its serial and password from the cloud entry and its
            // address from the server, and is marked as cloud-enabled.
            Assert.Equal((serial, "127.0.0.2", "cloud-pw", true), (imported.SerialNumber, imported.Address, imported.Password, imported.IsCallazoCloudEnabled));

            var delete = _container.Resolve<DeleteDeviceValvoTecViewModel>();
            // Load must report success before the list can be used.
            Assert.True(await delete.Load());
            delete.ListDeviceDto.Single(d => d.Name == name).IsSelectedItem = true;
            delete.DeleteCommand.Execute(null);
            // The delete runs in the background, so the wait ends only when loading has finished
            // and the row is gone; the server's own list must then lack the serial.
            WaitUntil(() => !delete.IsLoading && delete.ListDeviceDto.All(d => d.Name != name));
            Assert.DoesNotContain(Server.Devices, d => (string)d["serial_number"] == serial);
        }
    }
}
