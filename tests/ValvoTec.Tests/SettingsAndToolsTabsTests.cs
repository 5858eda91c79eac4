/*
 * Exercises the settings, log, local recording, local media, broadcast, news and update screens by
 * building their view models directly over services on the shared test database. A mocked view
 * manager stands in for the window layer, and Verify checks which modals the screens open.
 * Adapters hands the fixture's adapter to any service that looks adapters up by manufacturer.
 * Tests mark their rows with a GUID so leftovers from other tests in the shared database don't
 * match. Tests that change settings restore them before they end.
 */
using Autofac;
using Autofac.Features.Indexed;
using Moq;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.LocalRecording;
using ValvoTec.Model;
using ValvoTec.Model.Broadcast;
using ValvoTec.Model.Devices;
using ValvoTec.Service;
using ValvoTec.Stubs.CloudServer;
using ValvoTec.ViewModel.Broadcast;
using ValvoTec.ViewModel.LocalMedia;
using ValvoTec.ViewModel.LocalRecording;
using ValvoTec.ViewModel.Logs;
using ValvoTec.ViewModel.Notices;
using ValvoTec.ViewModel.Settings;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The settings, log, local recording, local media and broadcast tabs and the notices, through
    /// their view models over the services on the test database.
    /// </summary>
    [Collection("Database")]
    public class SettingsAndToolsTabsTests : IClassFixture<MelnonexAdapterFixture>
    {
        private readonly MelnonexAdapterFixture _fixture;
        private readonly Mock<IViewManager> _viewManager;

        public SettingsAndToolsTabsTests(MelnonexAdapterFixture fixture)
        {
            PresentationFrameworkShim.Install();
            _fixture = fixture;
            _viewManager = new Mock<IViewManager>();
        }

        /// <summary>
        /// A new mocked index on each access; it answers only the manufacturer key with the
        /// fixture's adapter.
        /// </summary>
        private IIndex<ManufacturerType, ICameraSDK> Adapters => Mock.Of<IIndex<ManufacturerType, ICameraSDK>>(i => i[ManufacturerType.Melnonex] == _fixture.Adapter);

        /// <summary>
        /// The view model and the settings service share the holder's context, so a save goes
        /// through the same tracked settings; the other services are empty mocks.
        /// </summary>
        private SettingsWindowViewModel NewSettings(DatabaseContextHolder db)
        {
            return new SettingsWindowViewModel(_viewManager.Object, db.Settings, db.Context, new LocalRecordingService(TestDatabase.NewContext, Adapters),
                Mock.Of<ICallazoCloudService>(), Mock.Of<ICallazoUniqueAccountService>(), Mock.Of<IEmailService>(), Mock.Of<IExportService>(), Mock.Of<IBackgroundEventManager>(), Mock.Of<IDeviceService>());
        }

        /// <summary>
        /// Pairs one context with a settings service built on it, so changes made through that
        /// service can later be written by saving the context.
        /// </summary>
        private class DatabaseContextHolder
        {
            public Persistence.DatabaseContext Context { get; } = TestDatabase.NewContext();
            public SystemSettingsService Settings { get; }
            public DatabaseContextHolder() { Settings = new SystemSettingsService(Context); }
        }

        /// <summary>
        /// Saves a device in the default group with one channel numbered 0; the channel is returned
        /// after SaveChanges so its Id is set, and the context is then disposed.
        /// </summary>
        private static Channel NewChannel(string name)
        {
            using (var context = TestDatabase.NewContext())
            {
                var device = new Device { Name = name + "-" + Guid.NewGuid().ToString("N"), Address = "127.0.0.1", Port = 37777, UserName = "admin", Password = "admin123", DeviceGroup = context.DefaultGroup, Manufacturer = ManufacturerType.Melnonex };
                var channel = new Channel { Number = 0, Name = name };
                device.Channels.Add(channel);
                context.Device.Add(device);
                context.SaveChanges();
                return channel;
            }
        }

        [Fact]
        public void TheClientsContainerMakesTheseScreensWithOneSettingsRow()
        {
            // The client's own container, with the mocked view manager registered on top so no
            // real window is needed.
            var builder = View.ClientContainer.CreateBuilder();
            builder.RegisterInstance(_viewManager.Object).As<IViewManager>();
            using (var container = builder.Build())
            {
                Assert.IsType<SettingsWindowViewModel>(container.Resolve<ISettingsWindowViewModel>());
                Assert.IsType<LogWindowViewModel>(container.Resolve<ILogWindowViewModel>());
                Assert.IsType<LocalRecordingViewModel>(container.Resolve<ILocalRecordingViewModel>());
                Assert.IsType<LocalMediaViewModel>(container.Resolve<ILocalMediaViewModel>());
                Assert.IsType<StreamBroadcastWindowViewModel>(container.Resolve<IStreamBroadcastWindowViewModel>());
                Assert.IsType<NewBroadcastModalViewModel>(container.Resolve<INewBroadcastModalViewModel>());
                Assert.IsType<NewsModalViewModel>(container.Resolve<INewsModalViewModel>());
                Assert.IsType<SurveyModalViewModel>(container.Resolve<ISurveyModalViewModel>());
                Assert.IsType<SoftwareUpdateViewModel>(container.Resolve<ISoftwareUpdateViewModel>());
                // Two calls return the same settings object, so the screens share one settings
                // row.
                Assert.Same(container.Resolve<ISystemSettingsService>().GetCurrentSettings(), container.Resolve<ISystemSettingsService>().GetCurrentSettings());
            }
        }

        [Fact]
        public void SettingsSavedAreReadBackByTheServicesStartedAgain()
        {
            var folder = Directory.CreateDirectory(Path.Combine(TestDatabase.Directory, "photos-" + Guid.NewGuid().ToString("N"))).FullName;
            var db = new DatabaseContextHolder();
            var settings = NewSettings(db);
            // The original values are kept so they can be put back at the end.
            var (photoDirectory, smtpPort) = (settings.PhotoDirectory, settings.SmtpPort);
            settings.PhotoDirectory = folder;
            settings.SmtpPort = 2525;
            settings.SaveFileSettingsCommand.Execute(null);

            // A fresh context and service read the values from the database, not from the view
            // model's objects.
            var again = new SystemSettingsService(TestDatabase.NewContext()).GetCurrentSettings();
            Assert.Equal(folder, again.PhotoDirectory);
            Assert.Equal(2525, again.SmtpPort);
            // The other tests find the settings as they were.
            (settings.PhotoDirectory, settings.SmtpPort) = (photoDirectory, smtpPort);
            // Saving the holder's context writes the restored values back.
            db.Context.SaveChanges();
        }

        [Fact]
        public void AFolderThatDoesNotExistOrABadPortIsRefusedAndNotSaved()
        {
            var before = new SystemSettingsService(TestDatabase.NewContext()).GetCurrentSettings();
            var settings = NewSettings(new DatabaseContextHolder());

            settings.RecordingDirectory = Path.Combine(TestDatabase.Directory, "missing-" + Guid.NewGuid().ToString("N"));
            // A recording folder that does not exist makes Save return false.
            Assert.False(settings.Save());
            // Reset drops the bad folder, so the next save fails only on the port.
            settings.Reset();
            // 70000 is above 65535, the highest TCP port.
            settings.SmtpPort = 70000;
            Assert.False(settings.Save());

            // Each failed save shows a validation error modal whose list holds its message key.
            _viewManager.Verify(v => v.ShowErrorModal("Validation", It.IsAny<string>(), It.Is<List<string>>(l => l.Contains("Settings_InvalidFolder")), true, false, "ConfirmButton", null, null));
            _viewManager.Verify(v => v.ShowErrorModal("Validation", It.IsAny<string>(), It.Is<List<string>>(l => l.Contains("Settings_InvalidPort")), true, false, "ConfirmButton", null, null));
            var again = new SystemSettingsService(TestDatabase.NewContext()).GetCurrentSettings();
            Assert.Equal(before.RecordingDirectory, again.RecordingDirectory);
            Assert.Equal(before.SmtpPort, again.SmtpPort);
        }

        [Fact]
        public async Task AScheduleSavedInTheLocalRecordingTabReachesTheRunningService()
        {
            var channel = NewChannel("tab-recording");
            // The service side is wired here as the Windows service wires it: device and recording
            // services, a job factory over them and a drive scanner.
            var deviceService = new DeviceService(TestDatabase.NewContext, Adapters);
            var serviceSide = new LocalRecordingService(TestDatabase.NewContext, Adapters);
            var settingsService = new SystemSettingsService(TestDatabase.NewContext());
            var windowsService = new WindowsService(serviceSide, deviceService, new LocalRecordingJobFactory(() => deviceService, () => settingsService, serviceSide),
                new DriveScanner(deviceService, serviceSide, settingsService));
            var builder = new ContainerBuilder();
            builder.RegisterInstance(windowsService);
            builder.RegisterType<WCFServiceWrapper>();
            // Started on a thread of its own, as the service host does: Mono's WCF host leaves the
            // starting thread an ambient transaction that the test's database work would join.
            var container = builder.Build();
            // Join waits for Start to return before the tab talks to the service.
            var starting = new System.Threading.Thread(() => windowsService.Start(container));
            starting.Start();
            starting.Join();
            // Stop runs in finally so the service ends even when an assertion fails.
            try
            {
                // The tab uses a client LocalRecordingService of its own, so its schedule reaches
                // the running service only through what it saves.
                var tab = new LocalRecordingViewModel(_viewManager.Object, new LocalRecordingService(TestDatabase.NewContext, Adapters), Mock.Of<IDeviceTreeViewModel<Channel>>());
                tab.SelectedChannel = channel;
                tab.IsActive = true;
                Assert.True(await tab.Save());
                tab.RefreshStatus();

                var status = tab.ChannelStatus.Single(s => s.ChannelId == channel.Id);
                // The channel now shows a schedule active at this moment, in the Normal period.
                Assert.True(status.HasScheduleNow);
                Assert.Equal(PeriodType.Normal, status.PeriodType);
            }
            finally
            {
                windowsService.Stop();
            }
        }

        [Fact]
        public void TheLogTabFiltersTheLogsAndTheOldOnesAreCleaned()
        {
            var mark = Guid.NewGuid().ToString("N");
            using (var context = TestDatabase.NewContext())
            {
                context.Log.Add(new Log { DateTime = DateTime.Now, EventType = EventType.AddDevice, Observation = "added " + mark });
                context.Log.Add(new Log { DateTime = DateTime.Now, EventType = EventType.DeleteUser, Observation = "deleted " + mark });
                // Forty days old, so it lies inside the 60-day search but past the 30-day cleaning
                // limit.
                context.Log.Add(new Log { DateTime = DateTime.Now.AddDays(-40), EventType = EventType.AddDevice, Observation = "old " + mark });
                context.SaveChanges();
            }
            var logService = new LogService(TestDatabase.NewContext());
            var tab = new LogWindowViewModel(_viewManager.Object, logService, new DeviceService(TestDatabase.NewContext, Adapters), new SystemSettingsService(TestDatabase.NewContext()));
            tab.SystemStartDate = DateTime.Now.AddDays(-60);
            tab.SystemObservation = mark;
            // Only AddDevice is selected, so the DeleteUser entry is left out even though it
            // carries the mark.
            tab.EventsTypeSelected = new Dictionary<string, object> { [EventType.AddDevice.ToString()] = EventType.AddDevice };
            tab.SearchSystemLogsCommand.Execute(null);
            // The recent entry is expected before the forty-day-old one.
            Assert.Equal(new[] { "added " + mark, "old " + mark }, tab.Logs.Select(l => l.Observation));

            // Cleaning with 30 days removes the forty-day-old entry and keeps the recent one.
            logService.CleanOldLogsByDate(30);
            tab.SearchSystemLogsCommand.Execute(null);
            Assert.Equal("added " + mark, tab.Logs.Single().Observation);
        }

        [Fact]
        public void TheMediaTabListsARecordingAndAPhoto()
        {
            var channel = NewChannel("tab-media");
            var mark = Guid.NewGuid().ToString("N");
            using (var context = TestDatabase.NewContext())
            {
                // The photo and video rows point at files that are never created; only their names
                // are checked.
                context.Photo.Add(new Photo { Name = "photo-" + mark, ChannelId = channel.Id, CreatedAt = DateTime.Now, ImageSrc = "photo.jpg" });
                context.Video.Add(new Video { Name = "video-" + mark, ChannelId = channel.Id, StartDateTime = DateTime.Now.AddMinutes(-1), EndDateTime = DateTime.Now, VideoSrc = "video.mp4" });
                context.SaveChanges();
            }
            var tab = new LocalMediaViewModel(_viewManager.Object, new DeviceService(TestDatabase.NewContext, Adapters),
                new LPRService(TestDatabase.NewContext(), Adapters, new SystemSettingsService(TestDatabase.NewContext())), new SystemSettingsService(TestDatabase.NewContext()));
            // The GUID search key matches only the two rows added here.
            tab.SearchKey = mark;
            tab.SearchCommand.Execute(null);

            Assert.Equal("photo-" + mark, tab.Photos.Single().Name);
            Assert.Equal("video-" + mark, tab.Videos.Single().Name);
        }

        [Fact]
        public void ABroadcastMadeInItsModalIsKeptAndOneWithoutServerIsRefused()
        {
            // The channel is built in memory only, with Id 7.
            var channel = new Channel { Id = 7, Number = 0, Device = new Device { Address = "127.0.0.1", UserName = "admin", Password = "admin123" } };
            var tree = new Mock<IDeviceTreeViewModel<Channel>>();
            // The tree answers SelectedChannels with this channel, which the broadcast modal picks
            // up.
            tree.SetupProperty(t => t.SelectedChannels, new List<Channel> { channel });
            var modal = new NewBroadcastModalViewModel(_viewManager.Object, tree.Object);
            // The mock plays the modal's part: two steps forward, then the step that needs an end
            // point.
            _viewManager.Setup(v => v.ShowNewBroadcastModal(It.IsAny<Action<INewBroadcastModalViewModel>>(), null))
                .Callback<Action<INewBroadcastModalViewModel>, StreamBroadcast>((callback, selected) =>
                {
                    modal.SelectedBroadcast = selected;
                    modal.NextStepCommand.Execute(null);
                    modal.NextStepCommand.Execute(null);
                    // With no end point set, the modal must not close yet.
                    _viewManager.Verify(v => v.CloseModal(modal, true, false), Times.Never());
                    modal.SelectedBroadcast.EndPoint = "rtmp://127.0.0.1/live";
                    // With an end point the third step closes the modal with a result, and the
                    // callback hands it to the tab.
                    modal.NextStepCommand.Execute(null);
                    callback(modal);
                });
            var tab = new StreamBroadcastWindowViewModel(_viewManager.Object, new BroadcastService());

            tab.AddNewBroadcast.Execute(null);

            _viewManager.Verify(v => v.CloseModal(modal, true, false));
            var broadcast = tab.Broadcasts.Single();
            Assert.Same(channel, broadcast.Channel);
            // The end point is stored with a trailing slash added.
            Assert.Equal("rtmp://127.0.0.1/live/", broadcast.EndPoint);
        }

        [Fact]
        public async Task TheNewsModalShowsTheFeedsItems()
        {
            var feed = Path.Combine(TestDatabase.Directory, "feed-" + Guid.NewGuid().ToString("N") + ".xml");
            // An RSS 2.0 file with two items is written into the test directory so LoadFeed can
            // read it from disk.
            File.WriteAllText(feed, "<?xml version=\"1.0\"?><rss version=\"2.0\"><channel><title>news</title><link>http://127.0.0.1/</link><description>d</description>"
                + "<item><title>First</title><link>http://127.0.0.1/1</link><description>one</description><pubDate>Mon, 07 Dec 2026 10:00:00 GMT</pubDate></item>"
                + "<item><title>Second</title><link>http://127.0.0.1/2</link><description>two</description><pubDate>Tue, 08 Dec 2026 10:00:00 GMT</pubDate></item></channel></rss>");
            var db = new DatabaseContextHolder();
            var news = new NewsModalViewModel(_viewManager.Object, new RssService(), db.Settings, db.Context);

            Assert.True(await news.LoadFeed(feed));

            Assert.Equal(new[] { "First", "Second" }, news.Tabs.Select(t => t.BodyTitle));
            // Each tab's link action opens its item's link through the view manager.
            news.Tabs[1].LinkAction();
            _viewManager.Verify(v => v.OpenLink("http://127.0.0.1/2"));
        }

        [Fact]
        public void ANewerVersionOnTheReleaseServerIsOfferedUnlessIgnored()
        {
            // Binding to port 0 lets the system pick a free port, which is freed again for the
            // stub server to take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var server = new CloudServer(port, "ana@example.com", "Senha-123"))
            {
                server.Start();
                // The environment variable points the update check at the stub server and is
                // cleared in finally.
                Environment.SetEnvironmentVariable("VALVOTEC_CLOUD_URL", server.BaseUrl);
                try
                {
                    var db = new DatabaseContextHolder();
                    var update = new SoftwareUpdateViewModel(_viewManager.Object, db.Settings, db.Context);
                    server.LatestRelease = new JObject { ["version"] = "1.2.1.0", ["link"] = "http://127.0.0.1/download" };
                    Assert.False(update.CheckForUpdate(false));

                    server.LatestRelease = new JObject { ["version"] = "9.1.0.0", ["link"] = "http://127.0.0.1/download" };
                    Assert.True(update.CheckForUpdate(false));
                    Assert.Equal("http://127.0.0.1/download", update.UpdateLink);

                    // Closing with IgnoreVersion set stores the offered version as ignored, so a
                    // new view model checking with false no longer offers it.
                    update.IgnoreVersion = true;
                    update.OnClosed();
                    Assert.False(new SoftwareUpdateViewModel(_viewManager.Object, db.Settings, db.Context).CheckForUpdate(false));
                    var again = new SoftwareUpdateViewModel(_viewManager.Object, db.Settings, db.Context);
                    // Passing true offers the release even though it was ignored.
                    Assert.True(again.CheckForUpdate(true));
                    again.OnClosed();
                }
                finally
                {
                    Environment.SetEnvironmentVariable("VALVOTEC_CLOUD_URL", null);
                }
            }
        }
    }
}
