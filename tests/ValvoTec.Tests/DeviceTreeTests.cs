using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Moq;
using NLog;
using NLog.Config;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.View;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The device tree as the client's container builds it for its hosts, over the test database and
    /// the simulated device, with the view manager mocked.
    /// </summary>
    [Collection("Database")]
    public class DeviceTreeTests : IDisposable
    {
        private readonly Mock<IViewManager> _viewManager = ViewManagerMock.New();
        private readonly IContainer _container;
        private readonly IDeviceService _devices;
        private readonly Device _device;

        public DeviceTreeTests()
        {
            TestDatabase.NewContext().Dispose();
            if (LogManager.Configuration == null)
            {
                LogManager.Configuration = new LoggingConfiguration();
            }
            var builder = ClientContainer.CreateBuilder();
            builder.RegisterInstance(_viewManager.Object).As<IViewManager>();
            _container = builder.Build();
            _devices = _container.Resolve<IDeviceService>();
            _device = _devices.ConnectDevice(new Device
            {
                Name = "Tree " + Guid.NewGuid().ToString("N").Substring(0, 12),
                Address = "127.0.0.1",
                Port = 37777,
                Password = "admin123",
                Manufacturer = ManufacturerType.Melnonex,
            }).Result;
            Assert.Equal(DeviceConnectionStatus.Connected, _device.ConnectionStatus);
        }

        public void Dispose()
        {
            _devices.DisconnectDevice(_device);
            _devices.Delete(_device.Id);
            _container.Dispose();
        }

        private static DeviceWrapper Row(IDeviceTreeViewModel<Channel> tree, Device device) =>
            tree.DeviceGroupList.SelectMany(g => g.Devices).Single(d => d.Content.Id == device.Id);

        [Fact]
        public void AHostsTree_IsFilledOnCreation_WithTheConnectedDevicesStateAndOutputs_AndFollowsItsDisconnection()
        {
            var tree = _container.Resolve<INewAlarmModalViewModel>().DeviceTreeViewModel;

            var row = Row(tree, _device);
            Assert.True(row.Content.IsOnline);
            Assert.NotNull(row.Content.ListAlarmOutputs);
            Assert.Equal(_device.Channels.Count, row.Channels.Count);
            Assert.Empty(tree.SelectedChannels);

            _devices.DisconnectDevice(_device);
            // The adapter tells of the disconnection on the thread pool.
            for (var i = 0; i < 100 && Row(tree, _device).Content.IsOnline; i++)
                System.Threading.Thread.Sleep(50);
            Assert.False(Row(tree, _device).Content.IsOnline);
        }

        [Fact]
        public void AChannelCheckedAndUnchecked_ReachesSelectedChannels_AndAHostsChoiceChecksIt()
        {
            var tree = _container.Resolve<IDeviceTreeViewModel<Channel>>();
            var channel = Row(tree, _device).Channels[1];

            channel.IsChecked = true;
            Assert.Equal(new[] { channel.Content }, tree.SelectedChannels.Cast<object>());
            channel.IsChecked = false;
            Assert.Empty(tree.SelectedChannels);

            tree.SelectedChannels = new List<Channel> { _devices.GetChannelById(((Channel)channel.Content).Id) };
            Assert.True(channel.IsChecked);
        }

        [Fact]
        public void AChannelRenamedInTheTree_IsSentToTheDeviceAndStored()
        {
            var tree = _container.Resolve<IDeviceTreeViewModel<Channel>>();
            var channel = (Channel)Row(tree, _device).Channels[0].Content;

            channel.Name = "Portaria";
            tree.RenameChannelCommand.Execute(Row(tree, _device).Channels[0]);

            Assert.Equal("Portaria", _devices.GetChannelById(channel.Id).Name);
            Assert.Equal("Portaria", ((Channel)Row(tree, _device).Channels[0].Content).Name);
        }
    }
}
