using Autofac;
using NLog;
using Quartz;
using Quartz.Impl;
using Quartz.Impl.Matchers;
using Quartz.Spi;
using ValvoTec.Core.LocalRecording;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Settings;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Transactions;

namespace ValvoTec.LocalRecording
{
    /// <summary>
    /// The service itself: schedules a LocalRecordingJob trigger for each normal period of each
    /// enabled LocalRecordingConfiguration (weekly at the period's start, and once now for a period
    /// that covers now), the daily CleanupJob and the DriveScanner, and serves WCFServiceWrapper.
    /// </summary>
    public class WindowsService
    {
        private const string RecordingGroup = "LocalRecording";

        private Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly ILocalRecordingService _localRecordingService;
        private readonly IDeviceService _deviceService;
        private readonly IJobFactory _jobFactory;
        private readonly DriveScanner _driveScanner;
        private readonly object _scheduleLock = new object();
        private readonly ReportData _reportData = new ReportData();
        private readonly ConcurrentDictionary<long, bool> _waitingChannels = new ConcurrentDictionary<long, bool>();
        private IScheduler _scheduler;
        private ServiceHost _serviceHost;
        private List<Device> _devices = new List<Device>();

        /// <summary>
        /// The running scheduled recordings, keyed by trigger key; the jobs add and remove entries.
        /// </summary>
        public ConcurrentDictionary<string, LocalRecordingInfo> TimerDictionary { get; } = new ConcurrentDictionary<string, LocalRecordingInfo>();

        /// <summary>
        /// The running alarm and motion recordings, keyed like TimerDictionary.
        /// </summary>
        public ConcurrentDictionary<string, LocalRecordingInfo> AlarmTimerDictionary { get; } = new ConcurrentDictionary<string, LocalRecordingInfo>();

        public WindowsService(ILocalRecordingService localRecordingService, IDeviceService deviceService, IJobFactory jobFactory, DriveScanner driveScanner)
        {
            _localRecordingService = localRecordingService;
            _deviceService = deviceService;
            _jobFactory = jobFactory;
            _driveScanner = driveScanner;
        }

        public void Start(IContainer container)
        {
            _logger.Info("Starting the local recording service");
            _scheduler = new StdSchedulerFactory().GetScheduler().Result;
            _scheduler.JobFactory = _jobFactory;
            _scheduler.ScheduleJob(JobBuilder.Create<CleanupJob>().WithIdentity("Cleanup").Build(),
                TriggerBuilder.Create().StartNow().WithSimpleSchedule(s => s.WithIntervalInHours(24).RepeatForever()).Build()).Wait();

            // One offline now is retried by its jobs.
            _devices = _deviceService.ConnectAllAsync(ScheduledDevices()).Result;
            RestartTimers();

            // The jobs reach this service through the contract too, so it listens before they run.
            _serviceHost = new ServiceHost(container.Resolve<WCFServiceWrapper>(), LocalRecordingServiceEndpoint.Address);
            _serviceHost.AddServiceEndpoint(typeof(ILocalRecordingServiceContract), LocalRecordingServiceEndpoint.CreateBinding(), "");
            var ambientTransaction = Transaction.Current;
            _serviceHost.Open();
            // Mono's host leaves a completed transaction of its own as the thread's ambient one, in
            // which the stop, on this thread too, could not read the database.
            Transaction.Current = ambientTransaction;
            _logger.Info("Local recording service listening on {0}", LocalRecordingServiceEndpoint.Address);

            _scheduler.Start().Wait();
            _driveScanner.windowService = this;
            _driveScanner.Start();
        }

        public void Stop()
        {
            _logger.Info("Stopping the local recording service");
            _serviceHost?.Close();
            _driveScanner.Stop();
            _scheduler.Shutdown(true).Wait();
            var stops = TimerDictionary.Values.Concat(AlarmTimerDictionary.Values).Select(i => i.StopTask()).Where(t => t != null).ToArray();
            Task.WaitAll(stops, TimeSpan.FromSeconds(30));
            // The devices connected at the start and those the jobs logged in since.
            _deviceService.DisconnectAllDevices(_devices.Concat(ScheduledDevices()).ToList()).Wait();
        }

        /// <summary>
        /// The devices of the channels scheduled now.
        /// </summary>
        private List<Device> ScheduledDevices()
        {
            var channelIds = _localRecordingService.GetAllEnabled().Select(c => c.ChannelId).ToList();
            return _deviceService.GetAll().Where(d => d.Channels.Any(c => channelIds.Contains(c.Id))).ToList();
        }

        public bool TestConnection()
        {
            return true;
        }

        public bool IsServiceRunning()
        {
            return _scheduler != null && _scheduler.IsStarted && !_scheduler.IsShutdown;
        }

        /// <summary>
        /// Schedules again the configuration's recordings as it is now in the database, and stops
        /// its channel if no normal period covers now any more.
        /// </summary>
        public void RefreshConfiguration(long configId)
        {
            lock (_scheduleLock)
            {
                _scheduler.DeleteJob(new JobKey(configId.ToString(), RecordingGroup)).Wait();
                var config = _localRecordingService.GetById(configId);
                if (config != null && config.IsEnabled)
                {
                    Schedule(config);
                }
                StopUnscheduledRecordings();
            }
        }

        /// <summary>
        /// Schedules again every enabled configuration's recordings, and stops the channels no
        /// normal period covers now.
        /// </summary>
        public void RestartTimers()
        {
            lock (_scheduleLock)
            {
                var keys = _scheduler.GetJobKeys(GroupMatcher<JobKey>.GroupEquals(RecordingGroup)).Result;
                _scheduler.DeleteJobs(keys.ToList()).Wait();
                foreach (var config in _localRecordingService.GetAllEnabled())
                {
                    Schedule(config);
                }
                StopUnscheduledRecordings();
            }
        }

