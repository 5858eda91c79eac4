/*
 * Runs the local recording, settings, log and local media jobs end to end through the view models
 * the client container builds. The devices are a simulated device reached over the network, and
 * the database is the test database. Each test instance builds its own container, with a mocked
 * view manager that answers every confirmation with yes, so commands finish on the calling thread.
 * Tests that need the background recording service start it with StartService and stop it in a
 * finally block. Checks on files and rows that the service writes on its own threads go through
 * Eventually, which polls until a condition holds.
 */
using Autofac;
using Moq;
using NLog;
using NLog.Config;
using Quartz;
using Quartz.Impl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.LocalRecording;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.Settings;
using ValvoTec.Service;
using ValvoTec.ViewModel.Alarms;
using ValvoTec.ViewModel.LocalMedia;
using ValvoTec.ViewModel.LocalRecording;
using ValvoTec.ViewModel.Logs;
using ValvoTec.ViewModel.Settings;
using ValvoTec.ViewModel.Visualization;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The settings, log, local recording and local media jobs through the view models the client's
    /// container makes, on the simulated device.
    /// </summary>
    [Collection("Database")]
    public class SettingsJobsTests : IDisposable
    {
        /// <summary>
        /// Also used as a lock object by the copy test, which holds it so its three clicks run back
        /// to back.
        /// </summary>
        private readonly Mock<IViewManager> _viewManager = new Mock<IViewManager>();
        private readonly IContainer _container;
        private readonly IDeviceService _devices;

        public SettingsJobsTests()
        {
            PresentationFrameworkShim.Install();
            TestDatabase.NewContext().Dispose();
            ViewManagerMock.InvokeOneAtATime(_viewManager);
            // The matcher only fits calls whose last three arguments are false, null and null;
            // those calls run the callback with true at once, so deletes and copies go ahead
            // without a real modal.
            _viewManager.Setup(v => v.ShowConfirmationModal(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<Action<bool>>(), false, null, null))
                .Callback<string, string, Action<bool>, bool, string, string>((title, message, callback, bold, m1, m2) => callback(true));
            var builder = View.ClientContainer.CreateBuilder();
            // Registered after CreateBuilder, so with Autofac's last-registration-wins rule every
            // view model resolved from this container gets the mock.
            builder.RegisterInstance(_viewManager.Object).As<IViewManager>();
            _container = builder.Build();
            // Resolved once and handed to the service side in StartService, so the client and the
            // service share one device service and its connections.
            _devices = _container.Resolve<IDeviceService>();
        }

        public void Dispose() => _container.Dispose();

        private Device ConnectedDevice()
        {
            // The environment variables point the test at another simulator; without them the
            // local defaults are used. The "N" format gives 32 hex digits without dashes, so each
            // run adds a device with a new name to the shared database. The test blocks on Result.
            var device = _devices.ConnectDevice(new Device
            {
                Name = "Jobs " + Guid.NewGuid().ToString("N"),
                Address = Environment.GetEnvironmentVariable("SIMDEVICE_ADDRESS") ?? "127.0.0.1",
                Port = int.Parse(Environment.GetEnvironmentVariable("SIMDEVICE_PORT") ?? "37777"),
                Password = Environment.GetEnvironmentVariable("SIMDEVICE_PASSWORD") ?? "admin123",
                Manufacturer = ManufacturerType.Melnonex,
            }).Result;
            // Stops the test here if the simulator did not answer, before any view model work
            // starts.
            Assert.Equal(DeviceConnectionStatus.Connected, device.ConnectionStatus);
            return device;
        }

        /// <summary>
        /// The local recording service running beside the client, over the simulated device.
        /// </summary>
        private WindowsService StartService(bool withDrive = true)
        {
            // Gets the context factory method rather than one context, so the service opens a new
            // context on each use. The camera SDKs, indexed by manufacturer, are taken from the
            // client container.
            var serviceSide = new LocalRecordingService(TestDatabase.NewContext, _container.Resolve<Autofac.Features.Indexed.IIndex<ManufacturerType, ICameraSDK>>());
            var settingsService = new SystemSettingsService(TestDatabase.NewContext());
            // The job factory gets lambdas that return the same device service and settings
            // service instances, so scheduled jobs act on the client's connections.
            var windowsService = new WindowsService(serviceSide, _devices, new LocalRecordingJobFactory(() => _devices, () => settingsService, serviceSide),
                new DriveScanner(_devices, serviceSide, settingsService));
            var serviceBuilder = new ContainerBuilder();
            serviceBuilder.RegisterInstance(windowsService);
            serviceBuilder.RegisterType<WCFServiceWrapper>();
            // When withDrive is false, no drive is created and the caller decides whether the
            // service ever gets one. The drive otherwise sits under the test directory with the
            // smallest allowed total size.
            if (withDrive)
                serviceSide.CreateOrUpdate(new LocalRecordingDrive { Path = Path.Combine(TestDatabase.Directory, "Recording"), TotalSize = LocalRecordingDrive.MinTotalSize });
            // On a thread of its own, as the service host starts it (Mono's WCF host leaves the
            // starting thread an ambient transaction).
            var starting = new Thread(() => windowsService.Start(serviceBuilder.Build()));
            starting.Start();
            // Join makes StartService return only after Start has finished, so the scheduler and
            // its jobs exist before the test asserts on them.
            starting.Join();
            return windowsService;
        }

        /// <summary>
        /// The file the service records for the channel grows.
        /// </summary>
        private void AssertRecorded(Channel channel)
        {
            // Runs the query again on every call, over a window from two minutes back to one
            // minute ahead, and keeps the first video still marked as recording.
            Func<Video> video = () => _container.Resolve<ILocalRecordingService>().GetLocalRecordingByTime(channel, DateTime.Now.AddMinutes(-2), DateTime.Now.AddMinutes(1)).FirstOrDefault(v => v.IsRecording);
            // Waits until there is both a recording row and its file on disk, because the row can
            // appear before the file is created.
            Eventually(() => video() != null && File.Exists(video().VideoSrc));
            var file = new FileInfo(video().VideoSrc);
            var size = file.Length;
            // Growth after the first size was read shows the service is still writing the file,
            // not only that it created one.
            Eventually(() => new FileInfo(file.FullName).Length > size);
        }

        private static void Eventually(Func<bool> condition)
        {
            // Checks every 50 ms for up to 20 seconds. The final Assert evaluates the condition
            // once more, so a condition that turns true at the deadline still passes, and a
            // timeout fails here.
            for (var end = DateTime.Now.AddSeconds(20); !condition() && DateTime.Now < end;)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public async Task AScheduleChosenByChannelIsSavedCopiedAndDeleted_AndTheRunningServiceScheduledEachChange()
        {
            // Stored only, never connected. The copy and the scheduling work from the database
            // rows alone.
            var device = new Device { Name = "Schedule " + Guid.NewGuid().ToString("N"), Address = "127.0.0.1", Port = 37777, UserName = "admin", Password = "admin123", Manufacturer = ManufacturerType.Melnonex };
            device.Channels.Add(new Channel { Number = 0, Name = "first" });
            device.Channels.Add(new Channel { Number = 1, Name = "second" });
            _devices.CreateOrUpdate(device);
            // Read after CreateOrUpdate, so both channels have the Ids that the job keys below are
            // built from.
            var (first, second) = (device.Channels[0], device.Channels[1]);
            var windowsService = StartService();
            // Quartz's default factory returns the scheduler already created under the default
            // name in this process. The test relies on it being the one the started service
            // scheduled on.
            var scheduler = new StdSchedulerFactory().GetScheduler().Result;
            // A channel counts as scheduled when a job named by its Id exists in the
            // "LocalRecording" group.
            Func<Channel, bool> scheduled = channel => scheduler.CheckExists(new JobKey(channel.Id.ToString(), "LocalRecording")).Result;
            try
            {
                var tab = _container.Resolve<LocalRecordingViewModel>();
                tab.SelectedChannel = first;
                tab.IsActive = true;
                // Save returns true only when the configuration was stored; that first save is
                // what gives the first channel its job.
                Assert.True(await tab.Save());

                // The clicks run on the window thread, between the tree reloads that the first channel's
                // connection (by its job) sends there, not in the middle of one.
                lock (_viewManager)
                {
                    // Both channels are ticked in the tree, so Copy writes the first channel's
                    // configuration to each. Selecting the second channel afterwards shows the
                    // copy.
                    tab.DeviceTreeViewModel.SelectedChannels = new List<Channel> { first, second };
                    tab.CopyCommand.Execute(null);
                    tab.SelectedChannel = second;
                }

                Assert.True(tab.IsActive);
                // The total number of time periods across all schedules shown for the second
                // channel must equal the number stored for the first. A copy that dropped periods
                // would fail here.
                Assert.Equal(tab.Configuration.Schedules.SelectMany(s => s.TimePeriods).Count(), _container.Resolve<ILocalRecordingService>().GetByChannelId(first.Id).Schedules.SelectMany(s => s.TimePeriods).Count());
                Assert.True(scheduled(first));
                Assert.True(scheduled(second));

                // Deletes the configuration of the selected channel (the second). The confirmation
                // is answered yes by the mock, so the delete and the unscheduling run at once.
                tab.DeleteChannelCommand.Execute(null);
                Assert.Null(_container.Resolve<ILocalRecordingService>().GetByChannelId(second.Id));
                Assert.False(scheduled(second));
                // Removing the second channel's job must leave the first channel's job in place.
                Assert.True(scheduled(first));
            }
            finally
            {
                // Stopped in finally so the service's threads and jobs do not outlive a failing
                // test.
                windowsService.Stop();
            }
        }

        [Fact]
        public async Task AScheduleMadeInTheTimePlanModalIsRecordedByTheRunningService()
        {
            var device = ConnectedDevice();
            var channel = device.Channels.First(c => c.Number == 0);
            // Stands in for the user in the time plan window: it builds a real modal view model,
            // ticks all days, starts period one at midnight, confirms, and hands the modal back to
            // the caller's callback.
            _viewManager.Setup(v => v.ShowTimePlanSetupModal(It.IsAny<DayOfWeek>(), It.IsAny<List<TimePeriod>>(), It.IsAny<Action<ITimePlanSetupModalViewModel>>(), It.IsAny<bool>())).Callback<DayOfWeek, List<TimePeriod>, Action<ITimePlanSetupModalViewModel>, bool>((day, periods, done, isAlarm) =>
            {
                var plan = new TimePlanSetupModalViewModel(_viewManager.Object) { IsTypeSelectorVisible = isAlarm, DayOfWeek = day, TimePeriods = periods, IsAllDaysChecked = true };
                plan.PeriodOneStartTime = TimeSpan.Zero;
                plan.ConfirmCommand.Execute(null);
                done(plan);
            });
            var windowsService = StartService();
            try
            {
                var tab = _container.Resolve<LocalRecordingViewModel>();
                tab.SelectedChannel = channel;
                tab.IsActive = true;
                // Today's day of week is passed, so the plan includes the current time and the
                // service starts recording right away.
                tab.TimePlanSetupCommand.Execute(DateTime.Now.DayOfWeek);
                Assert.True(await tab.Save());

                AssertRecorded(channel);
            }
            finally
            {
                windowsService.Stop();
                _devices.DisconnectDevice(device);
            }
        }

        [Fact]
        public async Task TheRunningServiceRecordsADeviceThatWasOfflineOnceItAnswers()
        {
            // Port 1 is used so the device cannot be reached when the schedule is saved. Only the
            // stored row exists at that point.
            var device = new Device { Name = "Offline " + Guid.NewGuid().ToString("N"), Address = "127.0.0.1", Port = 1, UserName = "admin", Password = "admin123", Manufacturer = ManufacturerType.Melnonex };
            device.Channels.Add(new Channel { Number = 0, Name = "door" });
            _devices.CreateOrUpdate(device);
            var windowsService = StartService();
            try
            {
                var tab = _container.Resolve<LocalRecordingViewModel>();
                tab.SelectedChannel = device.Channels[0];
                tab.IsActive = true;
                Assert.True(await tab.Save());
                // The corrected port is stored while the service is running. The service has to
                // pick the device up by itself, with no reconnect from the test.
                device.Port = 37777;
                _devices.CreateOrUpdate(device);

                AssertRecorded(device.Channels[0]);
            }
            finally
            {
                windowsService.Stop();
                _devices.DisconnectDevice(device);
            }
        }

        [Fact]
        public async Task ADriveAddedOnAFolderLosesNoOtherFileToTheServicesCleanup_AndStartsTheScheduleThatWaitedForIt()
        {
            var device = ConnectedDevice();
            var channel = device.Channels.First(c => c.Number == 0);
            // A new folder for each run, so the files below are the only ones in it.
            var folder = Directory.CreateDirectory(Path.Combine(TestDatabase.Directory, Guid.NewGuid().ToString("N"))).FullName;
            _viewManager.Setup(v => v.ShowOpenFolderDialog()).Returns(folder);
            var settings = _container.Resolve<SettingsWindowViewModel>();
            var tab = _container.Resolve<LocalRecordingViewModel>();
            // "+" records into the folder's Callazo\LocalRecording
            var drivePath = Path.Combine(folder, "Callazo", "LocalRecording");
            var other = Path.Combine(folder, "notes.txt");
            var inDrive = Path.Combine(drivePath, "notes.txt");
            var unused = Path.Combine(Directory.CreateDirectory(Path.Combine(drivePath, "2020", "01", "01")).FullName, "unused.dav");
            // Three empty files. One sits outside the drive, one is in the drive root, and one is
            // an unused .dav file in a dated subfolder, which the cleanup should delete.
            foreach (var file in new[] { other, inDrive, unused })
                File.WriteAllText(file, "");
            using (var context = TestDatabase.NewContext())
            {
                // All drives are removed, so the service started below has none.
                context.LocalRecordingDrive.RemoveRange(context.LocalRecordingDrive);
                context.SaveChanges();
            }

            var windowsService = StartService(false);
            try
            {
                tab.SelectedChannel = channel;
                tab.IsActive = true;
                Assert.True(await tab.Save());
                // the service tried the schedule and, with no drive, gave up
                Thread.Sleep(1000);
                // No recording may have started in the last two minutes, because the schedule had
                // nowhere to write.
                Assert.DoesNotContain(_container.Resolve<ILocalRecordingService>().GetLocalRecordingByTime(channel, DateTime.Now.AddMinutes(-2), DateTime.Now), v => v.IsRecording);

                settings.AddDriveCommand.Execute(null);
                // The drive must use the built subfolder path, not the folder the dialog returned.
                Assert.Equal(drivePath, settings.Drives.Single().Path);
                AssertRecorded(channel);

                // the service's own cleanup, now with the drive
                await new StdSchedulerFactory().GetScheduler().Result.TriggerJob(new JobKey("Cleanup"));
                // Only the unused .dav file must go; the checks after it show that files which are
                // not recordings survive, inside or outside the drive.
                Eventually(() => !File.Exists(unused));
                Assert.True(File.Exists(other));
                Assert.True(File.Exists(inDrive));
            }
            finally
            {
                windowsService.Stop();
                tab.DeleteChannelCommand.Execute(null);
                // Removes the drive added above so later tests do not record into this folder.
                settings.RemoveDriveCommand.Execute(settings.Drives.SingleOrDefault());
                _devices.DisconnectDevice(device);
            }
        }

        [Fact]
        public async Task AnImportedBackupKeepsTheServicesRecordingsAndTheRunningServiceRecordsItsSchedules()
        {
            var device = ConnectedDevice();
            var channel = device.Channels.First(c => c.Number == 0);
            // Both the save and the open dialogs return this one path, so the import reads the
            // archive the export just wrote.
            var archive = Path.Combine(TestDatabase.Directory, Guid.NewGuid().ToString("N") + ".zip");
            _viewManager.Setup(v => v.ShowSaveDialog(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>())).Returns(archive);
            _viewManager.Setup(v => v.ShowOpenFileDialog(It.IsAny<string>(), It.IsAny<string>())).Returns(archive);
            // Every text field modal called with these arguments gets an accepted answer and a
            // fixed password, so the export and the import use the same one.
            _viewManager.Setup(v => v.ShowTextfieldModal(It.IsAny<string>(), It.IsAny<string>(), null, It.IsAny<Action<bool, string>>(), false, false))
                .Callback<string, string, string, Action<bool, string>, bool, bool>((title, field, message, callback, canEmpty, isPassword) => callback(true, "backup-pass"));
            var windowsService = StartService();
            try
            {
                var tab = _container.Resolve<LocalRecordingViewModel>();
                tab.SelectedChannel = channel;
                tab.IsActive = true;
                Assert.True(await tab.Save());
                AssertRecorded(channel);
                // The recording running before the backup. Its Id is followed through the import.
                var recording = _container.Resolve<ILocalRecordingService>().GetLocalRecordingByTime(channel, DateTime.Now.AddMinutes(-2), DateTime.Now).First();

                var settings = _container.Resolve<SettingsWindowViewModel>();
                settings.ExportAllCommand.Execute(null);
                settings.ImportAllCommand.Execute(null);

                // Reads the row from a new context on each call, so it sees what the import and
                // the service have written since.
                Func<Video> kept = () => { using (var context = TestDatabase.NewContext()) return context.Video.Find(recording.Id); };
                // The import must end the running recording in that row without deleting it, and
                // leave its file on disk.
                Eventually(() => !kept().IsRecording);
                Assert.True(File.Exists(kept().VideoSrc));
                // Only the Id is filled in, taken from the kept row, so the check runs on
                // whichever channel that row now points to.
                AssertRecorded(new Channel { Id = kept().ChannelId.Value });
            }
            finally
            {
                windowsService.Stop();
                _devices.DisconnectDevice(device);
            }
        }

        [Fact]
        public void SalvarMovesMediaOnlyWhenAFolderChanged()
        {
            var settings = _container.Resolve<SettingsWindowViewModel>();
            var moves = 0;
            // Counts the FoldersChanged events raised by the saves below.
            settings.FoldersChanged += (sender, e) => moves++;
            settings.SaveFileSettingsCommand.Execute(null);
            // A save with no folder changed must not raise the event.
            Assert.Equal(0, moves);

            settings.RecordingDirectory = Directory.CreateDirectory(Path.Combine(TestDatabase.Directory, Guid.NewGuid().ToString("N"))).FullName;
            settings.SaveFileSettingsCommand.Execute(null);
            // The second save follows no further change, so the count stays at one: media moves
            // only when a folder actually changed.
            settings.SaveFileSettingsCommand.Execute(null);
            Assert.Equal(1, moves);
        }

        [Fact]
        public void ADrivesSizeSetInTheListAndSaved_IsReadBackFromTheDatabase()
        {
            var folder = Directory.CreateDirectory(Path.Combine(TestDatabase.Directory, Guid.NewGuid().ToString("N"))).FullName;
            _viewManager.Setup(v => v.ShowOpenFolderDialog()).Returns(folder);
            var settings = _container.Resolve<SettingsWindowViewModel>();
            settings.AddDriveCommand.Execute(null);
            var drive = settings.Drives.Single(d => d.Path.StartsWith(folder));

            // 20L << 30 is 20 × 1,073,741,824 = 21,474,836,480 bytes (20 GiB). The long literal
            // keeps the shift from overflowing an int.
            drive.TotalSize = 20L << 30;
            settings.SaveFileSettingsCommand.Execute(null);

            using (var context = TestDatabase.NewContext())
                Assert.Equal(20L << 30, context.LocalRecordingDrive.Find(drive.Id).TotalSize);
            settings.RemoveDriveCommand.Execute(drive);
        }

        [Fact]
        public void APlaybackDownloadIsKeptInLocalMediaByTheServicesCleanup()
        {
            var device = ConnectedDevice();
            // A 30-second download from two hours back on the main stream.
            var start = DateTime.Now.AddHours(-2);
            Assert.True(_devices.StartPlaybackDownloadByTime(device, device.Channels[0], start, start.AddSeconds(30), StreamType.Main).Result);
            // A new LocalMediaViewModel is resolved on each call, so the list is reloaded each
            // time.
            Func<Video> download = () => _container.Resolve<LocalMediaViewModel>().Videos.SingleOrDefault(v => v.ChannelId == device.Channels[0].Id);
            Eventually(() => File.Exists(download().VideoSrc));

            var serviceSide = new LocalRecordingService(TestDatabase.NewContext, _container.Resolve<Autofac.Features.Indexed.IIndex<ManufacturerType, ICameraSDK>>());
            // The cleanup job is run directly with no job context and waited on synchronously,
            // without starting the service.
            new CleanupJob(serviceSide).Execute(null).Wait();

            // The download must still be listed and its file must still exist after the cleanup.
            Assert.True(File.Exists(download()?.VideoSrc));
            _devices.StopPlaybackDownload(download()).Wait();
            _devices.DisconnectDevice(device);
        }

        [Fact]
        public void AMelnonexTimeSyncIsALogRowTheLogTabFindsForThatDay()
        {
            // The current logging configuration and logged user are saved so the finally block can
            // restore them for other tests.
            var configuration = LogManager.Configuration;
            var loggedUser = UserState.LoggedUser;
            // Loads the application's own NLog file from the base directory, so the time sync is
            // logged through the configured targets.
            LogManager.Configuration = new XmlLoggingConfiguration(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ValvoTec.exe.nlog"));
            var device = ConnectedDevice();
            try
            {
                UserState.LoggedUser = new User { UserName = "admin" };
                _devices.SynchronizeDeviceTime(device);
                // Flushes so the log row is written before the log tab searches for it.
                LogManager.Flush();
            }
            finally
            {
                UserState.LoggedUser = loggedUser;
                // Falls back to an empty configuration if there was none before, so the
                // configuration is never left null.
                LogManager.Configuration = configuration ?? new LoggingConfiguration();
                _devices.DisconnectDevice(device);
            }

            var tab = _container.Resolve<LogWindowViewModel>();
            // Searches a single day, today, for both start and end.
            tab.SystemStartDate = tab.SystemEndDate = DateTime.Today;
            tab.SearchSystemLogsCommand.Execute(null);

            // The device's unique name makes this the only row for it; Single fails on zero or on
            // more than one row.
            var log = tab.Logs.Single(l => l.Device == device.Name);
            Assert.Equal(EventType.TimeSynchronization, log.EventType);
            Assert.Equal("admin", log.User);
            // A time sync concerns the whole device, so the channel column is an empty string.
            Assert.Equal("", log.Channel);
            Assert.Equal(DateTime.Today, log.DateTime.Date);
        }

        [Fact]
        public void ARecordingStartedInTheLiveViewIsStoppedFromLocalMedia()
        {
            var device = ConnectedDevice();
            // A one-by-one layout whose only cell (index 0) shows the device's first channel.
            var composition = new LayoutComposition { Name = "Jobs " + Guid.NewGuid().ToString("N"), Rows = 1, Columns = 1, Layout = new Layout { RowSize = 1, ColumnSize = 1 } };
            composition.LayoutChannelIndexes.Add(new LayoutChannelIndex { ChannelId = device.Channels[0].Id, Count = 0 });
            _container.Resolve<ILayoutService>().CreateOrUpdate(composition);
            var live = _container.Resolve<VisualizationWindowViewModel>();
            live.VisualizationCommand.Execute(composition);
            var display = live.Displays.First();
            display.Handle = new IntPtr(7001);
            // Recording is only toggled once the display is in standby with a stream type chosen.
            Eventually(() => display.DisplayStatus == DisplayStatus.Standby && display.DisplayedStreamType != null);
            display.ToggleRecorderCommand.Execute(null);
            Assert.True(display.IsRecording);

            var media = _container.Resolve<LocalMediaViewModel>();
            // The live recording must appear in local media as a video that is still recording on
            // that channel.
            var video = media.Videos.Single(v => v.ChannelId == device.Channels[0].Id && v.IsRecording);
            Eventually(() => File.Exists(video.VideoSrc) && new FileInfo(video.VideoSrc).Length > 0);
            // A recording of the local recording service on the channel is left to the service.
            var serviceRecording = new Video { Name = "service-" + Guid.NewGuid().ToString("N"), ChannelId = device.Channels[0].Id, StartDateTime = DateTime.Now, EndDateTime = DateTime.Now, IsRecording = true, IsLocalMedia = false };
            _devices.CreateOrUpdate(serviceRecording);
            // Search reloads the list, so the row just stored is shown.
            media.Search();
            media.StopRecordingCommand.Execute(media.Videos.Single(v => v.Id == serviceRecording.Id));
            // Stopping the service's recording from local media must change nothing, neither the
            // row nor the live display.
            Assert.True(media.Videos.Single(v => v.Id == serviceRecording.Id).IsRecording);
            Assert.True(display.IsRecording);
            media.StopRecordingCommand.Execute(video);

            var size = new FileInfo(video.VideoSrc).Length;
            Thread.Sleep(1500);
            // An unchanged file size after 1.5 seconds shows that writing stopped, not only that
            // the flag changed.
            Assert.Equal(size, new FileInfo(video.VideoSrc).Length);
            Assert.False(media.Videos.Single(v => v.Id == video.Id).IsRecording);
            Assert.False(display.IsRecording);
            live.OnClosed();
            _devices.DisconnectDevice(device);
        }

        [Fact]
        public void TheLogKeepingSavedInSettingsDecidesWhatTheCleaningKeeps()
        {
            // A unique suffix, so only this test's two rows are counted among the logs already
            // stored.
            var mark = Guid.NewGuid().ToString("N");
            using (var context = TestDatabase.NewContext())
            {
                // One row 20 days old and one 1 day old. Only the 15-day setting falls between
                // them.
                context.Log.Add(new Log { DateTime = DateTime.Now.AddDays(-20), EventType = EventType.AddDevice, Observation = "old " + mark });
                context.Log.Add(new Log { DateTime = DateTime.Now.AddDays(-1), EventType = EventType.AddDevice, Observation = "new " + mark });
                context.SaveChanges();
            }
            var settings = _container.Resolve<SettingsWindowViewModel>();
            // The current choice is remembered and restored in finally, because the settings are
            // shared with other tests.
            var (byDays, days) = (settings.IsStoreLogDaysOption, settings.SelectedStoreLogDaysOption);
            // Uses a new service and context on each call, so rows deleted by the cleaning are not
            // served from an old context.
            Func<List<string>> kept = () => new LogService(TestDatabase.NewContext()).GetLogs().Where(l => l.Observation.EndsWith(mark)).Select(l => l.Observation).ToList();
            // The cleaning reads the settings from the database through the container, so it only
            // sees what Save stored.
            Action clean = () => LogService.CleanOldLogs(_container.Resolve<ISystemSettingsService>().GetCurrentSettings(), _container.Resolve<ILogService>(), _container.Resolve<IAlarmLogService>());
            try
            {
                settings.IsStoreLogDaysOption = true;
                settings.SelectedStoreLogDaysOption = StoreLogDaysOptions._30Days;
                Assert.True(settings.Save());
                clean();
                // With 30 days kept, the 20-day-old row survives as well.
                Assert.Equal(2, kept().Count);

                settings.SelectedStoreLogDaysOption = StoreLogDaysOptions._15Days;
                Assert.True(settings.Save());
                clean();
                // With 15 days kept, only the 1-day-old row is left.
                Assert.Equal(new[] { "new " + mark }, kept());
            }
            finally
            {
                (settings.IsStoreLogDaysOption, settings.SelectedStoreLogDaysOption) = (byDays, days);
                settings.Save();
            }
        }
    }
}
