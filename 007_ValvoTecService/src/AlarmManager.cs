/*
 * Turns the events of each manufacturer's message adapter into alarm logs and alarm actions. The
 * constructor subscribes to every registered adapter, and each event is matched against a cached
 * list of alarms read without tracking. Activate and Deactivate keep at most one open log per
 * alarm id in _activeLogs; each saves that log, raises AlarmLogChanged and AlarmActivated, and
 * runs the alarm's actions. Plate and face-detection events are stored twice, first as Downloading
 * and then with their picture path, with an event raised after each save. All database work shares
 * one DatabaseContext under its DbLock, while events, delayed output switches and recording stops
 * run outside it.
 */
using Autofac.Features.Indexed;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Events;
using ValvoTec.Core.Persistence;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.IVS.FaceDetection;
using ValvoTec.Model.LicensePlate;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    /// <summary>
    /// Listens to the message adapters of every manufacturer. An event of a device activates the
    /// enabled alarms of its type that are scheduled now and have the device, or the channel, as a
    /// source: each active alarm has an open AlarmLog and runs its actions. Those on devices (alarm
    /// outputs, PTZ presets, recordings) and e-mail are run here; sounds, messages and opening
    /// channels are left to who handles AlarmActivated. Plates and faces are kept with their
    /// pictures.
    /// </summary>
    public class AlarmManager : IAlarmManager
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Not readonly: the DbContext setter can swap it, and every later lock and query then uses
        /// the new context.
        /// </summary>
        private DatabaseContext _context;
        private readonly IIndex<ManufacturerType, IMessageAdapter> _messageAdapters;
        private readonly IIndex<ManufacturerType, ICameraSDK> _cameraSDKs;
        private readonly ISystemSettingsService _systemSettingsService;
        private readonly IEmailService _emailService;
        /// <summary>
        /// Open log per alarm id. TryAdd and TryRemove on this map decide which event opens or
        /// closes an alarm, so two events for the same alarm never open two logs.
        /// </summary>
        private readonly ConcurrentDictionary<long, AlarmLog> _activeLogs = new ConcurrentDictionary<long, AlarmLog>();
        /// <summary>
        /// Running alarm recording per recording action id, held from its start until its delayed
        /// stop is scheduled.
        /// </summary>
        private readonly ConcurrentDictionary<long, Video> _recordings = new ConcurrentDictionary<long, Video>();
        /// <summary>
        /// Every alarm with its sources, actions and schedules, read untracked. It is null until
        /// first use and is rebuilt, whole or for one alarm, by InvalidateAlarmCache.
        /// </summary>
        private List<Alarm> _alarms;
        /// <summary>
        /// When set, Matching blocks new activations but still lets endings through.
        /// </summary>
        private bool _isAlarmBlocked;

        public event EventHandler<IdEventArgs> LPREventTriggered;
        public event EventHandler<IdEventArgs> LPREventChanged;
        public event EventHandler<IdEventArgs> FaceDetected;
        public event EventHandler<IdEventArgs> FaceDetectionEventChanged;
        public event EventHandler<AlarmTriggeredArgs> AlarmActivated;
        public event EventHandler<IdEventArgs> AlarmLogChanged;
        public event EventHandler<IdEventArgs> VideoChanged;
        public event EventHandler AlarmBlockedChanged;

        public AlarmManager(DatabaseContext context, IIndex<ManufacturerType, IMessageAdapter> messageAdapters, IIndex<ManufacturerType, ICameraSDK> cameraSDKs,
            ISystemSettingsService systemSettingsService, IEmailService emailService)
        {
            _context = context;
            _messageAdapters = messageAdapters;
            _cameraSDKs = cameraSDKs;
            _systemSettingsService = systemSettingsService;
            _emailService = emailService;
            Subscribe(true);
        }

        public IDbContext DbContext
        {
            get => _context;
            // The value must be a DatabaseContext; the cast throws for any other IDbContext.
            set => _context = (DatabaseContext)value;
        }

        /// <summary>
        /// A copy of the keys at this moment; later activations do not change the returned list.
        /// </summary>
        public List<long> ActiveAlarmIds => _activeLogs.Keys.ToList();

        public bool IsAlarmBlocked
        {
            get => _isAlarmBlocked;
            set
            {
                // Setting the same value again raises no AlarmBlockedChanged.
                if (_isAlarmBlocked == value)
                    return;
                _isAlarmBlocked = value;
                AlarmBlockedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void InvalidateAlarmCache(long alarmId = 0)
        {
            lock (_context.DbLock)
            {
                // Id 0, or no cache yet, reloads every alarm; otherwise only that alarm is
                // swapped. Example: after alarm 7 is saved, the cache drops its old 7 and appends
                // the row read now, and if 7 was deleted the query finds nothing, so 7 simply
                // disappears.
                if (alarmId == 0 || _alarms == null)
                {
                    _alarms = AlarmQuery().ToList();
                    return;
                }
                _alarms = _alarms.Where(a => a.Id != alarmId).Concat(AlarmQuery().Where(a => a.Id == alarmId)).ToList();
            }
        }

        public bool CreateOrUpdateAlarm(Alarm alarm)
        {
            lock (_context.DbLock)
            {
                try
                {
                    // Sources and device actions take the devices as this context holds them
                    // before the alarm is added or merged, so the saved graph uses the context's
                    // own device objects.
                    foreach (var source in alarm.AlarmSources)
                        source.Device = _context.Tracked(source.Device);
                    foreach (var action in alarm.Actions.OfType<DeviceAction>())
                        action.Device = _context.Tracked(action.Device);

                    if (alarm.Id == 0)
                        _context.Alarm.Add(alarm);
                    else
                    {
                        // The stored rows, loaded here, take the edited values: what was taken out
                        // of the alarm is deleted, what is new is added.
                        var stored = _context.Alarm.Include(a => a.AlarmSources).Include(a => a.Actions).Include(a => a.Schedules.Select(s => s.TimePeriods)).Single(a => a.Id == alarm.Id);
                        // SetValues copies scalar properties only; the three child collections are
                        // merged below.
                        _context.Entry(stored).CurrentValues.SetValues(alarm);
                        // Sources and actions have no children, so the children step is empty. A
                        // new source or action is bound to the stored alarm before it is added.
                        Merge(stored.AlarmSources, alarm.AlarmSources, (kept, edited) => { }, s => s.Alarm = stored);
                        Merge(stored.Actions, alarm.Actions, (kept, edited) => { }, a => a.Alarm = stored);
                        // Periods of schedules that were taken out are marked deleted here,
                        // because Merge marks only the schedule row itself.
                        foreach (var period in stored.Schedules.Where(s => alarm.Schedules.All(e => e.Id != s.Id)).SelectMany(s => s.TimePeriods).ToList())
                            _context.Entry(period).State = EntityState.Deleted;
                        // Kept schedules merge their periods in turn, and a new period is bound to
                        // the kept schedule. New schedules are added with their periods as they
                        // came.
                        Merge(stored.Schedules, alarm.Schedules, (kept, edited) => Merge(kept.TimePeriods, edited.TimePeriods, (p, e) => { }, p => p.Schedule = kept), s => { });
                    }
                    _context.SaveChanges();
                }
                catch (Exception ex)
                {
                    // A failed save returns false and leaves the cache as it was; the finally
                    // block still detaches every alarm-related entry.
                    _logger.Error(ex, "Error saving alarm {0}", alarm.Name);
                    return false;
                }
                finally
                {
                    // Nothing is left pending, and the next save loads the rows as they are then.
                    foreach (var entry in _context.ChangeTracker.Entries().Where(e => e.Entity is Alarm || e.Entity is AlarmSource || e.Entity is BaseAction || e.Entity is Schedule || e.Entity is TimePeriod).ToList())
                        entry.State = EntityState.Detached;
                }
            }
            // Runs after the lock is released, since InvalidateAlarmCache takes DbLock itself. For
            // a new alarm, the Id is the one SaveChanges assigned to the added entity, so only
            // that alarm is read.
            InvalidateAlarmCache(alarm.Id);
            return true;
        }

        /// <summary>
        /// An active alarm is ended on the caller's thread: the screens that show its log update
        /// there, while a caller waiting for the result would hold them up.
        /// </summary>
        public Task<bool> DeleteAlarm(Alarm alarm)
        {
            // Does nothing when the alarm has no open log.
            Deactivate(alarm);
            return Task.Run(() =>
            {
                lock (_context.DbLock)
                {
                    try
                    {
                        // An alarm that is already gone still counts as deleted: the task returns
                        // true and the cache drops it.
                        var stored = _context.Alarm.Find(alarm.Id);
                        if (stored != null)
                        {
                            _context.Alarm.Remove(stored);
                            Save();
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error(ex, "Error deleting alarm {0}", alarm.Name);
                        _context.RejectChanges();
                        return false;
                    }
                }
                // The cache is refreshed only after a successful delete; on failure the task
                // returns false and the cache is unchanged.
                InvalidateAlarmCache(alarm.Id);
                return true;
            });
        }

        public void ReloadSystemSettings()
        {
            _systemSettingsService.ReloadSystemSettings();
        }

        public void Dispose()
        {
            // Handlers are removed first, so no new event can activate an alarm while the open
            // ones are ended and the context is disposed.
            Subscribe(false);
            foreach (var alarm in Alarms().Where(a => _activeLogs.ContainsKey(a.Id)))
                Deactivate(alarm);
            _context.Dispose();
        }

        #region Device events
        private void Subscribe(bool subscribe)
        {
            // Every enum value is tried, and a manufacturer with no registered adapter is skipped.
            // Subscribing and unsubscribing walk the same list, so Dispose removes the same
            // handlers the constructor added.
            foreach (ManufacturerType manufacturer in Enum.GetValues(typeof(ManufacturerType)))
            {
                if (!_messageAdapters.TryGetValue(manufacturer, out var adapter))
                    continue;
                if (subscribe)
                {
                    adapter.AlarmEvent += OnAlarmEvent;
                    // SMD events carry AlarmEventArgs and go through the same handler as plain
                    // alarm events.
                    adapter.SMDEvent += OnAlarmEvent;
                    adapter.LPRAlarmEvent += OnLPRAlarmEvent;
                    adapter.FaceDetectionEvent += OnFaceDetectionEvent;
                    adapter.FaceRecognitionEvent += OnFaceRecognitionEvent;
                }
                else
                {
                    adapter.AlarmEvent -= OnAlarmEvent;
                    adapter.SMDEvent -= OnAlarmEvent;
                    adapter.LPRAlarmEvent -= OnLPRAlarmEvent;
                    adapter.FaceDetectionEvent -= OnFaceDetectionEvent;
                    adapter.FaceRecognitionEvent -= OnFaceRecognitionEvent;
                }
            }
        }

        /// <summary>
        /// An event without duration starts and ends its alarms at once; an event's end ends the alarms it
        /// started, also when they were blocked, switched off or left their plan since.
        /// </summary>
        private void OnAlarmEvent(object sender, AlarmEventArgs e)
        {
            try
            {
                // isEnding is true only for the end of a lasting event, which makes Matching skip
                // the block, status and schedule checks; a nonzero e.AlarmId narrows the match to
                // that one alarm. Example: active with duration only activates, inactive with
                // duration only deactivates, and without duration both run, so the log opens and
                // closes at once.
                foreach (var alarm in Matching(e.AlarmType, e.Device.Id, e.ChannelNumber, !e.IsActive && e.HasDuration).Where(a => e.AlarmId == 0 || a.Id == e.AlarmId))
                {
                    if (e.IsActive || !e.HasDuration)
                        Activate(alarm, e.Device.Id, e.ChannelNumber);
                    if (!e.IsActive || !e.HasDuration)
                        Deactivate(alarm);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error handling the {0} alarm event", e.AlarmType);
            }
        }

        /// <summary>
        /// Plates of channels with LPR on are kept, with their access by the channel's lists; the
        /// plate raises its own alarms and those of its access.
        /// </summary>
        private void OnLPRAlarmEvent(object sender, LPREventArgs e)
        {
            try
            {
                var lprEvent = e.LPREvent;
                LPRChannel lprChannel, stored;
                lock (_context.DbLock)
                {
                    // The device's analyzer gives the device's id and the channel's number.
                    lprChannel = _context.LPRChannel.Include(l => l.Channel.Device).FirstOrDefault(l => l.Channel.DeviceId == lprEvent.ChannelId && l.Channel.Number == e.ChannelNumber);
                    // A plate from a channel with no LPR row, or arriving while the feature is off
                    // in settings, is dropped with no record and no alarm.
                    if (lprChannel == null || !_systemSettingsService.GetCurrentSettings().IsLPRFeatureEnabled)
                        return;
                    // From here, ChannelId holds the LPR channel's id, not the device id it
                    // arrived with.
                    lprEvent.Channel = lprChannel.Channel;
                    lprEvent.ChannelId = lprChannel.Id;
                    // The lists and outputs as stored now: "Configurar placas" edits them through other contexts.
                    stored = _context.LPRChannel.AsNoTracking().Include(l => l.Blacklist).Include(l => l.Whitelist).Include(l => l.AlarmChannels.Select(a => a.Device)).First(l => l.Id == lprChannel.Id);
                    lprEvent.AllowedAccess = stored.GetAccessFromPlate(lprEvent.Plate);
                    // The event is saved as Downloading and announced before its picture is
                    // written, so listeners see it at once.
                    lprEvent.DownloadStatus = DownloadStatus.Downloading;
                    _context.LPREvent.Add(lprEvent);
                    Save();
                }
                LPREventTriggered?.Invoke(this, new IdEventArgs(lprEvent.Id));

                // The plate picture is cut out of the global picture buffer by offset and length;
                // with no picture, the event ends as FailedDownloading.
                var picture = Picture(e.GlobalPictureBArray, e.Offset, e.FileLenth);
                if (picture != null)
                {
                    lprEvent.PlateImage = WritePicture(lprChannel.Channel, Path.Combine(_systemSettingsService.GetCurrentSettings().PhotoDirectory, "LPR"), lprEvent.Date, picture);
                }
                lprEvent.DownloadStatus = lprEvent.PlateImage != null ? DownloadStatus.Completed : DownloadStatus.FailedDownloading;
                lock (_context.DbLock)
                {
                    // lprEvent is still tracked from its Add, so this save writes the picture path
                    // and final status to the same row.
                    Save();
                }
                LPREventChanged?.Invoke(this, new IdEventArgs(lprEvent.Id));

                // Example: with AccessPermitted, alarms of the event's own type and of
                // LPRAuthorized are both matched; with AccessBlocked, LPRUnauthorized is added
                // instead, and any other access adds nothing.
                var types = new List<AlarmType> { e.AlarmType };
                if (lprEvent.AllowedAccess == EventAccessStatusType.AccessPermitted)
                    types.Add(AlarmType.LPRAuthorized);
                if (lprEvent.AllowedAccess == EventAccessStatusType.AccessBlocked)
                    types.Add(AlarmType.LPRUnauthorized);
                foreach (var alarm in types.SelectMany(t => Matching(t, lprChannel.Channel.DeviceId, lprChannel.Channel.Number)))
                {
                    // Plate alarms have no duration: each one opens and closes its log at once.
                    Activate(alarm, lprChannel.Channel.DeviceId, lprChannel.Channel.Number);
                    Deactivate(alarm);
                }
                // The channel's alarm outputs switch on; a button output goes off after its button time.
                foreach (var output in stored.AlarmChannels.Where(a => a.Device != null))
                {
                    // ButtonTime is in seconds. The output is switched back off only when it is a
                    // button type and switching it on succeeded; the off call runs later on a
                    // timer continuation.
                    if (_cameraSDKs[output.Device.Manufacturer].SetAlarmOut(output, true) && output.OutputType == (int)AlarmOutputTypes.TypeButton)
                        Task.Delay(TimeSpan.FromSeconds(output.ButtonTime)).ContinueWith(t => _cameraSDKs[output.Device.Manufacturer].SetAlarmOut(output, false));
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error handling the plate event");
            }
        }

        private void OnFaceDetectionEvent(object sender, FaceDetectionEventArgs e)
        {
            try
            {
                // Start and end are the same moment. As with plates, the event is saved and
                // announced before its image is written.
                var faceEvent = new FaceDetectionEvent { ChannelId = e.ChannelId, StartDate = e.Date, EndDate = e.Date, DownloadStatus = DownloadStatus.Downloading };
                Channel channel;
                lock (_context.DbLock)
                {
                    channel = _context.Channel.Include(c => c.Device).FirstOrDefault(c => c.Id == e.ChannelId);
                    // An event for an unknown channel is dropped with no record.
                    if (channel == null)
                        return;
                    faceEvent.Channel = channel;
                    _context.FaceDetectionEvent.Add(faceEvent);
                    Save();
                }
                FaceDetected?.Invoke(this, new IdEventArgs(faceEvent.Id));

                if (e.ImageBuffer != null)
                {
                    // A null ImageBuffer leaves ImagePath null, so the event ends as
                    // FailedDownloading.
                    faceEvent.ImagePath = WritePicture(channel, Path.Combine(_systemSettingsService.GetCurrentSettings().IVSDirectory, "FaceDetection"), e.Date, e.ImageBuffer);
                }
                faceEvent.DownloadStatus = faceEvent.ImagePath != null ? DownloadStatus.Completed : DownloadStatus.FailedDownloading;
                lock (_context.DbLock)
                {
                    Save();
                }
                FaceDetectionEventChanged?.Invoke(this, new IdEventArgs(faceEvent.Id));
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error handling the face detection event");
            }
        }

        /// <summary>
        /// A recognition raises its own alarms and those of a face recognized (a candidate found) or
        /// not, as the live events tell them.
        /// </summary>
        private void OnFaceRecognitionEvent(object sender, FaceRecognitionEventArgs e)
        {
            try
            {
                var channel = e.FaceRecognitionEvent.Channel;
                // Example: a candidate with a person matches alarms of e.AlarmType and
                // FaceRecognized; no candidate, or one without a person, matches FaceUnrecognized.
                // Nothing is saved here, only alarms are run.
                var recognized = e.FaceRecognitionEvent.Candidate?.FaceRecognitionPerson != null;
                var types = new[] { e.AlarmType, recognized ? AlarmType.FaceRecognized : AlarmType.FaceUnrecognized };
                // Each matching alarm opens and closes its log at once, since recognitions have no
                // duration.
                foreach (var alarm in types.SelectMany(t => Matching(t, channel.DeviceId, channel.Number)))
                {
                    Activate(alarm, channel.DeviceId, channel.Number);
                    Deactivate(alarm);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error handling the face recognition event");
            }
        }

        private static byte[] Picture(byte[] buffer, uint offset, uint length)
        {
            // A null buffer, or an offset at or past its end, gives no picture.
            if (buffer == null || offset >= buffer.Length)
                return null;
            // Length 0 takes everything after the offset; otherwise the length is capped at what
            // the buffer holds. Example: a 1000-byte buffer with offset 200 gives 800 bytes for
            // length 1000 and also for length 0, and 300 bytes for length 300.
            var size = length == 0 ? buffer.Length - (int)offset : (int)Math.Min(length, buffer.Length - offset);
            return buffer.Skip((int)offset).Take(size).ToArray();
        }

        private static string WritePicture(Channel channel, string basePath, DateTime date, byte[] picture)
        {
            try
            {
                // A failure in building the path or writing the file is logged and returns null,
                // which the callers record as FailedDownloading.
                var path = FileUtils.GetFilePath(channel, basePath, date, "jpg");
                File.WriteAllBytes(path, picture);
                return path;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error writing the picture of channel {0}", channel.Id);
                return null;
            }
        }
        #endregion

        #region Alarms
        private IQueryable<Alarm> AlarmQuery()
        {
            // Untracked, so later edits in the context do not reach the cached alarms until the
            // cache is rebuilt. Sources, actions and schedules with their periods come with each
            // alarm.
            return _context.Alarm.AsNoTracking().Include(a => a.AlarmSources).Include(a => a.Actions).Include(a => a.Schedules.Select(s => s.TimePeriods));
        }

        private List<Alarm> Alarms()
        {
            // The first use loads every alarm.
            if (_alarms == null)
                InvalidateAlarmCache();
            return _alarms;
        }

        private List<Alarm> Matching(AlarmType type, long deviceId, int channelNumber, bool isEnding = false)
        {
            // While alarms are blocked, new events match nothing and only endings get through.
            if (IsAlarmBlocked && !isEnding)
                return new List<Alarm>();
            var now = DateTime.Now;
            // A source matches when it is on the event's device and either covers the whole device
            // or has the same channel. Example: a source on device 5, channel 2 matches an event
            // from device 5, channel 2 but not channel 3, while a device-wide source on device 5
            // matches both.
            return Alarms().Where(a => (isEnding || a.Status == AlarmStatus.Enabled && a.IsScheduledAt(now)) && a.Type == type
                && a.AlarmSources.Any(s => s.DeviceId == deviceId && (s.IsDevice || s.ChannelNumber == channelNumber))).ToList();
        }

        private void Activate(Alarm alarm, long deviceId, int channelNumber)
        {
            var now = DateTime.Now;
            var log = new AlarmLog { AlarmId = alarm.Id, AlarmName = alarm.Name, AlarmType = alarm.Type, AlarmLogStatus = AlarmLogStatus.Pending, StartDateTime = now, EndDateTime = now, DeviceId = deviceId, ChannelNumber = channelNumber };
            // TryAdd fails when the alarm already has an open log; the second event then neither
            // opens a log nor runs the actions again.
            if (!_activeLogs.TryAdd(alarm.Id, log))
                return;
            lock (_context.DbLock)
            {
                _context.AlarmLog.Add(log);
                Save();
            }
            // The events and actions come after the lock is released; log.Id was set by the save.
            AlarmLogChanged?.Invoke(this, new IdEventArgs(log.Id));
            AlarmActivated?.Invoke(this, new AlarmTriggeredArgs(alarm, true));
            RunActions(alarm, true);
        }

        private void Deactivate(Alarm alarm)
        {
            // An alarm with no open log ends nothing, so a second ending, or one for an alarm that
            // never started, does nothing.
            if (!_activeLogs.TryRemove(alarm.Id, out var log))
                return;
            lock (_context.DbLock)
            {
                // The log is still tracked from its Add, so setting the end time and saving
                // updates its row. The status is not changed here.
                log.EndDateTime = DateTime.Now;
                Save();
            }
            AlarmLogChanged?.Invoke(this, new IdEventArgs(log.Id));
            AlarmActivated?.Invoke(this, new AlarmTriggeredArgs(alarm, false));
            RunActions(alarm, false);
        }

        /// <summary>
        /// Alarm outputs stay on for their action's duration; recordings go on for the post-event
        /// time after the alarm ends.
        /// </summary>
        private void RunActions(Alarm alarm, bool isActive)
        {
            // Each action has its own try, so one failing action does not stop the rest. E-mail,
            // alarm outputs and PTZ presets run only on activation; recordings run on both
            // activation and ending.
            foreach (var action in alarm.Actions)
            {
                try
                {
                    switch (action.AlarmActionType)
                    {
                        case AlarmActionType.SendEmail when isActive:
                            var email = (EmailAction)action;
                            _emailService.SendEmail(email.EmailAddress, email.Subject, email.Message);
                            break;
                        case AlarmActionType.RunAlarm when isActive:
                            var output = (DeviceAction)action;
                            var alarmChannel = Query(c => c.AlarmChannel.Include(a => a.Device).FirstOrDefault(a => a.DeviceId == output.DeviceId && a.Number == output.ChannelNumber));
                            // Duration is in seconds. The output is switched off later only when
                            // switching it on succeeded.
                            if (alarmChannel != null && _cameraSDKs[alarmChannel.Device.Manufacturer].SetAlarmOut(alarmChannel, true))
                                Task.Delay(TimeSpan.FromSeconds(output.Duration)).ContinueWith(t => _cameraSDKs[alarmChannel.Device.Manufacturer].SetAlarmOut(alarmChannel, false));
                            break;
                        case AlarmActionType.RunPtzPreset when isActive:
                            var preset = (PtzPresetAction)action;
                            var ptzChannel = ChannelOf(preset);
                            if (ptzChannel != null)
                                _cameraSDKs[ptzChannel.Device.Manufacturer].ExecutePtzOperation(ptzChannel.Device, ptzChannel, new PtzOperation { Command = PtzCommand.MoveToPreset, PtzPresetNumber = (ushort)preset.Preset });
                            break;
                        case AlarmActionType.Recording:
                            Record((DeviceAction)action, isActive);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error running the {0} action of alarm {1}", action.AlarmActionType, alarm.Name);
                }
            }
        }

        private void Record(DeviceAction action, bool isActive)
        {
            var settings = _systemSettingsService.GetCurrentSettings();
            if (isActive)
            {
                var channel = ChannelOf(action);
                // An action with no channel is skipped, and a recording already running for this
                // action is not started again.
                if (channel == null || _recordings.ContainsKey(action.Id))
                    return;
                var now = DateTime.Now;
                var video = new Video { VideoSrc = FileUtils.GetFilePath(channel, settings.RecordingDirectory, now), ChannelName = channel.Name, Channel = channel, StartDateTime = now, EndDateTime = now, CreatedAt = now, IsRecording = true, Type = VideoType.Alarm, AlarmType = action.Alarm?.Type, StreamType = settings.AlarmRecordingStreamType };
                video.Name = FileUtils.GetFileName(video.VideoSrc);
                // The video is stored before the start is awaited, so an ending that arrives
                // during the start finds it.
                _recordings[action.Id] = video;
                // The start is waited for on this thread before the video row is inserted.
                _cameraSDKs[channel.Device.Manufacturer].StartAlarmRecording(video, settings.AlarmRecordingStreamType).Wait();
                SaveVideo(video, true);
            }
            else if (_recordings.TryRemove(action.Id, out var video))
            {
                // The stop runs PostEventRecordingTime seconds later on a timer continuation. The
                // size is read from the file at that moment, and is 0 when the file does not
                // exist.
                Task.Delay(TimeSpan.FromSeconds(settings.PostEventRecordingTime)).ContinueWith(t =>
                {
                    _cameraSDKs[video.Channel.Device.Manufacturer].StopAlarmRecording(video).Wait();
                    video.IsRecording = false;
                    video.EndDateTime = DateTime.Now;
                    video.TotalSize = File.Exists(video.VideoSrc) ? new FileInfo(video.VideoSrc).Length : 0;
                    SaveVideo(video, false);
                });
            }
        }

        private void SaveVideo(Video video, bool isNew)
        {
            lock (_context.DbLock)
            {
                if (isNew)
                    _context.Video.Add(video);
                Save();
            }
            VideoChanged?.Invoke(this, new IdEventArgs(video.Id));
        }

        private Channel ChannelOf(DeviceAction action)
        {
            // Returns null when no channel has this device and number; callers skip the action
            // then.
            return Query(c => c.Channel.Include(ch => ch.Device).FirstOrDefault(ch => ch.DeviceId == action.DeviceId && ch.Number == action.ChannelNumber));
        }

        /// <summary>
        /// A failed save leaves nothing pending for the next one.
        /// </summary>
        private void Save()
        {
            // Callers hold DbLock. The exception is rethrown, so the caller's own handler logs it.
            try
            {
                _context.SaveChanges();
            }
            catch
            {
                _context.RejectChanges();
                throw;
            }
        }

        private T Query<T>(Func<DatabaseContext, T> query)
        {
            lock (_context.DbLock)
            {
                // The whole query, including any ToList or FirstOrDefault inside it, runs under
                // the lock.
                return query(_context);
            }
        }

        private void Merge<T>(List<T> stored, List<T> edited, Action<T, T> mergeChildren, Action<T> adopt) where T : class, IPersistenceModel
        {
            // Items are matched by Id. A stored item whose id is missing from the edited list is
            // marked deleted. Example: stored ids {1, 2} and edited ids {2, 0} delete 1, update 2
            // and add the new item.
            foreach (var gone in stored.Where(s => edited.All(e => e.Id != s.Id)).ToList())
                _context.Entry(gone).State = EntityState.Deleted;
            foreach (var item in edited)
            {
                // An id of 0, or an id not among the stored items, is treated as new: the item is
                // adopted and appended to the stored list.
                var kept = item.Id == 0 ? null : stored.FirstOrDefault(s => s.Id == item.Id);
                if (kept == null)
                {
                    adopt(item);
                    stored.Add(item);
                    continue;
                }
                // For a kept item, the scalar values are copied onto the stored row and its
                // children are merged by the caller's delegate.
                _context.Entry(kept).CurrentValues.SetValues(item);
                mergeChildren(kept, item);
            }
        }
        #endregion
    }
}
