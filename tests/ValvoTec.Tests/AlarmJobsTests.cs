/*
 * Drives the client's view models end to end: the constructor builds the real container with the
 * view manager, the Melnonex message adapter and the settings service replaced by Moq objects, and
 * each test connects devices through Connect, which records them so Dispose can disconnect them.
 * Dialogs are answered inside Moq callbacks that resolve the dialog's view model, fill it and run
 * its commands, so a screen command returns only after its dialog is done. Device events reach the
 * client only through Raise on the adapter mock. Results are checked by resolving screens again,
 * reading the database or polling with SpinWait for work done on other threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Autofac;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using ValvoTec.ViewModel.Alarms;
using ValvoTec.ViewModel.LicensePlate;
using ValvoTec.ViewModel.Maps;
using ValvoTec.ViewModel.Settings;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The alarm, map and plate jobs through the screens the client's container makes, on the
    /// simulated device and the test database. The view manager is a mock that runs the modals the
    /// screens open at once; the device's events come through a message adapter the test raises.
    /// </summary>
    [Collection("Database")]
    public class AlarmJobsTests : IDisposable
    {
        /// <summary>
        /// Reads an alarm output's state straight from the native simulated device, past the
        /// client's services; the siren test expects 1 after the alarm has run the output.
        /// </summary>
        [DllImport("simdevice")] private static extern int sim_alarm_out_get(int index);

        private readonly IContainer _container;
        /// <summary>
        /// Every device Connect returns, so Dispose can disconnect each one even when a test fails
        /// halfway.
        /// </summary>
        private readonly List<Device> _connected = new List<Device>();
        private readonly Mock<IViewManager> _viewManager = new Mock<IViewManager>();
        private readonly Mock<IMessageAdapter> _messages = new Mock<IMessageAdapter>();
        /// <summary>
        /// Returned by the mocked settings service on every GetCurrentSettings call. It is a
        /// separate object from the settings row in the database, which ConnectWithPlates switches
        /// on its own.
        /// </summary>
        private readonly SystemSettings _settings = new SystemSettings { IsLPRFeatureEnabled = true, OpenAudio = true, Loop = true, PhotoDirectory = TestDatabase.Directory, IVSDirectory = TestDatabase.Directory };

        public AlarmJobsTests()
        {
            TestDatabase.NewContext().Dispose();
            PresentationFrameworkShim.Install();
            // In Autofac the last registration for a service wins, so these three replace the
            // client's own view manager, Melnonex adapter and settings service; devices made by
            // Connect are Melnonex, so their events come only from the adapter mock.
            var builder = View.ClientContainer.CreateBuilder();
            builder.RegisterInstance(_viewManager.Object).As<IViewManager>();
            builder.RegisterInstance(_messages.Object).Keyed<IMessageAdapter>(ManufacturerType.Melnonex);
            builder.RegisterInstance(Mock.Of<ISystemSettingsService>(s => s.GetCurrentSettings() == _settings));
            _container = builder.Build();
            // Runs each action at once on the calling thread and ignores the priority, so work the
            // client hands to the dispatcher is done before the test's next line.
            _viewManager.Setup(v => v.Invoke(It.IsAny<System.Action>(), It.IsAny<DispatcherPriority>())).Callback<System.Action, DispatcherPriority>((a, p) => a());
        }

        /// <summary>
        /// xUnit makes a new instance for every test and calls this after it; devices are
        /// disconnected while the container that owns the device service is still alive.
        /// </summary>
        public void Dispose()
        {
            _container.Resolve<IAlarmManager>().Dispose();
            _connected.ForEach(d => _container.Resolve<IDeviceService>().DisconnectDevice(d));
            _container.Dispose();
        }

        /// <summary>
        /// A new simulated device, connected as a tree connects it or, atStart, as the client's start does.
        /// </summary>
        private Device Connect(bool atStart = false)
        {
            // A GUID in the name keeps each test's device apart in the test database, which
            // outlives a single test.
            var device = new Device { Name = "sim-" + Guid.NewGuid().ToString("N"), Address = "127.0.0.1", Port = 37777, UserName = "admin", Password = "admin123", Manufacturer = ManufacturerType.Melnonex };
            var devices = _container.Resolve<IDeviceService>();
            // Both paths block on .Result until the connect ends; ConnectAllAsync gets a one-item
            // list and must return exactly one device, or Single throws.
            device = atStart ? devices.ConnectAllAsync(new List<Device> { device }).Result.Single() : devices.ConnectDevice(device).Result;
            _connected.Add(device);
            Assert.Equal(DeviceConnectionStatus.Connected, device.ConnectionStatus);
            return device;
        }

        /// <summary>
        /// Connected with the plate feature on in the database, as the connect reads it; one of its
        /// channels then reads plates, shown in the plates tab.
        /// </summary>
        private Device ConnectWithPlates(out Channel channel, out LicensePlateViewModel plates, bool atStart = false)
        {
            // The database flag is on only for the connect, which reads it there; the finally
            // turns it off even if the connect throws, so later tests in the Database collection
            // start with it off.
            using (var context = TestDatabase.NewContext())
            {
                context.CurrentSystemSettings.IsLPRFeatureEnabled = true;
                context.SaveChanges();
            }
            Device device;
            try
            {
                device = Connect(atStart);
            }
            finally
            {
                using (var context = TestDatabase.NewContext())
                {
                    context.CurrentSystemSettings.IsLPRFeatureEnabled = false;
                    context.SaveChanges();
                }
            }
            // Needs a device with at least three channels.
            channel = device.Channels[2];
            // The cast reaches SetSelected, which the interface lacks; the command acts on the
            // device and channel chosen there, so the selection must come first.
            var features = (LicensePlateFeaturesViewModel)_container.Resolve<ILicensePlateFeaturesViewModel>();
            features.SetSelected(device, channel);
            features.ChangeLPREnabledStateCommand.Execute(null);
            plates = (LicensePlateViewModel)_container.Resolve<ILicensePlateViewModel>();
            // Points the plates tab at this channel's main stream, so its FilteredLPREventList
            // shows the events the tests look for.
            plates.ChangeChannel(new Core.Wrappers.ChannelWrapper(channel), StreamType.Main);
            return device;
        }

        /// <summary>
        /// Fires LPRAlarmEvent as if the adapter had received it: ChannelId carries the device's Id
        /// and the last argument the channel's number. The tests expect the client to turn these
        /// into the channel's own Id, e.g. channel 2's Id for the event made with its number.
        /// </summary>
        private void RaisePlate(Device device, Channel channel, string plate) =>
            _messages.Raise(m => m.LPRAlarmEvent += null, _messages.Object, new LPREventArgs(new LPREvent { ChannelId = device.Id, Plate = plate, Date = DateTime.Now }, AlarmType.TrafficJunction, null, channel.Number));

        /// <summary>
        /// One period from today's midnight to one second before the next, on today's weekday only.
        /// </summary>
        private static Schedule AllDay() => new Schedule { DayOfWeek = DateTime.Now.DayOfWeek, TimePeriods = { new TimePeriod { StartTime = DateTime.Today, EndTime = DateTime.Today.AddDays(1).AddSeconds(-1) } } };

        [Fact]
        public void AnAlarmEditedAndSwitchedOff_StaysSoAfterAReload_AndNoLongerFires()
        {
            var device = Connect();
            var name = "gate " + Guid.NewGuid().ToString("N");
            var channel = device.Channels[0];
            // Plays the user in the new-alarm dialog: with no alarm it names a new one; with an
            // alarm it loads it and appends " edited". The lambda captures the local channel, so
            // reassigning it below makes the edit choose channel 1 instead of channel 0.
            _viewManager.Setup(v => v.ShowNewAlarmModal(It.IsAny<Action<INewAlarmModalViewModel>>(), It.IsAny<Alarm>())).Callback<Action<INewAlarmModalViewModel>, Alarm>((done, alarm) =>
            {
                var modal = (NewAlarmModalViewModel)_container.Resolve<INewAlarmModalViewModel>();
                if (alarm != null)
                    modal.SelectedAlarm = alarm;
                modal.Name = alarm == null ? name : alarm.Name + " edited";
                modal.SelectedAlarmType = AlarmType.VideoMotion;
                modal.DeviceTreeViewModel.SelectedChannels = new List<Channel> { channel };
                modal.ConfirmCommand.Execute(null);
                done(modal);
            });
            var tab = _container.Resolve<AlarmConfigurationViewModel>();

            tab.NewAlarmCommand.Execute(null);
            // Single needs exactly one alarm with the GUID name, so a duplicate save fails here.
            var made = tab.Alarms.Single(a => a.Name == name);
            channel = device.Channels[1];
            tab.EditAlarmCommand.Execute(made);
            var edited = tab.Alarms.Single(a => a.Id == made.Id);
            // Expected to switch the just-edited alarm off, as the checks below confirm.
            tab.ChangeStatusCommand.Execute(edited);

            // Only an error dialog with exactly these arguments counts; any save or toggle failure
            // would have shown one.
            _viewManager.Verify(v => v.ShowErrorModal(It.IsAny<string>(), It.IsAny<string>(), null, true, false, "ConfirmButton", null, null), Times.Never);
            // Reads the alarm through a second resolution of the tab, not through the objects
            // edited above.
            var reloaded = _container.Resolve<AlarmConfigurationViewModel>().Alarms.Single(a => a.Id == made.Id);
            Assert.Equal(name + " edited", reloaded.Name);
            Assert.Equal(AlarmStatus.Disabled, reloaded.Status);
            // Only channel 1 remains, so the edit replaced the source rather than adding to it.
            Assert.Equal(new[] { 1 }, reloaded.AlarmSources.Select(s => s.ChannelNumber));
            // A motion event on the very channel the disabled alarm watches must not make it
            // active.
            _messages.Raise(m => m.AlarmEvent += null, _messages.Object, new AlarmEventArgs(true, device, AlarmType.VideoMotion, 1));
            Assert.DoesNotContain(made.Id, _container.Resolve<IAlarmManager>().ActiveAlarmIds);
        }

        [Fact]
        public void AnAlarmEndedWhileAlarmsAreBlocked_HasItsLogClosed_AndItsNextStartAfterTheBlockMakesANewLog()
        {
            var device = Connect();
            // CreateOrUpdate fills door.Id, which the log query below relies on.
            var door = new Alarm { Name = "door " + Guid.NewGuid().ToString("N"), Type = AlarmType.VideoMotion, Status = AlarmStatus.Enabled, AlarmSources = { new AlarmSource(device, 3) }, Schedules = { AllDay() } };
            Assert.True(_container.Resolve<IAlarmService>().CreateOrUpdate(door));
            var main = _container.Resolve<IMainWindowViewModel>();
            Action<bool> raise = active => _messages.Raise(m => m.AlarmEvent += null, _messages.Object, new AlarmEventArgs(active, device, AlarmType.VideoMotion, 3));

            raise(true);
            // Without the pause, start and end could get the same timestamp and the EndDateTime
            // check below could fail.
            Thread.Sleep(20);
            // The end is raised during the block; it must still close the first log and drop the
            // alarm from the active set.
            main.IsAlarmBlocked = true;
            raise(false);
            Assert.DoesNotContain(door.Id, _container.Resolve<IAlarmManager>().ActiveAlarmIds);
            main.IsAlarmBlocked = false;
            // This start comes after the block, so it must open a second log instead of reusing
            // the first.
            raise(true);

            using (var context = TestDatabase.NewContext())
            {
                var logs = context.AlarmLog.Where(l => l.AlarmId == door.Id).OrderBy(l => l.Id).ToList();
                Assert.Equal(2, logs.Count);
                Assert.True(logs[0].EndDateTime > logs[0].StartDateTime);
            }
        }

        [Fact]
        public void ADeviceAlarm_RunsItsOutputOnTheDevice_AndPlaysItsSoundAndShowsItsMessage()
        {
            var device = Connect();
            var deviceService = _container.Resolve<IDeviceService>();
            // Alarm inputs and outputs are stored some time after the connect, so this polls for
            // up to ten seconds until at least one of each exists.
            Assert.True(SpinWait.SpinUntil(() => deviceService.GetAlarmChannelById(device.Id).Any(a => a.IsOutput) && deviceService.GetAlarmChannelById(device.Id).Any(a => !a.IsOutput), 10000));
            // The highest-numbered output is the one the siren will drive.
            var output = deviceService.GetAlarmChannelById(device.Id).Where(a => a.IsOutput).OrderBy(a => a.Number).Last();
            output.Device = device;
            // Turns the output off first, so the 1 read below can only come from the alarm's
            // action.
            _container.ResolveKeyed<ICameraSDK>(ManufacturerType.Melnonex).SetAlarmOut(output, false);
            _container.Resolve<IBackgroundEventManager>();
            var alarms = _container.Resolve<IAlarmService>();
            // Both alarms watch channel 0, so one motion event must fire all three actions: the
            // output, the sound and the custom message.
            var siren = new Alarm { Name = "siren " + Guid.NewGuid().ToString("N"), Type = AlarmType.VideoMotion, Status = AlarmStatus.Enabled, AlarmSources = { new AlarmSource(device, 0) }, Schedules = { AllDay() },
                Actions = { new DeviceAction { AlarmActionType = AlarmActionType.RunAlarm, Device = device, DeviceId = device.Id, ChannelNumber = output.Number }, new PlaySoundAction() } };
            var notice = new Alarm { Name = "notice " + Guid.NewGuid().ToString("N"), Type = AlarmType.VideoMotion, Status = AlarmStatus.Enabled, AlarmSources = { new AlarmSource(device, 0) }, Schedules = { AllDay() },
                Actions = { new CustomMessageAction { CustomMessage = "Portão aberto" } } };
            Assert.True(alarms.CreateOrUpdate(siren) && alarms.CreateOrUpdate(notice));

            _messages.Raise(m => m.AlarmEvent += null, _messages.Object, new AlarmEventArgs(true, device, AlarmType.VideoMotion, 0));

            // Read right after Raise with no polling, so the output must be set before Raise
            // returns.
            Assert.Equal(1, sim_alarm_out_get(output.Number));
            // The looping sound plays until its alarm's pop-up is closed.
            Assert.True(SpinWait.SpinUntil(() => _viewManager.Invocations.Any(i => i.Method.Name == nameof(IViewManager.ShowMessageModal) && (string)i.Arguments[1] == siren.Name), 10000));
            // The custom message shows up in the same argument that holds the siren's name in its
            // pop-up.
            Assert.True(SpinWait.SpinUntil(() => _viewManager.Invocations.Any(i => i.Method.Name == nameof(IViewManager.ShowMessageModal) && (string)i.Arguments[1] == "Portão aberto"), 10000));
        }

        [Fact]
        public void AMapWithTwoCamerasOfOneDevice_IsEditedAndSaved_WithAnIconMovedAndTurned()
        {
            var device = Connect();
            var image = Path.Combine(TestDatabase.Directory, "yard.png");
            // Written into the test database's directory, the same folder _settings names for
            // photos.
            File.WriteAllBytes(image, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            var name = "yard " + Guid.NewGuid().ToString("N");
            // The open-image dialog always answers as confirmed with this file's path.
            _viewManager.Setup(v => v.ShowOpenImageDialog(It.IsAny<Action<bool, string>>())).Callback<Action<bool, string>>(done => done(true, image));
            NewMapModalViewModel modal = null;
            // Serves both the add and the edit: a map with Id 0 is new and gets the plain name, a
            // saved one gets " edited". The modal is kept so the CloseModal check can name the
            // last one made.
            _viewManager.Setup(v => v.ShowNewMapModal(It.IsAny<Map>(), It.IsAny<Action<bool>>())).Callback<Map, Action<bool>>((map, done) =>
            {
                modal = (NewMapModalViewModel)_container.Resolve<INewMapModalViewModel>();
                modal.Map = map;
                modal.Map.MapName = map.Id == 0 ? name : name + " edited";
                modal.ChooseImagePathCommand.Execute(null);
                modal.SaveCommand.Execute(null);
                done(true);
            });
            var maps = _container.Resolve<MapViewModel>();
            maps.AddMapCommand.Execute(null);
            var display = (MapDisplayViewModel)_container.Resolve<IMapDisplayViewModel>();
            display.Map = maps.Maps.Single(m => m.MapName == name);
            display.IsViewChecked = false;
            // With no argument, AddDeviceCommand places the channels selected here at the point
            // set just before.
            display.DeviceTreeViewModel.SelectedChannels = new List<Channel> { device.Channels[0], device.Channels[1] };
            display.UpdatePointCommand.Execute(new Point(10, 10));
            display.AddDeviceCommand.Execute(null);

            // Single needs exactly one icon for channel 1 after the first placement.
            var moved = display.MapChannels.Single(c => c.Content.ChannelId == device.Channels[1].Id).Content;
            display.UpdatePointCommand.Execute(new Point(200, 80));
            // Given an icon already on the map, AddDeviceCommand moves it to the new point; the
            // count of two checked at the end shows it was not added again.
            display.AddDeviceCommand.Execute(moved);
            moved.Angle = 90;
            display.SaveMapChannelCommand.Execute(null);
            // Opens the new-map dialog again on the saved map, whose nonzero Id makes the callback
            // rename it.
            maps.EditMapCommand.Execute(maps.Maps.Single(m => m.MapName == name));
            display.ShowCameraCommand.Execute(moved);

            // Matches the edit's dialog, since the callback overwrote modal with the last one it
            // made.
            _viewManager.Verify(v => v.CloseModal(modal, true, false));
            _viewManager.Verify(v => v.ShowChannelModal(It.Is<Channel>(c => c.Id == device.Channels[1].Id)));
            // A new display loaded from the saved map, so position and angle must have been
            // stored, not only held in memory.
            var reopened = (MapDisplayViewModel)_container.Resolve<IMapDisplayViewModel>();
            reopened.Map = _container.Resolve<MapViewModel>().Maps.Single(m => m.MapName == name + " edited");
            var placed = reopened.MapChannels.Select(c => c.Content).Single(c => c.ChannelId == device.Channels[1].Id);
            Assert.Equal(new[] { 200.0, 80.0, 90.0 }, new[] { placed.PositionX, placed.PositionY, placed.Angle });
            Assert.Equal(2, reopened.MapChannels.Count);
        }

        [Fact]
        public void APlateTheDeviceSends_ReachesItsChannelsLog_AndConnectingListensForPlates()
        {
            var device = ConnectWithPlates(out var channel, out var plates);

            // The device's analyzer names the device and the channel's number.
            RaisePlate(device, channel, "QRS4T56");

            // Connecting must have started plate listening on this device with every trigger.
            _messages.Verify(m => m.StartListenIVS(It.IsAny<IntPtr>(), It.Is<Device>(d => d.Id == device.Id), IvsTrigger.All, It.IsAny<CancellationToken?>()));
            // The event was raised with the device's Id and the channel's number, yet is expected
            // under the channel's own Id.
            Assert.Contains(plates.FilteredLPREventList, e => e.Plate == "QRS4T56" && e.ChannelId == channel.Id);
        }

        [Fact]
        public void TheStartsConnectAll_StoresTheAlarmInputsAndOutputs_AndListensForPlates()
        {
            // Resolved before the connect, so the tree is already listening when the device comes
            // online.
            var tree = _container.Resolve<Core.ViewModel.Visualization.IDeviceTreeViewModel<Channel>>();
            var device = ConnectWithPlates(out _, out _, atStart: true);

            Assert.True(SpinWait.SpinUntil(() => tree.DeviceGroupList.SelectMany(g => g.Devices).Any(d => d.Content.Id == device.Id && d.Content.IsOnline), 10000));
            var deviceService = _container.Resolve<IDeviceService>();
            // Waits until the stored alarm channels number exactly the device's inputs plus
            // outputs, e.g. 4 inputs and 2 outputs give 6.
            Assert.True(SpinWait.SpinUntil(() => deviceService.GetAlarmChannelById(device.Id).Count == device.AlarmInputs + device.AlarmOutputs, 10000));
            Assert.Contains(deviceService.GetAlarmChannelById(device.Id), a => a.IsOutput);
            _messages.Verify(m => m.StartListenIVS(It.IsAny<IntPtr>(), It.Is<Device>(d => d.Id == device.Id), IvsTrigger.All, It.IsAny<CancellationToken?>()));
        }

        [Fact]
        public void SyncPlates_SyncsTheConnectedDevicesPlateChannels()
        {
            // Leaves this device with a plate channel enabled, so the sync has a channel to work
            // on.
            ConnectWithPlates(out _, out _);
            var events = _container.Resolve<IBackgroundEventManager>();
            var synced = false;
            // The event may come on another thread; SpinUntil below polls the flag for up to ten
            // seconds.
            events.LPRSyncChanged += (s, e) => synced = true;

            _container.Resolve<SettingsWindowViewModel>().LPRChannelSyncCommand.Execute(null);

            Assert.True(SpinWait.SpinUntil(() => synced, 10000));
            // Only a message dialog with exactly these arguments counts as a failure report.
            _viewManager.Verify(v => v.ShowMessageModal(It.IsAny<string>(), It.IsAny<string>(), null, null, false, null, null), Times.Never);
            // Stops the sync on every enabled plate channel before the test ends, since Dispose
            // does not.
            foreach (var lprChannel in _container.Resolve<ILPRService>().GetEnabledLPRChannels())
                events.StopSyncLPREvents(lprChannel);
        }

        [Fact]
        public void AfterFilter_ALogsStatusAndKeepLog_AreSaved()
        {
            var device = Connect();
            var tab = _container.Resolve<AlarmViewModel>();
            var gate = new Alarm { Name = "gate " + Guid.NewGuid().ToString("N"), Type = AlarmType.VideoLoss, Status = AlarmStatus.Enabled, AlarmSources = { new AlarmSource(device, 2) }, Schedules = { AllDay() } };
            Assert.True(_container.Resolve<IAlarmService>().CreateOrUpdate(gate));
            // Raised before the filter runs, so a log for gate already exists when the tab loads
            // its logs.
            _messages.Raise(m => m.AlarmEvent += null, _messages.Object, new AlarmEventArgs(true, device, AlarmType.VideoLoss, 2));
            // Confirms the filter dialog unchanged, so the log must fall within the filter's
            // defaults.
            _viewManager.Setup(v => v.ShowAlarmFilterModal(It.IsAny<Action<bool, IAlarmFilterModalViewModel>>())).Callback<Action<bool, IAlarmFilterModalViewModel>>(done =>
            {
                var filter = (AlarmFilterModalViewModel)_container.Resolve<IAlarmFilterModalViewModel>();
                filter.ConfirmCommand.Execute(null);
                done(true, filter);
            });

            tab.FilterCommand.Execute(null);
            // Single needs exactly one log for the GUID-named alarm.
            tab.SelectedAlarmLog = tab.AlarmLogs.Single(a => a.AlarmName == gate.Name);
            // Setting IsVerified is expected to store the status by itself; KeepLogCommand then
            // stores KeepLog, and both are read back from the log service.
            tab.IsVerified = true;
            tab.KeepLogCommand.Execute(null);

            _viewManager.Verify(v => v.ShowErrorModal(It.IsAny<string>(), It.IsAny<string>(), null, true, false, "ConfirmButton", null, null), Times.Never);
            var saved = _container.Resolve<IAlarmLogService>().GetById(tab.SelectedAlarmLog.Id);
            Assert.Equal(AlarmLogStatus.Verified, saved.AlarmLogStatus);
            Assert.True(saved.KeepLog);
        }

        [Fact]
        public void ABlockedListMadeWhileRunning_BlocksTheNextPlate()
        {
            var device = ConnectWithPlates(out var channel, out var plates);
            // A fresh plate on each run, so events from earlier runs never match it.
            var plate = "B" + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant();
            // Raised before any list exists, so this first event should be NotConfigured.
            RaisePlate(device, channel, plate);
            // The first argument false matches only the blocked-list dialog, so only
            // ConfigureBlacklistCommand reaches this callback.
            _viewManager.Setup(v => v.ShowLicensePlateAccessList(false, It.IsAny<Action<bool, LPRAccessList>>())).Callback<bool, Action<bool, LPRAccessList>>((isWhitelist, done) =>
            {
                var list = (NewAccessListViewModel)_container.Resolve<INewAccessListViewModel>();
                list.AccessList = new LPRAccessList { ListType = AccessListType.Blacklist, Name = "blocked " + plate };
                list.AddPlateCommand.Execute(plate);
                list.SaveCommand.Execute(null);
                done(true, list.AccessList);
            });
            var features = (LicensePlateFeaturesViewModel)_container.Resolve<ILicensePlateFeaturesViewModel>();
            features.SetSelected(device, channel);

            features.ConfigureBlacklistCommand.Execute(null);
            RaisePlate(device, channel, plate);

            // Ordered by Id, the first event predates the list and the second follows it, so the
            // two statuses must come in exactly this order.
            Assert.Equal(new List<EventAccessStatusType> { EventAccessStatusType.NotConfigured, EventAccessStatusType.AccessBlocked }, plates.FilteredLPREventList.Where(e => e.Plate == plate).OrderBy(e => e.Id).Select(e => e.AllowedAccess).ToList());
        }
    }
}
