/*
 * Builds a new container for each test, with the real camera and message adapters keyed by
 * manufacturer and mocked settings and account services. The alarm manager listens to a mocked
 * message adapter instead of the container's adapter. Each test connects simulated devices through
 * the device service and drives view-model commands. A mock callback answers every modal by
 * building the real modal view model, setting it and confirming it before handing it back. Results
 * are read back through services on fresh database contexts, and Dispose disconnects every
 * connected device before the container is disposed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Autofac;
using Autofac.Features.Indexed;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.MelnevelSDK;
using ValvoTec.MelnonexSDK;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using ValvoTec.P2PSDK;
using ValvoTec.Persistence;
using ValvoTec.Service;
using ValvoTec.ViewModel.Alarms;
using ValvoTec.ViewModel.FaceRecognition;
using ValvoTec.ViewModel.LicensePlate;
using ValvoTec.ViewModel.Maps;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The alarm, map, plate and face screens through their view models, over the test database,
    /// the services of 007 and the simulated device; the view manager is a mock that runs what the
    /// screens hand it at once. Device events come through a message adapter the test raises.
    /// </summary>
    [Collection("Database")]
    public class AlarmScreensTests : IDisposable
    {
        /// <summary>
        /// Reads the value of the simulated device's alarm output at the given index. The run-alarm
        /// test expects 1 there once its action has run.
        /// </summary>
        [DllImport("simdevice")] private static extern int sim_alarm_out_get(int index);

        private readonly IContainer _container;
        /// <summary>
        /// Holds every device that Connect opens, so Dispose can disconnect it.
        /// </summary>
        private readonly List<Device> _connected = new List<Device>();
        /// <summary>
        /// Tests fire device events on this mock with Moq's Raise. It is handed only to the alarm
        /// manager, so events reach the manager synchronously.
        /// </summary>
        private readonly Mock<IMessageAdapter> _messages = new Mock<IMessageAdapter>();
        /// <summary>
        /// Loose mock: Invoke is set up to run its action at once, and each test sets up the modals
        /// it needs. Calls with no setup return defaults but are still recorded for Verify.
        /// </summary>
        private readonly Mock<IViewManager> _viewManager = new Mock<IViewManager>();
        private readonly AlarmManager _alarmManager;
        /// <summary>
        /// Returned by the mocked settings service. It turns the plate feature on and points photo
        /// and IVS storage at the test database directory.
        /// </summary>
        private readonly SystemSettings _settings = new SystemSettings { IsLPRFeatureEnabled = true, PhotoDirectory = TestDatabase.Directory, IVSDirectory = TestDatabase.Directory };

        public AlarmScreensTests()
        {
            // Both the settings and the map image need the test directory, so construction stops
            // here if it is missing.
            Assert.NotNull(TestDatabase.Directory);
            PresentationFrameworkShim.Install();
            var builder = new ContainerBuilder();
            // The container creates a new context on every resolve and never disposes it, so
            // disposing the container leaves alone the contexts that services hold.
            builder.RegisterType<DatabaseContext>().AsSelf().InstancePerDependency().ExternallyOwned();
            // One SDK and one message adapter per manufacturer key, shared across resolves, so
            // every service that resolves the keyed index gets the same adapter instances.
            builder.RegisterType<MelnonexAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<MessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<MelnevelAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<MelnevelMessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<VVEyeAdapter>().As<IP2PSDK>().SingleInstance();
            builder.RegisterType<LogLevelManager>().As<Core.Logging.ILogLevelManager>().SingleInstance();
            // GetCurrentSettings always returns the field above, which is set before the
            // constructor body runs.
            builder.RegisterInstance(Mock.Of<ISystemSettingsService>(s => s.GetCurrentSettings() == _settings));
            builder.RegisterInstance(Mock.Of<ICallazoUniqueAccountService>());
            builder.RegisterType<DeviceService>().As<IDeviceService>();
            builder.RegisterType<FaceRecognitionService>().As<IFaceRecognitionService>();
            _container = builder.Build();
            ((MelnevelAdapter)_container.ResolveKeyed<ICameraSDK>(ManufacturerType.Melnevel)).InitializeSDK();
            // The manager is built outside the container, with its own context and the one-key
            // message index. It still uses the container's camera SDKs and settings.
            _alarmManager = new AlarmManager(new DatabaseContext(), new Index(ManufacturerType.Melnonex, _messages.Object), _container.Resolve<IIndex<ManufacturerType, ICameraSDK>>(),
                _container.Resolve<ISystemSettingsService>(), Mock.Of<IEmailService>());
            // View-model work posted through Invoke runs synchronously, so list changes are
            // visible as soon as a command or raised event returns.
            _viewManager.Setup(v => v.Invoke(It.IsAny<System.Action>(), It.IsAny<DispatcherPriority>())).Callback<System.Action, DispatcherPriority>((a, p) => a());
        }

        public void Dispose()
        {
            // The manager is disposed first. Devices are disconnected next, which resolves the
            // device service from the container, so the container must still be alive; it is
            // disposed last along with its SDK singletons.
            _alarmManager.Dispose();
            _connected.ForEach(d => _container.Resolve<IDeviceService>().DisconnectDevice(d));
            _container.Dispose();
        }

        /// <summary>
        /// Connects a uniquely named device on the local simulator, blocking on the task's Result,
        /// and fails the test unless the status is Connected. The device returned by the service,
        /// not the one built here, is kept and returned.
        /// </summary>
        private Device Connect(ManufacturerType manufacturer = ManufacturerType.Melnonex)
        {
            var device = new Device { Name = "sim-" + Guid.NewGuid().ToString("N"), Address = "127.0.0.1", Port = 37777, UserName = "admin", Password = "admin123", Manufacturer = manufacturer };
            device = _container.Resolve<IDeviceService>().ConnectDevice(device).Result;
            _connected.Add(device);
            Assert.Equal(DeviceConnectionStatus.Connected, device.ConnectionStatus);
            return device;
        }

        /// <summary>
        /// Mock tree whose SelectedChannels and SelectedDevices are settable properties starting at
        /// the given lists. The device list defaults to empty.
        /// </summary>
        private static Mock<IDeviceTreeViewModel<T>> Tree<T>(List<T> channels, List<Device> devices = null)
        {
            var tree = new Mock<IDeviceTreeViewModel<T>>();
            tree.SetupProperty(t => t.SelectedChannels, channels);
            tree.SetupProperty(t => t.SelectedDevices, devices ?? new List<Device>());
            return tree;
        }

        /// <summary>
        /// Each alarm service gets its own context and the test's shared manager.
        /// </summary>
        private AlarmService NewAlarmService() => new AlarmService(new DatabaseContext(), _alarmManager);

        [Fact]
        public void ADeviceAlarm_AppearsInTheLog_WhereItsStatusIsSaved_AndTheFilterNarrowsIt()
        {
            var device = Connect();
            // A VideoLoss alarm on source channel 2, scheduled for all of today. The event below
            // matches its type, device and channel.
            NewAlarmService().CreateOrUpdate(new Alarm { Name = "gate", Type = AlarmType.VideoLoss, Status = AlarmStatus.Enabled, AlarmSources = { new AlarmSource(device, 2) },
                Schedules = { new Schedule { DayOfWeek = DateTime.Now.DayOfWeek, TimePeriods = { new TimePeriod { StartTime = DateTime.Today, EndTime = DateTime.Today.AddDays(1).AddSeconds(-1) } } } } });
            var alarmLog = new AlarmViewModel(_viewManager.Object, new AlarmLogService(new DatabaseContext()), _alarmManager);

            _messages.Raise(m => m.AlarmEvent += null, _messages.Object, new AlarmEventArgs(true, device, AlarmType.VideoLoss, 2));

            // The log is already in the list because Invoke runs at once.
            var log = alarmLog.AlarmLogs.First();
            Assert.Equal("gate", log.AlarmName);
            alarmLog.SelectedAlarmLog = log;
            alarmLog.IsVerified = true;
            // The command parameter becomes the log's comment, and the verified flag saves the
            // Verified status. Both are checked through a fresh context.
            alarmLog.SaveCommand.Execute("seen on the camera");
            var saved = new AlarmLogService(new DatabaseContext()).GetById(log.Id);
            Assert.Equal(AlarmLogStatus.Verified, saved.AlarmLogStatus);
            Assert.Equal("seen on the camera", saved.Comment);

            // The filter modal is answered with a real filter view model that keeps only the
            // Pending status.
            _viewManager.Setup(v => v.ShowAlarmFilterModal(It.IsAny<Action<bool, IAlarmFilterModalViewModel>>())).Callback<Action<bool, IAlarmFilterModalViewModel>>(done =>
            {
                var filter = new AlarmFilterModalViewModel(_viewManager.Object, new AlarmLogService(new DatabaseContext()));
                filter.StatusSelected = new Dictionary<string, object> { { "Pending", "Pending" } };
                filter.ConfirmCommand.Execute(null);
                done(true, filter);
            });
            alarmLog.FilterCommand.Execute(null);
            // The log saved as Verified must drop out of the list once only pending logs are
            // shown.
            Assert.DoesNotContain(alarmLog.AlarmLogs, a => a.Id == log.Id);
        }

        [Fact]
        public void AnAlarmWithAnActionAndATimePlan_IsSaved_AndRunsItsActionWhenTheDeviceRaisesIt()
        {
            var device = Connect();
            AlarmChannel output;
            using (var context = new DatabaseContext())
            {
                // Saves alarm output 1 of the device so it has an id. The entity is used after its
                // context has been disposed.
                output = context.AlarmChannel.Add(new AlarmChannel { DeviceId = device.Id, Number = 1, IsOutput = true, Name = "siren" });
                context.SaveChanges();
            }
            // The saved entity was given only DeviceId, so the connected device object is set on
            // it before the action tree hands it over.
            output.Device = device;
            // Answers the action modal with no camera channels, the siren output selected and
            // RunAlarm as the action, then saves before handing it back.
            _viewManager.Setup(v => v.ShowNewActionModal(It.IsAny<Action<INewActionModalViewModel>>(), It.IsAny<INewAlarmModalViewModel>())).Callback<Action<INewActionModalViewModel>, INewAlarmModalViewModel>((done, parent) =>
            {
                var actions = new NewActionModalViewModel(_viewManager.Object, Mock.Of<IEmailService>(), Tree(new List<Channel>()).Object, Tree(new List<AlarmChannel> { output }).Object) { Parent = parent };
                actions.SelectedAlarmActionType = AlarmActionType.RunAlarm;
                actions.SaveCommand.Execute(null);
                done(actions);
            });
            // Answers the time-plan modal with all days checked and one period from five minutes
            // before now until 23:59:59, confirmed before handing it back.
            _viewManager.Setup(v => v.ShowTimePlanSetupModal(It.IsAny<DayOfWeek>(), It.IsAny<List<TimePeriod>>(), It.IsAny<Action<ITimePlanSetupModalViewModel>>(), It.IsAny<bool>())).Callback<DayOfWeek, List<TimePeriod>, Action<ITimePlanSetupModalViewModel>, bool>((day, periods, done, isAlarm) =>
            {
                var plan = new TimePlanSetupModalViewModel(_viewManager.Object) { DayOfWeek = day, TimePeriods = periods, IsAllDaysChecked = true };
                plan.PeriodOneStartTime = DateTime.Now.AddMinutes(-5).TimeOfDay;
                plan.PeriodOneEndTime = TimeSpan.FromDays(1).Subtract(TimeSpan.FromSeconds(1));
                plan.ConfirmCommand.Execute(null);
                done(plan);
            });
            // Channel number 0 becomes the alarm's only source, which is the channel the event
            // below names.
            var channel = device.Channels.First(c => c.Number == 0);
            var newAlarm = new NewAlarmModalViewModel(_viewManager.Object, NewAlarmService(), Tree(new List<Channel> { channel }).Object, Tree(new List<AlarmChannel>()).Object)
            { Name = "motion in the hall", SelectedAlarmType = AlarmType.VideoMotion };

            // The action comes first, then a time plan for today, then confirm, so the saved alarm
            // carries both.
            newAlarm.NewActionCommand.Execute(null);
            newAlarm.TimePlanSetupCommand.Execute(DateTime.Now.DayOfWeek);
            newAlarm.ConfirmCommand.Execute(null);

            _viewManager.Verify(v => v.CloseModal(newAlarm, true, false));
            var saved = NewAlarmService().GetAll().Single(a => a.Name == "motion in the hall");
            Assert.Equal(AlarmActionType.RunAlarm, saved.Actions.Single().AlarmActionType);
            // If the test runs at 10:00, every period starts at 09:55, so a start above midnight
            // shows that the plan's start time was saved.
            Assert.True(saved.Schedules.All(s => s.TimePeriods.Single().StartTime.TimeOfDay > TimeSpan.Zero));
            // A VideoMotion event on channel 0 must run the action, which sets output 1 on the
            // simulator.
            _messages.Raise(m => m.AlarmEvent += null, _messages.Object, new AlarmEventArgs(true, device, AlarmType.VideoMotion, 0));
            Assert.Equal(1, sim_alarm_out_get(1));
        }

        [Fact]
        public void AnAlarmWithoutANameOrASource_IsRefused()
        {
            var device = Connect();
            var newAlarm = new NewAlarmModalViewModel(_viewManager.Object, NewAlarmService(), Tree(new List<Channel>()).Object, Tree(new List<AlarmChannel>()).Object)
            { SelectedAlarmType = AlarmType.VideoMotion };

            // The first confirm has no name and the second has a name but an empty source tree.
            // Each must bring its own warning, nothing may close the modal, and nothing is saved.
            newAlarm.ConfirmCommand.Execute(null);
            newAlarm.Name = "no source";
            newAlarm.ConfirmCommand.Execute(null);

            _viewManager.Verify(v => v.ShowWarningMessageModal("Warning", "AlarmNameRequired", null, false, null, null, "ConfirmButton", true));
            _viewManager.Verify(v => v.ShowWarningMessageModal("Warning", "AlarmSourceRequired", null, false, null, null, "ConfirmButton", true));
            _viewManager.Verify(v => v.CloseModal(It.IsAny<IModalViewModel>(), It.IsAny<bool>(), It.IsAny<bool>()), Times.Never);
            Assert.DoesNotContain(NewAlarmService().GetAll(), a => a.Name == "no source");
        }

        [Fact]
        public void AMapWithAnImageAndAPlacedChannel_IsSaved_AndOpensAgain()
        {
            var device = Connect();
            var image = Path.Combine(TestDatabase.Directory, "floor.png");
            // A four-byte file is enough, because only its path is stored and compared.
            File.WriteAllBytes(image, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            var mapName = "floor " + Guid.NewGuid().ToString("N");
            // The open-image dialog answers at once with that path.
            _viewManager.Setup(v => v.ShowOpenImageDialog(It.IsAny<Action<bool, string>>())).Callback<Action<bool, string>>(done => done(true, image));
            var newMap = new NewMapModalViewModel(_viewManager.Object, new MapService(new DatabaseContext()));
            newMap.Map.MapName = mapName;
            newMap.ChooseImagePathCommand.Execute(null);
            newMap.SaveCommand.Execute(null);
            // Channel 1 is selected in the tree. UpdatePoint sets the position where AddDevice
            // then places the channel on the map.
            var display = new MapDisplayViewModel(_viewManager.Object, new MapService(new DatabaseContext()), Tree(new List<Channel> { device.Channels[1] }).Object) { Map = newMap.Map, IsViewChecked = false };
            display.UpdatePointCommand.Execute(new Point(120, 45));
            display.AddDeviceCommand.Execute(null);

            // A new map list on a fresh context finds the map only if it was saved.
            var maps = new MapViewModel(_viewManager.Object, new MapService(new DatabaseContext()));
            var map = maps.Maps.Single(m => m.MapName == mapName);
            maps.OpenMapCommand.Execute(map);
            _viewManager.Verify(v => v.OpenMap(map, false));
            // The map is reopened with an empty tree, so the placed channel can only come from the
            // stored map.
            var reopened = new MapDisplayViewModel(_viewManager.Object, new MapService(new DatabaseContext()), Tree(new List<Channel>()).Object) { Map = map };

            Assert.Equal(image, map.ImagePath);
            var placed = reopened.MapChannels.Single().Content;
            // Coordinates come back as doubles, hence 120.0 and 45.0 in the comparison.
            Assert.Equal(new object[] { device.Channels[1].Id, 120.0, 45.0 }, new object[] { placed.ChannelId, placed.PositionX, placed.PositionY });
        }

        [Fact]
        public void APlateOnTheBlockList_RaisesItsAlarm_AndTheListRefusesAPlateTwice()
        {
            var device = Connect();
            var channel = device.Channels[2];
            var lpr = new LPRService(new DatabaseContext(), _container.Resolve<IIndex<ManufacturerType, ICameraSDK>>(), _container.Resolve<ISystemSettingsService>());
            NewAccessListViewModel accessList = null;
            // The block-list modal (false means not a whitelist) is answered by adding the plate
            // in lower case, then again in upper case with a trailing space, and saving.
            _viewManager.Setup(v => v.ShowLicensePlateAccessList(false, It.IsAny<Action<bool, LPRAccessList>>())).Callback<bool, Action<bool, LPRAccessList>>((isWhitelist, done) =>
            {
                accessList = new NewAccessListViewModel(_viewManager.Object, lpr) { AccessList = new LPRAccessList { ListType = AccessListType.Blacklist } };
                accessList.AddPlateCommand.Execute("abc1d23");
                // The second entry differs only in case and spacing. The test expects it to be
                // refused as the same plate, with only the upper-case form stored.
                accessList.AddPlateCommand.Execute("ABC1D23 ");
                accessList.SaveCommand.Execute(null);
                done(true, accessList.AccessList);
            });
            var features = new LicensePlateFeaturesViewModel(_viewManager.Object, lpr, Tree(new List<Channel>()).Object);
            // Selects the channel, switches its plate recognition state, then opens the block-list
            // setup, which the callback above answers.
            features.SetSelected(device, channel);
            features.ChangeLPREnabledStateCommand.Execute(null);
            features.ConfigureBlacklistCommand.Execute(null);
            NewAlarmService().CreateOrUpdate(new Alarm { Name = "blocked car", Type = AlarmType.LPRUnauthorized, Status = AlarmStatus.Enabled, AlarmSources = { new AlarmSource(device, channel.Number) },
                Schedules = { new Schedule { DayOfWeek = DateTime.Now.DayOfWeek, TimePeriods = { new TimePeriod { StartTime = DateTime.Today, EndTime = DateTime.Today.AddDays(1).AddSeconds(-1) } } } } });
            var raised = new List<AlarmType>();
            _alarmManager.AlarmActivated += (s, e) => raised.Add(e.AlarmType);

            // The event arrives as TrafficJunction, yet the manager must raise LPRUnauthorized
            // because the plate is on the channel's block list.
            _messages.Raise(m => m.LPRAlarmEvent += null, _messages.Object, new LPREventArgs(new LPREvent { ChannelId = device.Id, Plate = "ABC1D23", Date = DateTime.Now }, AlarmType.TrafficJunction, null, channel.Number));

            _viewManager.Verify(v => v.ShowWarningMessageModal("Warning", "PlateAlreadyListed", null, false, null, null, "ConfirmButton", true));
            Assert.Equal(new[] { "ABC1D23" }, lpr.GetLPRChannelByChannelId(channel.Id).Blacklist.Plates);
            // Uses Contains instead of Equal because the event may raise other alarm types as
            // well.
            Assert.Contains(AlarmType.LPRUnauthorized, raised);
        }

        [Fact]
        public void AFaceSearch_ReturnsTheDevicesFaceGroups_AndShowsTheRefusalOfADeviceWithoutThem()
        {
            // One simulated device of each manufacturer. Face groups are fetched after each
            // channel change.
            var melnonex = Connect();
            var melnevel = Connect(ManufacturerType.Melnevel);
            var faces = new FaceRecognitionViewModel(_viewManager.Object, _container.Resolve<IFaceRecognitionService>(), Tree(new List<Channel>()).Object);

            faces.ChangeChannel(new Core.Wrappers.ChannelWrapper(melnonex.Channels[0]), StreamType.Main);
            // ChangeChannel searches in the background. Each wait of at most ten seconds must end
            // with the search finished.
            Assert.True(SpinWait.SpinUntil(() => !faces.IsSearching, 10000));
            faces.ChangeChannel(new Core.Wrappers.ChannelWrapper(melnevel.Channels[0]), StreamType.Main);

            Assert.True(SpinWait.SpinUntil(() => !faces.IsSearching, 10000));
            // After both searches, the list holds the simulator's three-member group, and one
            // device's search must have shown the not-supported error.
            Assert.Contains(faces.FaceGroups, g => g.Name == "Funcionarios" && g.GroupSize == 3);
            _viewManager.Verify(v => v.ShowErrorModal("Error", "FaceRecognitionNotSupported", null, true, false, "ConfirmButton", null, null));
        }

        /// <summary>
        /// One-key message index through which only the mocked adapter is reachable. Other keys
        /// throw from the indexer and give false from TryGetValue.
        /// </summary>
        private class Index : IIndex<ManufacturerType, IMessageAdapter>
        {
            private readonly Dictionary<ManufacturerType, IMessageAdapter> _values = new Dictionary<ManufacturerType, IMessageAdapter>();

            public Index(ManufacturerType key, IMessageAdapter value) => _values[key] = value;

            public IMessageAdapter this[ManufacturerType key] => _values[key];

            public bool TryGetValue(ManufacturerType key, out IMessageAdapter value) => _values.TryGetValue(key, out value);
        }
    }
}
