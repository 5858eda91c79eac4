/*
 * Runs one scheduled recording window per channel as a Quartz job. Execute reads the window length
 * in milliseconds and a shared dictionary keyed by trigger key from the trigger's data. It then
 * either starts recording or, when the dictionary already holds an entry for the channel, takes
 * over that recording from the earlier job. Each successful start stores a LocalRecordingInfo with
 * a one-shot timer that stops recording once the window has passed, plus StopTask and
 * RestartAction delegates that let other code stop or restart it. Device-offline failures are
 * retried on a backing-off timer while the window allows, other failures disconnect the device,
 * and device update events stop the recording and start it again.
 */
using Autofac;
using NLog;
using Quartz;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Settings;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValvoTec.LocalRecording
{
    public class LocalRecordingJob : IJob
    {
        private Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IDeviceService _deviceService;
        private readonly ILocalRecordingService _localRecordingService;

        /// <summary>
        /// Window length in milliseconds, read from the trigger on each Execute; every start,
        /// retry, restart and stop check is measured against it.
        /// </summary>
        private int _duration;
        private StreamType _streamType;
        /// <summary>
        /// Trigger key as a string; this job's entry is stored in and removed from the shared
        /// dictionary under this key.
        /// </summary>
        private string _timerId;
        /// <summary>
        /// Shared between jobs through the trigger data, so Execute can find and replace another
        /// job's entry for the same channel.
        /// </summary>
        private ConcurrentDictionary<string, LocalRecordingInfo> _timerDictionary;
        /// <summary>
        /// Start of the window; set on Execute or Start and again when the first recording call
        /// succeeds, and used by retries and restarts to compute the time left.
        /// </summary>
        private DateTime _startTime;
        /// <summary>
        /// Set once by StopLocalRecording, so repeated stop calls return the same task instead of
        /// stopping the channel again.
        /// </summary>
        private Task stopTask;

        /// <summary>
        /// Non-null only while an offline retry is pending; _retryInterval below is in seconds and
        /// starts at 2.
        /// </summary>
        private Timer _retryTimer;
        private int _retryInterval = 2;
        private long _deviceId;
        /// <summary>
        /// Serialises stop, restart, retry and device-change handling against each other; the
        /// continuations they start run later, outside the lock.
        /// </summary>
        private object _recordingLock = new object();
        private Timer _stopRecordingtTimer;

        /// <summary>
        /// Margin in milliseconds added to each stop timer, so that when it fires DateTime.Now is
        /// past StartTime plus the duration and the strict comparison in its callback passes.
        /// </summary>
        private const int CHANNEL_STOP_RECORDING_DELAY = 100; 
        public long ChannelId
        {
            get;
            set;
        }

        /// <summary>
        /// Keeps only the device id and channel id from the channel; the system settings service is
        /// not stored.
        /// </summary>
        public LocalRecordingJob(ValvoTec.Core.Service.IDeviceService deviceService, Channel channel, StreamType streamType, ValvoTec.Core.Service.ISystemSettingsService systemService, ValvoTec.Core.Service.ILocalRecordingService localRecordingService)
        {
            _localRecordingService = localRecordingService;
            _deviceService = deviceService;
            _deviceId = channel.DeviceId;
            ChannelId = channel.Id;
            _streamType = streamType;
            stopTask = null;
        }

        public Task Execute(IJobExecutionContext context)
        {
            // The duration is in milliseconds, as the TimeSpan built from it in the stop timers
            // shows.
            _duration = context.Trigger.JobDataMap.GetInt("duration");
            _timerDictionary = (ConcurrentDictionary<string, LocalRecordingInfo>)context.Trigger.JobDataMap["timerDict"];
            // Only the first entry whose ChannelId matches is used; a default KeyValuePair has a
            // null Value, which marks a channel with no recording yet.
            var item = _timerDictionary.FirstOrDefault(t => t.Value.ChannelId == ChannelId);
            if(item.Value == null)
            {
                _logger.Warn("Starting channel recording for the first time for the channel id {0}", ChannelId);
                Start(context);
                return Task.CompletedTask;
            }
            else
            {
                // StopTask holds a method group, so its Target is the job instance that created
                // the entry; unsubscribing that instance keeps its DevicesChanged handler from
                // stopping or restarting the recording this job now owns.
                var previous = item.Value.StopTask?.Target as LocalRecordingJob;
                if (previous != null)
                {
                    previous._deviceService.DevicesChanged -= previous.DevicesChanged;
                }
                // The old trigger's entry is removed so it does not linger next to the one this
                // job stores under its own key.
                DictionaryUtils.Remove(_timerDictionary, item.Key);
            }
            // The try covers only exceptions thrown while setting up the chain; failures inside
            // the continuation are not caught here.
            try
            {
                _startTime = DateTime.Now;
                _timerId = context.Trigger.Key.ToString();
                _logger.Warn("Starting keep recording channel id: {0}", ChannelId);
                // KeepChannelRecording yields null on any failure, so no entry is stored here; a
                // scheduled offline retry creates the entry later if it succeeds.
                KeepChannelRecording(ChannelId).ContinueWith(t =>
                {
                    LocalRecordingDrive drive = t.Result;
                    if (drive == null)
                    {
                        return;
                    }
                    LocalRecordingInfo info = new LocalRecordingInfo();
                    info.ChannelId = ChannelId;
                    info.DriveId = drive.Id;
                    info.StartTime = DateTime.Now;
                    _startTime = DateTime.Now;
                    // Stored as delegates so code that holds only the dictionary entry can stop or
                    // restart this job's recording.
                    info.StopTask = StopLocalRecording;
                    // One-shot timer (period -1): with a duration of 3600000 ms it fires once at
                    // 3600100 ms, when the entry's StartTime plus the duration has already passed.
                    _stopRecordingtTimer = new System.Threading.Timer((s) =>
                    {
                        // Looks up the channel's current entry rather than info, so an entry
                        // replaced by a retry is judged by its own StartTime.
                        var current = _timerDictionary.FirstOrDefault(k => k.Value.ChannelId == ChannelId).Value;
                        if (current != null)
                        {
                            if (DateTime.Now > current.StartTime.Add(new TimeSpan(0, 0, 0, 0, _duration)))
                            {
                                _logger.Warn("Stop recording channel id {0} on the timer.", ChannelId);
                                this.StopLocalRecording();
                            }
                        }

                    }, null, _duration + CHANNEL_STOP_RECORDING_DELAY, -1);
                    info.StopTimer = _stopRecordingtTimer;
                    info.RestartAction = RestartLocalRecording;
                    _timerDictionary[_timerId] = info;
                });
            }
            catch (Exception e)
            {
                _logger.Error("Error when try to keep recording channel id {0}: {1}", ChannelId, e.Message);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Same result handling as StartChannelRecording, but it calls KeepChannelRecording on the
        /// service instead of logging the device in and calling HandleStartChannelRecording.
        /// </summary>
        private Task<LocalRecordingDrive> KeepChannelRecording(long channelId)
        {

            return _localRecordingService.KeepChannelRecording(channelId, _streamType).ContinueWith(t =>
            {
                LocalRecordingInfo timerInfo = null;
                _timerDictionary.TryGetValue(_timerId, out timerInfo);

                if (t.IsFaulted)
                {
                    // Unwraps two levels: the task's AggregateException, then an inner
                    // AggregateException around the actual cause.
                    var ex = t.Exception.InnerException.InnerException;
                    if (ex is DeviceOfflineException)
                    {
                        var elpased = DateTime.Now - _startTime;
                        // Example: with a duration of 60000 ms and 20000 ms elapsed, wait is
                        // 35000; with an interval of 2 s a retry needs at least 4000 ms, so it is
                        // scheduled.
                        var wait = _duration - (int)elpased.TotalMilliseconds - (5 * 1000); //A 5 second buffer
                        if (wait > 0 && wait >= _retryInterval * 2 * 1000) //Enough time to retry -> increase retry interval and retry
                        {
                            if (_retryTimer == null)
                            {
                                _retryTimer = new System.Threading.Timer((s) =>
                                {
                                    RetryStartChannelRecording();
                                }, null, _retryInterval * 1000, -1);
                            }
                            else
                            {
                                // Backoff on each further offline failure: 2, 4, 8, 16, 32 and
                                // then 60 seconds, staying at 60 after that.
                                _retryInterval = _retryInterval > 30 ? 60 : _retryInterval * 2;
                                _retryTimer.Change(_retryInterval * 1000, -1);
                            }
                            _localRecordingService.SetIsWaitingToChannel(ChannelId, false);

                        }
                        else if (_retryTimer != null) //Not enought time left: try next iteration
                        {
                            // Too little time left, so the pending retry is dropped and the
                            // channel is marked as waiting; if no retry was pending, nothing
                            // changes.
                            _retryTimer.Dispose();
                            _retryTimer = null;
                            _localRecordingService.SetIsWaitingToChannel(ChannelId, true);
                        }

                        return null;
                    }
                    // Any other failure is logged and the channel's device is disconnected; the
                    // null result tells the caller not to store an entry.
                    _logger.HandleAggregateException(t.Exception, "Error starting local recording.");
                    //Something wrong occur reported by the devices service. We should disconnect the device.
                    Channel channel = _deviceService.GetChannelById(channelId);
                    if(channel != null)
                    {
                        Device d = channel.Device;
                        _deviceService.DisconnectDevice(d);
                    }

                    return null;
                }

                // A success resets the backoff, so a later offline failure starts again at 2
                // seconds.
                if (_retryTimer != null)
                {
                    _retryTimer.Dispose();
                    _retryTimer = null;
                    _retryInterval = 2;
                }

                var drive = t.Result;

                // Subscribed only after a successful start; stop, restart, device-change handling
                // and a later job taking over all remove it again.
                _deviceService.DevicesChanged += DevicesChanged;
          
                _localRecordingService.SetIsWaitingToChannel(ChannelId, false);

                return drive;
            });
        }

        /// <summary>
        /// First start for a channel: unlike the takeover path in Execute, it logs the device in if
        /// needed and rethrows exceptions raised during setup.
        /// </summary>
        public void Start(IJobExecutionContext context)
        {
            try
            {
                _startTime = DateTime.Now;
                _timerId = context.Trigger.Key.ToString();

                StartChannelRecording(ChannelId).ContinueWith(t =>
                {
                    LocalRecordingDrive drive = t.Result;
                    if (drive == null)
                    {
                        return;
                    }
                    LocalRecordingInfo info = new LocalRecordingInfo();
                    info.ChannelId = ChannelId;
                    info.DriveId = drive.Id;
                    info.StartTime = DateTime.Now;
                    _startTime = DateTime.Now;
                    info.StopTask = StopLocalRecording;

                    // Same one-shot stop timer as in Execute.
                    _stopRecordingtTimer = new System.Threading.Timer((s) =>
                    {
                        var current = _timerDictionary.FirstOrDefault(k => k.Value.ChannelId == ChannelId).Value;
                        if (current != null)
                        {
                            if (DateTime.Now > current.StartTime.Add(new TimeSpan(0,0,0,0,_duration)))
                            {
                                _logger.Warn("Stop recording channel id {0} on the timer.", ChannelId);
                                this.StopLocalRecording();
                            }
                        }

                    }, null, _duration + CHANNEL_STOP_RECORDING_DELAY, -1);
                    info.StopTimer = _stopRecordingtTimer;
               
                    info.RestartAction = RestartLocalRecording;
                    _timerDictionary[_timerId] = info;
                });
            }
            catch (Exception ex)
            {
                // Rethrows with the full text of the original exception, including its stack
                // trace, as the message.
                throw new Exception(ex.ToString());
            }
        }

        /// <summary>
        /// Returns the stored stop task; when a retry is pending and no stop has started, nothing
        /// is stopped and null is returned.
        /// </summary>
        public Task StopLocalRecording()
        {
            lock (_recordingLock)
            {
                _deviceService.DevicesChanged -= DevicesChanged;
                if (stopTask == null && _retryTimer == null)
                {
                    // The entry is removed only after the service has finished stopping the
                    // channel.
                    stopTask = _localRecordingService.HandleStopChannelRecording(ChannelId)
                    .ContinueWith(a => DictionaryUtils.Remove(_timerDictionary, _timerId));
                }
            }

            return stopTask;
        }

        /// <summary>
        /// Stops the channel and starts it again only if time remains in the window measured from
        /// _startTime; the entry keeps its StartTime, so the new timer's deadline check still uses
        /// the original start.
        /// </summary>
        public Task RestartLocalRecording()
        {
            _logger.Debug("Restarting local recording for channel id {0}", ChannelId);
            lock (_recordingLock)
            {
                _deviceService.DevicesChanged -= DevicesChanged;
                return _localRecordingService.HandleStopChannelRecording(ChannelId).ContinueWith(b =>
                {
                    var elpased = DateTime.Now - _startTime;
                    // Example: a duration of 60000 ms with 45000 ms elapsed leaves 15000 ms, so
                    // recording restarts; at 60000 ms or more the entry is removed instead.
                    if (_duration - (int)elpased.TotalMilliseconds > 0)
                    {
                        StartChannelRecording(ChannelId).ContinueWith(t =>
                        {
                            LocalRecordingDrive drive = t.Result;
                            if (drive != null)
                            {
                                LocalRecordingInfo info;
                                // The existing entry is updated in place with the new timer and
                                // drive; if the entry has gone meanwhile, it is removed and
                                // nothing is tracked.
                                if (_timerDictionary.TryGetValue(_timerId, out info))
                                {
                                    _stopRecordingtTimer = new System.Threading.Timer((s) =>
                                    {
                                        var current = _timerDictionary.FirstOrDefault(k => k.Value.ChannelId == ChannelId).Value;
                                        if (current != null)
                                        {
                                            if (DateTime.Now > current.StartTime.Add(new TimeSpan(0, 0, 0, 0, _duration)))
                                            {
                                                _logger.Warn("Stop recording channel id {0} on the timer.", ChannelId);
                                                this.StopLocalRecording();
                                            }
                                        }

                                    }, null, _duration + CHANNEL_STOP_RECORDING_DELAY, -1);
                                    info.StopTimer = _stopRecordingtTimer;
                                    info.DriveId = drive.Id;
                                }
                                else
                                {
                                    DictionaryUtils.Remove(_timerDictionary, _timerId);
                                    _logger.Error($"Error: LocalRecordingInfo");
                                }

                            }
                            else
                            {
                                // On a failed start the entry is removed; an offline retry
                                // scheduled inside StartChannelRecording adds a new entry if it
                                // succeeds.
                                DictionaryUtils.Remove(_timerDictionary, _timerId);
                            }
                        });
                    }
                    else
                    {
                        DictionaryUtils.Remove(_timerDictionary, _timerId);
                    }
                });
            }
        }

        /// <summary>
        /// Returns null instead of faulting on any failure, after either scheduling an offline
        /// retry or disconnecting the device.
        /// </summary>
        private Task<LocalRecordingDrive> StartChannelRecording(long channelId)
        {
            // A device not logged in yet (scheduled after the service started, or offline then) is
            // logged in first; one that does not answer is retried as offline.
            var device = _deviceService.GetAll().FirstOrDefault(d => d.Id == _deviceId);
            // A missing device skips the login step and is passed straight to the service.
            var login = device == null || device.IsOnline ? Task.FromResult(device) : _deviceService.ConnectDevice(device, false);
            // A device still offline after login becomes a faulted task shaped like an offline
            // error, so the handler below treats it as offline and retries; Unwrap flattens the
            // nested task.
            return login.ContinueWith(l => l.Result == null || l.Result.IsOnline ? _localRecordingService.HandleStartChannelRecording(channelId, _streamType)
                : Task.FromException<LocalRecordingDrive>(new AggregateException(new DeviceOfflineException(l.Result.Name)))).Unwrap().ContinueWith(t =>
            {
                LocalRecordingInfo timerInfo = null;
                _timerDictionary.TryGetValue(_timerId, out timerInfo);

                if (t.IsFaulted)
                {

                    // Two levels: the task's AggregateException, then the one built above around
                    // DeviceOfflineException.
                    var ex = t.Exception.InnerException.InnerException;
                    if (ex is DeviceOfflineException)
                    {
                        var elpased = DateTime.Now - _startTime;
                        var wait = _duration - (int)elpased.TotalMilliseconds - (5 * 1000); //A 5 second buffer
                        // Same retry window and backoff as in KeepChannelRecording.
                        if (wait > 0 && wait >= _retryInterval * 2 * 1000) //Enough time to retry -> increase retry interval and retry
                        {
                            if (_retryTimer == null)
                            {
                                _retryTimer = new System.Threading.Timer((s) =>
                                {
                                    RetryStartChannelRecording();
                                }, null, _retryInterval * 1000, -1);
                            }
                            else
                            {
                                _retryInterval = _retryInterval > 30 ? 60 : _retryInterval * 2;
                                _retryTimer.Change(_retryInterval * 1000, -1);
                            }
                            _localRecordingService.SetIsWaitingToChannel(ChannelId, false);

                        }
                        else if (_retryTimer != null) //Not enought time left: try next iteration
                        {
                            _retryTimer.Dispose();
                            _retryTimer = null;
                            _localRecordingService.SetIsWaitingToChannel(ChannelId, true);
                        }

                        return null;
                    }

                    _logger.HandleAggregateException(t.Exception, "Error starting local recording.");

                    //Something wrong occur reported by the devices service. We should disconnect the device.
                    Channel channel = _deviceService.GetChannelById(channelId);
                    if (channel != null)
                    {
                        Device d = channel.Device;
                        _deviceService.DisconnectDevice(d);
                    }
                    return null;
                }

                if (_retryTimer != null)
                {
                    _retryTimer.Dispose();
                    _retryTimer = null;
                    _retryInterval = 2;
                }

                var drive = t.Result;

                _deviceService.DevicesChanged += DevicesChanged;

                _localRecordingService.SetIsWaitingToChannel(ChannelId, false);

                return drive;
            });
        }

        /// <summary>
        /// Called by the retry timer and after a device change; it does nothing once the window
        /// measured from _startTime has passed.
        /// </summary>
        private void RetryStartChannelRecording()
        {
            _logger.Warn("Retry start local recording for channel id {0}", ChannelId);
            lock (_recordingLock)
            {
                var elpased = DateTime.Now - _startTime;
                if (_duration - (int)elpased.TotalMilliseconds > 0)
                {

                    // On success a fresh entry with StartTime set to now replaces any entry under
                    // this trigger key, so its stop check counts the full duration from this
                    // retry.
                    StartChannelRecording(ChannelId).ContinueWith(t =>
                    {
                        LocalRecordingDrive drive = t.Result;
                        if (drive != null)
                        {
                            LocalRecordingInfo info = new LocalRecordingInfo();
                            info.ChannelId = ChannelId;
                            info.RestartAction = RestartLocalRecording;
                            info.StartTime = DateTime.Now;
                            info.StopTask = StopLocalRecording;
                            _stopRecordingtTimer = new System.Threading.Timer((s) =>
                            {
                                var current = _timerDictionary.FirstOrDefault(k => k.Value.ChannelId == ChannelId).Value;
                                if(current != null)
                                {
                                    if (DateTime.Now > current.StartTime.Add(new TimeSpan(0, 0, 0, 0, _duration)))
                                    {
                                        _logger.Warn("Stop recording channel id {0} on the timer.", ChannelId);
                                        this.StopLocalRecording();
                                    }
                                }
                            
                            }, null, _duration + CHANNEL_STOP_RECORDING_DELAY, -1);
                            info.StopTimer = _stopRecordingtTimer;
                            info.DriveId = drive.Id;
                            _timerDictionary[_timerId] = info;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Reacts only to updates of this job's device; added devices and other devices are
        /// ignored.
        /// </summary>
        private void DevicesChanged(object sender, DevicesChangedEventArgs e)
        {
            if (e.DataOperationType == DataOperationType.Update && e.Device.Id == _deviceId) //Ignore new connected channels. Only update
            {
                lock (_recordingLock)
                {
                    // Unsubscribed before stopping, so further updates do not trigger a second
                    // stop; a successful restart subscribes again.
                    _deviceService.DevicesChanged -= DevicesChanged;
                    _localRecordingService.HandleStopChannelRecording(ChannelId).ContinueWith(t =>
                    {
                        // The entry is removed before the retry, which stores a new one only if
                        // the start succeeds and time remains.
                        DictionaryUtils.Remove(_timerDictionary, _timerId);
                        RetryStartChannelRecording();
                    });
                }
            }
        }

    }
}
