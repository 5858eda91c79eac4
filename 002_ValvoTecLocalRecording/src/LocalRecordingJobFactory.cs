/*
 * Lets Quartz build jobs with their dependencies. Recording jobs get fresh device and settings
 * services from the factory delegates, and both job types share one ILocalRecordingService.
 */
using Quartz;
using Quartz.Spi;
using ValvoTec.Core.Service;
using ValvoTec.Model.Devices;
using ValvoTec.Persistence;
using System;
using System.Data.Entity;

namespace ValvoTec.LocalRecording
{
    public class LocalRecordingJobFactory : IJobFactory
    {
        Func<IDeviceService> _deviceServiceFactory;
        Func<ISystemSettingsService> _settingsServiceFactory;
        private ILocalRecordingService _localRecordingService = null;

        public LocalRecordingJobFactory(Func<IDeviceService> deviceServiceFactory, Func<ISystemSettingsService> settingsServiceFactory, ILocalRecordingService localRecordingService)
        {
            _deviceServiceFactory = deviceServiceFactory;
            _settingsServiceFactory = settingsServiceFactory;
            _localRecordingService = localRecordingService;
        }

        public IJob NewJob(TriggerFiredBundle bundle, IScheduler scheduler)
        {
            if (bundle.JobDetail.JobType == typeof(LocalRecordingJob))
            {
                // The job detail must carry "channel" and "streamType" entries. A value that is
                // not a Channel gives a null channel through the as cast.
                var channel = bundle.JobDetail.JobDataMap["channel"] as Channel;
                var streamType = (StreamType)bundle.JobDetail.JobDataMap["streamType"];

                return new LocalRecordingJob(_deviceServiceFactory(), channel, streamType, _settingsServiceFactory(), _localRecordingService);
            }

            if (bundle.JobDetail.JobType == typeof(CleanupJob))
            {
                return new CleanupJob(_localRecordingService);
            }
            // Any other job type yields null.
            return null;
        }

        /// <summary>
        /// Jobs are created anew per firing and nothing is pooled, so there is nothing to release
        /// here.
        /// </summary>
        public void ReturnJob(IJob job)
        {

        }
    }
}
