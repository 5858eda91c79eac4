/*
 * Exercises the device tree view model as the client container builds it, with the real services
 * over the test database and one simulated device connected in the constructor of each test. Tests
 * reach the tree through its hosts (the alarm modal, user detail, device window and local
 * recording) or resolve it directly. Row finds the device's row across every group by id. Renames
 * and disconnections finish on other threads, so several tests poll in 50 ms steps for up to five
 * seconds before asserting. Dispose disconnects and deletes the device so its record and group do
 * not carry into other tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Autofac;
using Moq;
using NLog;
using NLog.Config;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers;
using ValvoTec.MelnevelSDK;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.View;
using ValvoTec.ViewModel.Devices;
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
            // Opening and disposing a context makes sure the test database is reachable before the
            // container's services use it.
            TestDatabase.NewContext().Dispose();
            // Sets an empty NLog configuration only when none exists, leaving any loaded one in
            // place.
            if (LogManager.Configuration == null)
            {
                LogManager.Configuration = new LoggingConfiguration();
            }
            var builder = ClientContainer.CreateBuilder();
            // Registered after the client's own registrations, so Autofac's last-registration-wins
            // rule gives every resolved view model the mock.
            builder.RegisterInstance(_viewManager.Object).As<IViewManager>();
            _container = builder.Build();
            _devices = _container.Resolve<IDeviceService>();
            // Twelve hex digits of a new GUID keep the tree row and stored record unique to this
            // test.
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
            // Disconnect comes before delete, and the container is disposed last because both
            // calls use its services.
            _devices.DisconnectDevice(_device);
            _devices.Delete(_device.Id);
            _container.Dispose();
        }

        /// <summary>
        /// Searches every group, so the test need not know which holds the device; Single fails
        /// when the device is absent or shown twice.
        /// </summary>
        private static DeviceWrapper Row(IDeviceTreeViewModel<Channel> tree, Device device) =>
            tree.DeviceGroupList.SelectMany(g => g.Devices).Single(d => d.Content.Id == device.Id);

        [Fact]
        public void AHostsTree_IsFilledOnCreation_WithTheConnectedDevicesStateAndOutputs_AndFollowsItsDisconnection()
        {
            // The alarm modal's tree shows the tree is filled as soon as its host is resolved,
            // with no Load call.
            var tree = _container.Resolve<INewAlarmModalViewModel>().DeviceTreeViewModel;

            var row = Row(tree, _device);
            Assert.True(row.Content.IsOnline);
            Assert.NotNull(row.Content.ListAlarmOutputs);
            Assert.Equal(_device.Channels.Count, row.Channels.Count);
            // Nothing counts as selected until a channel is ticked.
            Assert.Empty(tree.SelectedChannels);

            _devices.DisconnectDevice(_device);
            // The adapter tells of the disconnection on the thread pool.
            for (var i = 0; i < 100 && Row(tree, _device).Content.IsOnline; i++)
                System.Threading.Thread.Sleep(50);
            // Asserted again after the loop, since the loop also ends on its five-second limit.
            Assert.False(Row(tree, _device).Content.IsOnline);
        }

        [Fact]
        public void AChannelCheckedAndUnchecked_ReachesSelectedChannels_AndAHostsChoiceChecksIt()
        {
            var tree = _container.Resolve<IDeviceTreeViewModel<Channel>>();
            // Uses channel index 1, so the check does not rest on the first row.
            var channel = Row(tree, _device).Channels[1];

            channel.IsChecked = true;
            Assert.Equal(new[] { channel.Content }, tree.SelectedChannels.Cast<object>());
            channel.IsChecked = false;
            Assert.Empty(tree.SelectedChannels);

            // A channel fetched again by id, rather than the row's own object, must still tick the
            // row.
            tree.SelectedChannels = new List<Channel> { _devices.GetChannelById(((Channel)channel.Content).Id) };
            Assert.True(channel.IsChecked);
        }

        [Fact]
        public void AChannelRenamedInTheTree_IsSentToTheDeviceAndStored()
        {
            var tree = _container.Resolve<IDeviceTreeViewModel<Channel>>();
            var channel = (Channel)Row(tree, _device).Channels[0].Content;

            // The name is edited on the row's Channel object, and the command is then given the
            // row itself.
            channel.Name = "Portaria";
            tree.RenameChannelCommand.Execute(Row(tree, _device).Channels[0]);

            // The device is reached off the window thread; the tree reloads after.
            for (var i = 0; i < 100 && (_devices.GetChannelById(channel.Id).Name != "Portaria" || Row(tree, _device).Channels[0].Content == channel); i++)
                Thread.Sleep(50);
            // The loop waited for both the stored name and a reloaded row whose Content is a new
            // object; both are asserted.
            Assert.Equal("Portaria", _devices.GetChannelById(channel.Id).Name);
            Assert.Equal("Portaria", ((Channel)Row(tree, _device).Channels[0].Content).Name);
        }

        [Fact]
        public void RenamingAChannelOfAnOfflineMelnevelDevice_LeavesTheWindowThreadFreeForTheTreesNews()
        {
            ((MelnevelAdapter)_container.ResolveKeyed<ICameraSDK>(ManufacturerType.Melnevel)).InitializeSDK();
            // The device is connected and then disconnected at once, so the rename goes to an
            // offline device.
            var device = _devices.ConnectDevice(new Device { Name = "Tree " + Guid.NewGuid().ToString("N").Substring(0, 12), Address = "127.0.0.1", Port = 37777, Password = "admin123", Manufacturer = ManufacturerType.Melnevel }).Result;
            _devices.DisconnectDevice(device);
            // The test's thread is the window thread: news from another thread wait until it is free.
            var window = Thread.CurrentThread;
            // Stays unset until the command returns; an Invoke from another thread that arrives
            // before then waits on it for up to three seconds.
            var free = new ManualResetEventSlim();
            var waitedOnTheWindow = false;
            // Every Invoke on the mock runs its action under one lock; one from a thread other
            // than the window thread first waits for free, and a timeout there records that the
            // window thread was held.
            _viewManager.Setup(v => v.Invoke(It.IsAny<Action>(), It.IsAny<DispatcherPriority>())).Callback<Action, DispatcherPriority>((action, priority) =>
            {
                if (Thread.CurrentThread != window && !free.Wait(3000))
                    waitedOnTheWindow = true;
                lock (_viewManager) action();
            });
            var tree = _container.Resolve<IDeviceTreeViewModel<Channel>>();
            var channel = (Channel)Row(tree, device).Channels[0].Content;
            // The runner's own context is saved and put back in finally, so later tests do not run
            // on the window context.
            var runner = SynchronizationContext.Current;
            try
            {
                channel.Name = "Doca";
                // Installs ViewManagerMock.WindowContext over the mock as the current context, so
                // this thread acts as the window thread while the command runs.
                SynchronizationContext.SetSynchronizationContext(new ViewManagerMock.WindowContext(_viewManager));
                tree.RenameChannelCommand.Execute(Row(tree, device).Channels[0]);
                free.Set();
                for (var i = 0; i < 100 && (_devices.GetChannelById(channel.Id).Name != "Doca" || Row(tree, device).Channels[0].Content == channel); i++)
                    Thread.Sleep(50);

                // False means no Invoke from another thread timed out waiting, so the command
                // returned without holding this thread.
                Assert.False(waitedOnTheWindow);
                Assert.Equal("Doca", _devices.GetChannelById(channel.Id).Name);
            }
            finally
            {
                // Set again so a waiting callback is released even when the test failed before the
                // first Set.
                free.Set();
                SynchronizationContext.SetSynchronizationContext(runner);
                _devices.DisconnectDevice(device);
                _devices.Delete(device.Id);
            }
        }

        [Fact]
        public void TheDefaultGroupKeepsItsName_SoDeletingAGroupMovesItsDevicesThere()
        {
            // The confirmation mock answers yes at once, so deletions proceed without a user.
            _viewManager.Setup(v => v.ShowConfirmationListMessageModal(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<List<string>>(), It.IsAny<Action<bool>>(), It.IsAny<bool>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()))
                .Callback<string, string, List<string>, Action<bool>, bool, string, string, string>((title, message, names, confirmed, bold, button, message1, message2) => confirmed(true));
            var groups = _container.Resolve<IDeviceGroupService>();
            var tree = _container.Resolve<IDeviceTreeViewModel<Channel>>();
            tree.SelectedDeviceGroup = tree.DeviceGroupList.Single(g => g.Content.Name == "DefaultGroup").Content;

            // Renaming the default group is refused with the GroupNameInvalid warning, so it keeps
            // the name DefaultGroup.
            tree.RenameCommand.Execute("Principal");
            _viewManager.Verify(v => v.ShowWarningMessageModal("WARNING", "GroupNameInvalid", null, false, null, null, "ConfirmButton", true));
            var group = new DeviceGroup { Name = "Tree " + Guid.NewGuid().ToString("N").Substring(0, 12) };
            groups.CreateOrUpdate(group);
            _device.DeviceGroup = group;
            _devices.CreateOrUpdate(_device);
            // Deleting the new group that holds the device must move the device into the group
            // still named DefaultGroup.
            tree.DeleteCommand.Execute(group);

            Assert.Equal("DefaultGroup", _devices.GetById(_device.Id).DeviceGroup.Name);
        }

        [Fact]
        public void ASearch_KeepsTheTicksOfTheRowsItHides_AndClearingItShowsThemAsTheyWere()
        {
            // The user detail window's tree; with CheckDefault every channel starts ticked, so
            // unticking one leaves exactly one restriction.
            var tree = _container.Resolve<IUserDetailViewModel>().DeviceTreeViewModel;
            tree.CheckDefault = true;
            var restricted = (Channel)Row(tree, _device).Channels[0].Content;
            Row(tree, _device).Channels[0].IsChecked = false;

            // A random GUID matches no row, so the device is hidden entirely.
            tree.SearchCommand.Execute(Guid.NewGuid().ToString("N"));
            Assert.DoesNotContain(tree.DeviceGroupList.SelectMany(g => g.Devices), d => d.Content.Id == _device.Id);
            // What the user window's Salvar stores: the device's one restriction, no other.
            Assert.Equal(new[] { restricted.Id }, tree.UnselectedChannels.Where(c => c.DeviceId == _device.Id).Select(c => c.Id));
            Assert.Equal(_device.Channels.Count - 1, tree.SelectedChannels.Count(c => c.DeviceId == _device.Id));

            tree.SearchCommand.Execute("");
            // After clearing, the first channel is unticked and the rest ticked; four channels
            // give false, true, true, true.
            Assert.Equal(new[] { false }.Concat(Enumerable.Repeat(true, _device.Channels.Count - 1)), Row(tree, _device).Channels.Select(c => c.IsChecked));
        }

        [Fact]
        public void DeleteGroup_WithNoGroupChosen_LeavesTheDevicePickedInTheTree()
        {
            _viewManager.Setup(v => v.ShowConfirmationListMessageModal(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<List<string>>(), It.IsAny<Action<bool>>(), It.IsAny<bool>(), It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()))
                .Callback<string, string, List<string>, Action<bool>, bool, string, string, string>((title, message, names, confirmed, bold, button, message1, message2) => confirmed(true));
            var tree = _container.Resolve<DeviceWindowViewModel>().DeviceTree;
            tree.SelectedDevice = _device;

            // No group is chosen, so the device picked in the tree must survive the delete.
            tree.DeleteCommand.Execute(tree.SelectedDeviceGroup);

            Assert.NotNull(_devices.GetById(_device.Id));
        }

        [Fact]
        public void AReload_KeepsThePickedChannel_AndItsUnsavedSchedule()
        {
            var recording = _container.Resolve<ILocalRecordingViewModel>();
            var row = Row(recording.DeviceTreeViewModel, _device).Channels[1];
            row.IsSelected = true;
            recording.SelectedChannel = (Channel)row.Content;
            recording.IsActive = true;

            // A null search reloads the tree with new row objects.
            recording.DeviceTreeViewModel.SearchCommand.Execute(null);
            var again = Row(recording.DeviceTreeViewModel, _device).Channels[1];
            // A new row object that is still selected: the selection follows the channel across
            // reloads.
            Assert.NotSame(row, again);
            Assert.True(again.IsSelected);
            // The view may first pass no channel (another row selected on the reset), then selects
            // the row again and hands its copy to the host; a re-picked device row does the same.
            recording.SelectedChannel = null;
            recording.SelectedChannel = (Channel)again.Content;
            // IsActive, set before the reload, stays true after the null and the re-picked copy,
            // so the unsaved schedule is kept.
            Assert.True(recording.IsActive);
        }

        [Fact]
        public void EditingAnAlarm_TicksItsDeviceLevelSource_AndALocalAlarmsInput()
        {
            // The connection stores the device's alarm inputs in the background.
            for (var i = 0; i < 100 && !_devices.GetAlarmChannelById(_device.Id).Any(a => !a.IsOutput && a.Number == 1); i++)
                Thread.Sleep(50);
            // A device-level FullDisk alarm with a source naming only the device must tick that
            // device in the tree.
            var disk = _container.Resolve<INewAlarmModalViewModel>();
            disk.SelectedAlarm = new Alarm { Name = "Disco", Type = AlarmType.FullDisk, AlarmSources = { new AlarmSource(_device) } };
            Assert.Equal(new[] { _device.Id }, disk.DeviceTreeViewModel.SelectedDevices.Select(d => d.Id));

            var door = _container.Resolve<INewAlarmModalViewModel>();
            // An AlarmLocal source for input 1 must tick exactly that input, and not an output, in
            // the alarm tree.
            door.SelectedAlarm = new Alarm { Name = "Porta", Type = AlarmType.AlarmLocal, AlarmSources = { new AlarmSource(_device, 1) } };
            var input = Assert.Single(door.AlarmTreeViewModel.SelectedChannels);
            Assert.Equal((1, false), (input.Number, input.IsOutput));
        }
    }
}
