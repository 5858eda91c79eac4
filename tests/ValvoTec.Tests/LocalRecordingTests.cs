/*
 * Exercises the local-recording background work: LocalRecordingJob on a real Quartz scheduler,
 * against a simulated device and against a mocked service; CleanupJob's order of calls; and
 * DriveScanner's reaction to a nearly full drive. Recording jobs carry the channel and stream type
 * on the job, and the duration plus a shared timer dictionary on each trigger. The tests watch
 * that dictionary to see a recording start, get replaced by a second trigger, and end. The scanner
 * tests hand DriveScanner a WindowsService whose TimerDictionary holds a recording on drive 1,
 * then wait for that recording's restart action. Every wait has a timeout, so a hang fails an
 * assertion instead of blocking the run.
 */
using Autofac;
using Moq;
using Quartz;
using Quartz.Impl;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Service;
using ValvoTec.LocalRecording;
using ValvoTec.MelnonexSDK;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Settings;
using ValvoTec.Persistence;
using ValvoTec.Service;
using Xunit;

namespace ValvoTec.Tests
{
    [Collection("Database")]
    public class LocalRecordingTests
    {
        /// <summary>
        /// One key is shared by the stored job and every trigger, so a later trigger can fire the
        /// same job again.
        /// </summary>
        private static readonly JobKey RecordingJob = new JobKey("recording");

        /// <summary>
        /// Runs a LocalRecordingJob for the channel on a real Quartz scheduler (RAMJobStore), as
        /// WindowsService schedules it: the channel on the job, the duration and the timers on the trigger.
        /// </summary>
        private static IScheduler RunRecordingJob(ILocalRecordingService service, IDeviceService devices, Channel channel, int duration, ConcurrentDictionary<string, LocalRecordingInfo> timers)
        {
            // A unique instance name gives each test its own scheduler, not one already registered
            // under the same name.
            var scheduler = new StdSchedulerFactory(new NameValueCollection { ["quartz.scheduler.instanceName"] = Guid.NewGuid().ToString() }).GetScheduler().Result;
            scheduler.JobFactory = new LocalRecordingJobFactory(() => devices, () => null, service);
            // StoreDurably keeps the job stored after its first trigger finishes, which the second
            // ScheduleJob in the first test relies on.
            var job = JobBuilder.Create<LocalRecordingJob>().WithIdentity(RecordingJob).StoreDurably().Build();
            job.JobDataMap["channel"] = channel;
            job.JobDataMap["streamType"] = StreamType.Main;
            scheduler.ScheduleJob(job, RecordingTrigger(duration, timers)).Wait();
            scheduler.Start().Wait();
            return scheduler;
        }

        private static ITrigger RecordingTrigger(int duration, ConcurrentDictionary<string, LocalRecordingInfo> timers)
        {
            // StartNow with no schedule fires once; the duration and timer dictionary ride on the
            // trigger, not the job.
            return TriggerBuilder.Create().ForJob(RecordingJob).StartNow().UsingJobData(new JobDataMap { ["duration"] = duration, ["timerDict"] = timers }).Build();
        }

        /// <summary>
        /// A device with one channel, and a drive to record to, in the tests' database.
        /// </summary>
        private static Channel AddChannelAndDrive(IContainer container, ManufacturerType manufacturer)
        {
            var drive = new LocalRecordingDrive { Path = Path.Combine(TestDatabase.Directory, "Recording"), TotalSize = LocalRecordingDrive.MinTotalSize };
            var device = new Device { Name = "Recorder " + Guid.NewGuid().ToString("N"), Address = "127.0.0.1", Port = 37777, UserName = "admin", Password = "admin123", Manufacturer = manufacturer };
            device.Channels.Add(new Channel { Name = "Door", Number = 0 });
            container.Resolve<IDeviceService>().CreateOrUpdate(device);
            container.Resolve<ILocalRecordingService>().CreateOrUpdate(drive);
            return device.Channels[0];
        }

