/*
 * Tests DeviceService and DeviceSettingsService over the shared database with a mocked Melnevel
 * adapter, so no device is contacted. Each test's mock setup decides what a connection finds or
 * which call fails, and the test checks what the services store and return. Services are resolved
 * per dependency over the same database file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Service;
using ValvoTec.Model.Devices;
using ValvoTec.Persistence;
using ValvoTec.Service;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// DeviceService and DeviceSettingsService as the programs build them, over a database file,
    /// with a mock adapter.
    /// </summary>
    [Collection("Database")]
    public class DeviceServiceTests : IDisposable
    {
        /// <summary>
        /// A new mock per test instance, registered under the Melnevel key; each test's setups
        /// define its answers.
        /// </summary>
        private readonly Mock<ICameraSDK> _adapter = new Mock<ICameraSDK>();
        private readonly IContainer _container;
        private readonly IDeviceService _devices;
        private readonly IDeviceSettingsService _settings;

        public DeviceServiceTests()
        {
            Assert.NotNull(TestDatabase.Directory);
            var builder = new ContainerBuilder();
            builder.RegisterType<DatabaseContext>().AsSelf().InstancePerDependency().ExternallyOwned();
            builder.RegisterInstance(_adapter.Object).Keyed<ICameraSDK>(ManufacturerType.Melnevel);
            builder.RegisterInstance(new Mock<IMessageAdapter>().Object).Keyed<IMessageAdapter>(ManufacturerType.Melnevel);
            builder.RegisterType<DeviceService>().As<IDeviceService>().InstancePerDependency();
            builder.RegisterType<DeviceSettingsService>().As<IDeviceSettingsService>().InstancePerDependency();
            _container = builder.Build();
            _devices = _container.Resolve<IDeviceService>();
            _settings = _container.Resolve<IDeviceSettingsService>();
        }

        public void Dispose() => _container.Dispose();

        /// <summary>
        /// A GUID keeps names unique, since a repeated name is refused; a different port keeps a
        /// second device distinct.
        /// </summary>
        private static Device NewDevice(int port = 37777) => new Device
        {
            Name = "Recorder " + Guid.NewGuid().ToString("N"),
            Address = "127.0.0.1",
            Port = port,
            UserName = "admin",
            Password = "admin123",
            Manufacturer = ManufacturerType.Melnevel,
        };

        [Fact]
        public void CreateOrUpdate_AddsUpdatesAndDeletesADeviceWithItsChannels()
        {
            var device = NewDevice();
            device.Channels.Add(new Channel { Name = "Door", Number = 0 });
            device.Channels.Add(new Channel { Name = "Yard", Number = 1 });

            // Saving a device with no group is expected to place it in DefaultGroup.
            _devices.CreateOrUpdate(device);
            var stored = _devices.GetById(device.Id);
            Assert.Equal(new[] { "Door", "Yard" }, stored.Channels.OrderBy(c => c.Number).Select(c => c.Name));
            Assert.Equal("DefaultGroup", stored.DeviceGroup.Name);

            // Keeps the removed channel so the test can check that saving deletes its row, not
            // just unlinks it.
            var yard = device.Channels[1];
            device.Name += " renamed";
            device.Channels[0].Name = "Front door";
            device.Channels.Remove(yard);
            device.Channels.Add(new Channel { Name = "Garage", Number = 2 });
            _devices.CreateOrUpdate(device);
            stored = _devices.GetById(device.Id);
            Assert.Equal(device.Name, stored.Name);
            Assert.Equal(new[] { "Front door", "Garage" }, stored.Channels.OrderBy(c => c.Number).Select(c => c.Name));
            Assert.Null(_devices.GetChannelById(yard.Id));

            // Delete returns true for an existing device and removes its channels too; a second
            // call finds nothing and returns false.
            Assert.True(_devices.Delete(device.Id));
            Assert.Null(_devices.GetById(device.Id));
            Assert.Null(_devices.GetChannelById(device.Channels[0].Id));
            Assert.False(_devices.Delete(device.Id));
        }

        [Fact]
        public void CreateOrUpdate_RefusesANameAnotherDeviceHas()
        {
            var first = NewDevice();
            _devices.CreateOrUpdate(first);
            var second = NewDevice(37778);
            // The upper-cased name must still count as taken, so the name check ignores case; the
            // refusal names the Name property and leaves Id at 0, meaning nothing was inserted.
            second.Name = first.Name.ToUpper();

            Assert.True(_devices.NameExists(second.Name));
            var error = Assert.Throws<ValidationException>(() => _devices.CreateOrUpdate(second));
            Assert.Equal("Name", error.ValidationErrors.Single().PropertyName);
            Assert.Equal(0, second.Id);
        }

        [Fact]
        public void ConnectDevice_StoresTheDeviceAndTheChannelsTheAdapterFound()
        {
            long idWhenConnecting = 0;
            // Records the Id the adapter sees, which shows the device was stored before
            // connecting; the mock then adds 4 channels the service must save.
            _adapter.Setup(a => a.ConnectDevice(It.IsAny<Device>(), "admin", "admin123", It.IsAny<CancellationToken>(), true))
                .Returns((Device d, string user, string password, CancellationToken token, bool save) =>
                {
                    idWhenConnecting = d.Id;
                    d.ConnectionStatus = DeviceConnectionStatus.Connected;
                    d.Channels.AddRange(Enumerable.Range(0, 4).Select(n => new Channel { Name = "Channel " + n, Number = n }));
                    return Task.FromResult(d);
                });

            var connected = _devices.ConnectDevice(NewDevice()).Result;

            Assert.NotEqual(0, idWhenConnecting);
            Assert.Equal(DeviceConnectionStatus.Connected, connected.ConnectionStatus);
            Assert.Equal(4, _devices.GetById(connected.Id).Channels.Count);
        }

        [Fact]
        public void ConnectDevice_LeavesADeviceTheAdapterCannotReachOffline()
        {
            // The adapter sets Pending and then throws DeviceOfflineException; the service is
            // expected to report Offline and keep the stored device.
            _adapter.Setup(a => a.ConnectDevice(It.IsAny<Device>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<CancellationToken>(), true))
                .Returns((Device d, string user, string password, CancellationToken token, bool save) =>
                {
                    d.ConnectionStatus = DeviceConnectionStatus.Pending;
                    throw new DeviceOfflineException("no answer");
                });

            var device = _devices.ConnectDevice(NewDevice(37999)).Result;

            Assert.Equal(DeviceConnectionStatus.Offline, device.ConnectionStatus);
            Assert.NotNull(_devices.GetById(device.Id));
        }

        [Fact]
        public void DeviceSettingsService_ReadsAndWritesASettingThroughTheAdapter()
        {
            var device = NewDevice();
            var read = new Model.DeviceSettings.NetworkSettings { DefaultInterface = "eth0" };
            // Settings pass straight through: Get returns the adapter's own object and Set is
            // called exactly once.
            _adapter.Setup(a => a.GetNetworkSettings(device)).Returns(read);
            _adapter.Setup(a => a.SetNetworkSettings(device, read)).Returns(true);

            Assert.Same(read, _settings.GetNetworkSettings(device));
            Assert.True(_settings.SetNetworkSettings(device, read));
            _adapter.Verify(a => a.SetNetworkSettings(device, read), Times.Once);
        }

        [Fact]
        public void DeviceSettingsService_ReadsNothingWhenTheAdapterFails()
        {
            var device = NewDevice();
            // When the adapter throws, Get is expected to return null and Set false rather than
            // let the exception out.
            _adapter.Setup(a => a.GetNetworkSettings(device)).Throws(new NotSupportedException());
            _adapter.Setup(a => a.SetNetworkSettings(device, It.IsAny<Model.DeviceSettings.NetworkSettings>())).Throws(new NotSupportedException());

            Assert.Null(_settings.GetNetworkSettings(device));
            Assert.False(_settings.SetNetworkSettings(device, new Model.DeviceSettings.NetworkSettings()));
        }
    }
}
