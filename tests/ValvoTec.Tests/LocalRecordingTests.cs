using Moq;
using Quartz;
using Quartz.Impl;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Service;
using ValvoTec.LocalRecording;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Settings;
using Xunit;

namespace ValvoTec.Tests
{
    public class LocalRecordingTests
    {
        /// <summary>
        /// Runs a LocalRecordingJob for the channel on a real Quartz scheduler (RAMJobStore), as
        /// WindowsService schedules it: the channel on the job, the duration and the timers on the trigger.
        /// </summary>
        private static IScheduler RunRecordingJob(ILocalRecordingService service, IDeviceService devices, Channel channel, int duration, ConcurrentDictionary<string, LocalRecordingInfo> timers)
        {
            var scheduler = new StdSchedulerFactory(new NameValueCollection { ["quartz.scheduler.instanceName"] = Guid.NewGuid().ToString() }).GetScheduler().Result;
            scheduler.JobFactory = new LocalRecordingJobFactory(() => devices, () => null, service);
            var job = JobBuilder.Create<LocalRecordingJob>().Build();
            job.JobDataMap["channel"] = channel;
            job.JobDataMap["streamType"] = StreamType.Main;
            var trigger = TriggerBuilder.Create().StartNow().UsingJobData(new JobDataMap { ["duration"] = duration, ["timerDict"] = timers }).Build();
            scheduler.ScheduleJob(job, trigger).Wait();
            scheduler.Start().Wait();
            return scheduler;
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
