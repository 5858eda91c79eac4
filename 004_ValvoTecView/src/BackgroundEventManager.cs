/*
 * Keeps background licence plate event syncs running per channel, and reacts in the client to
 * alarms as they start. A sync reads the channel's stored events and picks a start time from the
 * last synchronized one. It then asks the LPR service for the events since then, stores them and
 * downloads their data. A count per channel id of events still to download falls as the download
 * task returns and as each plate completes. A one-shot stall timer per channel id stops the sync
 * when no plate arrives in time, and LPRSyncChanged is raised whenever a count or the sync state
 * changes.
 */
using ValvoTec.Core;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace ValvoTec.View
{
    /// <summary>
    /// Tracks background licence plate event syncs per channel: one cancellation source per
    /// channel, a count of events still to download per channel id, and a stall timer per channel
    /// id that stops the sync when no progress arrives in time. It also does, in the client, what an
    /// alarm's actions and the settings ask when the alarm starts.
    /// </summary>
    public class BackgroundEventManager : IBackgroundEventManager
    {
        #region Fields
        /// <summary>
        /// Stall timeout in milliseconds (300000 ms is five minutes); each completed plate restarts
        /// the timer with this value.
        /// </summary>
        private int _syncTimeout = 300000;
        private IViewManager _viewManager;
        private ILPRService _lprService;
        /// <summary>
        /// An entry exists while a sync for that channel is registered; StopSyncLPREvents removes,
        /// cancels and disposes it.
        /// </summary>
        private ConcurrentDictionary<Channel, CancellationTokenSource> _channelToCancelationToken;
        /// <summary>
        /// Events still to download per channel id; a channel whose value is 0 counts as idle and
        /// may be started again.
        /// </summary>
        private ConcurrentDictionary<long, int> _synchronizingLPRDict = new ConcurrentDictionary<long, int>();
        /// <summary>
        /// One-shot stall timer per channel id. A disposed timer is set to null rather than
        /// removed, and every access happens under _lprTimerLock because Dictionary is not
        /// thread-safe.
        /// </summary>
        private Dictionary<long, Timer> _lprTimerDict = new Dictionary<long, Timer>();
        private object _lprTimerLock = new object();
        private IAlarmService _alarmService;
        private IDeviceService _deviceService;
        private IMapService _mapService;
        private ISystemSettingsService _settingsService;
        /// <summary>
        /// Current alarm sound; PlaySound stops it before replacing it, so only one alarm sound
        /// plays at a time.
        /// </summary>
        private SoundPlayer _soundPlayer;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// The LPR service's per-plate download completion drives the countdown, while the alarm
        /// manager's events drive alarm actions and LPR event notices.
        /// </summary>
        public BackgroundEventManager(
            IViewManager viewmanager,
            ILPRService lprService,
            IAlarmManager alarmManager,
            IAlarmService alarmService,
            IDeviceService deviceService,
            IMapService mapService,
            ISystemSettingsService settingsService)
        {
            _alarmService = alarmService;
            _deviceService = deviceService;
            _mapService = mapService;
            _settingsService = settingsService;
            alarmManager.AlarmActivated += OnAlarmActivated;
            _viewManager = viewmanager;
            _lprService = lprService;
            _channelToCancelationToken = new ConcurrentDictionary<Channel, CancellationTokenSource>();
            _lprService.LPRPlateDownloadCompleted += OnLPRPlateDownloadCompleted;
            alarmManager.LPREventChanged += OnLPREventChanged;
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// True when any channel's count is 0, or when no start is in progress. Example: counts {5:
        /// 12, 7: 0} give true even while IsStartingLPRSync is set; {5: 12} alone gives false while
        /// starting.
        /// </summary>
        public bool CanStartLPRSync =>
            _synchronizingLPRDict.Any(t => t.Value == 0) || !IsStartingLPRSync;

        public bool HasLPRDevice
        {
            get
            {
                var lprChannelList = new List<LPRChannel>();
                // The lambda replaces the local list; if it has not run by the time Invoke
                // returns, the empty list makes the property false.
                _viewManager.Invoke(() =>
                {
                    lprChannelList = _lprService.GetEnabledLPRChannels();
                    lprChannelList = lprChannelList
                        .Where(l => l.Channel != null && l.Channel.Device != null && IsConnected(l.Channel.Device))
                        .ToList();
                }, DispatcherPriority.Normal);

                if (lprChannelList.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Cleared by the first continuation that receives an event list, or by
        /// StartSyncLPREvents() when no channel qualifies.
        /// </summary>
        public bool IsStartingLPRSync { get; set; }

        /// <summary>
        /// The stored device has no status; the device service knows the connected ones.
        /// </summary>
        private bool IsConnected(Device device) => _deviceService.GetAll().Any(d => d.Id == device.Id && d.ConnectionStatus == DeviceConnectionStatus.Connected);

        #endregion properties

        #region Events
        /// <summary>
        /// Can be raised from task continuations and timer callbacks, so handlers may not run on
        /// the UI thread.
        /// </summary>
        public event EventHandler<EventArgs> LPRSyncChanged;
        #endregion events

        #region Methods

        /// <summary>
        /// Starts one channel's sync. The new token source is registered before any query, so
        /// StopSyncLPREvents can cancel this run from its start.
        /// </summary>
        public void StartSyncLPREvents(LPRChannel lprChannel)
        {
            // Cancel sync if last syncing stopped not properly (e.g. when device was removed from connections while syncing)
            if (_channelToCancelationToken.TryGetValue(lprChannel.Channel, out var currentToken))
            {
                StopSyncLPREvents(lprChannel);
            }

            var ctSource = new CancellationTokenSource();
            _channelToCancelationToken[lprChannel.Channel] = ctSource;

            var lprEvents = new List<LPREvent>();
            LPREvent syncedEvent = null;

            // Oldest first; an event flagged both synchronized and synchronizing marks a run that
            // stopped mid-communication.
            lprEvents = _lprService.GetEventsByChannel(lprChannel.Channel)
                .OrderBy(q => q.Date)
                .ToList();
            syncedEvent = lprEvents.FirstOrDefault(q => q.IsSynchronized && q.IsSynchronizing);
            if (syncedEvent == null)
            {
                // Last sync was stopped after complete communication
                lprEvents.Reverse();
                // After Reverse, the first synchronized event is the newest, so the sync resumes
                // from it.
                syncedEvent = lprEvents.FirstOrDefault(q => q.IsSynchronized);
            }
            else
            {
                //If last sync was stopped before the communication was complete, communication is continued
                // but all recieved events have to be removed first
                _lprService.DeleteLPREventList(
                     lprEvents.Where(q => q.IsSynchronized && q.IsSynchronizing).ToList());

                // Re-read newest first after the delete; syncedEvent still holds the deleted
                // event, whose date becomes the restart point.
                lprEvents = _lprService.GetEventsByChannel(lprChannel.Channel)
                    .OrderByDescending(q => q.Date)
                    .ToList();
            }

            // Falls back to the channel's enable date when nothing was synchronized, then moves
            // back one second so an event at exactly that time is queried again. Example: last
            // synced at 10:00:00 gives 09:59:59, and only stored events from then on are passed to
            // GetLPREvents.
            var startDate = syncedEvent?.Date ?? lprChannel.DateEnabled;
            startDate = startDate.AddSeconds(-1);
            lprEvents = lprEvents.Where(q => q.Date >= startDate).ToList();

            // A first estimate from the service's total since the start; it is replaced once the
            // event list arrives.
            _synchronizingLPRDict[lprChannel.Channel.Id] = _lprService.GetLPRTotalEvents(lprChannel.Channel, startDate);
            Task<List<LPREvent>> getEvents;
            try
            {
                getEvents = _lprService.GetLPREvents(lprChannel.Channel, startDate, ctSource.Token, lprEvents);
            }
            catch (NotSupportedException)
            {
                // A Melnevel device has no search of stored plates: its channel is skipped, as one
                // whose device is not logged in is.
                StopSyncLPREvents(lprChannel);
                return;
            }
            // Nothing waits for this continuation, so StartSyncLPREvents returns while the query
            // is still running.
            getEvents.ContinueWith(getTask =>
                {
                    // A null list keeps the count from GetLPRTotalEvents, starts no timer and
                    // leaves IsStartingLPRSync as it was.
                    var newEvents = getTask.Result;
                    if (newEvents != null)
                    {
                        // The count becomes the number of events actually returned.
                        _synchronizingLPRDict[lprChannel.Channel.Id] = newEvents.Count();

                        lock (_lprTimerLock)
                        {
                            // Clearing the flag makes CanStartLPRSync true.
                            IsStartingLPRSync = false;
                            LPRSyncChanged?.Invoke(this, new EventArgs());

                            var id = lprChannel.Channel.Id;
                            // Due after _syncTimeout with period -1, so it fires once; unless a
                            // plate completion pushes it back, its callback stops the sync.
                            _lprTimerDict[id] = new Timer((c) =>
                            {
                                StopSyncLPREvents(lprChannel);
                            }, null, _syncTimeout, -1);
                        }

                        // Stored first; DownloadLPREvents then fetches data for the same list
                        // under the same token.
                        _lprService.AddLPREventList(newEvents);

                        if (newEvents != null && newEvents.Count() > 0)
                        {
                            _lprService.DownloadLPREvents(lprChannel.Channel, startDate, newEvents, ctSource.Token).ContinueWith(downloadTask =>
                            {
                                var updatedEvents = downloadTask.Result;
                                if (updatedEvents != null && updatedEvents.Count() > 0)
                                {
                                    // Example: 12 left with 3 returned leaves 9; those 3 events
                                    // are then deleted from the store.
                                    _synchronizingLPRDict[lprChannel.Channel.Id] = _synchronizingLPRDict[lprChannel.Channel.Id] - updatedEvents.Count();
                                    LPRSyncChanged?.Invoke(this, new EventArgs());
                                    _lprService.DeleteLPREventList(updatedEvents);
                                }
                            });

                        }
                    }
                });
        }

        /// <summary>
        /// Channels match when List.Contains finds their device object in the list; a channel with
        /// events still left is skipped.
        /// </summary>
        public void StartSyncLPREvents(List<Device> deviceList)
        {
            var listLPRChannels = _lprService.GetEnabledLPRChannels()
                .Where(q => q.Channel != null && deviceList.Contains(q.Channel.Device)).ToList();

            foreach (var lprChannel in listLPRChannels)
            {
                if (SynchronizingEventsLeft(lprChannel) == 0)
                {
                    // Writes an explicit 0 so a channel seen for the first time gets a key.
                    _synchronizingLPRDict[lprChannel.Channel.Id] = 0;
                    StartSyncLPREvents(lprChannel);
                }
            }
        }

        /// <summary>
        /// With no enabled channel on a connected device, nothing is started and no continuation
        /// will clear IsStartingLPRSync, so it is cleared here.
        /// </summary>
        public void StartSyncLPREvents()
        {
            List<LPRChannel> enabledLPRChannels = new List<LPRChannel>();

            enabledLPRChannels = _lprService.GetEnabledLPRChannels();
            enabledLPRChannels = enabledLPRChannels
               .Where(l => l.Channel != null && l.Channel.Device != null && IsConnected(l.Channel.Device))
               .ToList();

            foreach (var lprChannel in enabledLPRChannels.Where(q => q.Channel != null))
            {
                if (SynchronizingEventsLeft(lprChannel) == 0)
                {
                    _synchronizingLPRDict[lprChannel.Channel.Id] = 0;
                    StartSyncLPREvents(lprChannel);
                }
            }

            if (enabledLPRChannels.Count == 0)
            {
                IsStartingLPRSync = false;
            }
        }

        /// <summary>
        /// Acts only when the channel has a registered token source, so a repeated call, such as a
        /// stall timer firing after a manual stop, changes nothing.
        /// </summary>
        public void StopSyncLPREvents(LPRChannel lprChannel)
        {
            if (_channelToCancelationToken.TryRemove(lprChannel.Channel, out var ctSource))
            {
                // Cancelling reaches the running query and download through their tokens before
                // the source is disposed.
                ctSource.Cancel();
                ctSource.Dispose();

                _lprService.StopLPRDownload(lprChannel);

                _synchronizingLPRDict[lprChannel.Channel.Id] = 0;
                lock (_lprTimerLock)
                {
                    if (_lprTimerDict.ContainsKey(lprChannel.Channel.Id)
                        && _lprTimerDict[lprChannel.Channel.Id] != null)
                    {
                        _lprTimerDict[lprChannel.Channel.Id].Dispose();
                        // Left as a null entry, which is why the checks here and in
                        // OnLPRPlateDownloadCompleted test for null as well as for the key.
                        _lprTimerDict[lprChannel.Channel.Id] = null;
                    }

                    LPRSyncChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// With no channel, sums all positive counts: {5: 12, 7: 0, 9: 3} gives 15. With a channel,
        /// returns its count, or 0 when it has no entry.
        /// </summary>
        public int SynchronizingEventsLeft(LPRChannel lprChannel = null)
        {
            if (lprChannel == null)
            {
                int i = 0;
                var syncedChannels = _synchronizingLPRDict.Where(t => t.Value > 0);
                foreach (var keyValue in syncedChannels)
                {
                    i += keyValue.Value;
                }
                return i;
            }
            else
            {
                if (_synchronizingLPRDict.ContainsKey(lprChannel.Channel.Id))
                {
                    return _synchronizingLPRDict[lprChannel.Channel.Id];
                }
                return 0;
            }
        }

        /// <summary>
        /// Per-plate progress for a synchronized event of a channel whose count is positive.
        /// Example: count 2 drops to 1 and the timer is pushed back a full timeout; the next plate
        /// takes it to 0 and the timer is disposed.
        /// </summary>
        private void OnLPRPlateDownloadCompleted(object sender, EntityChangedEventArgs<LPREvent> e)
        {
            if (e.Entity.IsSynchronized && _synchronizingLPRDict.ContainsKey(e.Entity.ChannelId) && _synchronizingLPRDict[e.Entity.ChannelId] > 0)
            {
                var channelId = e.Entity.ChannelId;
                _synchronizingLPRDict[channelId]--;
                int left = _synchronizingLPRDict[channelId];
                lock (_lprTimerLock)
                {
                    if (_lprTimerDict.ContainsKey(channelId) && _lprTimerDict[channelId] != null && left == 0)
                    {
                        _lprTimerDict[channelId].Dispose();
                        _lprTimerDict[channelId] = null;
                    }
                    else if (_lprTimerDict.ContainsKey(channelId) && _lprTimerDict[channelId] != null)
                    {
                        _lprTimerDict[channelId].Change(_syncTimeout, -1);
                    }

                    LPRSyncChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// An alarm that starts plays its sound when the settings let alarms sound (the action's
        /// file, else the one the settings keep for its type; with Loop, again and again until its
        /// message is closed), shows its message, opens its channels and, with
        /// OpenOnEMapWhenEventOccur, the maps its source channels are on. The device thread that
        /// raised the alarm does not wait for these.
        /// </summary>
        private void OnAlarmActivated(object sender, AlarmTriggeredArgs e)
        {
            // Only activation is acted on; an alarm ending does nothing here.
            if (!e.IsActive)
            {
                return;
            }
            Task.Run(() =>
            {
                var alarm = _alarmService.GetById(e.AlarmId);
                if (alarm == null)
                {
                    return;
                }
                var settings = _settingsService.GetCurrentSettings();
                // With OpenAudio off, sound stays null, so no sound plays and no looping pop-up is
                // forced.
                var sound = settings.OpenAudio ? alarm.Actions.OfType<PlaySoundAction>().FirstOrDefault() : null;
                var message = alarm.Actions.OfType<CustomMessageAction>().FirstOrDefault();
                if (sound != null)
                {
                    PlaySound(string.IsNullOrEmpty(sound.SoundPath) ? AlarmTypeUtils.AlarmTypeToSound(alarm.Type, settings) : sound.SoundPath, settings.Loop);
                }
                foreach (var open in alarm.Actions.OfType<DeviceAction>().Where(a => a.AlarmActionType == AlarmActionType.OpenChannel))
                {
                    // A missing device or channel number is skipped.
                    var channel = _deviceService.GetById(open.DeviceId)?.GetChannelByNumber(open.ChannelNumber);
                    if (channel != null)
                    {
                        _viewManager.ShowChannelModal(channel);
                    }
                }
                if (settings.OpenOnEMapWhenEventOccur)
                {
                    // A local input's number is no camera's: the maps of its device's cameras are its own.
                    var maps = alarm.AlarmSources.Where(a => !a.IsDevice)
                        .SelectMany(a => alarm.Type == AlarmType.AlarmLocal ? _deviceService.GetById(a.DeviceId)?.Channels ?? new List<Channel>()
                            : new List<Channel> { _deviceService.GetById(a.DeviceId)?.GetChannelByNumber(a.ChannelNumber) }).Where(c => c != null)
                        .Select(c => _mapService.GetMapChannel(c)?.Map).Where(m => m != null);
                    // Maps are de-duplicated by Id, so a map holding several source channels opens
                    // once.
                    foreach (var map in maps.GroupBy(m => m.Id).Select(g => g.First()).ToList())
                    {
                        _viewManager.OpenMap(map);
                    }
                }
                // Last, as the pop-up waits to be closed.
                if (message != null || (sound != null && settings.Loop))
                {
                    // Closing the pop-up stops the sound, which ends a looping one.
                    _viewManager.ShowMessageModal(alarm.Name, message?.CustomMessage ?? alarm.Name, null, closed => StopSound());
                }
            });
        }

        /// <summary>
        /// An empty or missing file returns before StopSound, so any sound already playing goes on.
        /// </summary>
        private void PlaySound(string path, bool loop)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return;
            }
            StopSound();
            _soundPlayer = new SoundPlayer(path);
            if (loop)
            {
                _soundPlayer.PlayLooping();
            }
            else
            {
                _soundPlayer.Play();
            }
        }

        private void StopSound()
        {
            _soundPlayer?.Stop();
            _soundPlayer = null;
        }

        private void OnLPREventChanged(object sender, IdEventArgs e)
        {
            // Inform view about newly received lpr event
            _viewManager.Invoke(() =>
            {
                _lprService.GetEventById(e.Id);
            }, DispatcherPriority.Normal);
        }

        #endregion methods
    }
}