        /// <summary>
        /// Stops the recordings on the drive and removes its files (from disk unless deleteFromDisk
        /// is false); the drive is the one of that id in the database when none is given. The
        /// recordings go on, on another drive, with the timers restarted.
        /// </summary>
        public void FreeDriveAllocation(long driveId, LocalRecordingDrive drive, bool deleteFromDisk)
        {
            var stops = TimerDictionary.Values.Concat(AlarmTimerDictionary.Values).Where(i => i.DriveId == driveId).Select(i => i.StopTask()).Where(t => t != null).ToArray();
            Task.WaitAll(stops);
            drive = drive ?? _localRecordingService.GetAllDbDrives().FirstOrDefault(d => d.Id == driveId);
            if (drive != null)
            {
                _localRecordingService.RemoveAllFilesFromDrive(drive, deleteFromDisk).Wait();
            }
            RestartTimers();
        }

        public List<LocalRecordingChannelStatus> GetServiceStatus()
        {
            // The devices logged in at the start and those the jobs logged in since.
            var online = _deviceService.GetAll().Where(d => d.IsOnline).Select(d => d.Id).ToList();
            return _localRecordingService.GetAllEnabled().Select(config =>
            {
                var channel = _deviceService.GetChannelById(config.ChannelId);
                var period = CurrentPeriod(config, p => true);
                return new LocalRecordingChannelStatus
                {
                    ChannelId = config.ChannelId,
                    DeviceName = channel?.Device?.Name,
                    ChannelName = channel?.Name,
                    IsExtra = config.IsExtra,
                    IsRecording = TimerDictionary.Values.Concat(AlarmTimerDictionary.Values).Any(i => i.ChannelId == config.ChannelId),
                    IsOnline = online.Contains(channel?.DeviceId ?? 0),
                    PeriodType = period?.PeriodType,
                    HasScheduleNow = period != null,
                    IsWaiting = _waitingChannels.TryGetValue(config.ChannelId, out var isWaiting) && isWaiting
                };
            }).ToList();
        }

        public ReportData GetReportDataAndReset()
        {
            lock (_reportData)
            {
                var report = new ReportData(_reportData);
                _reportData.ResetIndicators();
                return report;
            }
        }

        /// <summary>
        /// The jobs' waiting flags come here through ILocalRecordingService and the contract.
        /// </summary>
        public void SetIsWaitingToChannel(long channelId, bool isWaiting)
        {
            _waitingChannels[channelId] = isWaiting;
        }

        /// <summary>
        /// One job per configuration, keyed by its id, with a weekly trigger at the start of each
        /// normal period and a trigger now for the period covering now; each trigger carries the
        /// milliseconds to record and the shared TimerDictionary.
        /// </summary>
        private void Schedule(LocalRecordingConfiguration config)
        {
            var channel = _deviceService.GetChannelById(config.ChannelId);
            if (channel == null)
            {
                _logger.Warn("No channel {0} for local recording configuration {1}", config.ChannelId, config.Id);
                return;
            }
            var job = JobBuilder.Create<LocalRecordingJob>().WithIdentity(config.Id.ToString(), RecordingGroup).Build();
            job.JobDataMap["channel"] = channel;
            job.JobDataMap["streamType"] = StreamType.Main;

            var now = DateTime.Now;
            var triggers = new List<ITrigger>();
            foreach (var schedule in config.Schedules)
            {
                foreach (var period in schedule.TimePeriods.Where(p => p.PeriodType.HasFlag(PeriodType.Normal)))
                {
                    var start = period.StartTime.TimeOfDay;
                    var end = period.EndTime.TimeOfDay;
                    var cron = $"{start.Seconds} {start.Minutes} {start.Hours} ? * {(int)schedule.DayOfWeek + 1}";
                    triggers.Add(RecordingTrigger(end - start).WithCronSchedule(cron).Build());
                    if (schedule.DayOfWeek == now.DayOfWeek && start <= now.TimeOfDay && now.TimeOfDay < end)
                    {
                        triggers.Add(RecordingTrigger(end - now.TimeOfDay).StartNow().Build());
                    }
                }
            }
            if (triggers.Any())
            {
                _scheduler.ScheduleJob(job, triggers, true).Wait();
            }
        }

        private TriggerBuilder RecordingTrigger(TimeSpan duration)
        {
            return TriggerBuilder.Create().UsingJobData(new JobDataMap
            {
                ["duration"] = (int)duration.TotalMilliseconds,
                ["timerDict"] = TimerDictionary
            });
        }

        private static TimePeriod CurrentPeriod(LocalRecordingConfiguration config, Func<TimePeriod, bool> kind)
        {
            var now = DateTime.Now;
            return config.Schedules.Where(s => s.DayOfWeek == now.DayOfWeek).SelectMany(s => s.TimePeriods).Where(kind)
                .FirstOrDefault(p => p.StartTime.TimeOfDay <= now.TimeOfDay && now.TimeOfDay < p.EndTime.TimeOfDay);
        }

        private void StopUnscheduledRecordings()
        {
            var scheduled = _localRecordingService.GetAllEnabled().Where(c => CurrentPeriod(c, p => p.PeriodType.HasFlag(PeriodType.Normal)) != null).Select(c => c.ChannelId).ToList();
            foreach (var info in TimerDictionary.Values.Where(i => !scheduled.Contains(i.ChannelId)).ToList())
            {
                info.StopTask();
            }
        }
    }
}
