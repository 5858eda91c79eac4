/*
 * Builds the live-view view models through an Autofac container and drives their commands against
 * a connected simulated device. Each test saves its own uniquely named device and composition,
 * then waits with Eventually for asynchronous effects such as streams opening, going offline, or
 * the playlist switching. Some state is shared across tests: the static handle counter, the
 * simulator's PTZ command log (read through the native simdevice calls) and the static
 * UserState.LoggedUser. Each test disconnects its device at the end so the next one can connect
 * again.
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
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.Wrappers;
using ValvoTec.Core.Logging;
using ValvoTec.MelnevelSDK;
using ValvoTec.MelnonexSDK;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.Permissions;
using ValvoTec.P2PSDK;
using ValvoTec.Persistence;
using ValvoTec.Service;
using ValvoTec.ViewModel.Layouts;
using ValvoTec.ViewModel.Ptz;
using ValvoTec.ViewModel.Visualization;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The live view's view models as the container builds them, over the test database and the
    /// simulated device through the Melnevel adapter (the Melnonex one where Melnevel's does
    /// not record); the view manager is a mock. The displays get
    /// window handles as their views would give them.
    /// </summary>
    [Collection("Database")]
    public class VisualizationViewModelTests : IDisposable
    {
        /// <summary>
        /// The fields are marshalled in sequence by the out parameter of sim_ptz_get, so their
        /// order and int width must match the native record.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SimPtzCommand { public int Channel, Command, Param1, Param2, Param3, Stop; }

        /// <summary>
        /// Counts every PTZ command the simulator has received since it started. Because that log
        /// spans all tests, the PTZ test only reads entries added after a baseline.
        /// </summary>
        [DllImport("simdevice")] private static extern int sim_ptz_count();
        /// <summary>
        /// Returns 1 when the entry at the given index was copied out. The PTZ test treats any
        /// other value as no entry.
        /// </summary>
        [DllImport("simdevice")] private static extern int sim_ptz_get(int index, out SimPtzCommand command);

        /// <summary>
        /// Static and advanced with Interlocked, so every display in every test gets a distinct,
        /// non-zero handle, starting at 5001.
        /// </summary>
        private static int _nextHandle = 5000;
        private readonly IContainer _container;
        private readonly IDeviceService _devices;
        private readonly ILayoutService _layouts;
        private readonly Mock<IViewManager> _viewManager = new Mock<IViewManager>();

        public VisualizationViewModelTests()
        {
            Assert.NotNull(TestDatabase.Directory);
            PresentationFrameworkShim.Install();
            ViewManagerMock.InvokeOneAtATime(_viewManager);
            var builder = new ContainerBuilder();
            // Each resolution creates a new test-database context. Because it is ExternallyOwned,
            // disposing the container leaves those contexts to the code that received them.
            builder.Register(c => TestDatabase.NewContext()).AsSelf().InstancePerDependency().ExternallyOwned();
            // Adapters are keyed by ManufacturerType, so the device's Manufacturer selects which
            // SDK and message adapter handle it. SingleInstance gives one adapter for the
            // container's lifetime.
            builder.RegisterType<MelnevelAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<MelnevelMessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<VVEyeAdapter>().As<IP2PSDK>().SingleInstance();
            builder.RegisterType<MelnonexAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<MessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<LogLevelManager>().As<ILogLevelManager>().SingleInstance();
            builder.RegisterInstance(new Mock<ICallazoUniqueAccountService>().Object);
            builder.RegisterType<DeviceService>().As<IDeviceService>().SingleInstance();
            builder.RegisterType<DeviceSettingsService>().As<IDeviceSettingsService>().InstancePerDependency();
            builder.RegisterType<SystemSettingsService>().As<ISystemSettingsService>().InstancePerDependency();
            builder.RegisterType<LayoutService>().As<ILayoutService>().InstancePerDependency();
            builder.RegisterInstance(_viewManager.Object);
            // Registers every type in the view-model assembly whose namespace ends in
            // .Visualization, .Layouts or .Ptz. The "== true" drops types with no namespace. Each
            // Resolve gives a fresh instance.
            builder.RegisterAssemblyTypes(typeof(VisualizationWindowViewModel).Assembly)
                .Where(t => new[] { ".Visualization", ".Layouts", ".Ptz" }.Any(n => t.Namespace?.EndsWith(n) == true))
                .AsSelf().AsImplementedInterfaces().InstancePerDependency();
            _container = builder.Build();
            ((MelnevelAdapter)_container.ResolveKeyed<ICameraSDK>(ManufacturerType.Melnevel)).InitializeSDK();
            _devices = _container.Resolve<IDeviceService>();
            _layouts = _container.Resolve<ILayoutService>();
        }

        /// <summary>
        /// Disposes the singletons the container built, but not the externally owned contexts.
        /// </summary>
        public void Dispose() => _container.Dispose();

        private Device ConnectedDevice(ManufacturerType manufacturer = ManufacturerType.Melnevel)
        {
            // Blocks on the connect task. The address, port and password can be overridden from
            // the environment, and the GUID keeps names unique in the shared database.
            var device = _devices.ConnectDevice(new Device
            {
                Name = "Live " + Guid.NewGuid().ToString("N"),
                Address = Environment.GetEnvironmentVariable("SIMDEVICE_ADDRESS") ?? "127.0.0.1",
                Port = int.Parse(Environment.GetEnvironmentVariable("SIMDEVICE_PORT") ?? "37777"),
                Password = Environment.GetEnvironmentVariable("SIMDEVICE_PASSWORD") ?? "admin123",
                Manufacturer = manufacturer,
            }).Result;
            Assert.Equal(DeviceConnectionStatus.Connected, device.ConnectionStatus);
            return device;
        }

        private LayoutComposition SavedComposition(Device device, int channels)
        {
            // A 2x2 grid. Count is set to each channel's position in the taken sequence (0 up to
            // channels−1), and the four-channel test expects displays in that order.
            var composition = new LayoutComposition { Name = "Live " + Guid.NewGuid().ToString("N"), Rows = 2, Columns = 2, Layout = new Layout { RowSize = 2, ColumnSize = 2 } };
            composition.LayoutChannelIndexes.AddRange(device.Channels.Take(channels).Select((c, i) => new LayoutChannelIndex { ChannelId = c.Id, Count = i }));
            _layouts.CreateOrUpdate(composition);
            return composition;
        }

        /// <summary>
        /// The visualization tab with the composition open and a window handle on each display.
        /// </summary>
        private VisualizationWindowViewModel Open(LayoutComposition composition)
        {
            // Opening the composition creates the displays. Handles are assigned only afterwards,
            // just as views would supply them once shown.
            var tab = _container.Resolve<VisualizationWindowViewModel>();
            tab.VisualizationCommand.Execute(composition);
            foreach (var display in tab.Displays)
                display.Handle = new IntPtr(Interlocked.Increment(ref _nextHandle));
            return tab;
        }

        private static void Eventually(Func<bool> condition)
        {
            // Polls every 50 ms for up to 20 seconds. The final Assert re-checks, so a condition
            // that becomes true right at the deadline still passes.
            for (var end = DateTime.Now.AddSeconds(20); !condition() && DateTime.Now < end;)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        /// <summary>
        /// Streaming means the display is in Standby and has chosen a stream type. An offline or
        /// idle display has no DisplayedStreamType.
        /// </summary>
        private static bool Streaming(CameraDisplayViewModel display) => display.DisplayStatus == DisplayStatus.Standby && display.DisplayedStreamType != null;

        [Fact]
        public void AFourChannelLayout_OpensFourLiveDisplaysThatReceiveTheStream()
        {
            var device = ConnectedDevice();
            var tab = Open(SavedComposition(device, 4));

            var displays = tab.Displays.ToList();
            Eventually(() => displays.All(Streaming));
            // The displays follow the device's first four channels in order.
            Assert.Equal(device.Channels.Take(4).Select(c => c.Id), displays.Select(d => d.Channel.Id));
            // The service must report at least one open stream for each display's channel and
            // stream type.
            Assert.All(displays, d => Assert.True(_devices.CountStreamsOpen(d.Channel, d.DisplayedStreamType.Value) > 0));
            // The tab is closed before disconnecting so that its streams are released first.
            tab.OnClosed();
            _devices.DisconnectDevice(device);
        }

        [Fact]
        public void TheScreenshotCommand_SavesAPhotoAndShowsIt()
        {
            var device = ConnectedDevice();
            // The adapter scales snapshots to the channel's resolution, which it does not read
            // from this device: the channel is given the simulated picture's.
            device.Channels[0].MainWidth = 640;
            device.Channels[0].MainHeight = 360;
            _devices.CreateOrUpdate(device.Channels[0]);
            var tab = Open(SavedComposition(device, 1));
            var display = tab.Displays.First();
            Eventually(() => Streaming(display));
            Photo shown = null;
            // Captures the photo the view manager is asked to show, instead of opening a modal.
            _viewManager.Setup(v => v.ShowPhotoModal(It.IsAny<Photo>(), It.IsAny<bool>())).Callback<Photo, bool>((photo, details) => shown = photo);
            // The client runs with a user logged in, whose name the photos carry.
            NLog.LogManager.Configuration = NLog.LogManager.Configuration ?? new NLog.Config.LoggingConfiguration();
            var loggedUser = UserState.LoggedUser;
            // Casting −1 sets every bit of the permission value. The previous user is put back
            // right after the command.
            UserState.LoggedUser = new User { UserName = "admin", SystemPermissions = (SystemPermission)(-1) };

            display.ScreenshotCommand.Execute(null);
            UserState.LoggedUser = loggedUser;

            // The command is synchronous enough that the photo is saved and shown before Execute
            // returns, so no Eventually is needed.
            Assert.True(File.Exists(shown.ImageSrc));
            Assert.NotNull(_devices.GetPhotoByName(shown.Name));
            tab.OnClosed();
            _devices.DisconnectDevice(device);
        }

        [Fact]
        public void RecordingFromADisplay_LeavesAFile_AndClosingTheChannelStopsItsStream()
        {
            var device = ConnectedDevice(ManufacturerType.Melnonex);
            var tab = Open(SavedComposition(device, 1));
            var display = tab.Displays.First();
            Eventually(() => Streaming(display));
            var channel = display.Channel;

            display.ToggleRecorderCommand.Execute(null);
            Assert.True(display.IsRecording);
            // Gives the recorder time to write data, so the file checked below is non-empty.
            Thread.Sleep(1500);
            display.ToggleRecorderCommand.Execute(null);

            // The newest video row for this channel is taken to be the recording just made.
            var video = _devices.GetAllVideos().Last(v => v.ChannelId == channel.Id);
            Assert.False(display.IsRecording);
            Assert.True(new FileInfo(video.VideoSrc).Length > 0);

            // Read before closing, because the wait below needs the stream type after the display
            // has dropped its channel.
            var streamType = display.DisplayedStreamType.Value;
            display.CloseChannelCommand.Execute(null);
            // Closing the channel must both clear the display and bring the service's open-stream
            // count for that channel and type to zero.
            Eventually(() => display.Channel == null && _devices.CountStreamsOpen(channel, streamType) == 0);
            tab.OnClosed();
            _devices.DisconnectDevice(device);
        }

        [Fact]
        public void APtzMove_ReachesTheDevice()
        {
            var device = ConnectedDevice();
            var ptz = _container.Resolve<PtzControlViewModel>();
            ptz.SelectedChannel = device.Channels[1];
            // Baseline of the simulator's shared PTZ log, taken before the move.
            int before = sim_ptz_count();

            ptz.LeftCommand.Execute(null);

            Eventually(() => sim_ptz_count() > before);
            // Reads only the entries added since the baseline. A failed read yields an all-zero
            // struct, which cannot match Channel 1.
            var received = Enumerable.Range(before, sim_ptz_count() - before).Select(i => sim_ptz_get(i, out SimPtzCommand command) == 1 ? command : default);
            // Channels[1] arrives as channel 1. Stop 0 marks the start of the move rather than its
            // end.
            Assert.Contains(received, c => c.Channel == 1 && c.Command == 2 /* PAN_LEFT */ && c.Stop == 0);
            _devices.DisconnectDevice(device);
        }

        [Fact]
        public void AChannelOfAnOfflineDevice_ShowsOfflineAndReconnects()
        {
            var device = ConnectedDevice();
            var composition = SavedComposition(device, 1);
            // The composition is saved while the device is connected. Port 1 is then persisted so
            // the display's connection attempts fail.
            _devices.DisconnectDevice(device);
            var port = device.Port;
            device.Port = 1;
            _devices.CreateOrUpdate(device);

            var display = Open(composition).Displays.First();
            Eventually(() => display.DisplayStatus == DisplayStatus.Offline);

            device.Port = port;
            _devices.ConnectDevice(device).Wait();
            // Restoring the port and reconnecting resumes the stream on the same display without
            // reopening it.
            Eventually(() => Streaming(display));
            display.OnClosed();
            _devices.DisconnectDevice(device);
        }
        [Fact]
        public void AVisualizationComposedAndSaved_OpensAgainWithItsChannels()
        {
            var device = ConnectedDevice();
            var composer = _container.Resolve<LayoutCompositionViewModel>();
            // Picks the first default layout with two rows and fills only slots 1 and 3.
            composer.LayoutSelectorViewModel.LayoutCommand.Execute(composer.LayoutSelectorViewModel.DefaultLayout.First(l => l.RowSize == 2));
            var displays = composer.Displays.ToList();
            composer.ChangeChannels(displays[1], new ChannelWrapper(device.Channels[2]));
            composer.ChangeChannels(displays[3], new ChannelWrapper(device.Channels[0]));
            composer.LayoutComposition.Name = "Composed " + Guid.NewGuid().ToString("N");

            composer.SaveCommand.Execute(null);
            composer.OnClosed();

            // A successful save closes the composer modal with these arguments.
            _viewManager.Verify(v => v.CloseModal(composer, true, false));
            var tab = _container.Resolve<VisualizationWindowViewModel>();
            tab.VisualizationCommand.Execute(tab.Visualizations.Single(v => v.Name == composer.LayoutComposition.Name));
            // Slots 0 and 2 were never filled, so they reopen with no channel.
            Assert.Equal(new long?[] { null, device.Channels[2].Id, null, device.Channels[0].Id }, tab.Displays.Select(d => d.Channel?.Id));
            tab.OnClosed();
            _devices.DisconnectDevice(device);
        }

        [Fact]
        public void APlaylistMadeInItsTab_SwitchesTheLiveViewBetweenItsVisualizations()
        {
            var device = ConnectedDevice();
            var first = SavedComposition(device, 1);
            var second = SavedComposition(device, 2);
            var playlists = _container.Resolve<LayoutPlaylistViewModel>();
            var name = "Playlist " + Guid.NewGuid().ToString("N");
            // Creates the playlist, adds both compositions by Id, then saves it.
            playlists.AddLayoutPlaylist.Execute(name);
            playlists.AddLayoutComposition.Execute(playlists.Visualizations.Single(v => v.Id == first.Id));
            playlists.AddLayoutComposition.Execute(playlists.Visualizations.Single(v => v.Id == second.Id));
            playlists.SaveLayoutComposition.Execute(null);
            var tab = _container.Resolve<VisualizationWindowViewModel>();
            // A short interval lets three switches happen well within Eventually's 20 seconds.
            tab.PlaylistInterval = TimeSpan.FromMilliseconds(300);
            var shown = new List<string>();
            // The list is locked because the handler and the test thread both use it.
            tab.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(tab.CurrentVisualizationName)) lock (shown) shown.Add(tab.CurrentVisualizationName); };

            tab.PlaylistCommand.Execute(tab.LayoutPlaylists.Single(p => p.Name == name));

            Eventually(() => { lock (shown) return shown.Count >= 3; });
            lock (shown)
            {
                // The first two switches show both compositions in either order, and the third
                // wraps back to the first.
                Assert.Equal(new[] { first.Name, second.Name }.OrderBy(n => n), shown.Take(2).OrderBy(n => n));
                Assert.Equal(shown[0], shown[2]);
            }
            tab.OnClosed();
            _devices.DisconnectDevice(device);
        }
        [Fact]
        public void ACompositionOrPlaylistWithoutAName_OrWithATakenOne_IsRefusedAndNotSaved()
        {
            var device = ConnectedDevice();
            var taken = SavedComposition(device, 1);
            var composer = _container.Resolve<LayoutCompositionViewModel>();
            // A whitespace-only name and a name already taken are each refused.
            foreach (var name in new[] { " ", taken.Name })
            {
                composer.LayoutComposition.Name = name;
                composer.SaveCommand.Execute(null);
            }
            composer.OnClosed();
            var playlists = _container.Resolve<LayoutPlaylistViewModel>();
            var playlist = "Playlist " + Guid.NewGuid().ToString("N");
            playlists.AddLayoutPlaylist.Execute(playlist);
            // The repeated name and the empty name are both refused, but the first playlist is
            // kept.
            playlists.AddLayoutPlaylist.Execute(playlist);
            playlists.AddLayoutPlaylist.Execute("");

            // Four warnings: two from the composer and two from the playlist tab.
            _viewManager.Verify(v => v.ShowWarningMessageModal("WARNING", It.IsAny<string>(), null, false, null, null, "ConfirmButton", true), Times.Exactly(4));
            // Neither refused save closes the composer.
            _viewManager.Verify(v => v.CloseModal(composer, true, false), Times.Never);
            // The taken name still belongs to exactly one composition.
            Assert.Single(_layouts.GetAllVisualizations(), v => v.Name == taken.Name);
            Assert.Single(_layouts.GetAllLayoutPlaylists(), p => p.Name == playlist);
            _devices.DisconnectDevice(device);
        }
    }
}
