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
using ValvoTec.Core.Service;
using ValvoTec.LocalRecording;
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
        private static readonly JobKey RecordingJob = new JobKey("recording");

        /// <summary>
        /// Runs a LocalRecordingJob for the channel on a real Quartz scheduler (RAMJobStore), as
        /// WindowsService schedules it: the channel on the job, the duration and the timers on the trigger.
        /// </summary>
        private static IScheduler RunRecordingJob(ILocalRecordingService service, IDeviceService devices, Channel channel, int duration, ConcurrentDictionary<string, LocalRecordingInfo> timers)
        {
            var scheduler = new StdSchedulerFactory(new NameValueCollection { ["quartz.scheduler.instanceName"] = Guid.NewGuid().ToString() }).GetScheduler().Result;
            scheduler.JobFactory = new LocalRecordingJobFactory(() => devices, () => null, service);
            var job = JobBuilder.Create<LocalRecordingJob>().WithIdentity(RecordingJob).StoreDurably().Build();
            job.JobDataMap["channel"] = channel;
            job.JobDataMap["streamType"] = StreamType.Main;
            scheduler.ScheduleJob(job, RecordingTrigger(duration, timers)).Wait();
            scheduler.Start().Wait();
            return scheduler;
        }

        private static ITrigger RecordingTrigger(int duration, ConcurrentDictionary<string, LocalRecordingInfo> timers)
        {
            return TriggerBuilder.Create().ForJob(RecordingJob).StartNow().UsingJobData(new JobDataMap { ["duration"] = duration, ["timerDict"] = timers }).Build();
        }

        /// <summary>
        /// A device with one channel, and a drive to record to, in the tests' database.
        /// </summary>
        private static Channel AddChannelAndDrive(IContainer container, ManufacturerType manufacturer)
        {
            var drive = new LocalRecordingDrive { Path = Path.Combine(TestDatabase.Directory, "Recording"), TotalSize = 1L << 40 };
            var device = new Device { Name = "Recorder " + Guid.NewGuid().ToString("N"), Address = "127.0.0.1", Port = 37777, UserName = "admin", Password = "admin123", Manufacturer = manufacturer };
            device.Channels.Add(new Channel { Name = "Door", Number = 0 });
            container.Resolve<IDeviceService>().CreateOrUpdate(device);
            container.Resolve<ILocalRecordingService>().CreateOrUpdate(drive);
            return device.Channels[0];
        }

        [Fact]
        public void LocalRecordingJob_StartsKeepsAndStopsAChannelRecording()
        {
            var adapter = new Mock<ICameraSDK>();
            adapter.Setup(a => a.StartChannelRecording(It.IsAny<Video>())).Returns<Video>(v => Task.Run(() => File.WriteAllBytes(v.VideoSrc, new byte[4096])));
            adapter.Setup(a => a.StopChannelRecording(It.IsAny<Video>())).ReturnsAsync(true);
            var builder = new ContainerBuilder();
            builder.RegisterType<DatabaseContext>().AsSelf().InstancePerDependency();
            builder.RegisterInstance(adapter.Object).Keyed<ICameraSDK>(ManufacturerType.Melnonex);
            builder.RegisterType<DeviceService>().As<IDeviceService>();
            builder.RegisterType<LocalRecordingService>().As<ILocalRecordingService>().SingleInstance();
            var container = builder.Build();
            var channel = AddChannelAndDrive(container, ManufacturerType.Melnonex);
            var timers = new ConcurrentDictionary<string, LocalRecordingInfo>();
            var service = container.Resolve<ILocalRecordingService>();

            var scheduler = RunRecordingJob(service, container.Resolve<IDeviceService>(), channel, 3000, timers);
            Assert.True(SpinWait.SpinUntil(() => timers.Any(), 10000));
            var first = timers.Single().Value;
            var video = service.GetLocalRecordingByTime(channel, DateTime.Now.AddMinutes(-1), DateTime.Now).Single();
            Assert.True(video.IsRecording && File.Exists(video.VideoSrc));

            scheduler.ScheduleJob(RecordingTrigger(3000, timers)).Wait();
            Assert.True(SpinWait.SpinUntil(() => timers.Values.Any(i => i != first), 10000));
            Assert.True(SpinWait.SpinUntil(() => timers.IsEmpty, 10000));

            adapter.Verify(a => a.StartChannelRecording(It.IsAny<Video>()), Times.Once);
            adapter.Verify(a => a.StopChannelRecording(It.IsAny<Video>()), Times.Once);
            Assert.False(service.GetLocalRecordingByTime(channel, DateTime.Now.AddMinutes(-1), DateTime.Now).Single().IsRecording);
            scheduler.Shutdown().Wait();
        }

        [Fact]
        public void LocalRecordingJob_RetriesTheStartWhileTheDeviceIsOffline()
        {
            var service = new Mock<ILocalRecordingService>();
            service.SetupSequence(s => s.HandleStartChannelRecording(7, StreamType.Main, It.IsAny<AlarmType?>(), It.IsAny<bool>()))
                .Returns(Task.FromException<LocalRecordingDrive>(new AggregateException(new DeviceOfflineException("offline"))))
                .Returns(Task.FromResult(new LocalRecordingDrive { Id = 1 }));
            var timers = new ConcurrentDictionary<string, LocalRecordingInfo>();

            var scheduler = RunRecordingJob(service.Object, new Mock<IDeviceService>().Object, new Channel { Id = 7, DeviceId = 3 }, 12000, timers);

            Assert.True(SpinWait.SpinUntil(() => timers.Any(), 10000));
            service.Verify(s => s.HandleStartChannelRecording(7, StreamType.Main, It.IsAny<AlarmType?>(), It.IsAny<bool>()), Times.Exactly(2));
            service.Verify(s => s.SetIsWaitingToChannel(7, false));
            Assert.Equal(1, timers.Single().Value.DriveId);
            scheduler.Shutdown().Wait();
        }

        [Fact]
        public void CleanupJob_CleansTheDrivesThroughTheService()
        {
            var service = new Mock<ILocalRecordingService>();

            new CleanupJob(service.Object).Execute(null).Wait();

            service.Verify(s => s.UpdateLocalRecordingDrives());
            service.Verify(s => s.CleanupDrives());
            service.Verify(s => s.DeleteDriveVideos(true));
            service.Verify(s => s.RemoveDeletedLocalRecordings());
        }

        [Fact]
        public void DriveScanner_FreesSpaceAndMovesTheRecordingsOfADriveUnderItsThreshold()
        {
            var drive = new LocalRecordingDrive { Id = 1, TotalSize = 10L << 30, UsedSize = (10L << 30) - (100L << 20), AvailableSize = 100L << 20 };
            var service = new Mock<ILocalRecordingService>();
            service.Setup(s => s.UpdateLocalRecordingDrives()).ReturnsAsync(new List<LocalRecordingDrive> { drive });
            service.Setup(s => s.FreeLocalRecordingSpace()).Returns(Task.CompletedTask);
            var settings = new Mock<ISystemSettingsService>();
            settings.Setup(s => s.GetCurrentSettings()).Returns(new SystemSettings { SelectedFullDiskOption = FullDriveOptions.Overwrite });
            var windowsService = new WindowsService(service.Object, null, null, null);
            var restarted = new TaskCompletionSource<bool>();
            windowsService.TimerDictionary["trigger"] = new LocalRecordingInfo { ChannelId = 7, DriveId = 1, RestartAction = () => { restarted.TrySetResult(true); return Task.CompletedTask; } };
            var scanner = new DriveScanner(null, service.Object, settings.Object) { windowService = windowsService };

            scanner.Start();

            Assert.True(restarted.Task.Wait(15000));
            scanner.Stop();
            service.Verify(s => s.FreeLocalRecordingSpace());
        }
    }
}