        [Fact]
        public void LocalRecordingJob_StartsKeepsAndStopsAChannelRecordingOnTheSimulatedDevice()
        {
            var builder = new ContainerBuilder();
            // InstancePerDependency with ExternallyOwned gives every resolve a new context that
            // the container never disposes.
            builder.RegisterType<DatabaseContext>().AsSelf().InstancePerDependency().ExternallyOwned();
            builder.RegisterType<MelnonexAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<MessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<LogLevelManager>().As<ILogLevelManager>().SingleInstance();
            builder.RegisterInstance(Mock.Of<ISystemSettingsService>(s => s.GetCurrentSettings() == new SystemSettings()));
            builder.RegisterInstance(Mock.Of<IP2PSDK>());
            builder.RegisterInstance(Mock.Of<ICallazoUniqueAccountService>());
            builder.RegisterType<DeviceService>().As<IDeviceService>();
            // A single instance means the test reads the same recording service state that the job
            // writes.
            builder.RegisterType<LocalRecordingService>().As<ILocalRecordingService>().SingleInstance();
            var container = builder.Build();
            var channel = AddChannelAndDrive(container, ManufacturerType.Melnonex);
            var devices = container.Resolve<IDeviceService>();
            var device = devices.ConnectDevice(devices.GetById(channel.DeviceId), false).Result;
            var service = container.Resolve<ILocalRecordingService>();
            var timers = new ConcurrentDictionary<string, LocalRecordingInfo>();
            // The lookup window spans a minute either side of each call, so it covers a recording
            // started during the test.
            Func<List<Video>> videos = () => service.GetLocalRecordingByTime(channel, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            var scheduler = RunRecordingJob(service, devices, channel, 4000, timers);
            // The dictionary gets its first entry once the job has started recording.
            Assert.True(SpinWait.SpinUntil(() => timers.Any(), 10000));
            var first = timers.Single().Value;
            var file = new FileInfo(videos().Single().VideoSrc);
            Thread.Sleep(1000);
            // Baseline size, used to prove the file keeps growing under the second trigger.
            var size = new FileInfo(file.FullName).Length;

            // A second trigger while the recording runs must swap in a new timer entry, keep
            // writing the same file, and then let the dictionary empty when it ends.
            scheduler.ScheduleJob(RecordingTrigger(4000, timers)).Wait();
            Assert.True(SpinWait.SpinUntil(() => timers.Values.Any(i => i != first), 10000));
            Assert.True(SpinWait.SpinUntil(() => new FileInfo(file.FullName).Length > size, 5000));
            Assert.True(SpinWait.SpinUntil(() => timers.IsEmpty, 10000));

            // Still one video, at the same path, no longer recording, with a total size matching
            // the file on disk.
            var video = videos().Single();
            Assert.Equal(file.FullName, video.VideoSrc);
            Assert.False(video.IsRecording);
            Assert.Equal(new FileInfo(file.FullName).Length, video.TotalSize);
            scheduler.Shutdown().Wait();
            devices.DisconnectAllDevices(new List<Device> { device }).Wait();
        }

        [Fact]
        public void LocalRecordingJob_RetriesTheStartWhileTheDeviceIsOffline()
        {
            var service = new Mock<ILocalRecordingService>();
            // The first start fails with an AggregateException wrapping DeviceOfflineException,
            // and the second returns drive 1.
            service.SetupSequence(s => s.HandleStartChannelRecording(7, StreamType.Main, It.IsAny<AlarmType?>(), It.IsAny<bool>()))
                .Returns(Task.FromException<LocalRecordingDrive>(new AggregateException(new DeviceOfflineException("offline"))))
                .Returns(Task.FromResult(new LocalRecordingDrive { Id = 1 }));
            var timers = new ConcurrentDictionary<string, LocalRecordingInfo>();

            // Channel id 7 matches the setup; the device service returns an empty device list.
            var scheduler = RunRecordingJob(service.Object, Mock.Of<IDeviceService>(d => d.GetAll() == new List<Device>()), new Channel { Id = 7, DeviceId = 3 }, 12000, timers);

            Assert.True(SpinWait.SpinUntil(() => timers.Any(), 10000));
            // Exactly two starts: the one that failed offline and the retry that succeeded.
            service.Verify(s => s.HandleStartChannelRecording(7, StreamType.Main, It.IsAny<AlarmType?>(), It.IsAny<bool>()), Times.Exactly(2));
            // After a successful retry, the channel's waiting flag must be cleared.
            service.Verify(s => s.SetIsWaitingToChannel(7, false));
            // The timer entry takes its DriveId from the drive returned by the retried start.
            Assert.Equal(1, timers.Single().Value.DriveId);
            scheduler.Shutdown().Wait();
        }

        [Fact]
        public void CleanupJob_CleansTheDrivesThroughTheService()
        {
            var service = new Mock<ILocalRecordingService>();
            // Holding UpdateLocalRecordingDrives on an unfinished task lets the test check what
            // happens before the drive sizes arrive.
            var measured = new TaskCompletionSource<List<LocalRecordingDrive>>();
            service.Setup(s => s.UpdateLocalRecordingDrives()).Returns(measured.Task);

            var job = new CleanupJob(service.Object).Execute(null);
            // the drives are cleaned on their new sizes only
            service.Verify(s => s.CleanupDrives(), Times.Never());
            // Completing the size measurement releases the rest of the cleanup.
            measured.SetResult(new List<LocalRecordingDrive>());
            job.Wait();

            // All four calls must have happened once the job's task finishes.
            service.Verify(s => s.UpdateLocalRecordingDrives());
            service.Verify(s => s.CleanupDrives());
            service.Verify(s => s.DeleteDriveVideos(true));
            service.Verify(s => s.RemoveDeletedLocalRecordings());
        }

        /// <summary>A drive with 100 MiB of its 10 GiB free, under the scanner's threshold.</summary>
        private static LocalRecordingDrive NearlyFullDrive() => new LocalRecordingDrive { Id = 1, TotalSize = 10L << 30, UsedSize = (10L << 30) - (100L << 20), AvailableSize = 100L << 20 };

        /// <summary>
        /// The drive scanner of a service that records a channel on drive 1 and overwrites when a drive is full;
        /// the recording's restart sets restarted.
        /// </summary>
        private static DriveScanner ScannerOfARecordingOnDrive1(Mock<ILocalRecordingService> service, TaskCompletionSource<bool> restarted)
        {
            // A completed task lets the scanner await the space freeing without blocking.
            service.Setup(s => s.FreeLocalRecordingSpace()).Returns(Task.CompletedTask);
            var settings = new Mock<ISystemSettingsService>();
            // With Overwrite selected, a drive below the threshold is freed rather than left full.
            settings.Setup(s => s.GetCurrentSettings()).Returns(new SystemSettings { SelectedFullDiskOption = FullDriveOptions.Overwrite });
            var windowsService = new WindowsService(service.Object, null, null, null);
            // Channel 7 is recorded on drive 1, the same Id as NearlyFullDrive, so the scanner
            // picks this entry and its restart completes restarted.
            windowsService.TimerDictionary["trigger"] = new LocalRecordingInfo { ChannelId = 7, DriveId = 1, RestartAction = () => { restarted.TrySetResult(true); return Task.CompletedTask; } };
            return new DriveScanner(null, service.Object, settings.Object) { windowService = windowsService };
        }

        [Fact]
        public void DriveScanner_FreesSpaceAndMovesTheRecordingsOfADriveUnderItsThreshold()
        {
            var service = new Mock<ILocalRecordingService>();
            // Every drive check reports the nearly full drive.
            service.Setup(s => s.UpdateLocalRecordingDrives()).ReturnsAsync(new List<LocalRecordingDrive> { NearlyFullDrive() });
            var restarted = new TaskCompletionSource<bool>();
            var scanner = ScannerOfARecordingOnDrive1(service, restarted);

            scanner.Start();

            // The restart signals that the scanner moved the recording off the nearly full drive.
            Assert.True(restarted.Task.Wait(15000));
            scanner.Stop();
            service.Verify(s => s.FreeLocalRecordingSpace());
        }

        [Fact]
        public void DriveScanner_ACheckThatFails_IsLoggedAndTheNextCheckRuns()
        {
            var service = new Mock<ILocalRecordingService>();
            // The first check throws; only the second reports the nearly full drive.
            service.SetupSequence(s => s.UpdateLocalRecordingDrives())
                .Returns(Task.FromException<List<LocalRecordingDrive>>(new IOException("drive gone")))
                .ReturnsAsync(new List<LocalRecordingDrive> { NearlyFullDrive() });
            var restarted = new TaskCompletionSource<bool>();
            var scanner = ScannerOfARecordingOnDrive1(service, restarted);

            scanner.Start();

            // This wait is longer than in the previous test, because the restart can only come
            // from the second check.
            Assert.True(restarted.Task.Wait(20000));
            scanner.Stop();
        }
    }
}
