/*
 * Stores license-plate-recognition events, per-channel LPR configurations and access lists in one
 * shared database context. Event searches, plate downloads, download stops and event counts go to
 * the camera adapter chosen by the channel device's manufacturer. Every write goes through Save,
 * which hands the change and this class's logger to the context's own Save, and most reads take
 * the context's DbLock. Change events are raised only after a save succeeds. The constructor
 * subscribes to each adapter's plate-download event, so a downloaded plate is stored through
 * CreateOrUpdate before it is raised again to this service's listeners.
 */
using Autofac.Features.Indexed;
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    /// <summary>
    /// Events and channel settings are kept in the database; searches and plate downloads go to the
    /// adapter of the channel's device, and plates go to the LPR folder under the photo directory.
    /// </summary>
    public class LPRService : ILPRService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly DatabaseContext _context;
        /// <summary>
        /// The constructor skips manufacturers without an adapter through TryGetValue, while the
        /// indexer used by the forwarding methods expects the channel's manufacturer to have one.
        /// </summary>
        private readonly IIndex<ManufacturerType, ICameraSDK> _cameraSDKs;
        private readonly ISystemSettingsService _systemSettingsService;

        /// <summary>
        /// Raised after an event is saved alone, with Create when it had no id and Update
        /// otherwise; batch adds, deletes and cleanups raise nothing.
        /// </summary>
        public event EventHandler<EntityChangedEventArgs<LPREvent>> LPREventChanged;
        /// <summary>
        /// Passes on the adapter's own event args unchanged, with this service as the sender.
        /// </summary>
        public event EventHandler<EntityChangedEventArgs<LPREvent>> LPRPlateDownloadCompleted;
        /// <summary>
        /// Raised after a configuration is created, updated or deleted; deleting an id that has no
        /// row raises nothing.
        /// </summary>
        public event EventHandler<EntityChangedEventArgs<LPRChannel>> LPRChannelChanged;

        public LPRService(DatabaseContext context, IIndex<ManufacturerType, ICameraSDK> cameraSDKs, ISystemSettingsService systemSettingsService)
        {
            _context = context;
            _cameraSDKs = cameraSDKs;
            _systemSettingsService = systemSettingsService;

            // Every enum value is tried, so each registered adapter reports its finished plate
            // downloads to OnLPRPlateDownloadCompleted.
            foreach (ManufacturerType manufacturer in Enum.GetValues(typeof(ManufacturerType)))
            {
                if (cameraSDKs.TryGetValue(manufacturer, out var cameraSDK))
                    cameraSDK.LPRPlateDownloadCompleted += OnLPRPlateDownloadCompleted;
            }
        }

        /// <summary>
        /// Read from the current settings on every use, so a changed photo directory applies to the
        /// next download or copy; for example, a PhotoDirectory of C:\Photos gives C:\Photos\LPR.
        /// </summary>
        private string PlateDirectory => Path.Combine(_systemSettingsService.GetCurrentSettings().PhotoDirectory, "LPR");

        #region LPR
        public bool CreateOrUpdate(LPREvent alarmLog)
        {
            // Id 0 marks a row not yet in the database, and the operation is decided before the
            // save assigns an id.
            var operation = alarmLog.Id == 0 ? DataOperationType.Create : DataOperationType.Update;
            if (!Save(() =>
            {
                // The event's channel is replaced by what the context's Tracked gives for it
                // before the event is attached, so the event points at the context's own channel
                // instead of the copy it arrived with.
                alarmLog.Channel = _context.Tracked(alarmLog.Channel);
                _context.AddOrAttach(alarmLog);
            }))
                return false;

            LPREventChanged?.Invoke(this, new EntityChangedEventArgs<LPREvent>(alarmLog, operation));
            return true;
        }

        public bool AddLPREventList(List<LPREvent> lprEventList)
        {
            return Save(() =>
            {
                // A single Save call covers the whole list, so the one bool returned reports on
                // the batch as a whole.
                foreach (var lprEvent in lprEventList)
                {
                    lprEvent.Channel = _context.Tracked(lprEvent.Channel);
                    _context.AddOrAttach(lprEvent);
                }
            });
        }

        public bool DeleteLPREventList(List<LPREvent> lprEventList)
        {
            // Only the ids are used, and the rows are read again inside the save, so the given
            // objects need not belong to this context; ids with no row are ignored.
            var ids = lprEventList.Select(e => e.Id).ToList();
            return Save(() => _context.LPREvent.RemoveRange(_context.LPREvent.Where(e => ids.Contains(e.Id)).ToList()));
        }

        public Task<List<LPREvent>> GetLPREvents(Channel channel, DateTime startDate, CancellationToken cancellationToken, List<LPREvent> lprEventIgnoreList = null)
        {
            // The channel's Device must be loaded, because its manufacturer picks the adapter.
            return _cameraSDKs[channel.Device.Manufacturer].GetLPREvents(channel, startDate, cancellationToken, lprEventIgnoreList);
        }

        /// <summary>
        /// Completes with the events whose plate could not be downloaded.
        /// </summary>
        public Task<List<LPREvent>> DownloadLPREvents(Channel channel, DateTime startDate, List<LPREvent> lprEventListToDownload, CancellationToken cancellationToken)
        {
            // Plates are written under PlateDirectory as it is at the moment of the call.
            return _cameraSDKs[channel.Device.Manufacturer].DownloadLPREvents(channel, startDate, PlateDirectory, lprEventListToDownload, cancellationToken);
        }

        /// <summary>
        /// Deletes the events older than logDate days.
        /// </summary>
        public bool CleanOldEventLogsByDate(int logDate)
        {
            // logDate 30 removes the events dated more than 30 days before now, counted to the
            // second. A logDate of 0 removes every event dated before now.
            var limit = DateTime.Now.AddDays(-logDate);
            return Save(() => _context.LPREvent.RemoveRange(_context.LPREvent.Where(e => e.Date < limit).ToList()));
        }

        /// <summary>
        /// Keeps the newest recordNumber events and deletes the older ones.
        /// </summary>
        public bool CleanOldEventLogsByRecords(int recordNumber)
        {
            return Save(() =>
            {
                // Ids of the newest recordNumber events, with ties on Date broken by the higher
                // id. For example, 5 rows and a recordNumber of 3 keep three and delete two. A
                // recordNumber of 0 leaves the id list empty, so every event is deleted.
                var newest = _context.LPREvent.OrderByDescending(e => e.Date).ThenByDescending(e => e.Id).Select(e => e.Id).Take(recordNumber).ToList();
                _context.LPREvent.RemoveRange(_context.LPREvent.Where(e => !newest.Contains(e.Id)).ToList());
            });
        }

        public List<LPREvent> GetEventsByChannel(Channel channel)
        {
            lock (_context.DbLock)
            {
                // The device is included so callers can find the channel's adapter from the
                // result.
                return _context.LPREvent.Include(e => e.Channel.Device).Where(e => e.ChannelId == channel.Id).ToList();
            }
        }

        public LPREvent GetEventById(long id)
        {
            lock (_context.DbLock)
            {
                return _context.LPREvent.Include(e => e.Channel.Device).FirstOrDefault(e => e.Id == id);
            }
        }

        public bool LPRImageExists(LPREvent lprEvent)
        {
            // Both the stored path and the file are checked, so an event marked as downloaded
            // whose file has been removed from disk gives false.
            return !string.IsNullOrEmpty(lprEvent.PlateImage) && File.Exists(lprEvent.PlateImage);
        }

        public List<LPREvent> GetLPREventsWithPhoto()
        {
            lock (_context.DbLock)
            {
                // Only a stored path is tested here, not whether the file still exists on disk.
                return _context.LPREvent.Include(e => e.Channel.Device).Where(e => e.PlateImage != null && e.PlateImage != "").ToList();
            }
        }

        public void CopyPhoto(LPREvent lprEvent, string imageSrc)
        {
            try
            {
                // An event passed in without its channel is read again by id. If no row has that
                // id, the null result throws and the exception is logged below.
                var channel = lprEvent.Channel ?? GetEventById(lprEvent.Id).Channel;
                // The copy keeps the source's extension without the dot (plate.jpg gives jpg), and
                // FileUtils builds the path under PlateDirectory from the channel and the event's
                // date.
                var path = FileUtils.GetFilePath(channel, PlateDirectory, lprEvent.Date, Path.GetExtension(imageSrc).TrimStart('.'));
                // File.Copy does not overwrite, so a target that already exists throws before the
                // event's path or status is changed.
                File.Copy(imageSrc, path);
                lprEvent.PlateImage = path;
                lprEvent.DownloadStatus = DownloadStatus.Completed;
                // Saving through CreateOrUpdate also raises LPREventChanged, with Update for an
                // event that already has an id.
                CreateOrUpdate(lprEvent);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error copying the plate photo {0}", imageSrc);
            }
        }
        #endregion

        #region LPR Channel
        /// <summary>
        /// The configuration shares its channel's id, so it is new when no row has that id yet.
        /// </summary>
        public bool CreateOrUpdate(LPRChannel lprChannel)
        {
            // Update is the default: an instance this context already tracks is saved as it is,
            // and only a detached one is looked up below.
            var operation = DataOperationType.Update;
            if (!Save(() =>
            {
                // The chosen outputs as this context's rows, before a Find below (which detects changes)
                // takes the given copies for new rows.
                var outputIds = lprChannel.AlarmChannels.Select(a => a.Id).ToList();
                // Ids with no row drop out of this query, so an output that no longer exists
                // leaves the configuration instead of being inserted.
                lprChannel.AlarmChannels = _context.AlarmChannel.Where(a => outputIds.Contains(a.Id)).ToList();
                lprChannel.Channel = _context.Tracked(lprChannel.Channel);
                lprChannel.Blacklist = _context.Tracked(lprChannel.Blacklist);
                lprChannel.Whitelist = _context.Tracked(lprChannel.Whitelist);
                // Each window setup is mapped to the context's instance, and the list keeps its
                // order.
                lprChannel.WindowSetups = lprChannel.WindowSetups.Select(w => _context.Tracked(w)).ToList();
                lprChannel.AlarmChannels = lprChannel.AlarmChannels.Select(a => _context.Tracked(a)).ToList();
                // A detached configuration's state has to be set by hand. For example, turning LPR
                // on for channel 12 when no row 12 exists yet marks the configuration Added, and
                // with such a row it is marked Modified.
                if (_context.Entry(lprChannel).State == EntityState.Detached)
                {
                    operation = _context.LPRChannel.Any(l => l.Id == lprChannel.Id) ? DataOperationType.Update : DataOperationType.Create;
                    _context.Entry(lprChannel).State = operation == DataOperationType.Create ? EntityState.Added : EntityState.Modified;
                }
            }))
                return false;

            LPRChannelChanged?.Invoke(this, new EntityChangedEventArgs<LPRChannel>(lprChannel, operation));
            return true;
        }

        public bool DeleteLPRChannel(long id)
        {
            LPRChannel lprChannel = null;
            if (!Save(() =>
            {
                // Find checks the context's tracked instances before it queries, so a
                // configuration this context has already loaded is the one removed.
                lprChannel = _context.LPRChannel.Find(id);
                if (lprChannel != null)
                    _context.LPRChannel.Remove(lprChannel);
            }))
                return false;

            // The removed instance reaches listeners only when a row was found, and an unknown id
            // still returns true.
            if (lprChannel != null)
                LPRChannelChanged?.Invoke(this, new EntityChangedEventArgs<LPRChannel>(lprChannel, DataOperationType.Delete));
            return true;
        }

        public void StopLPRDownload(LPRChannel lprChannel)
        {
            // The configuration's Channel and its Device must be loaded to find the adapter.
            _cameraSDKs[lprChannel.Channel.Device.Manufacturer].StopLPRDownload(lprChannel);
        }

        public List<LPRChannel> GetAllLPRChannels()
        {
            lock (_context.DbLock)
            {
                // Every configuration is returned whatever the feature flag in the settings says.
                return _context.LPRChannel.Include(l => l.Channel.Device).ToList();
            }
        }

        public LPRChannel GetLPRChannelByChannelId(long id)
        {
            lock (_context.DbLock)
            {
                // The configuration's id is its channel's id, so the channel id is compared with
                // l.Id.
                return _context.LPRChannel.Include(l => l.Channel.Device).FirstOrDefault(l => l.Id == id);
            }
        }

        /// <summary>
        /// A channel has a configuration only while LPR is on for it; none is enabled while the LPR
        /// feature is off in the settings.
        /// </summary>
        public List<LPRChannel> GetEnabledLPRChannels()
        {
            return _systemSettingsService.GetCurrentSettings().IsLPRFeatureEnabled ? GetAllLPRChannels() : new List<LPRChannel>();
        }
        #endregion

        #region LPR Access List
        public bool CreateOrUpdate(LPRAccessList lprAccessList)
        {
            // Access lists raise no change event, not even for the channels that use them.
            return Save(() => _context.AddOrAttach(lprAccessList));
        }

        /// <summary>
        /// The channels using the list are left without it.
        /// </summary>
        public bool DeleteLPRAccessList(long id)
        {
            return Save(() =>
            {
                // The navigation and the foreign key are both set to null so they agree at save
                // time. A list used as both the blacklist and the whitelist of one channel is
                // cleared from both.
                foreach (var lprChannel in _context.LPRChannel.Where(l => l.BlacklistId == id || l.WhitelistId == id).ToList())
                {
                    if (lprChannel.BlacklistId == id)
                    {
                        lprChannel.Blacklist = null;
                        lprChannel.BlacklistId = null;
                    }
                    if (lprChannel.WhitelistId == id)
                    {
                        lprChannel.Whitelist = null;
                        lprChannel.WhitelistId = null;
                    }
                }
                // The references are cleared in the same save before the row is removed, so no
                // configuration is left pointing at it. An id with no row removes nothing.
                var accessList = _context.LPRAccessList.Find(id);
                if (accessList != null)
                    _context.LPRAccessList.Remove(accessList);
            });
        }

        public List<LPRChannel> GetChannelsUsingAccessList(LPRAccessList accessList)
        {
            lock (_context.DbLock)
            {
                // Only the list's Id is used, so an object with just its id set is enough.
                return _context.LPRChannel.Include(l => l.Channel.Device).Where(l => l.BlacklistId == accessList.Id || l.WhitelistId == accessList.Id).ToList();
            }
        }

        public List<LPRAccessList> GetAllLPRAccessList()
        {
            lock (_context.DbLock)
            {
                return _context.LPRAccessList.ToList();
            }
        }

        public List<LPRAccessList> GetLPRAccessListsByType(AccessListType listType)
        {
            lock (_context.DbLock)
            {
                return _context.LPRAccessList.Where(l => l.ListType == listType).ToList();
            }
        }
        #endregion

        #region LPR Events
        public List<LPREvent> GetAllLPREvents()
        {
            lock (_context.DbLock)
            {
                return _context.LPREvent.Include(e => e.Channel.Device).ToList();
            }
        }

        public void Cleanup()
        {
            // Removes the events whose channel has no LPR configuration, because configurations
            // share their channel's id; this includes the events of a channel whose LPR was turned
            // off. The result of the save is ignored.
            Save(() => _context.LPREvent.RemoveRange(_context.LPREvent.Where(e => !_context.LPRChannel.Any(l => l.Id == e.ChannelId)).ToList()));
        }

        /// <summary>
        /// The number of events the channel's device holds from startDate on, the count a sync has
        /// to fetch.
        /// </summary>
        public int GetLPRTotalEvents(Channel channel, DateTime startDate)
        {
            // Forwards to the adapter's GetLPRTotalFiles for the channel's manufacturer.
            return _cameraSDKs[channel.Device.Manufacturer].GetLPRTotalFiles(channel, startDate);
        }

        public bool DeleteAll()
        {
            // Every event is loaded into the context before being removed.
            return Save(() => _context.LPREvent.RemoveRange(_context.LPREvent.ToList()));
        }
        #endregion

        /// <summary>
        /// The adapter has written the plate of an event: its path and status are kept.
        /// </summary>
        private void OnLPRPlateDownloadCompleted(object sender, EntityChangedEventArgs<LPREvent> e)
        {
            // Saving first means listeners find the new path and status already stored, and the
            // save raises LPREventChanged too. The adapter's args are passed on as they were
            // received.
            CreateOrUpdate(e.Entity);
            LPRPlateDownloadCompleted?.Invoke(this, e);
        }

        private bool Save(Action change)
        {
            // Its bool is what each public write method returns, and "LPR data" is passed along
            // with the change and the logger.
            return _context.Save(change, _logger, "LPR data");
        }
    }
}
