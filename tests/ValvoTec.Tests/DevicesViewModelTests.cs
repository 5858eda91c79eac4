/*
 * Tests the devices tab, its device tree and its modals (new device, multi-device edit, new group,
 * connection validation, firmware update) against the test database and the simulated device. The
 * container registers the real persistence-backed services and adapters, plus every view model in
 * DeviceWindowViewModel's namespace, so tests resolve view models as the application would; the
 * view manager is one shared mock. Every device a test creates gets a "T-" name, so Dispose can
 * delete them all. Work the tab does in the background is awaited by polling in WaitUntil. The
 * firmware test also reads the simulated device directly through native calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Autofac;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Service;
using ValvoTec.MelnonexSDK;
using ValvoTec.Model.Devices;
using ValvoTec.Persistence;
using ValvoTec.Service;
using ValvoTec.ViewModel.Controls;
using ValvoTec.ViewModel.Devices;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The devices tab and its modals over the test database, the Melnonex adapter and the simulated
    /// device, with the view manager mocked: it runs what it is given to invoke and confirms.
    /// </summary>
    [Collection("Database")]
    public class DevicesViewModelTests : IDisposable
    {
        private readonly IContainer _container;
        private readonly Mock<IViewManager> _viewManager = new Mock<IViewManager>();
        private readonly IDeviceService _devices;

        public DevicesViewModelTests()
        {
            // Fails at once if the shared test database has not been set up.
            Assert.NotNull(TestDatabase.Directory);
            PresentationFrameworkShim.Install();
            var builder = new ContainerBuilder();
            // Each resolve gets a new context. ExternallyOwned keeps the container from disposing
            // it, so disposal is left to whoever receives it.
            builder.RegisterType<DatabaseContext>().AsSelf().InstancePerDependency().ExternallyOwned();
            builder.RegisterType<SystemSettingsService>().As<ISystemSettingsService>().SingleInstance();
            builder.RegisterType<MelnonexAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<MessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<LogLevelManager>().As<ILogLevelManager>().SingleInstance();
            // The P2P SDK is a bare mock here; only the keyed camera adapter talks to the
            // simulated device.
            builder.RegisterInstance(Mock.Of<IP2PSDK>());
            builder.RegisterInstance(Mock.Of<ICallazoUniqueAccountService>());
            builder.RegisterType<DeviceService>().As<IDeviceService>().SingleInstance();
            builder.RegisterType<DeviceGroupService>().As<IDeviceGroupService>().SingleInstance();
            builder.RegisterType<AutoRegisterService>().As<IAutoRegisterService>().SingleInstance();
            // View models resolved from the container get this mock as their view manager.
            builder.RegisterInstance(_viewManager.Object);
            // AsSelf lets tests resolve the concrete view model types. NewGroupViewModel is added
            // by type whatever its namespace.
            builder.RegisterAssemblyTypes(typeof(DeviceWindowViewModel).Assembly).Where(t => t.Namespace == typeof(DeviceWindowViewModel).Namespace || t == typeof(NewGroupViewModel)).AsSelf();
            _container = builder.Build();
            _devices = _container.Resolve<IDeviceService>();
            // The mocked confirmation-list modal below answers yes, so batch deletions run without
            // input.
            ViewManagerMock.InvokeOneAtATime(_viewManager);
            _viewManager.Setup(v => v.ShowConfirmationListMessageModal(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<List<string>>(), It.IsAny<Action<bool>>(), It.IsAny<bool>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()))
                .Callback<string, string, List<string>, Action<bool>, bool, string, string, string>((t, m, l, confirm, b, c, m1, m2) => confirm(true));
        }

        public void Dispose()
        {
            // Only names that begin with "T-" are removed. The null-conditional with == true skips
            // devices without a name, and ToList is what provides ForEach.
            _devices.GetAll().Where(d => d.Name?.StartsWith("T-") == true).ToList().ForEach(d => _devices.Delete(d.Id));
            _container.Dispose();
        }

        /// <summary>
        /// A native call into the simulated device that reads a configuration value by key and
        /// channel into the buffer. The firmware test expects the return value to equal the number
        /// of bytes received.
        /// </summary>
        [DllImport("simdevice")] private static extern int sim_config_get(IntPtr handle, string key, int channel, byte[] buffer, int length);

        /// <summary>
        /// The "T-" prefix ties the device to the cleanup in Dispose; the name is 14 characters
        /// long.
        /// </summary>
        private static string NewName() => "T-" + Guid.NewGuid().ToString("N").Substring(0, 12);

        private T Resolve<T>() => _container.Resolve<T>();

        /// <summary>
        /// The new-device modal filled for the simulated device.
        /// </summary>
        private DeviceMenuWindowViewModel NewDeviceModal(string name, string address = "127.0.0.1")
        {
            // Each resolve gives a new modal instance, filled with the simulated device's address,
            // port and login.
            var modal = Resolve<DeviceMenuWindowViewModel>();
            modal.Name = name;
            modal.Address = address;
            modal.Port = 37777;
            modal.UserName = "admin";
            modal.Password = "admin123";
            return modal;
        }

        /// <summary>
        /// Saves through the modal and takes the one device it queued for connection. Single throws
        /// if the save was refused and nothing was queued.
        /// </summary>
        private Device Saved(string name)
        {
            var modal = NewDeviceModal(name);
            modal.SaveCommand.Execute(null);
            return modal.DevicesToConnect.Single();
        }

        /// <summary>
        /// Polls up to 200 times at 50 ms, about 10 seconds, then checks one last time, so a result
        /// that arrives late still passes.
        /// </summary>
        private static void WaitUntil(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void NewDevice_SavedByTheModal_IsConnectedByTheTabWithItsChannels()
        {
            Action<List<Device>> saved = null;
            // Captures the callback the tab gives to ShowNewDeviceModal instead of showing a
            // window. The second argument must be null to match.
            _viewManager.Setup(v => v.ShowNewDeviceModal(It.IsAny<Action<List<Device>>>(), null)).Callback<Action<List<Device>>, Device>((callback, device) => saved = callback);
            var tab = Resolve<DeviceWindowViewModel>();
            var name = NewName();

            tab.NewDeviceCommand.Execute(null);
            var modal = NewDeviceModal(name);
            modal.SaveCommand.Execute(null);
            // The modal closed itself with OK; the test then plays the window's part by handing
            // the queued devices to the tab's callback.
            _viewManager.Verify(v => v.CloseModal(modal, true, false));
            saved(modal.DevicesToConnect);

            // The tab connects in the background. It is done once loading has stopped and the
            // device is online with the four channels the simulated device reports.
            WaitUntil(() => !tab.IsLoading && tab.DeviceList.Any(i => i.Content.Name == name && i.Content.IsOnline && i.Content.Channels.Count == 4));
            Assert.True(tab.OnlineDeviceCounter >= 1);
            // Disconnecting here closes the session; Dispose deletes the stored device afterwards.
            _devices.DisconnectDevice(modal.DevicesToConnect[0]);
        }

        [Fact]
        public void NewDeviceModal_RefusesATakenNameAndAnEmptyAddress()
        {
            var name = NewName();
            Saved(name);

            var taken = NewDeviceModal(name);
            taken.SaveCommand.Execute(null);
            // A whitespace-only address counts as empty.
            var noAddress = NewDeviceModal(NewName(), " ");
            noAddress.SaveCommand.Execute(null);

            _viewManager.Verify(v => v.ShowWarningMessageModal("WARNING", "ALREADY_EXISTS_DEVICE", null, false, null, null, "ConfirmButton", true));
            _viewManager.Verify(v => v.ShowWarningMessageModal("WARNING", "EmptyDeviceAddress", null, false, null, null, "ConfirmButton", true));
            // Neither refused modal queued a device, and the first save is still the only stored
            // device with that name.
            Assert.Empty(taken.DevicesToConnect.Concat(noAddress.DevicesToConnect));
            Assert.Single(_devices.GetAll(), d => d.Name == name);
        }

        [Fact]
        public void EditingMultipleDevices_SavesEachDevice_ATakenNameKeepsTheModalOpen()
        {
            var devices = new[] { Saved(NewName()), Saved(NewName()) }.ToList();
            var modal = Resolve<EditingMultipleDevicesModalViewModel>();
            modal.DevicesChecked = devices;
            // The edits go onto the same objects the modal holds, so Save sends them as they are.
            devices.ForEach(d => { d.UserName = "operator"; d.Port = 37778; });

            modal.SaveCommand.Execute(null);

            // Each device is read back from the service to prove the new user name and port were
            // stored.
            Assert.All(devices, d => Assert.Equal(("operator", 37778), (_devices.GetById(d.Id).UserName, _devices.GetById(d.Id).Port)));
            _viewManager.Verify(v => v.CloseModal(modal, true, false));
            // The second save gives both devices the same name. CloseModal is still counted once,
            // from the first save, so the refusal kept the modal open.
            devices[1].Name = devices[0].Name;
            modal.SaveCommand.Execute(null);
            _viewManager.Verify(v => v.CloseModal(modal, true, false), Times.Once());
        }

        [Fact]
        public void DeviceTree_GroupIsMadeRenamedAndADeviceMovedIntoIt_ATakenGroupNameIsRefused()
        {
            var device = Saved(NewName());
            var groupName = NewName();
            var newGroup = Resolve<NewGroupViewModel>();
            newGroup.GroupName = groupName;
            newGroup.SaveCommand.Execute(null);
            // The tab is resolved after the group is saved, so its tree already holds the new
            // group.
            var tab = Resolve<DeviceWindowViewModel>();
            var tree = tab.DeviceTree;

            var group = tree.DeviceGroupList.Single(g => g.Content.Name == groupName);
            // The rename is made on the group's content first; RenameCommand then applies the name
            // it finds there.
            group.Content.Name = groupName + "b";
            tree.RenameCommand.Execute(group);
            tree.SelectedDevice = tree.DeviceGroupList.SelectMany(g => g.Devices).Single(d => d.Content.Id == device.Id).Content;
            // The move target is given by group name, for the device selected in the tree.
            tree.MoveCommand.Execute(groupName + "b");

            Assert.Equal(groupName + "b", _devices.GetById(device.Id).DeviceGroup.Name);
            Assert.Contains(tree.DeviceGroupList.Single(g => g.Content.Name == groupName + "b").Devices, d => d.Content.Id == device.Id);
            var again = Resolve<NewGroupViewModel>();
            again.GroupName = groupName + "b";
            again.SaveCommand.Execute(null);
            // Reusing the renamed group's name is refused with a warning, and that modal never
            // closes.
            _viewManager.Verify(v => v.ShowWarningMessageModal("WARNING", "GroupNameInvalid", null, false, null, null, "ConfirmButton", true));
            _viewManager.Verify(v => v.CloseModal(again, true, false), Times.Never());

            tree.DeleteCommand.Execute(tree.DeviceGroupList.Single(g => g.Content.Name == groupName + "b"));
            // Deleting the group puts its device back in "DefaultGroup".
            Assert.Equal("DefaultGroup", _devices.GetById(device.Id).DeviceGroup.Name);
        }

        [Fact]
        public void DeleteCheckedDevices_RemovesThemOnceConfirmed()
        {
            var device = Saved(NewName());
            var tab = Resolve<DeviceWindowViewModel>();
            // Only checked items are deleted. The mocked list confirmation answers yes, so the
            // delete runs at once.
            tab.DeviceList.Single(i => i.Content.Id == device.Id).IsChecked = true;

            tab.DeleteCheckedDeviceCommand.Execute(null);

            Assert.Null(_devices.GetById(device.Id));
            Assert.DoesNotContain(tab.DeviceList, i => i.Content.Id == device.Id);
        }

        [Fact]
        public void ConnectionValidation_StoresTheAttemptsDeviceAsAllowed_AMissingPasswordIsRefused()
        {
            var registerId = NewName();
            var modal = Resolve<ConnectionValidationViewModel>();
            // The attempt carries a register id, an address and an enabled flag. The first
            // validation has no password and is refused; the second stores the device.
            modal.UnauthorizedRegister = new Model.UnauthorizedRegisterAttempt(registerId, "10.9.8.7", DateTime.Now, true);

            modal.ValidateDeviceCommand.Execute(null);
            modal.ConnectionValidationDevice.Password = "admin123";
            modal.ValidateDeviceCommand.Execute(null);

            _viewManager.Verify(v => v.ShowWarningMessageModal("WARNING", "ERROR_INVALID_FIELD", null, false, null, null, "ConfirmButton", true));
            var device = _devices.GetByRegisterId(registerId);
            // The stored device takes the register id as its name, along with the attempt's
            // address and enabled flag and the password set before the second validation.
            Assert.Equal((registerId, "10.9.8.7", true, "admin123"), (device.Name, device.Address, device.IsRegisterEnabled, device.Password));
            _viewManager.Verify(v => v.CloseModal(modal, true, false), Times.Once());
        }

        [Fact]
        public void FirmwareUpdate_SendsTheFileToTheDevice_AMissingFileIsRefused()
        {
            // Result blocks until the service has connected the saved device; the modal then works
            // on the connected device.
            var device = _devices.ConnectDevice(Saved(NewName())).Result;
            var modal = Resolve<FirmwareUpdateModalViewModel>();
            modal.Device = device;
            var file = Path.GetTempFileName();
            // Five known bytes, so the test can check exactly what the device received.
            File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4, 5 });

            // A path that does not exist gives UpdateError. The real file then gives Success.
            modal.FilePath = file + ".missing";
            modal.UpdateCommand.Execute(null);
            modal.FilePath = file;
            modal.UpdateCommand.Execute(null);

            _viewManager.Verify(v => v.ShowWarningMessageModal("UpdateTitle", "UpdateError", null, false, null, null, "ConfirmButton", true));
            _viewManager.Verify(v => v.ShowSuccessModal("UpdateTitle", "Success", false, null, null, null, null));
            // Logs in to the simulated device directly to read what it received. The 16-byte
            // buffer is larger than the file, so only the first five bytes are compared.
            var login = SimDevice.sim_login("127.0.0.1", 37777, "admin", "admin123", 5, 1, out _);
            var received = new byte[16];
            Assert.Equal(5, sim_config_get(login, "Upgrade", -1, received, received.Length));
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, received.Take(5));
            // Closes the direct session and the service's connection so nothing stays open after
            // the test.
            SimDevice.sim_logout(login);
            _devices.DisconnectDevice(device);
        }
    }
}
