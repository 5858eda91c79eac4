/*
 * Polls the recording drives every five seconds while any scheduled or alarm recording is active,
 * and keeps recordings off full drives. Each pass refreshes the drive list through
 * ILocalRecordingService. If no drive has room and the settings choose Overwrite, it frees space.
 * It then invokes RestartAction on every LocalRecordingInfo in the WindowsService timer
 * dictionaries whose DriveId matches a drive still past the full threshold. The timer fires once
 * and is recreated at the end of each pass, so passes never overlap.
 */
using NLog;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using ValvoTec.Model.Settings;
using System;
using System.Linq;

namespace ValvoTec.LocalRecording
{
    public class DriveScanner
    {
        private System.Threading.Timer timer;


        private Logger _logger = LogManager.GetCurrentClassLogger();
        private int _dueTime = 5000;

        private IDeviceService _deviceService = null;
        private ILocalRecordingService _localRecordingService = null;
        private ISystemSettingsService _systemSettingsService = null;

        /// <summary>
        /// Must be set before Start. While it is null, every pass throws at the dictionary check,
        /// the catch logs the error, and polling keeps rescheduling.
        /// </summary>
        public WindowsService windowService { get; set; }



        public DriveScanner(IDeviceService deviceService, ILocalRecordingService localRecordingService, ISystemSettingsService systemSettingsService)
        {
            _deviceService = deviceService;
            _localRecordingService = localRecordingService;
            _systemSettingsService = systemSettingsService;


        }

        public void Start()
        {

            // A due time of 5000 ms with period Infinite fires the callback only once; the
            // callback itself schedules the next run.
            timer = new System.Threading.Timer(VerifyFileSize, null, _dueTime, System.Threading.Timeout.Infinite);
        }

        public void Stop()
        {
            timer.Dispose();
        }


        private void VerifyFileSize(object state)
        {
            try
            {
                if (windowService.TimerDictionary.Any() || windowService.AlarmTimerDictionary.Any())
                {

                    bool enoughSpace = false;

                    var updateTask = _localRecordingService.UpdateLocalRecordingDrives();

                    updateTask.Wait();

                    var drives = updateTask.Result;

                    foreach (var drive in drives)
                    {
                        // A drive has room only when used plus DeleteThreshold stays under total
                        // and available exceeds DeleteThreshold. With a threshold of 50, total
                        // 1000, used 900 and available 100: 950 < 1000 and 100 > 50, so the loop
                        // stops at that drive.
                        if (drive.UsedSize + LocalRecordingDrive.DeleteThreshold < drive.TotalSize && drive.AvailableSize > LocalRecordingDrive.DeleteThreshold)
                        {
                            enoughSpace = true;
                            break;
                        }
                    }

                    // Reloaded on every pass, so a change to the full-disk option takes effect
                    // without a service restart.
                    _systemSettingsService.ReloadSystemSettings();

                    if (!enoughSpace && _systemSettingsService.GetCurrentSettings().SelectedFullDiskOption == FullDriveOptions.Overwrite)
                    {
                        _localRecordingService.FreeLocalRecordingSpace().Wait();
                    }

                    //realizar um novo checkup
                    foreach (var drive in drives)
                    {
                        // Checks the same drive objects read before space was freed, using
                        // FullThreshold as the limit rather than DeleteThreshold.
                        if (drive.UsedSize + (LocalRecordingDrive.FullThreshold) > drive.TotalSize || drive.AvailableSize < LocalRecordingDrive.FullThreshold)
                        {

                            foreach (var info in windowService.TimerDictionary.Values)
                            {
                                if (info.DriveId == drive.Id)
                                {
                                    //reschedule
                                    info.RestartAction();
                                }

                            }
                            foreach (var info in windowService.AlarmTimerDictionary.Values)
                            {
                                if (info.DriveId == drive.Id)
                                {
                                    //reschedule
                                    info.RestartAction();
                                }

                            }


                        }
                    }
                }

                // Reached on both success and failure, so one failed pass does not end the
                // polling.
                timer.Dispose();
                timer = new System.Threading.Timer(VerifyFileSize, null, _dueTime, System.Threading.Timeout.Infinite);
            }
            catch (Exception ex)
            {
                _logger.Error("VerifyFileSize Error {0} {1}", ex.Message, ex.StackTrace);
                timer.Dispose();
                timer = new System.Threading.Timer(VerifyFileSize, null, _dueTime, System.Threading.Timeout.Infinite);
            }

        }


    }
}
