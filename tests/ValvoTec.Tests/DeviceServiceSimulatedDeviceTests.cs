/*
 * Runs DeviceService and DeviceSettingsService against the simulated device through the Melnevel
 * adapter, with the VVEye adapter as the P2P SDK and a mocked Callazo account service. The
 * adapter's SDK is initialized once, right after the container is built and before either service
 * is resolved. Address, port, password and the expected channel count come from SIMDEVICE_*
 * environment variables, with local defaults.
 */
using System;
using System.Collections.Generic;
using Autofac;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.MelnevelSDK;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.Devices;
using ValvoTec.P2PSDK;
using ValvoTec.Persistence;
using ValvoTec.Service;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// DeviceService and DeviceSettingsService over a database file and the Melnevel adapter as the
    /// programs register it, against the simulated device (127.0.0.1:37777, admin/admin123 and 4
    /// channels unless SIMDEVICE_* say otherwise).
    /// </summary>
    [Collection("Database")]
    public class DeviceServiceSimulatedDeviceTests : IDisposable
    {
        private readonly IContainer _container;
        private readonly IDeviceService _devices;
        private readonly IDeviceSettingsService _settings;

        public DeviceServiceSimulatedDeviceTests()
        {
            Assert.NotNull(TestDatabase.Directory);
            var builder = new ContainerBuilder();
            builder.RegisterType<DatabaseContext>().AsSelf().InstancePerDependency().ExternallyOwned();
            builder.RegisterType<MelnevelAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<MelnevelMessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<VVEyeAdapter>().As<IP2PSDK>().SingleInstance();
            builder.RegisterInstance(new Mock<ICallazoUniqueAccountService>().Object);
            builder.RegisterType<DeviceService>().As<IDeviceService>().InstancePerDependency();
            builder.RegisterType<DeviceSettingsService>().As<IDeviceSettingsService>().InstancePerDependency();
            _container = builder.Build();
            ((MelnevelAdapter)_container.ResolveKeyed<ICameraSDK>(ManufacturerType.Melnevel)).InitializeSDK();
            // Both services are resolved only after the SDK is initialized, and they share that
            // single adapter instance.
            _devices = _container.Resolve<IDeviceService>();
            _settings = _container.Resolve<IDeviceSettingsService>();
        }

        public void Dispose() => _container.Dispose();

        /// <summary>
        /// A GUID in every name keeps stored devices apart; port 1 is used below for a device
        /// nothing answers.
        /// </summary>
        private static Device SimulatedDevice(int? port = null) => new Device
        {
            Name = "Simulated " + Guid.NewGuid().ToString("N"),
            Address = Environment.GetEnvironmentVariable("SIMDEVICE_ADDRESS") ?? "127.0.0.1",
            Port = port ?? int.Parse(Environment.GetEnvironmentVariable("SIMDEVICE_PORT") ?? "37777"),
            Password = Environment.GetEnvironmentVariable("SIMDEVICE_PASSWORD") ?? "admin123",
            Manufacturer = ManufacturerType.Melnevel,
        };

        [Fact]
        public void ConnectDevice_ConnectsTheSimulatedDeviceAndStoresItsChannels()
        {
            var connected = _devices.ConnectDevice(SimulatedDevice()).Result;

            Assert.Equal(DeviceConnectionStatus.Connected, connected.ConnectionStatus);
            // The stored channel count must match what the simulated device reports: 4 unless
            // SIMDEVICE_CHANNELS gives another number.
            Assert.Equal(int.Parse(Environment.GetEnvironmentVariable("SIMDEVICE_CHANNELS") ?? "4"), _devices.GetById(connected.Id).Channels.Count);
            _devices.DisconnectDevice(connected);
        }

        [Fact]
        public void ConnectDevice_LeavesADeviceNothingAnswersOffline()
        {
            // A failed connection still stores the device, and its status is anything but
            // Connected.
            var device = _devices.ConnectDevice(SimulatedDevice(1)).Result;

            Assert.NotEqual(DeviceConnectionStatus.Connected, device.ConnectionStatus);
            Assert.NotNull(_devices.GetById(device.Id));
        }

        [Fact]
        public void DeviceSettingsService_WritesASettingThatItReadsBack()
        {
            var device = _devices.ConnectDevice(SimulatedDevice()).Result;

            // Writes SMTP settings over the open session and reads them back; only host and port
            // are compared.
            Assert.True(_settings.SetEmailSettings(device, new NetworkSettings { IsSmtpEnabled = true, SmtpAddress = new IpAddressRange("smtp.example.org"), SmtpPort = 587, SmtpRecipients = new List<string> { "a@example.org" } }));
            var read = _settings.GetEmailSettings(device);

            Assert.Equal(("smtp.example.org", 587), (read.SmtpAddress.IpValue, read.SmtpPort));
            _devices.DisconnectDevice(device);
        }
    }
}
