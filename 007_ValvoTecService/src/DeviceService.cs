/*
 * Sits between callers, the database and the per-manufacturer camera adapters. Each device
 * operation picks the adapter through the Sdk overloads and forwards the call to it, while
 * devices, channels, media, alarm channels and PTZ tours are read and written through short-lived
 * contexts with proxies off. Many instances exist while the adapters are single, so shared state
 * lives in static fields: held devices, running recordings, conversions, the connection
 * cancellation source and the last playback adapter. Adapter events are subscribed when an event
 * gets its first handler and dropped when it loses its last one.
 */
using Autofac.Features.Indexed;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Logs;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.FaceRecognition;
using ValvoTec.Model.IVS.FaceDetection;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.LicensePlate;
using ValvoTec.Model.LiveEvents.Enums;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    /// <summary>
    /// Keeps the device inventory in the database and hands every device operation to the adapter
    /// of the device's manufacturer.
    /// </summary>
    public class DeviceService : IDeviceService
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Up to this many open windows show the main stream; past it new windows take the sub
        /// stream.
        /// </summary>
        private const int MainStreamLimit = 4;

        /// <summary>
        /// The adapters refuse streams past this count, so lists of streams to open are cut to it.
        /// </summary>
        private static readonly int MaxConcurrentStreams = Environment.Is64BitProcess ? 255 : 99;

        // The service is created per dependency while the adapters are single, so what a later
        // instance must find (recordings, conversions, pending connections) is kept statically.
        private static readonly ConcurrentDictionary<Tuple<long, StreamType>, Video> RecordingVideos = new ConcurrentDictionary<Tuple<long, StreamType>, Video>();
        /// <summary>
        /// A multi-video conversion registers one shared source under every input video, so
        /// cancelling any one of them stops the whole join.
        /// </summary>
        private static readonly ConcurrentDictionary<Video, CancellationTokenSource> Conversions = new ConcurrentDictionary<Video, CancellationTokenSource>();
        /// <summary>
        /// StopConnection replaces this source rather than resetting it. Connects already running
        /// keep the cancelled token, and new ones read the fresh source.
        /// </summary>
        private static CancellationTokenSource _connectionCancellation = new CancellationTokenSource();
        // The devices this service connected, as the adapters hold them: the stored copies take
        // their connection state and alarm outputs.
        private static readonly ConcurrentDictionary<long, Device> HeldDevices = new ConcurrentDictionary<long, Device>();
        /// <summary>
        /// The adapter of the last external or local playback started. Speed and pause calls made
        /// without a channel go to it, or to the first adapter when no playback has started.
        /// </summary>
        private static ICameraSDK _playbackSdk;

        private readonly Func<DatabaseContext> _contextFactory;
        private readonly IIndex<ManufacturerType, ICameraSDK> _adapters;
        /// <summary>
        /// Guards the handler fields and the subscribe and unsubscribe calls, so the first-add and
        /// last-remove transitions cannot interleave.
        /// </summary>
        private readonly object _eventLock = new object();

        private EventHandler<DevicesChangedEventArgs> _devicesChanged;
        private EventHandler<DevicesChangedEventArgs> _deviceStatusChanged;
        private EventHandler<ChannelChangedEventArgs> _channelChanged;
        private EventHandler<VideoChangedArgs> _downloadingVideoChanged;
        private EventHandler _convertingVideoChanged;

        // Shared by every instance, as each view that listens holds a service of its own.
        private static EventHandler<DeviceMessageEventArgs> _deviceMessage;
        /// <summary>
        /// Because the backing field is static, a handler added through any instance hears messages
        /// raised by every instance, and it stays referenced until it is removed.
        /// </summary>
        public event EventHandler<DeviceMessageEventArgs> DeviceMessage { add => _deviceMessage += value; remove => _deviceMessage -= value; }
        /// <summary>
        /// A plain field event: only this instance's handlers hear ChangeVisualization, and no
        /// adapter is subscribed for it.
        /// </summary>
        public event EventHandler<ChannelStreamChangedEventArgs> ChannelStreamChanged;

        // The adapter events are subscribed only while this service has handlers of its own, so
        // the single adapters do not keep every short-lived service alive.
        // A stored device's news also reach the other services of the same client (known by its
        // adapters) that have handlers, so the trees of every screen hear of it.
        public event EventHandler<DevicesChangedEventArgs> DevicesChanged
        {
            // On the first handler, the first adapter is captured as the client and the static
            // DeviceStored is joined. AddHandler then subscribes the adapters, also only on the
            // first handler. Taking _eventLock again inside AddHandler is allowed because Monitor
            // locks are reentrant.
            add { lock (_eventLock) { if (_devicesChanged == null) { _client = Adapters.FirstOrDefault(); DeviceStored += OnDeviceStored; } AddHandler(ref _devicesChanged, value, s => s.DeviceConnected += OnSdkDeviceConnected); } }
            // RemoveHandler clears the field first, so DeviceStored is left only once the last
            // handler is gone.
            remove { lock (_eventLock) { RemoveHandler(ref _devicesChanged, value, s => s.DeviceConnected -= OnSdkDeviceConnected); if (_devicesChanged == null) DeviceStored -= OnDeviceStored; } }
        }

        /// <summary>
        /// Static, so a raise from any instance reaches every instance that has DevicesChanged
        /// handlers. The sender is the raising instance's first adapter.
        /// </summary>
        private static event EventHandler<DevicesChangedEventArgs> DeviceStored;
        /// <summary>
        /// Null until DevicesChanged gets its first handler.
        /// </summary>
        private ICameraSDK _client;

        private void OnDeviceStored(object sender, DevicesChangedEventArgs e)
        {
            // Only news sent with the same first adapter pass. A null sender, which occurs when no
            // adapter is registered, reaches no one.
            if (sender != null && sender == _client)
                _devicesChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Each of the following events uses the same pattern: the adapters' subscription to this
        /// service's forwarding method exists only while the event has handlers.
        /// </summary>
        public event EventHandler<DevicesChangedEventArgs> DeviceStatusChanged
        {
            add => AddHandler(ref _deviceStatusChanged, value, s => s.DeviceStatusChanged += OnSdkDeviceStatusChanged);
            remove => RemoveHandler(ref _deviceStatusChanged, value, s => s.DeviceStatusChanged -= OnSdkDeviceStatusChanged);
        }

        public event EventHandler<ChannelChangedEventArgs> ChannelChanged
        {
            add => AddHandler(ref _channelChanged, value, s => s.ChannelChanged += OnSdkChannelChanged);
            remove => RemoveHandler(ref _channelChanged, value, s => s.ChannelChanged -= OnSdkChannelChanged);
        }

        public event EventHandler<VideoChangedArgs> DownloadingVideoChanged
        {
            add => AddHandler(ref _downloadingVideoChanged, value, s => s.DownloadingVideoChanged += OnDownloadingVideoChanged);
            remove => RemoveHandler(ref _downloadingVideoChanged, value, s => s.DownloadingVideoChanged -= OnDownloadingVideoChanged);
        }

        public event EventHandler ConvertingVideoChanged
        {
            add => AddHandler(ref _convertingVideoChanged, value, s => s.ConvertingVideoChanged += OnSdkConvertingVideoChanged);
            remove => RemoveHandler(ref _convertingVideoChanged, value, s => s.ConvertingVideoChanged -= OnSdkConvertingVideoChanged);
        }

        /// <summary>
        /// The index resolves the single adapter registered for each manufacturer, and the factory
        /// gives a new context on every call.
        /// </summary>
        public DeviceService(Func<DatabaseContext> contextFactory, IIndex<ManufacturerType, ICameraSDK> adapters)
        {
            _contextFactory = contextFactory;
            _adapters = adapters;
        }

        #region Helpers
        /// <summary>
        /// Every registered adapter, one per manufacturer.
        /// </summary>
        private IEnumerable<ICameraSDK> Adapters => Enum.GetValues(typeof(ManufacturerType)).Cast<ManufacturerType>()
            .Select(m => _adapters.TryGetValue(m, out var sdk) ? sdk : null).Where(s => s != null).Distinct();

        /// <summary>
        /// Throws when no adapter is registered for the manufacturer. Callers that must tolerate
        /// this check with TryGetValue first, as Delete and DisconnectAllDevices do.
        /// </summary>
        private ICameraSDK Sdk(Device device) => _adapters[device.Manufacturer];

        /// <summary>
        /// A channel whose Device is not loaded is read again from the database to find its
        /// manufacturer.
        /// </summary>
        private ICameraSDK Sdk(Channel channel) => Sdk(channel.Device ?? GetChannelById(channel.Id).Device);

        /// <summary>
        /// Videos without a channel are local files, played by the first adapter.
        /// </summary>
        private ICameraSDK Sdk(Video video) => video?.Channel != null ? Sdk(video.Channel) : Adapters.First();

        /// <summary>
        /// Entities read through this context are plain objects: navigations not included stay
        /// empty instead of loading lazily after the context is gone.
        /// </summary>
        private DatabaseContext Context()
        {
            var context = _contextFactory();
            context.Configuration.ProxyCreationEnabled = false;
            return context;
        }

        // A channel comes with its PTZ presets, which the PTZ panel shows.
        private static IQueryable<Device> Devices(DatabaseContext context) =>
            context.Device.Include(d => d.DeviceGroup).Include(d => d.Channels.Select(c => c.PtzPresets)).Include(d => d.ExtraIp);

        /// <summary>
        /// Channels come with their device, presets and tours, including each step's preset, so all
        /// of these are usable after the context is closed.
        /// </summary>
        private static IQueryable<Channel> Channels(DatabaseContext context) => context.Channel.Include(c => c.Device).Include(c => c.PtzPresets).Include(c => c.PtzTours.Select(t => t.PresetList.Select(i => i.Preset)));

        /// <summary>
        /// Videos and photos include their channel and device so Sdk(video) can pick the adapter
        /// without another query.
        /// </summary>
        private static IQueryable<Video> Videos(DatabaseContext context) => context.Video.Include(v => v.Channel.Device);

        private static IQueryable<Photo> Photos(DatabaseContext context) => context.Photo.Include(p => p.Channel.Device);

        /// <summary>
        /// Adapters are subscribed only on the null to non-null transition, so an event with
        /// several handlers holds one subscription per adapter. Delegate.Combine with a null field
        /// returns value itself.
        /// </summary>
        private void AddHandler<T>(ref T field, T value, Action<ICameraSDK> subscribe) where T : Delegate
        {
            lock (_eventLock)
            {
                if (field == null)
                    foreach (var sdk in Adapters) subscribe(sdk);
                field = (T)Delegate.Combine(field, value);
            }
        }

        /// <summary>
        /// Removing a handler that is not present leaves the field unchanged. The adapters are
        /// unsubscribed only when the field becomes null, which mirrors AddHandler.
        /// </summary>
        private void RemoveHandler<T>(ref T field, T value, Action<ICameraSDK> unsubscribe) where T : Delegate
        {
            lock (_eventLock)
            {
                field = (T)Delegate.Remove(field, value);
                if (field == null)
                    foreach (var sdk in Adapters) unsubscribe(sdk);
            }
        }

        // A device an adapter tells of as connected is held before the news go on, so the trees
        // that reload on them see it connected (the adapters may tell before the connect returns).
        private void OnSdkDeviceConnected(object sender, DevicesChangedEventArgs e) { if (!Superseded(e)) _devicesChanged?.Invoke(this, HoldConnected(e)); }

        private void OnSdkDeviceStatusChanged(object sender, DevicesChangedEventArgs e) { if (!Superseded(e)) _deviceStatusChanged?.Invoke(this, HoldConnected(e)); }

        // The adapters tell on the thread pool, in any order: the news of a copy's disconnection or failed login
        // that comes after another copy of the device connected is old and goes on to no one.
        private static bool Superseded(DevicesChangedEventArgs e)
            => (e.DataOperationType == DataOperationType.Disconnect || e.DataOperationType == DataOperationType.Offline || e.DataOperationType == DataOperationType.AuthError)
                && e.Device != null && HeldDevices.TryGetValue(e.Device.Id, out var held) && !ReferenceEquals(held, e.Device) && held.IsOnline;

        /// <summary>
        /// Only news carrying a Connected device hold that device. Every other status passes
        /// through, and the same args object is returned.
        /// </summary>
        private static DevicesChangedEventArgs HoldConnected(DevicesChangedEventArgs e)
        {
            if (e.Device?.ConnectionStatus == DeviceConnectionStatus.Connected)
                Hold(e.Device);
            return e;
        }

        private void OnSdkChannelChanged(object sender, ChannelChangedEventArgs e) => _channelChanged?.Invoke(this, e);

        private void OnSdkConvertingVideoChanged(object sender, EventArgs e) => _convertingVideoChanged?.Invoke(this, e);

        /// <summary>
        /// Sent on the static event with this instance as sender, so listeners of every instance
        /// receive it.
        /// </summary>
        private void OnDeviceMessage(Channel channel, DeviceMessageType type) => _deviceMessage?.Invoke(this, new DeviceMessageEventArgs(channel, type));

        /// <summary>
        /// The settings object is read in a context that is disposed before it returns, so it is
        /// used detached.
        /// </summary>
        private SystemSettings Settings()
        {
            using (var context = Context())
            {
                return context.CurrentSystemSettings;
            }
        }

        /// <summary>
        /// A file name made of the device, the channel and the time, in the directory given, which
        /// is created when missing.
        /// </summary>
        private static string NewFileName(string directory, Channel channel)
        {
            Directory.CreateDirectory(directory);
            // The millisecond timestamp keeps the names of quickly repeated captures apart. A
            // channel without a device gives a name that starts with an underscore.
            var name = $"{channel.Device?.Name}_{channel.Name}_{DateTime.Now:yyyyMMddHHmmssfff}";
            // Each character that is not allowed in file names becomes an underscore; for example,
            // a channel named Gate/1 yields ..._Gate_1_....
            return Path.GetInvalidFileNameChars().Aggregate(name, (n, c) => n.Replace(c, '_'));
        }

        /// <summary>
        /// Any specific live event type wins and gives Ivs. The record type decides only when the
        /// live event type is All, and unknown record types give Regular.
        /// </summary>
        private static VideoType ToVideoType(RecordFileType recordFileType, LiveEventsType liveEventType)
        {
            if (liveEventType != LiveEventsType.All)
                return VideoType.Ivs;
            switch (recordFileType)
            {
                case RecordFileType.Alarm: return VideoType.Alarm;
                case RecordFileType.Detect: return VideoType.MotionDetection;
                case RecordFileType.Event: return VideoType.Ivs;
                case RecordFileType.POS: return VideoType.POS;
                default: return VideoType.Regular;
            }
        }

        /// <summary>
        /// Maps the stored types back to record types. Regular, MP4 and any other type give
        /// Regular.
        /// </summary>
        private static RecordFileType ToRecordFileType(VideoType videoType)
        {
            switch (videoType)
            {
                case VideoType.Alarm: return RecordFileType.Alarm;
                case VideoType.MotionDetection: return RecordFileType.Detect;
                case VideoType.Ivs: return RecordFileType.Event;
                case VideoType.POS: return RecordFileType.POS;
                default: return RecordFileType.Regular;
            }
        }

        /// <summary>
        /// Saves a photo or video by its own keys: the channel navigation is left out so the
        /// channel and its device are not written again.
        /// </summary>
        private bool SaveMedia<T>(T media, Channel channel, Action<T, Channel> setChannel) where T : class, IPersistenceModel
        {
            try
            {
                // Clearing the navigation before attaching keeps the context from adding or
                // attaching the channel graph. ChannelId, which the callers set, carries the link.
                setChannel(media, null);
                using (var context = Context())
                {
                    context.AddOrAttach(media);
                    context.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to save {0} {1}", typeof(T).Name, media.Id);
                return false;
            }
            finally
            {
                // The channel is restored even when the save fails, so the caller's object keeps
                // its navigation.
                setChannel(media, channel);
            }
        }

        /// <summary>
        /// Case-insensitive, because both sides are lowered. exceptId lets a device keep its own
        /// name on update; id 0 matches no stored row.
        /// </summary>
        private bool NameExists(string deviceName, long exceptId)
        {
            using (var context = Context())
            {
                var name = deviceName?.ToLower();
                return context.Device.Any(d => d.Id != exceptId && d.Name.ToLower() == name);
            }
        }
        #endregion

        #region CRUD
        public void CreateOrUpdate(Device device)
        {
            // The duplicate check throws before anything is written or any event is raised.
            if (NameExists(device.Name, device.Id))
            {
                logger.Error("Device name {0} already exists", device.Name);
                throw new ValidationException("DuplicateName", null) { ValidationErrors = new List<ValidationError> { new ValidationError(nameof(Device.Name), "DuplicateName") } };
            }

            var isNew = device.Id == 0;
            try
            {
                using (var context = Context())
                {
                    // An update loads the stored channels so that removed ones can be found.
                    // Single throws for an unknown id, and the catch logs and rethrows that
                    // exception.
                    var stored = isNew ? context.Device.Add(new Device()) : context.Device.Include(d => d.Channels).Single(d => d.Id == device.Id);
                    // SetValues copies the scalar properties onto the tracked row. The group and
                    // channel navigations are handled separately below.
                    context.Entry(stored).CurrentValues.SetValues(device);
                    // Group id 0 matches no stored group, so the fallback applies: the context's
                    // default group, or else a new DefaultGroup row saved with the device.
                    var groupId = device.DeviceGroup?.Id ?? 0;
                    // A device without a group of its own goes to the default one, made when missing.
                    stored.DeviceGroup = context.DeviceGroup.FirstOrDefault(g => g.Id == groupId) ?? context.DefaultGroup ?? new DeviceGroup { Name = "DefaultGroup" };

                    // Channels no longer on the device go, the others are written over their rows.
                    foreach (var removed in stored.Channels.Where(s => device.Channels.All(c => c.Id != s.Id)).ToList())
                        context.Channel.Remove(removed);
                    // Each incoming channel is matched to its stored row by a non-zero id;
                    // unmatched ones, including every channel of a new device, become new rows.
                    // The pairs remember which incoming object got which row so the ids can be
                    // written back after the save.
                    var saved = device.Channels.Select(channel =>
                    {
                        var row = stored.Channels.FirstOrDefault(s => channel.Id != 0 && s.Id == channel.Id) ?? context.Channel.Add(new Channel());
                        context.Entry(row).CurrentValues.SetValues(channel);
                        // Both the key and the navigation are set, so the row links to the device
                        // even when the device is still new.
                        row.DeviceId = stored.Id;
                        row.Device = stored;
                        return Tuple.Create(channel, row);
                    }).ToList();

                    // One SaveChanges writes the device, its group and its channels together.
                    context.SaveChanges();

                    // Generated ids go back onto the caller's objects. Each channel points at the
                    // caller's device, not at the tracked row, which belongs to the disposed
                    // context.
                    device.Id = stored.Id;
                    // A device sent without a group takes the group chosen above; a device sent
                    // with one keeps it.
                    device.DeviceGroup = device.DeviceGroup ?? stored.DeviceGroup;
                    foreach (var pair in saved)
                    {
                        pair.Item1.Id = pair.Item2.Id;
                        pair.Item1.DeviceId = stored.Id;
                        pair.Item1.Device = device;
                    }
                }

                // Auto-register devices are refreshed in their adapter's list after the save. An
                // exception there is rethrown after the row is already stored, and then no change
                // event is raised.
                if (device.IsRegisterEnabled)
                    Sdk(device).UpdateAutoRegisterDeviceList(device);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to save device {0}", device.Name);
                throw;
            }

            // Raised only after everything has succeeded. It goes through the static DeviceStored,
            // so every service of this client hears it.
            Changed(device, isNew ? DataOperationType.Create : DataOperationType.Update);
        }

        public bool CreateOrUpdate(Channel channel)
        {
            try
            {
                var isNew = channel.Id == 0;
                using (var context = Context())
                {
                    // Find gives null for an unknown id, and the call then returns false without
                    // raising an event.
                    var row = isNew ? context.Channel.Add(new Channel()) : context.Channel.Find(channel.Id);
                    if (row == null)
                        return false;
                    context.Entry(row).CurrentValues.SetValues(channel);
                    // The device navigation's id wins over DeviceId when both are set.
                    row.DeviceId = channel.Device?.Id ?? channel.DeviceId;
                    // Its new PTZ presets are stored with it.
                    channel.PtzPresets?.Where(p => p.Id == 0).ToList().ForEach(row.PtzPresets.Add);
                    context.SaveChanges();
                    channel.Id = row.Id;
                    channel.DeviceId = row.DeviceId;
                }

                // Raised only to this instance's handlers; adapter channel news reach them through
                // OnSdkChannelChanged.
                _channelChanged?.Invoke(this, new ChannelChangedEventArgs(channel, isNew ? DataOperationType.Create : DataOperationType.Update));
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to save channel {0}", channel.Name);
                return false;
            }
        }

        public bool CreateOrUpdate(Video video)
        {
            // ChannelId is taken from the navigation before SaveMedia clears it.
            video.ChannelId = video.Channel?.Id ?? video.ChannelId;
            return SaveMedia(video, video.Channel, (v, c) => v.Channel = c);
        }

        public bool CreateOrUpdate(Photo photo)
        {
            photo.ChannelId = photo.Channel?.Id ?? photo.ChannelId;
            return SaveMedia(photo, photo.Channel, (p, c) => p.Channel = c);
        }

        public bool CreateOrUpdate(List<Photo> photos)
        {
            // ToList forces every photo to be saved before All reads the results, so one failure
            // does not skip the remaining photos.
            return photos.Select(CreateOrUpdate).ToList().All(saved => saved);
        }

        public bool TryRenameFile(Photo photo)
        {
            try
            {
                // The file is moved first and the stored path is updated afterwards; when the name
                // is unchanged, nothing is moved.
                photo.ImageSrc = RenameFile(photo.ImageSrc, photo.Name);
                return CreateOrUpdate(photo);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to rename photo {0}", photo.ImageSrc);
                return false;
            }
        }

        public bool TryRenameFile(Video video)
        {
            try
            {
                video.VideoSrc = RenameFile(video.VideoSrc, video.Name);
                return CreateOrUpdate(video);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to rename video {0}", video.VideoSrc);
                return false;
            }
        }

        /// <summary>
        /// Gives the file the name, keeping its folder and extension; throws when another file
        /// already has that name.
        /// </summary>
        private static string RenameFile(string path, string name)
        {
            // For example, C:\rec\a.dav renamed to b becomes C:\rec\b.dav.
            var newPath = Path.Combine(Path.GetDirectoryName(path), name + Path.GetExtension(path));
            if (newPath != path)
                File.Move(path, newPath);
            return newPath;
        }

        public bool PlaybackSpeedControl(bool isSpeedUp)
        {
            // With no playback started in this process, the first registered adapter is used.
            var sdk = _playbackSdk ?? Adapters.First();
            return isSpeedUp ? sdk.FastPlayBack() : sdk.SlowPlayBack();
        }

        public Device GetById(long id)
        {
            using (var context = Context())
            {
                // Unlike GetAll, this does not copy the held device's connection state or alarm
                // outputs onto the result.
                return Devices(context).FirstOrDefault(d => d.Id == id);
            }
        }

        public void Delete(List<long> ids)
        {
            // Each id is deleted on its own; a failure is logged by Delete and does not stop the
            // rest.
            foreach (var id in ids)
                Delete(id);
        }

        public bool Delete(long id)
        {
            try
            {
                Device device;
                using (var context = Context())
                {
                    device = context.Device.Find(id);
                    if (device == null)
                        return false;
                    // The device is disconnected before the row goes, and only when its
                    // manufacturer has an adapter. A disconnect that throws leaves the device
                    // stored and makes the call return false.
                    if (_adapters.TryGetValue(device.Manufacturer, out var sdk))
                        sdk.DisconnectDevice(device);
                    // Alarm channels point at the device without cascading, so they go first.
                    context.AlarmChannel.RemoveRange(context.AlarmChannel.Where(a => a.DeviceId == id));
                    context.Device.Remove(device);
                    context.SaveChanges();
                }

                // Raised with the entity read from this context, after the removal is saved.
                Changed(device, DataOperationType.Delete);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to delete device {0}", id);
                return false;
            }
        }

        /// <summary>
        /// Recordings and downloads cut short by a stop of the program are removed with their files.
        /// </summary>
        public bool DeleteUnfinishedVideos()
        {
            try
            {
                using (var context = Context())
                {
                    // A video counts as unfinished when its stored flags show it still recording,
                    // or downloading without being complete.
                    var unfinished = context.Video.Where(v => v.IsRecording || (v.IsDownloading && !v.IsDownloadComplete)).ToList();
                    foreach (var video in unfinished)
                        DeleteFile(video.VideoSrc);
                    context.Video.RemoveRange(unfinished);
                    context.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to delete unfinished videos");
                return false;
            }
        }

        public Channel GetChannelById(long id)
        {
            using (var context = Context())
            {
                // Null for an unknown id.
                return Channels(context).FirstOrDefault(c => c.Id == id);
            }
        }

        public bool DeleteChannel(long id)
        {
            try
            {
                Channel channel;
                using (var context = Context())
                {
                    channel = context.Channel.Find(id);
                    if (channel == null)
                        return false;
                    context.Channel.Remove(channel);
                    context.SaveChanges();
                }

                // The event carries the detached entity as it was before removal.
                _channelChanged?.Invoke(this, new ChannelChangedEventArgs(channel, DataOperationType.Delete));
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to delete channel {0}", id);
                return false;
            }
        }

        public PtzTour GetPtzTourById(long id)
        {
            using (var context = Context())
            {
                return context.PtzTour.Include(t => t.PresetList.Select(i => i.Preset)).FirstOrDefault(t => t.Id == id);
            }
        }

        public List<DeviceLogDto> GetAllDevicesNameAsync()
        {
            using (var context = Context())
            {
                // Reads only the id, name and manufacturer, synchronously.
                return context.Device.Select(d => new DeviceLogDto { Id = d.Id, Name = d.Name, Manufacturer = d.Manufacturer }).ToList();
            }
        }

        public List<Device> GetAll()
        {
            using (var context = Context())
            {
                var devices = Devices(context).ToList();
                foreach (var device in devices)
                {
                    // Devices not connected by this process keep the status read from the
                    // database.
                    if (HeldDevices.TryGetValue(device.Id, out var held))
                    {
                        device.ConnectionStatus = held.ConnectionStatus;
                        device.ListAlarmOutputs = held.ListAlarmOutputs;
                    }
                }
                return devices;
            }
        }

        /// <summary>
        /// A connected (or refused) device is the one held, unless the one held is still online.
        /// </summary>
        private static Device Hold(Device device)
        {
            // Devices without an id are never held. On a repeat hold of the same id, an online
            // holder keeps its place and an offline one is replaced; for example, an offline copy
            // reported late does not displace the connected copy. The argument is returned whether
            // or not it was held.
            if (device != null && device.Id != 0)
                HeldDevices.AddOrUpdate(device.Id, device, (id, held) => held.IsOnline ? held : device);
            return device;
        }

        // The device held, when online, is the one disconnected: the adapters tell of its connection on the
        // thread pool, maybe after the disconnection, and then tell of its new state instead of holding it again.
        private static Device Release(Device device) => HeldDevices.TryRemove(device.Id, out var held) && held.IsOnline ? held : device;

        public List<Channel> GetAllChannels()
        {
            using (var context = Context())
            {
                return Channels(context).ToList();
            }
        }

        public void DeleteAllChannelGridSetups(IEnumerable<Channel> cameraGrids)
        {
            try
            {
                // The sequence is enumerated once into a list because it is used twice.
                var channels = cameraGrids.ToList();
                // The ids are nullable so that Contains compares against ChannelId in the query.
                var ids = channels.Select(c => (long?)c.Id).ToList();
                using (var context = Context())
                {
                    context.CameraGridSetups.RemoveRange(context.CameraGridSetups.Where(g => ids.Contains(g.ChannelId)));
                    context.SaveChanges();
                }
                // The in-memory setups are cleared only after the delete succeeds. On failure the
                // error is logged and nothing is thrown.
                channels.ForEach(c => c.CameraGridSetups?.Clear());
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to delete channel grid setups");
            }
        }
        #endregion

        #region Device
        /// <summary>
        /// Every adapter runs its own search, so the callback may receive the same device from more
        /// than one adapter.
        /// </summary>
        public void StartDiscover(Action<Device> foundDeviceCB, Action<Exception> errorCB)
        {
            // The search is Melnonex's: a found device whose maker has no adapter of its own is read as Melnonex.
            foreach (var sdk in Adapters)
                sdk.StartDeviceSearch(found =>
                {
                    // A found device whose manufacturer has no adapter is relabelled so the rest
                    // of the service can resolve an adapter for it.
                    if (!_adapters.TryGetValue(found.Manufacturer, out _))
                        found.Manufacturer = ManufacturerType.Melnonex;
                    foundDeviceCB(found);
                }, errorCB);
        }

        public void StopDiscover()
        {
            foreach (var sdk in Adapters)
                sdk.StopDeviceSearch();
        }

        public async Task<Device> ConnectDevice(Device device, bool shouldSave = true)
        {
            // The adapters know devices by id, so a new device is stored before it connects.
            if (shouldSave && device.Id == 0)
                CreateOrUpdate(device);
            try
            {
                // The token is read when the call starts, so StopConnection cancels this attempt.
                // A save that throws before this point leaves the method; failures from here on
                // are caught.
                var connected = await Sdk(device).ConnectDevice(device, device.UserName, device.Password, _connectionCancellation.Token, shouldSave);
                // The adapter's result is stored again, which writes back what the login changed
                // on the device.
                if (shouldSave)
                    CreateOrUpdate(connected);
                if (shouldSave && connected.ConnectionStatus == DeviceConnectionStatus.Connected)
                {
                    // Its alarm inputs and outputs are the sources and actions of alarms; with the
                    // plate feature on, its plates and faces are listened to.
                    UpdateAlarmInputAsync(connected);
                    // Both alarm updates are async void. They continue after this method returns
                    // and log their own errors.
                    UpdateAlarmOutputAsync(connected);
                    using (var context = Context())
                    {
                        // The plate setting is read fresh on every connect.
                        if (context.CurrentSystemSettings.IsLPRFeatureEnabled)
                            StartListenIVS(connected, IvsTrigger.All);
                    }
                }
                // Hold leaves an already online copy in place, so the returned object is the
                // connected result, which is not necessarily the one held.
                return Hold(connected);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to connect device {0}", device.Name);
                // A failed attempt never leaves the device Pending or Connected. Other statuses,
                // such as one set by the adapter, are kept.
                if (device.ConnectionStatus == DeviceConnectionStatus.Pending || device.ConnectionStatus == DeviceConnectionStatus.Connected)
                    device.ConnectionStatus = DeviceConnectionStatus.Offline;
                // The failed device is still offered to Hold, which replaces an offline holder but
                // not an online one.
                return Hold(device);
            }
        }

        public Task<StreamType?> StartVisualization(Channel channel, IntPtr handle, FisheyeParameters fisheyeParameters = null, Action videoStartedCallback = null, StreamType? streamType = null, bool enforceStreamLimit = true)
        {
            // Without an explicit type, the stream follows the open count including the new
            // stream: with 3 open, 4 gives Main; with 4 open, 5 gives Sub.
            return Sdk(channel).StartVisualization(channel, handle, streamType ?? NextStreamType(), fisheyeParameters, videoStartedCallback, enforceStreamLimit);
        }

        public Task StopVisualization(Channel channel, IntPtr handle) => Sdk(channel).StopVisualization(channel, handle);

        /// <summary>
        /// Tells the open views which stream to show; without a type, the one the open stream
        /// count calls for.
        /// </summary>
        public void ChangeVisualization(StreamType? streamType = null)
        {
            // Only handlers on this instance hear it.
            ChannelStreamChanged?.Invoke(this, new ChannelStreamChangedEventArgs(streamType ?? NextStreamType()));
        }

        public void StartFishEye(Channel channel, IntPtr handle, FisheyeParameters parameters) => Sdk(channel).StartFishEye(channel, handle, parameters);

        public void StopFishEye(Channel channel, IntPtr handle) => Sdk(channel).StopFisheye(channel, handle);

        public Tuple<int, int> GetResolution(Channel channel, IntPtr handle) => Sdk(channel).GetResolution(handle);

        public void SetZoom(Channel channel, IntPtr handle, double x, double y, double width, double height) => Sdk(channel).SetZoom(handle, x, y, width, height);

        public void StartAudio(IntPtr handle, Channel channel) => Sdk(channel).StartAudio(handle);

        public void StopAudio(Channel channel) => Sdk(channel).StopAudio();

        public void SetVolume(Channel channel, IntPtr handle, int volume) => Sdk(channel).SetVolume(handle, volume);

        public void SetAdjustedVolume(Channel channel, IntPtr handle, int volume) => Sdk(channel).SetAdjustedVolume(handle, volume);

        public int GetVolume(Channel channel, IntPtr handle) => Sdk(channel).GetVolume(handle);

        public bool NameExists(string deviceName) => NameExists(deviceName, 0);

        public bool IpAndPortExists(string ip, int port)
        {
            using (var context = Context())
            {
                // Matches the address column only; AddressAndPortExists can compare the domain
                // column instead.
                return context.Device.Any(d => d.Address == ip && d.Port == port);
            }
        }

        public bool AddressAndPortExists(string address, int port, bool isDomain)
        {
            using (var context = Context())
            {
                // isDomain picks which column is compared, and the conditional is part of the
                // query.
                return context.Device.Any(d => (isDomain ? d.DomainAddress : d.Address) == address && d.Port == port);
            }
        }

        public bool SerialNumberExists(string serialNumber)
        {
            // Only the argument is upper-cased; how the stored column compares depends on the
            // database.
            var serial = serialNumber?.ToUpper();
            using (var context = Context())
            {
                return context.Device.Any(d => d.SerialNumber == serial);
            }
        }

        public void SetVideoEffect(Channel channel, IntPtr handle, VisualEffect visualEffect) => Sdk(channel).SetVideoEffect(handle, visualEffect);

        public VisualEffect GetVideoEffect(Channel channel, IntPtr handle) => Sdk(channel).GetVideoEffect(handle);

        public void ResetVideoEffect(Channel channel, IntPtr handle) => Sdk(channel).ResetVideoEffect(handle);

        public List<Device> SearchDeviceByName(string name)
        {
            // Case-insensitive substring match, so a null or empty name returns every device.
            var part = name?.ToLower() ?? "";
            using (var context = Context())
            {
                return Devices(context).Where(d => d.Name.ToLower().Contains(part)).ToList();
            }
        }

        public Device DisconnectDevice(Device device)
        {
            // Releasing first hands the held connected object to the adapter, when there is one,
            // instead of the caller's copy.
            return Sdk(device).DisconnectDevice(Release(device));
        }

        /// <summary>
        /// Each device is connected as one connected from a tree: its alarm inputs and outputs
        /// stored, its plates and faces listened to.
        /// </summary>
        public async Task<List<Device>> ConnectAllAsync(List<Device> devices)
        {
            // All devices connect in parallel. ConnectDevice catches failed logins, so those do
            // not fault WhenAll, and the results keep the input order.
            return (await Task.WhenAll(devices.Select(d => ConnectDevice(d)))).ToList();
        }

        /// <summary>
        /// Removes the devices of the list that no adapter supports and returns them; the callback
        /// runs once they are gone.
        /// </summary>
        public List<Device> DeleteUnsupportedDevices(List<Device> deviceList, Action connectionCallback = null)
        {
            // A device is unsupported when its status is IncompatibleVersion or its manufacturer
            // has no adapter.
            var unsupported = deviceList.Where(d => d.ConnectionStatus == DeviceConnectionStatus.IncompatibleVersion || !_adapters.TryGetValue(d.Manufacturer, out _)).ToList();
            foreach (var device in unsupported)
            {
                using (var context = Context())
                {
                    // Alarm channels are removed before the device, as in Delete.
                    context.AlarmChannel.RemoveRange(context.AlarmChannel.Where(a => a.DeviceId == device.Id));
                    context.Device.RemoveRange(context.Device.Where(d => d.Id == device.Id));
                    context.SaveChanges();
                }
                // The caller's list is changed in place as well as returned.
                deviceList.Remove(device);
                Changed(device, DataOperationType.Delete);
            }
            // The callback runs even when nothing was removed.
            connectionCallback?.Invoke();
            return unsupported;
        }

        /// <summary>
        /// Keeps the first stored of every set of devices that are the same and returns the others,
        /// which are deleted.
        /// </summary>
        public List<Device> DeleteDuplicateDevices()
        {
            var kept = new List<Device>();
            var duplicates = new List<Device>();
            // Ordering by id means the lowest id in each matching set is the one kept; IsSame
            // decides what counts as the same.
            foreach (var device in GetAll().OrderBy(d => d.Id))
                (kept.Any(k => k.IsSame(device)) ? duplicates : kept).Add(device);
            // Delete also disconnects each duplicate before removing it.
            duplicates.ForEach(d => Delete(d.Id));
            return duplicates;
        }

        public List<Device> DeleteDuplicateDevices(Device device)
        {
            // The given device is kept; every other stored device that it IsSame-matches is
            // deleted.
            var duplicates = GetAll().Where(d => d.Id != device.Id && device.IsSame(d)).ToList();
            duplicates.ForEach(d => Delete(d.Id));
            return duplicates;
        }

        /// <summary>
        /// Cancels the connections under way; later ones run with a new token.
        /// </summary>
        public void StopConnection()
        {
            // Exchange installs the fresh source atomically and cancels the old one, so a connect
            // that starts right afterwards never sees a cancelled token.
            Interlocked.Exchange(ref _connectionCancellation, new CancellationTokenSource()).Cancel();
        }

        public async Task<bool> ManualDisconnectionAsync(Device device)
        {
            try
            {
                // ForceOffline is set on the caller's object even when the adapter returns null,
                // in which case the result is false.
                var disconnected = await Sdk(device).DisconnectDeviceAsync(Release(device));
                device.ConnectionStatus = DeviceConnectionStatus.ForceOffline;
                return disconnected != null;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to disconnect device {0}", device.Name);
                return false;
            }
        }

        public async Task DisconnectAllDevices(List<Device> deviceList = null)
        {
            // Every device is released first, including those without an adapter. Each
            // manufacturer's devices then go to its adapter in one batch, and the batches run in
            // parallel.
            var devices = (deviceList ?? GetAll()).Select(Release).ToList();
            // A device of a maker with no adapter here was connected by none (as in Delete).
            await Task.WhenAll(devices.Where(d => _adapters.TryGetValue(d.Manufacturer, out _)).GroupBy(d => d.Manufacturer).Select(g => _adapters[g.Key].DisconnectAllAsync(g.ToList())));
        }

        public bool ManualDisconnection(Device device)
        {
            try
            {
                // ForceOffline is set on the caller's object even when the adapter returns null,
                // in which case the result is false.
                var disconnected = Sdk(device).DisconnectDevice(Release(device));
                device.ConnectionStatus = DeviceConnectionStatus.ForceOffline;
                return disconnected != null;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to disconnect device {0}", device.Name);
                return false;
            }
        }

        public void ExecutePtzOperation(Channel channel, PtzOperation ptzOperation)
        {
            // The adapter call runs first. Only a preset removal touches the database, and only
            // when that call did not throw.
            Sdk(channel).ExecutePtzOperation(channel.Device, channel, ptzOperation);
            if (ptzOperation.Command != PtzCommand.RemovePreset)
                return;
            // A preset removed from the camera leaves that channel's stored presets, and the tour steps to it.
            using (var context = Context())
            {
                // Copied into a local so the query gets a plain int parameter.
                int number = ptzOperation.PtzPresetNumber;
                // Matches only this channel's presets with that number, whereas DeletePreset
                // matches every channel.
                var ids = context.Channel.Where(c => c.Id == channel.Id).SelectMany(c => c.PtzPresets).Where(p => p.Number == number).Select(p => p.Id).ToList();
                // Tour steps that point at the presets are removed before the presets they
                // reference.
                context.Set<PtzTourItem>().RemoveRange(context.Set<PtzTourItem>().Where(i => ids.Contains(i.Preset.Id)));
                context.PtzPreset.RemoveRange(context.PtzPreset.Where(p => ids.Contains(p.Id)));
                context.SaveChanges();
            }
        }

        public bool StartBidirectionalAudio(Channel channel, bool isByChannel = true)
        {
            var started = Sdk(channel).StartBidirectionalAudio(channel, isByChannel);
            // The message is raised whether or not the start succeeded.
            OnDeviceMessage(channel, DeviceMessageType.BidirectionalAudioChanged);
            return started;
        }

        public void StopBidirectionalAudio(Channel channel)
        {
            Sdk(channel).StopBidirectionalAudio(channel.Device);
            OnDeviceMessage(channel, DeviceMessageType.BidirectionalAudioChanged);
        }

        public void StartDrawLine(Channel channel, IntPtr handle, LineProperties lineProperties, double width, double height) => Sdk(channel).StartDrawLine(handle, lineProperties, width, height);

        public void StopDrawLine(Channel channel, IntPtr handle) => Sdk(channel).StopDrawLine(handle);

        public void StartDrawRectangle(Channel channel, IntPtr handle, RectangleProperties lineProperties, double width, double height) => Sdk(channel).StartDrawRectangle(handle, lineProperties, width, height);

        public void StopDrawRectangle(Channel channel, IntPtr handle) => Sdk(channel).StopDrawRectangle(handle);

        public void AddTextDraw(Channel channel, IntPtr handle, ITextRectangle text) => Sdk(channel).AddTextDraw(handle, text);

        public void ClearTextDraw(Channel channel, IntPtr handle) => Sdk(channel).ClearTextDraw(handle);

        public void SetFisheyeZoom(Channel channel, IntPtr handle, double x, double y, bool zoomIn) => Sdk(channel).SetFisheyeZoom(handle, x, y, zoomIn);

        public void MoveFisheye(Channel channel, IntPtr handle, EptzCommandParameter eptzData) => Sdk(channel).MoveFisheye(handle, eptzData);

        public void StopFisheyeMovement(Channel channel, IntPtr handle, EptzCommandParameter eptzData) => Sdk(channel).StopFisheyeMovement(handle, eptzData);

        /// <summary>
        /// Deletes the stored presets of that number and the tour steps that go to them.
        /// </summary>
        public bool DeletePreset(int presetNumber)
        {
            try
            {
                using (var context = Context())
                {
                    // Matches presets with that number on every channel.
                    context.Set<PtzTourItem>().RemoveRange(context.Set<PtzTourItem>().Where(i => i.Preset.Number == presetNumber));
                    context.PtzPreset.RemoveRange(context.PtzPreset.Where(p => p.Number == presetNumber));
                    context.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to delete preset {0}", presetNumber);
                return false;
            }
        }
        #endregion

        #region Playback
        public Task StopExternalPlayback(Channel channel, IntPtr handle) => Sdk(channel).StopExternalPlayback(channel, handle);

        public Task StartExternalPlayback(IntPtr handle, Channel channel, DateTime startDate, DateTime endDate, List<RecordFile> recordFiles, FisheyeParameters fisheyeParameters = null, bool isPlayingBackwards = false, StreamType streamType = StreamType.Sub, Action<DateTime> UpdateTimeCallback = null)
        {
            // Remembered so that PlaybackSpeedControl and PauseOrResumePlayback without a channel
            // reach this adapter.
            _playbackSdk = Sdk(channel);
            return _playbackSdk.StartExternalPlayback(handle, channel, startDate, endDate, recordFiles, fisheyeParameters, isPlayingBackwards, streamType, UpdateTimeCallback);
        }

        public Task StartLocalPlayback(IntPtr handle, Video video, Action endCallback, FisheyeParameters fisheyeParameters = null, bool isPlayingBackwards = false, Action<DateTime> UpdateTimeCallback = null, bool isSeeking = false)
        {
            // A missing file fails the returned task instead of throwing, and the playback adapter
            // is left unchanged.
            if (!VideoExists(video))
                return Task.FromException(new LocalVideoPlaybackException());
            _playbackSdk = Sdk(video);
            return _playbackSdk.StartLocalPlayback(handle, video, endCallback, fisheyeParameters, isPlayingBackwards, UpdateTimeCallback, isSeeking);
        }

        public Task StopLocalPlayback(IntPtr handle, Video video) => Sdk(video).StopLocalPlayback(handle, video);

        public bool SetLocalPlaybackTime(IntPtr handle, Video video, DateTime setTime) => Sdk(video).SetLocalPlaybackTime(handle, video, setTime);

        public bool PlayLocalPlayback(IntPtr handle, Video video) => Sdk(video).PlayLocalPlayback(handle);

        public Task<List<MotionDetectionInformation>> GetSmartSearchFrames(Channel channel, DateTime startDate, DateTime endDate, CancellationToken cancellationToken)
        {
            return Sdk(channel).GetSmartSearchFrames(channel, startDate, endDate, cancellationToken);
        }

        public Task WaitReproductionStarted(Channel channel, IntPtr lRealHandle, CancellationToken cancellationToken) => Sdk(channel).WaitReproductionStarted(channel, cancellationToken);

        public bool ReversePlayback(Channel channel, IntPtr handle, bool playBackwards) => Sdk(channel).ReversePlayback(handle, playBackwards);

        public bool ReversePlaybackGroup(Device device, bool isPlayBackwards) => Sdk(device).ReversePlaybackGroup(isPlayBackwards);

        /// <summary>
        /// With a channel, the channel's adapter is used; otherwise the last playback adapter is
        /// used, or the first adapter when no playback has started.
        /// </summary>
        public void PauseOrResumePlayback(IntPtr handle, bool isPause, Channel channel = null)
        {
            (channel != null ? Sdk(channel) : _playbackSdk ?? Adapters.First()).PauseOrResumePlayback(handle, isPause, channel);
        }

        /// <summary>
        /// With no video given, Sdk(video) falls back to the first adapter.
        /// </summary>
        public void PauseOrResumeLocalPlayback(IntPtr handle, bool isPause, Video video = null) => Sdk(video).PauseOrResumePlayback(handle, isPause);

        public void StepExternalPlayback(Channel channel, IntPtr handle) => Sdk(channel).StepExternalPlayback(channel, handle);

        public void StepBackwardsExternalPlayback(Channel channel, IntPtr handle) => Sdk(channel).StepBackwardsExternalPlayback(channel, handle);

        public void SetExternalPlaybackSpeed(Channel channel, IntPtr handle, float speed, int direction = 0, bool repeatSetSpeed = false)
        {
            Sdk(channel).SetExternalPlaybackSpeed(channel, handle, speed, direction, repeatSetSpeed);
        }

        public void SetPlotsOnZoom(Channel channel, IntPtr handle, bool enable) => Sdk(channel).SetPlotsOnZoom(handle, enable, channel);

        public uint GetPlayedTime(Channel channel) => Sdk(channel).GetPlayedTime(channel);

        /// <summary>
        /// Device playback lists come from the device; the recording server's list is made of the
        /// stored videos of the channel in the span. An adapter answers null for a span with no recordings.
        /// </summary>
        public async Task<List<RecordFile>> GetRecordFileList(Channel channel, DateTime startDate, DateTime endDate, List<RecordFileType> recordFileTypes, CancellationToken cancellationToken, TimelineType timelineType = TimelineType.All, StreamType streamType = StreamType.Sub)
        {
            var files = new List<RecordFile>();
            // All reads both sources. DevicePlayBack skips the stored videos, and
            // ExternalServerService skips the device.
            if (timelineType != TimelineType.DevicePlayBack)
                files.AddRange(GetStoredRecordFiles(channel, startDate, endDate, recordFileTypes));
            if (timelineType != TimelineType.ExternalServerService)
                files.AddRange(await Sdk(channel).GetRecordFileList(channel, startDate, endDate, recordFileTypes, cancellationToken, streamType) ?? new List<RecordFile>());
            return files;
        }

        private List<RecordFile> GetStoredRecordFiles(Channel channel, DateTime startDate, DateTime endDate, List<RecordFileType> recordFileTypes)
        {
            using (var context = Context())
            {
                // A stored video overlaps the span when it starts by the span's end and ends by
                // its start; for a 10:00–11:00 span, a 10:50–11:20 video is listed. Videos still
                // recording or downloading are left out. The type filter runs in memory after the
                // conversion.
                return Videos(context).Where(v => v.ChannelId == channel.Id && v.StartDateTime <= endDate && v.EndDateTime >= startDate && !v.IsRecording && !v.IsDownloading)
                    .ToList()
                    .Select(v => new RecordFile { Video = v, StartDate = v.StartDateTime, EndDate = v.EndDateTime, ChannelName = v.ChannelName, ChannelNumber = (uint)channel.Number, RecordFileType = ToRecordFileType(v.Type), StreamType = (int)v.StreamType, FileName = v.VideoSrc })
                    .Where(f => recordFileTypes == null || recordFileTypes.Contains(RecordFileType.All) || recordFileTypes.Contains(f.RecordFileType))
                    .ToList();
            }
        }

        /// <summary>
        /// Dates already in dateList are not asked for again; the dates found are added to it.
        /// </summary>
        public async Task<List<DateTime>> GetDateListWithRecords(Channel channel, DateTime startDate, DateTime endDate, List<RecordFileType> recordFileTypes, CancellationToken cancellationToken, ConcurrentBag<DateTime> dateList, TimelineType timelineType = TimelineType.All)
        {
            var dates = new List<DateTime>();
            // A stored video adds only the date of its start, so a video that crosses midnight
            // contributes its first day only.
            if (timelineType != TimelineType.DevicePlayBack)
                dates.AddRange(GetStoredRecordFiles(channel, startDate, endDate, recordFileTypes).Select(f => f.StartDate.Date));
            if (timelineType != TimelineType.ExternalServerService)
                dates.AddRange(await Sdk(channel).GetDateListWithRecords(channel, startDate, endDate, recordFileTypes, cancellationToken, dateList.ToList()));
            // Dates found by both sources are merged before dateList is extended. The result also
            // includes dates that were already in dateList.
            dates = dates.Distinct().ToList();
            foreach (var date in dates.Except(dateList.ToList()))
                dateList.Add(date);
            return dates;
        }

        public Task<bool> DateSpanHasRecords(Channel channel, DateTime startDate, DateTime endDate, CancellationToken cancellationToken, StreamType streamType)
        {
            return Sdk(channel).DateSpanHasRecords(channel, startDate, endDate, cancellationToken, streamType);
        }

        /// <summary>
        /// Downloads the span into the recording directory and stores the video being downloaded.
        /// </summary>
        public async Task<bool> StartPlaybackDownloadByTime(Device device, Channel channel, DateTime startDate, DateTime endDate, StreamType streamType, RecordFileType recordFileType = RecordFileType.All, LiveEventsType liveEventType = LiveEventsType.All)
        {
            try
            {
                // Settings are read once. The file gets a new name in the recording directory with
                // the .dav extension.
                var directory = Settings().RecordingDirectory;
                var name = NewFileName(directory, channel);
                var sdk = Sdk(device);
                var video = await sdk.StartPlaybackDownloadByTime(device, channel, startDate, endDate, streamType, Path.Combine(directory, name + ".dav"), name);
                // A short download can end before the adapter hands it back: that is no failed start.
                if (video == null || !video.IsDownloading && !video.IsDownloadComplete)
                    return false;
                // The stored type follows the requested record and live event types through
                // ToVideoType.
                video.Type = ToVideoType(recordFileType, liveEventType);
                video.StreamType = streamType;
                video.IsLocalMedia = true;
                CreateOrUpdate(video);
                // Its end is stored whether or not a tab still listens to the downloads; a stop from
                // local media tells of the end with the stored copy of the video, of the same file.
                EventHandler<VideoChangedArgs> ended = null;
                // The handler matches by file path and removes itself at the first end, so it
                // stores the end once and no longer stays subscribed to the adapter.
                ended = (s, e) => { if (e.Video?.VideoSrc == video.VideoSrc && !e.Video.IsDownloading) { sdk.DownloadingVideoChanged -= ended; CreateOrUpdate(e.Video); } };
                sdk.DownloadingVideoChanged += ended;
                // A download that is already over when handed back is stored as ended at once,
                // since its end news may already have been raised.
                if (!video.IsDownloading)
                    ended(sdk, new VideoChangedArgs(video, VideoChangedType.Changed));
                OnDeviceMessage(channel, DeviceMessageType.PlaybackDownloadChanged);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to start download of channel {0}", channel.Name);
                return false;
            }
        }

        public async Task<bool> StopPlaybackDownload(Video video)
        {
            var stopped = await Sdk(video).StopDownloadPlayback(video);
            video.IsDownloading = false;
            // A video that was never stored (id 0) is not stored by the stop.
            if (video.Id != 0)
                CreateOrUpdate(video);
            OnDeviceMessage(video.Channel, DeviceMessageType.PlaybackDownloadChanged);
            return stopped;
        }
        #endregion

        public int CountStreamsOpen(Channel channel, StreamType streamType) => Sdk(channel).CountStreamsOpen(channel, streamType);

        #region Manual Recording
        public bool StartManualRecording(IntPtr handle, Channel channel, StreamType streamType, Action videoReadyCallback = null)
        {
            try
            {
                var directory = Settings().RecordingDirectory;
                var name = NewFileName(directory, channel);
                // The adapter receives both the full .dav path and the bare name.
                var video = Sdk(channel).StartManualRecording(channel, Path.Combine(directory, name + ".dav"), name, streamType, videoReadyCallback);
                if (video == null)
                    return false;
                video.IsRecording = true;
                video.StreamType = streamType;
                // Keyed by channel and stream type, so each channel and stream has one running
                // recording; a second start replaces the entry.
                RecordingVideos[Tuple.Create(channel.Id, streamType)] = video;
                return CreateOrUpdate(video);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to start recording of channel {0}", channel.Name);
                return false;
            }
        }

        public void SnapShotVideoRecording(Video video)
        {
            // Saved again only when the adapter took the snapshot and the video is already stored.
            if (Sdk(video).TakeSnapshotRecording(video) && video.Id != 0)
                CreateOrUpdate(video);
        }

        public void SnapShotManualRecording(Channel channel, StreamType streamType)
        {
            if (RecordingVideos.TryGetValue(Tuple.Create(channel.Id, streamType), out var video))
                SnapShotVideoRecording(video);
        }

        public void StopManualRecording(Channel video, StreamType streamType)
        {
            if (RecordingVideos.TryGetValue(Tuple.Create(video.Id, streamType), out var recording))
                StopManualRecording(recording);
        }

        public void StopManualRecording(Video video)
        {
            // A stored copy of the video (as the media tab lists it) stands for the running recording.
            video = RecordingVideos.Values.FirstOrDefault(v => v == video || (video.Id != 0 && v.Id == video.Id) || v.VideoSrc == video.VideoSrc) ?? video;
            try
            {
                // The adapter stops the running object, which may be a different instance from the
                // caller's copy.
                Sdk(video).StopManualRecording(video);
                // The key is rebuilt from the video's channel; a video with neither a channel nor
                // a channel id uses 0.
                RecordingVideos.TryRemove(Tuple.Create(video.Channel?.Id ?? video.ChannelId ?? 0, video.StreamType), out _);
                video.IsRecording = false;
                CreateOrUpdate(video);
                // If anything above throws, the error is logged and the video stays marked as
                // recording.
                OnDeviceMessage(video.Channel, DeviceMessageType.ManualRecordingStopped);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to stop recording {0}", video.Name);
            }
        }
        #endregion

        #region Photo
        public Photo CreatePhoto(IntPtr handle, Channel channel, bool isMainStream = true)
        {
            // CreateDirectory creates any missing folders and returns the full path.
            var directory = Directory.CreateDirectory(Settings().PhotoDirectory).FullName;
            var photo = Sdk(channel).CreatePhoto(handle, channel, directory);
            // A photo that fails to store gives null, although its file may already exist.
            return photo != null && SaveSnapshot(photo) ? photo : null;
        }

        /// <summary>
        /// The photos are not stored until SaveTriplePhotos.
        /// </summary>
        public async Task<List<Photo>> CreateTriplePhotos(IntPtr handle, Channel channel, bool isMainStream = true)
        {
            var directory = Directory.CreateDirectory(Settings().PhotoDirectory).FullName;
            var paths = await Sdk(channel).CreateTriplePhotos(handle, channel, directory);
            // A null result from the adapter gives null rather than an empty list. Owner is empty
            // when no user is logged in.
            return paths?.Select(path => new Photo
            {
                Name = Path.GetFileNameWithoutExtension(path),
                ImageSrc = path,
                CreatedAt = DateTime.Now,
                Channel = channel,
                ChannelId = channel.Id,
                Owner = UserState.LoggedUser?.UserName ?? ""
            }).ToList();
        }

        public Photo GetPhotoByName(string name)
        {
            using (var context = Context())
            {
                return Photos(context).FirstOrDefault(p => p.Name == name);
            }
        }

        public Video GetVideoByName(string name)
        {
            using (var context = Context())
            {
                return Videos(context).FirstOrDefault(v => v.Name == name);
            }
        }

        public Video GetVideoById(long id)
        {
            using (var context = Context())
            {
                return Videos(context).FirstOrDefault(v => v.Id == id);
            }
        }

        public bool DeletePhoto(Photo photo)
        {
            try
            {
                using (var context = Context())
                {
                    // Deleting by id makes the database step a no-op for an unstored photo; the
                    // file is deleted either way.
                    context.Photo.RemoveRange(context.Photo.Where(p => p.Id == photo.Id));
                    context.SaveChanges();
                }
                return DeleteFile(photo.ImageSrc);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to delete photo {0}", photo.Id);
                return false;
            }
        }

        public bool DeleteVideo(Video video)
        {
            try
            {
                using (var context = Context())
                {
                    context.Video.RemoveRange(context.Video.Where(v => v.Id == video.Id));
                    context.SaveChanges();
                }
                // The non-short-circuit & makes both deletes run even when the first fails.
                return DeleteFile(video.VideoSrc) & DeleteFile(video.PhotoSrc);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to delete video {0}", video.Id);
                return false;
            }
        }

        /// <summary>
        /// The individual results are ignored.
        /// </summary>
        public void DeleteVideos(List<Video> videos) => videos.ForEach(v => DeleteVideo(v));

        public Photo Reload(Photo photo)
        {
            using (var context = Context())
            {
                return Photos(context).FirstOrDefault(p => p.Id == photo.Id);
            }
        }

        public Video Reload(Video video) => GetVideoById(video.Id);

        public List<Photo> GetAllPhotos()
        {
            using (var context = Context())
            {
                return Photos(context).ToList();
            }
        }

        public List<Video> GetAllVideos()
        {
            using (var context = Context())
            {
                return Videos(context).ToList();
            }
        }

        public void Cleanup()
        {
            foreach (var sdk in Adapters)
                sdk.CleanupSDK();
        }

        /// <summary>
        /// File.Exists is false for null, so a null photo or path gives false.
        /// </summary>
        public bool PhotoExists(Photo photo) => File.Exists(photo?.ImageSrc);

        public bool VideoExists(Video video) => File.Exists(video?.VideoSrc);

        public void OnDownloadingVideoChanged(object sender, VideoChangedArgs e)
        {
            // A download that ended is stored as it ended.
            if (e.Video.Id != 0 && !e.Video.IsDownloading)
                CreateOrUpdate(e.Video);
            _downloadingVideoChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Without a new path, the photo's file name is taken into the current photo directory.
        /// </summary>
        public void UpdateImageSrc(Photo photo, string newImageSrc = null)
        {
            // For example, D:\old\p.jpg with photo directory E:\photos becomes E:\photos\p.jpg.
            // The file itself is not moved.
            photo.ImageSrc = newImageSrc ?? Path.Combine(Settings().PhotoDirectory, Path.GetFileName(photo.ImageSrc));
            CreateOrUpdate(photo);
        }

        /// <summary>
        /// An existing file at the destination is overwritten.
        /// </summary>
        public void CopyPhoto(Photo photo, string imageSrc) => File.Copy(photo.ImageSrc, imageSrc, true);

        public FileInfo GetFileInfo(string path) => new FileInfo(path);

        public bool SaveSnapshot(Photo photo)
        {
            var saved = CreateOrUpdate(photo);
            // The message is raised only when the save succeeded.
            if (saved)
                OnDeviceMessage(photo.Channel, DeviceMessageType.SnapshotChanged);
            return saved;
        }

        public Photo GetPhotoByImageSrc(string videoSrc)
        {
            using (var context = Context())
            {
                return Photos(context).FirstOrDefault(p => p.ImageSrc == videoSrc);
            }
        }
        #endregion

        #region Video
        /// <summary>
        /// Without a new path, the video's file name is taken into the current recording directory.
        /// </summary>
        public void UpdateVideoSrc(Video video, string newVideoSrc = null)
        {
            // For example, D:\old\v.dav with recording directory E:\rec becomes E:\rec\v.dav. The
            // file itself is not moved.
            video.VideoSrc = newVideoSrc ?? Path.Combine(Settings().RecordingDirectory, Path.GetFileName(video.VideoSrc));
            CreateOrUpdate(video);
        }

        public void CopyVideo(Video video, string videoSrc) => File.Copy(video.VideoSrc, videoSrc, true);

        public async Task StartConversion(Video video, string sourcePath, string destinationPath)
        {
            // Registering under the video lets StopConversion cancel it; a second conversion of
            // the same video replaces the entry.
            var cancellation = Conversions[video] = new CancellationTokenSource();
            try
            {
                video.IsConverting = true;
                // Runs on the thread pool. The flag and the entry are cleared in finally even when
                // the conversion throws.
                await Task.Run(() => Sdk(video).ConvertDavToMP4(video, sourcePath, destinationPath, cancellation.Token));
            }
            finally
            {
                video.IsConverting = false;
                Conversions.TryRemove(video, out _);
            }
        }

        /// <summary>
        /// Joins the videos into one MP4 of the channel in the recording directory and stores it;
        /// stopping the conversion of any of the videos cancels it.
        /// </summary>
        public async Task<bool> StartConversion(Channel channel, List<Video> videos)
        {
            var cancellation = new CancellationTokenSource();
            // The same source is registered under each input video.
            videos.ForEach(v => Conversions[v] = cancellation);
            try
            {
                var directory = Settings().RecordingDirectory;
                var name = NewFileName(directory, channel);
                // The joined video spans from the earliest start to the latest end of the inputs.
                // Min throws on an empty list, and the catch turns that into false.
                var mp4 = new Video
                {
                    Name = name,
                    VideoSrc = Path.Combine(directory, name + ".mp4"),
                    ChannelName = channel.Name,
                    Channel = channel,
                    Type = VideoType.MP4,
                    StartDateTime = videos.Min(v => v.StartDateTime),
                    EndDateTime = videos.Max(v => v.EndDateTime),
                    CreatedAt = DateTime.Now,
                    Owner = UserState.LoggedUser?.UserName ?? ""
                };
                // The out result is written into a local captured by the lambda, because the value
                // is read after the awaited task ends.
                var isCanceled = false;
                var converted = await Task.Run(() => Sdk(channel).ConvertDavToMP4(videos, mp4, cancellation.Token, out isCanceled));
                // The joined video is stored only when the conversion succeeded and was not
                // cancelled; short-circuiting skips the save otherwise.
                return converted && !isCanceled && CreateOrUpdate(mp4);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to convert videos of channel {0}", channel.Name);
                return false;
            }
            finally
            {
                // Entries are removed whether the join succeeded, failed or was cancelled.
                videos.ForEach(v => Conversions.TryRemove(v, out _));
            }
        }

        public void StopConversion(Video video) => StopPlaybackConversion(video);

        public bool StopPlaybackConversion(Video video)
        {
            // False when the video has no conversion under way.
            if (!Conversions.TryGetValue(video, out var cancellation))
                return false;
            cancellation.Cancel();
            return true;
        }

        /// <summary>
        /// True when no file is left at the path.
        /// </summary>
        public bool DeleteFile(string path)
        {
            try
            {
                // A missing file or a null path counts as success.
                if (File.Exists(path))
                    File.Delete(path);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to delete file {0}", path);
                return false;
            }
        }

        public bool StopAndDeleteRecording(Video video)
        {
            // DeleteVideo runs even if stopping fails, since StopManualRecording logs its errors
            // instead of throwing.
            StopManualRecording(video);
            return DeleteVideo(video);
        }
        #endregion

        #region Device Time
        public bool CheckDeviceTime(Device device, bool shouldFix) => Sdk(device).CheckDeviceTime(device, shouldFix);

        public List<string> GetDevicesWithSkewedTime(List<Device> deviceList)
        {
            // Only online devices are checked, and their clocks are not fixed; the names of the
            // skewed devices are returned.
            return deviceList.Where(d => d.IsOnline && !CheckDeviceTime(d, false)).Select(d => d.Name).ToList();
        }

        public void SynchronizeDeviceTime(Device device) => Sdk(device).SynchronizeDeviceTime(device);

        public void SynchronizeDeviceTime()
        {
            foreach (var sdk in Adapters)
                sdk.SynchronizeDeviceTime();
        }
        #endregion

        public bool SnapPicture(Device device, Channel channel, QualityType quality, uint imageSize, int mode, uint interval, Action<Bitmap> callBack)
        {
            return Sdk(device).SnapPicture(device, channel, quality, imageSize, mode, interval, callBack);
        }

        #region Channel name
        public bool SetupChannelName(Channel channel, string newChannelName)
        {
            // The stored name changes only when the device accepted the new name; the save result
            // is ignored.
            var isSet = Sdk(channel).SetupChannelName(channel, newChannelName);
            if (isSet)
            {
                channel.Name = newChannelName;
                CreateOrUpdate(channel);
            }
            return isSet;
        }

        public bool SetupChannelName(Channel channel) => Sdk(channel).SetupChannelName(channel);

        /// <summary>
        /// The names read from the device are stored.
        /// </summary>
        public async Task UpdateDeviceChannelsNameAsync(Device device)
        {
            await Sdk(device).UpdateDeviceChannelsNameAsync(device);
            // Each channel is saved separately after the adapter has updated the names on the
            // objects.
            device.Channels.ForEach(c => CreateOrUpdate(c));
        }

        public void UpdateDeviceChannelsName(Device device)
        {
            Sdk(device).UpdateDeviceChannelsName(device);
            device.Channels.ForEach(c => CreateOrUpdate(c));
        }

        public BitRateOptions CalculateBitRateByFps(Channel channel, int fps, int pixelCount) => Sdk(channel).CalculateBitRateByFps(fps, pixelCount);

        public List<DeviceLogItem> GetDeviceLogByDate(Device device, DateTime startDate, DateTime endDate, DeviceLogType deviceLogType)
        {
            return Sdk(device).GetDeviceLogByDate(device, startDate, endDate, deviceLogType);
        }
        #endregion

        #region Stream type
        /// <summary>
        /// Summed over all adapters, so streams of every manufacturer count toward the main-stream
        /// limit.
        /// </summary>
        private int OpenVisualizationStreams => Adapters.Sum(s => s.GetOpenVisualizationStreams());

        public StreamType NextStreamType() => GetStreamType(OpenVisualizationStreams + 1);

        /// <summary>
        /// A stream the channel already has open is shared rather than opened anew.
        /// </summary>
        public StreamType NextStreamTypeIfNew(Channel channel, StreamType streamType)
        {
            // When the channel already has the stream open, the same type is returned and the open
            // count does not matter.
            return CountStreamsOpen(channel, streamType) > 0 ? streamType : NextStreamType();
        }

        public StreamType[] NextNStreamType(List<Channel> channels, int channelsToOpen = -1)
        {
            // Every channel in the batch gets the same type, based on the count after all are
            // open: with 2 open and 3 to open, the total of 5 exceeds four and all get Sub. A
            // negative channelsToOpen means the list's size.
            var type = GetStreamType(OpenVisualizationStreams + (channelsToOpen < 0 ? channels.Count : channelsToOpen));
            return channels.Select(c => type).ToArray();
        }

        public List<OpenChannelStream> AdjustOpenChannelList(List<OpenChannelStream> list, int currentVisualizationOpenChannels = 0)
        {
            // Keeps the first entries up to the remaining room; for example, a 64-bit process with
            // 250 open keeps 5. A count already at or over the limit gives an empty list.
            return list.Take(Math.Max(0, MaxConcurrentStreams - currentVisualizationOpenChannels)).ToList();
        }

        public StreamType GetStreamType(int channelsToOpen) => channelsToOpen <= MainStreamLimit ? StreamType.Main : StreamType.Sub;
        #endregion

        public int GetVisualizationTimeout() => Settings().VisualizationTimeout;

        #region Sensor
        public void UpdateAlarmOut(Device device) => Sdk(device).UpdateAlarmOut(device);

        public bool UpdateAlarmOutput(AlarmChannel device) => SetTimedAlarmOut(device, false, 0);

        /// <summary>
        /// A button output turned on goes off again after its button time.
        /// </summary>
        public bool SetAlarmOut(AlarmChannel channel, bool isOn)
        {
            // A button-type output turned on gets the channel's ButtonTime as its period. Turning
            // off, or any other type, gives 0, which means no automatic revert.
            var period = isOn && channel.OutputType == (int)Model.Alarms.AlarmOutputTypes.TypeButton ? channel.ButtonTime : 0;
            return SetTimedAlarmOut(channel, isOn, period);
        }

        /// <summary>
        /// With a period above zero the output goes back after that many seconds and the callback
        /// runs then.
        /// </summary>
        public bool SetTimedAlarmOut(AlarmChannel channel, bool isOn, int period, Action callback = null)
        {
            // A channel without its device loaded is resolved through DeviceId, and a null
            // DeviceId looks up id 0.
            var sdk = Sdk(channel.Device ?? GetById(channel.DeviceId ?? 0));
            if (!sdk.SetAlarmOut(channel, isOn))
                return false;
            // State changes only after the adapter has accepted the change.
            channel.State = isOn;
            if (period > 0)
            {
                // The revert is not awaited. The callback runs even when the revert fails, and the
                // state flips back only on success.
                Task.Delay(TimeSpan.FromSeconds(period)).ContinueWith(t =>
                {
                    if (sdk.SetAlarmOut(channel, !isOn))
                        channel.State = !isOn;
                    callback?.Invoke();
                });
            }
            return true;
        }

        /// <summary>
        /// The alarm channels stored for the device with that id.
        /// </summary>
        public List<AlarmChannel> GetAlarmChannelById(long id)
        {
            using (var context = Context())
            {
                // The device is included so each alarm channel can resolve its adapter.
                return context.AlarmChannel.Include(a => a.Device).Where(a => a.DeviceId == id).ToList();
            }
        }

        public List<AlarmChannel> GetAllAlarmChannelOutputs()
        {
            using (var context = Context())
            {
                return context.AlarmChannel.Include(a => a.Device).Where(a => a.IsOutput).ToList();
            }
        }
        #endregion

        #region PtzTour
        /// <summary>
        /// Steps without an id are added; steps to drop go through DeleteTourIems.
        /// </summary>
        public bool CreateOrUpdate(PtzTour tour)
        {
            try
            {
                using (var context = Context())
                {
                    // An update loads the existing steps, and Single throws for an unknown id,
                    // which makes the call return false.
                    var row = tour.Id == 0 ? context.PtzTour.Add(new PtzTour()) : context.PtzTour.Include(t => t.PresetList).Single(t => t.Id == tour.Id);
                    context.Entry(row).CurrentValues.SetValues(tour);
                    row.ChannelId = tour.Channel?.Id ?? tour.ChannelId;
                    var saved = tour.PresetList.Select(item =>
                    {
                        // Steps are matched by non-zero id, and unmatched ones are added. Stored
                        // steps missing from the list are kept.
                        var step = row.PresetList.FirstOrDefault(s => item.Id != 0 && s.Id == item.Id) ?? new PtzTourItem();
                        if (step.Id == 0)
                            row.PresetList.Add(step);
                        step.Index = item.Index;
                        step.Time = item.Time;
                        step.PtzTour = row;
                        // The preset is looked up by id in this context, so the existing row is
                        // linked rather than inserted again; an unknown id gives null.
                        step.Preset = item.Preset == null ? null : context.PtzPreset.Find(item.Preset.Id);
                        return Tuple.Create(item, step);
                    }).ToList();
                    context.SaveChanges();
                    tour.Id = row.Id;
                    saved.ForEach(pair => pair.Item1.Id = pair.Item2.Id);
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to save PTZ tour {0}", tour.Name);
                return false;
            }
        }

        public void DeleteTourIems(List<long> id)
        {
            try
            {
                using (var context = Context())
                {
                    context.Set<PtzTourItem>().RemoveRange(context.Set<PtzTourItem>().Where(i => id.Contains(i.Id)));
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to delete PTZ tour steps");
            }
        }
        #endregion

        public bool SaveTriplePhotos(List<Photo> photos, Channel channel)
        {
            photos.ForEach(p => { p.Channel = channel; p.ChannelId = channel.Id; });
            var saved = CreateOrUpdate(photos);
            // The message is raised even when a photo failed to save.
            OnDeviceMessage(channel, DeviceMessageType.SnapshotChanged);
            return saved;
        }

        #region Firmware Upgrade
        /// <summary>
        /// Null when the adapter gives no version settings.
        /// </summary>
        public string GetDeviceFirmwareVersion(Device device) => GetVersionSettings(device)?.DeviceSoftwareVersion;

        public DeviceMaintenanceSettings GetVersionSettings(Device selectedDevice) => Sdk(selectedDevice).GetVersionSettings(selectedDevice);

        /// <summary>
        /// The device as the adapter brings it from its source is stored.
        /// </summary>
        /// <summary>
        /// Reads the device as it answers the login; nothing is stored until the device is saved.
        /// </summary>
        public Task<Device> SyncDevice(Device device) => Sdk(device).SyncDevice(device, device.UserName, device.Password, _connectionCancellation.Token);

        public bool StartFirmwareUpgradeFromFile(Device device, string filePath) => Sdk(device).StartFirmwareUpgradeFromFile(device, filePath);

        public bool CheckFirmwareUpgradeFromDevice(Device device) => Sdk(device).CheckFirmwareUpgradeFromDevice(device);

        public bool StartFirmwareUpgradeFromDevice(Device device) => Sdk(device).StartFirmwareUpgradeFromDevice(device);
        #endregion

        #region License Plate Recognition
        /// <summary>
        /// The picture kept with the plate; else the device's, downloaded into a file of the IVS folder.
        /// </summary>
        public string GetLPRPhotos(LPREvent lprEvent)
        {
            // A plate image that exists on disk is used first. Otherwise the adapter writes the
            // device's picture to a path under the IVS directory built from the channel and the
            // event date.
            if (File.Exists(lprEvent.PlateImage))
                return lprEvent.PlateImage;
            var channel = lprEvent.Channel ?? GetChannelById(lprEvent.ChannelId);
            return Sdk(channel).GetLPRPhoto(lprEvent, Core.Utils.FileUtils.GetFilePath(channel, Settings().IVSDirectory, lprEvent.Date, "jpg"));
        }

        public string GetFacePhoto(FaceDetectionEvent faceEvent)
        {
            var channel = faceEvent.Channel ?? GetChannelById(faceEvent.ChannelId);
            return Sdk(channel).GetFaceDetectionPhoto(faceEvent);
        }
        #endregion

        /// <summary>
        /// The first adapter is the sender, and OnDeviceStored compares it to each service's
        /// client. With no adapters the sender is null, and no service forwards the news.
        /// </summary>
        public void Changed(Device device, DataOperationType operationType) => DeviceStored?.Invoke(Adapters.FirstOrDefault(), new DevicesChangedEventArgs(device, operationType));

        public Task<string> GetAddressWebInterfaceDevice(Device device) => Sdk(device).GetAddressWebInterfaceDevice(device);

        public void SetAlarmChannelsOutputsToDevice(Device device)
        {
            // Only the stored outputs are set; the inputs are left as they are.
            device.ListAlarmOutputs = GetAlarmChannelById(device.Id).Where(a => a.IsOutput).ToList();
        }

        public long GetNetworkFlow(Channel channel, StreamType streamType, bool isPlayback = false) => Sdk(channel).GetNetworkFlow(channel, streamType, isPlayback);

        public bool CreateOrUpdate(AlarmChannel alarmChannel)
        {
            try
            {
                using (var context = Context())
                {
                    // Find gives null for an unknown id, which makes the call return false.
                    var row = alarmChannel.Id == 0 ? context.AlarmChannel.Add(new AlarmChannel()) : context.AlarmChannel.Find(alarmChannel.Id);
                    if (row == null)
                        return false;
                    context.Entry(row).CurrentValues.SetValues(alarmChannel);
                    row.DeviceId = alarmChannel.Device?.Id ?? alarmChannel.DeviceId;
                    context.SaveChanges();
                    alarmChannel.Id = row.Id;
                    alarmChannel.DeviceId = row.DeviceId;
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to save alarm channel {0}", alarmChannel.Name);
                return false;
            }
        }

        public MotionDetectionInformation GetVideoDetectConfig(Channel channel) => Sdk(channel).GetVideoDetectConfig(channel);

        public Task<int> GetRTSPPort(Device device) => Sdk(device).GetRTSPPort(device);

        public void DisposePlaybackTimer(Channel channel) => Sdk(channel).DisposePlaybackTimer();

        public string GetSDKVersion()
        {
            // Lists each registered manufacturer as its name and its adapter's version, separated
            // by commas. An adapter registered for several manufacturers appears once for each of
            // them.
            return string.Join(", ", Enum.GetValues(typeof(ManufacturerType)).Cast<ManufacturerType>()
                .Where(m => _adapters.TryGetValue(m, out _)).Select(m => $"{m} {_adapters[m].GetSDKVersion()}"));
        }

        public Task<List<FaceRecognitionCandidateInfo>> SearchFaceByPicture(Channel channel, DateTime startDate, DateTime endDate, int similarity, byte[] imgBuffer)
        {
            return Sdk(channel).SearchFaceByPicture(channel, startDate, endDate, similarity, imgBuffer);
        }

        public Device Reload(Device device) => GetById(device.Id);

        public Task<bool> IsActiveP2p(Device device) => Sdk(device).IsP2pActive(device.Id);

        /// <summary>
        /// Reads the inputs from the device and stores them, keeping what the user set on stored
        /// ones; setInputsToDevice puts the stored inputs on the device afterwards.
        /// </summary>
        public async void UpdateAlarmInputAsync(Device device, bool setInputsToDevice = false)
        {
            try
            {
                await Sdk(device).UpdateAlarmInputAttributesAsync(device);
                StoreAlarmChannels(device, device.ListAlarmInputs, false);
                if (setInputsToDevice)
                    device.ListAlarmInputs = GetAlarmChannelById(device.Id).Where(a => !a.IsOutput).ToList();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to update alarm inputs of device {0}", device.Name);
            }
        }

        /// <summary>
        /// Reads the outputs from the device and stores them, keeping what the user set on stored
        /// ones.
        /// </summary>
        public async void UpdateAlarmOutputAsync(Device device)
        {
            try
            {
                // The adapter call is synchronous, so it runs on the thread pool.
                await Task.Run(() => Sdk(device).UpdateAlarmOut(device));
                StoreAlarmChannels(device, device.ListAlarmOutputs, true);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to update alarm outputs of device {0}", device.Name);
            }
        }

        private void StoreAlarmChannels(Device device, List<AlarmChannel> channels, bool isOutput)
        {
            var stored = GetAlarmChannelById(device.Id).Where(a => a.IsOutput == isOutput).ToList();
            foreach (var channel in channels ?? new List<AlarmChannel>())
            {
                // Stored channels of the same direction are matched by number and multibox command
                // number.
                var row = stored.FirstOrDefault(a => a.Number == channel.Number && a.MultiboxCommandNumber == channel.MultiboxCommandNumber);
                if (row != null)
                {
                    channel.Id = row.Id;
                    // The stored button time, output type and favourite flag always win; the
                    // stored name wins only when it is non-empty.
                    channel.Name = string.IsNullOrEmpty(row.Name) ? channel.Name : row.Name;
                    channel.ButtonTime = row.ButtonTime;
                    channel.OutputType = row.OutputType;
                    channel.IsFavoriteItem = row.IsFavoriteItem;
                }
                channel.IsOutput = isOutput;
                channel.DeviceId = device.Id;
                // Each channel is saved separately; a failed save is logged by CreateOrUpdate and
                // the rest continue.
                CreateOrUpdate(channel);
            }
        }

        // The adapter keeps one analyzer per device object: a stored copy listens as the connected device held.
        public void StartListenIVS(Device device, IvsTrigger trigger) => Sdk(device).StartListenIVS(Connected(device), trigger);

        public void StopListenIVS(Device device, IvsTrigger liveEvents) => Sdk(device).StopListenIVS(Connected(device), liveEvents);

        /// <summary>
        /// Falls back to the given object when no device is held under its id or the held one is
        /// offline.
        /// </summary>
        private static Device Connected(Device device) => HeldDevices.TryGetValue(device.Id, out var held) && held.IsOnline ? held : device;

        public bool OpenPlaybackGroup(Device device) => Sdk(device).OpenPlaybackGroup();

        public bool PausePlayGroup(bool pause, Device device) => Sdk(device).PausePlayGroup(pause);

        public bool ClosePlaybackGroup(Device device) => Sdk(device).ClosePlaybackGroup();

        public bool RemoveChannelFromPlaybackGroup(IntPtr handler, Channel channel) => Sdk(channel).RemoveChannelFromPlaybackGroup(handler, channel);

        public bool SetPlaybackGroupSpeed(float fSpeed, Device device) => Sdk(device).SetPlaybackGroupSpeed(fSpeed);

        public bool StepPlaybackGroup(Device device) => Sdk(device).StepPlaybackGroup();

        public bool AddChannelToPlaybackGroup(Channel channel, IntPtr handler, bool needPause = false) => Sdk(channel).AddChannelToPlaybackGroup(channel, handler, needPause);

        public FirmwareUpdateInfo CheckFirmwareUpdateInfo(Device device) => Sdk(device).CheckFirmwareLastUpdate(device);

        public DateTime GetDeviceTime(Device device) => Sdk(device).GetDeviceTime(device);

        public Device GetByRegisterId(string registerId)
        {
            using (var context = Context())
            {
                return Devices(context).FirstOrDefault(d => d.RegisterID == registerId);
            }
        }

        public Task<string> GetAddressWebInterfaceDeviceByRegister(Device device, ConnectionType connectionType = ConnectionType.IP)
        {
            return Sdk(device).GetAddressWebInterfaceDeviceByRegister(device, connectionType);
        }

        /// <summary>
        /// Adapters that answer null contribute nothing.
        /// </summary>
        public List<UnauthorizedRegisterAttempt> GetUnauthorizedRegisterAttempts() => Adapters.SelectMany(s => s.GetUnauthorizedRegisterAttempts() ?? new List<UnauthorizedRegisterAttempt>()).ToList();

        public void ClearUnauthorizedRegisterAttempts()
        {
            foreach (var sdk in Adapters)
                sdk.ClearUnauthorizedRegisterAttempts();
        }
    }
}
