/*
 * Stores recording configurations, drives and video rows, opening a new database context for each
 * read or write. It starts and stops channel recordings through each device's adapter, choosing
 * the drive with the most room. It also deletes old, orphaned or missing recordings in background
 * tasks. The video a channel is writing stays in _recordings from just before the adapter starts
 * until the stop, and every cleanup leaves those files out. Calls to the Windows service use
 * short-lived WCF channels and return default values when the service cannot be reached.
 * _deletions counts the deletions still running.
 */
using Autofac.Features.Indexed;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.LocalRecording;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    /// <summary>
    /// Channels record to files on the drives given to local recording, handed to the adapter of
    /// each channel's device; every file is a Video row that is not local media. The configurations,
    /// drives and videos are in the database. What the running Windows service alone knows (its
    /// timers, which channels record or wait) is asked of it through ILocalRecordingServiceContract,
    /// from the client and from the service itself alike, so the service must answer those calls
    /// from its own state and not through this class.
    /// </summary>
    public class LocalRecordingService : ILocalRecordingService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The Windows service's name and where it listens for ILocalRecordingServiceContract.
        /// </summary>
        public const string ServiceName = "ValvoTecLocalRecording";
        /// <summary>
        /// Read from LocalRecordingServiceEndpoint on each access, and the binding is created anew
        /// each time.
        /// </summary>
        public static Uri ServiceAddress => LocalRecordingServiceEndpoint.Address;
        public static Binding ServiceBinding => LocalRecordingServiceEndpoint.CreateBinding();

        private readonly Func<DatabaseContext> _contextFactory;
        private readonly IIndex<ManufacturerType, ICameraSDK> _cameraSDKs;
        /// <summary>
        /// The video each channel is writing now, keyed by channel id; the start, stop and cleanup
        /// tasks all read and change it from different threads.
        /// </summary>
        private readonly ConcurrentDictionary<long, Video> _recordings = new ConcurrentDictionary<long, Video>();
        /// <summary>
        /// The drive list from the last UpdateDrives. It is replaced whole rather than edited, and
        /// it is empty until the first update.
        /// </summary>
        private List<LocalRecordingDrive> _drives = new List<LocalRecordingDrive>();
        /// <summary>
        /// The number of Deletion tasks not yet finished, changed only through Interlocked.
        /// </summary>
        private int _deletions;

        public LocalRecordingService(Func<DatabaseContext> contextFactory, IIndex<ManufacturerType, ICameraSDK> cameraSDKs)
        {
            _contextFactory = contextFactory;
            _cameraSDKs = cameraSDKs;
        }

        /// <summary>
        /// The most configurations that may be enabled at once; with 3 enabled,
        /// RemainingRecordingLimit gives 5.
        /// </summary>
        public int RecordingLimit => 8;

        #region Windows service
        public bool StartAndTestWindowsServiceConnection()
        {
            var result = StartLocalRecordingService();
            // AlreadyDone counts as started, so a service that is already running only has to
            // answer TestConnection.
            return (result == ReturnMessageType.Success || result == ReturnMessageType.AlreadyDone) && IsConnectionEnabled();
        }

        public bool IsConnectionEnabled()
        {
            // Gives false both when the service answers false and when it cannot be reached,
            // because CallService then returns default(bool).
            return CallService(service => service.TestConnection());
        }

        public void RestartTimers()
        {
            // The lambda returns true only to fit CallService's Func, and the result is dropped.
            CallService(service => { service.RestartTimers(); return true; });
        }

        public bool RefreshConfiguration()
        {
            // All stops at the first configuration the service fails to refresh. With no
            // configurations it returns true without calling the service.
            return GetAll().All(configuration => CallService(service => { service.RefreshConfiguration(configuration.Id); return true; }));
        }

        public List<LocalRecordingChannelStatus> GetServiceStatus()
        {
            // An unreachable service gives null, which becomes an empty list.
            return CallService(service => service.GetServiceStatus()) ?? new List<LocalRecordingChannelStatus>();
        }

        public void SetIsWaitingToChannel(long channelId, bool isWaiting)
        {
            CallService(service => { service.SetIsWaitingToChannel(channelId, isWaiting); return true; });
        }

        public LocalRecordingConfiguration Refresh(LocalRecordingConfiguration localRecordingConfiguration)
        {
            // A channel missing from the status, or an unreachable service, leaves both flags
            // false.
            var status = GetServiceStatus().FirstOrDefault(s => s.ChannelId == localRecordingConfiguration.ChannelId);
            localRecordingConfiguration.IsWaiting = status?.IsWaiting ?? false;
            localRecordingConfiguration.IsRecording = status?.IsRecording ?? false;
            return localRecordingConfiguration;
        }

        public ReturnMessageType StartLocalRecordingService()
        {
            // Start is called only when the status is not already Running.
            return ControlService(ServiceControllerStatus.Running, service => service.Start());
        }

        public ReturnMessageType StopLocalRecordingService()
        {
            return ControlService(ServiceControllerStatus.Stopped, service => service.Stop());
        }

        public bool IsLocalRecordingInstalled()
        {
            try
            {
                // The name is compared exactly, including case.
                return ServiceController.GetServices().Any(s => s.ServiceName == ServiceName);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error looking for the local recording service");
                return false;
            }
        }

        private ReturnMessageType ControlService(ServiceControllerStatus wanted, Action<ServiceController> change)
        {
            try
            {
                using (var service = new ServiceController(ServiceName))
                {
                    // Only the exact wanted status counts, so a StartPending service still gets
                    // Start, and any exception from it is logged and gives Error.
                    if (service.Status == wanted)
                        return ReturnMessageType.AlreadyDone;
                    change(service);
                    // After 30 seconds the wait throws a timeout exception, which is caught below
                    // and reported as Error even though the service may still reach that status
                    // later.
                    service.WaitForStatus(wanted, TimeSpan.FromSeconds(30));
                    return ReturnMessageType.Success;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error taking the local recording service to {0}", wanted);
                return ReturnMessageType.Error;
            }
        }

        /// <summary>
        /// The default of T when the service cannot be reached.
        /// </summary>
        private static T CallService<T>(Func<ILocalRecordingServiceContract, T> call)
        {
            // A new factory for each call, aborted in the finally block whatever happens.
            var factory = new ChannelFactory<ILocalRecordingServiceContract>(ServiceBinding, new EndpointAddress(ServiceAddress));
            // Saved before any WCF work so the finally block can put it back.
            var ambientTransaction = Transaction.Current;
            try
            {
                var channel = factory.CreateChannel();
                var result = call(channel);
                ((IClientChannel)channel).Close();
                return result;
            }
            catch (Exception ex)
            {
                _logger.Warn("Local recording service not reached: {0}", ex.Message);
                // default(T) is false for bool and null for lists, and the public callers map
                // these to their own fallbacks.
                return default(T);
            }
            finally
            {
                // Mono's client leaves a transaction of its own as the thread's ambient one, which
                // the next database work of the thread would join and never end.
                Transaction.Current = ambientTransaction;
                // Aborts the channel too.
                factory.Abort();
            }
        }
        #endregion

        #region Configurations
        public Task<bool> CreateOrUpdate(LocalRecordingConfiguration localRecordingConfiguration)
        {
            return Task.Run(() =>
            {
                // The service is told only after a successful save. Its answer is ignored, so an
                // unreachable service still gives true.
                if (!Save(context => SaveConfiguration(context, localRecordingConfiguration)))
                    return false;
                CallService(service => { service.RefreshConfiguration(localRecordingConfiguration.ChannelId); return true; });
                return true;
            });
        }

        public bool CreateOrUpdate(List<LocalRecordingConfiguration> listLocalRecordingConfiguration)
        {
            // All configurations are saved in one context with one SaveChanges, so if one fails
            // none is saved.
            if (!Save(context => listLocalRecordingConfiguration.ForEach(c => SaveConfiguration(context, c))))
                return false;
            // A single service call refreshes every channel in turn.
            CallService(service => { listLocalRecordingConfiguration.ForEach(c => service.RefreshConfiguration(c.ChannelId)); return true; });
            return true;
        }

        /// <summary>
        /// A configuration shares its channel's id; its schedules are replaced by copies of the ones
        /// given, so an edited copy of a configuration saves as well as the stored one.
        /// </summary>
        private static void SaveConfiguration(DatabaseContext context, LocalRecordingConfiguration configuration)
        {
            // The copies have no ids, so they are inserted as new rows while the given objects are
            // never attached to this context.
            var schedules = configuration.Schedules.Select(s => new Schedule
            {
                DayOfWeek = s.DayOfWeek,
                TimePeriods = s.TimePeriods.Select(p => new TimePeriod { PeriodType = p.PeriodType, StartTime = p.StartTime, EndTime = p.EndTime, DayOfWeek = p.DayOfWeek }).ToList()
            }).ToList();

            // Looked up by channel id, which is also the configuration's id. Schedules and periods
            // are included so the old ones can be removed below.
            var stored = context.LocalRecordingConfiguration.Include(c => c.Schedules.Select(s => s.TimePeriods)).FirstOrDefault(c => c.Id == configuration.ChannelId);
            if (stored == null)
            {
                // A channel that has no configuration yet gets a new one, attached to the channel
                // row read from this context.
                stored = new LocalRecordingConfiguration { ChannelId = configuration.ChannelId, Channel = context.Channel.Find(configuration.ChannelId) };
                context.LocalRecordingConfiguration.Add(stored);
            }
            else
            {
                // The old periods and schedules are both removed, so replacing them leaves no
                // orphaned rows.
                context.TimePeriod.RemoveRange(stored.Schedules.SelectMany(s => s.TimePeriods).ToList());
                context.Schedule.RemoveRange(stored.Schedules.ToList());
            }
            // Only these two flags and the schedules are copied; other fields of the given
            // configuration are not saved.
            stored.IsEnabled = configuration.IsEnabled;
            stored.IsExtra = configuration.IsExtra;
            stored.Schedules = schedules;
        }

        public bool DeleteConfiguration(long id)
        {
            // For an unknown id Find gives null and Remove throws, which Save logs and reports as
            // false.
            if (!Save(context => context.LocalRecordingConfiguration.Remove(context.LocalRecordingConfiguration.Find(id))))
                return false;
            CallService(service => { service.RefreshConfiguration(id); return true; });
            return true;
        }

        public bool DeleteTimePeriod(long id)
        {
            // As with configurations, an unknown id makes the save fail and return false.
            return Save(context => context.TimePeriod.Remove(context.TimePeriod.Find(id)));
        }

        public void DeleteTimePeriods(IEnumerable<TimePeriod> timePeriods)
        {
            var ids = timePeriods.Select(p => p.Id).ToList();
            // Ids with no row are skipped, and the result of the save is not returned.
            Save(context => context.TimePeriod.RemoveRange(context.TimePeriod.Where(p => ids.Contains(p.Id)).ToList()));
        }

        public int RemainingRecordingLimit()
        {
            using (var context = NewContext())
            {
                // The result goes below zero when more than RecordingLimit configurations are
                // enabled.
                return RecordingLimit - context.LocalRecordingConfiguration.Count(c => c.IsEnabled);
            }
        }

        public LocalRecordingConfiguration GetById(long id)
        {
            return Configurations(q => q.Where(c => c.Id == id)).FirstOrDefault();
        }

        public LocalRecordingConfiguration GetByChannelId(long channelId)
        {
            return Configurations(q => q.Where(c => c.ChannelId == channelId)).FirstOrDefault();
        }

        public List<LocalRecordingConfiguration> GetAll()
        {
            return Configurations(q => q);
        }

        public List<LocalRecordingConfiguration> GetAllEnabled()
        {
            return Configurations(q => q.Where(c => c.IsEnabled));
        }

        public bool HasEnabled()
        {
            using (var context = NewContext())
            {
                return context.LocalRecordingConfiguration.Any(c => c.IsEnabled);
            }
        }

        private List<LocalRecordingConfiguration> Configurations(Func<IQueryable<LocalRecordingConfiguration>, IQueryable<LocalRecordingConfiguration>> filter)
        {
            using (var context = NewContext())
            {
                // Channel, device, schedules and periods are loaded eagerly, because lazy loading
                // is off and the context is disposed on return.
                return filter(context.LocalRecordingConfiguration.Include(c => c.Channel.Device).Include(c => c.Schedules.Select(s => s.TimePeriods))).ToList();
            }
        }
        #endregion

        #region Drives
        public bool CreateOrUpdate(LocalRecordingDrive localRecordingDrive)
        {
            return Save(context =>
            {
                // The folder is created before the row is saved. CreateDirectory does nothing for
                // a folder that exists, and an exception from it aborts the save.
                Directory.CreateDirectory(localRecordingDrive.Path);
                context.AddOrAttach(localRecordingDrive);
            });
        }

        public void ReloadDbDrive(LocalRecordingDrive drive)
        {
            using (var context = NewContext())
            {
                // The stored path and sizes are copied onto the given instance, which is left
                // unchanged if the row is gone.
                var stored = context.LocalRecordingDrive.Find(drive.Id);
                if (stored == null)
                    return;
                drive.Path = stored.Path;
                drive.UsedSize = stored.UsedSize;
                drive.TotalSize = stored.TotalSize;
            }
        }

        public bool DeleteDrive(long id, bool deleteFromDisk)
        {
            LocalRecordingDrive drive;
            using (var context = NewContext())
            {
                // Read in a context that is disposed at once, so the drive is detached when its
                // state is set below.
                drive = context.LocalRecordingDrive.Find(id);
            }
            if (drive == null)
                return false;

            // The running service stops what records to the drive before it empties it.
            if (!CallService(service => { service.FreeDriveAllocation(id, drive, deleteFromDisk); return true; }))
            {
                // When the service cannot be reached, the drive's rows and files are cleared here
                // instead, and the call waits for that before the drive row is deleted.
                RemoveAllFilesFromDrive(drive, deleteFromDisk).Wait();
            }
            // Marking the detached drive Deleted in a new context deletes its row by key.
            return Save(context => context.Entry(drive).State = EntityState.Deleted);
        }

        public Task<List<LocalRecordingDrive>> UpdateLocalRecordingDrives()
        {
            // Runs on the thread pool, because measuring folders walks every file.
            return Task.Run(() => UpdateDrives());
        }

        public List<LocalRecordingDrive> GetAllDbDrives()
        {
            using (var context = NewContext())
            {
                return context.LocalRecordingDrive.ToList();
            }
        }

        public List<LocalRecordingDrive> GetAllDrives()
        {
            // A copy, so callers can enumerate it while an update replaces the list.
            return _drives.ToList();
        }

        /// <summary>
        /// Measures the recordings folder of each drive and the free space of its disk.
        /// </summary>
        private List<LocalRecordingDrive> UpdateDrives()
        {
            using (var context = NewContext())
            {
                var drives = context.LocalRecordingDrive.ToList();
                foreach (var drive in drives)
                {
                    drive.UsedSize = FileUtils.GetFolderSize(drive.Path);
                    var free = FileUtils.GetFreeDiskSize(drive.Path);
                    // A negative free size means the disk could not be read: the drive is marked
                    // faulted and its available size is set to 0, so -1 gives IsFaulted true and
                    // AvailableSize 0.
                    drive.IsFaulted = free < 0;
                    drive.AvailableSize = Math.Max(free, 0);
                }
                // The measured sizes are written back to the rows before this list becomes the
                // cached one.
                context.SaveChanges();
                _drives = drives;
                return drives;
            }
        }

        private static bool HasRoom(LocalRecordingDrive drive, long threshold)
        {
            // All three must hold: the drive is not faulted, its quota leaves more than threshold,
            // and the disk has more than threshold free. For example, TotalSize 100 and UsedSize
            // 80 with a threshold of 10 gives 90 < 100, which passes the quota test.
            return !drive.IsFaulted && drive.UsedSize + threshold < drive.TotalSize && drive.AvailableSize > threshold;
        }

        private static bool IsOnDrive(Video video, LocalRecordingDrive drive)
        {
            // A prefix test against the drive's full path, ignoring case; a relative drive path is
            // first resolved against the current directory.
            return video.VideoSrc != null && video.VideoSrc.StartsWith(Path.GetFullPath(drive.Path), StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Recording
        /// <summary>
        /// Records to the drive with most room left; null when no drive has room. An offline device
        /// faults the task with the adapter's exception inside an AggregateException.
        /// </summary>
        public Task<LocalRecordingDrive> HandleStartChannelRecording(long channelId, StreamType streamType, AlarmType? alarmType = null, bool isMainStream = true)
        {
            return Task.Run(() =>
            {
                // A channel that is already recording is stopped and its row closed before a new
                // file starts.
                if (_recordings.ContainsKey(channelId))
                    HandleStopChannelRecording(channelId).Wait();

                // Takes the drive with the most quota left among those with room. Drives at 100
                // total with 40 used and 200 total with 150 used leave 60 and 50, so the first one
                // is chosen.
                var drive = UpdateDrives().Where(d => HasRoom(d, LocalRecordingDrive.FullThreshold)).OrderByDescending(d => d.TotalSize - d.UsedSize).FirstOrDefault();
                if (drive == null)
                {
                    _logger.Warn("No drive has room to record channel id {0}", channelId);
                    return null;
                }

                Channel channel;
                using (var context = NewContext())
                {
                    // First throws for an unknown channel id, which faults the task.
                    channel = context.Channel.Include(c => c.Device).First(c => c.Id == channelId);
                }
                var now = DateTime.Now;
                var video = new Video
                {
                    VideoSrc = FileUtils.GetFilePath(channel, drive.Path, now),
                    ChannelName = channel.Name,
                    ChannelId = channel.Id,
                    Channel = channel,
                    StartDateTime = now,
                    EndDateTime = now,
                    CreatedAt = now,
                    IsRecording = true,
                    IsLocalMedia = false,
                    Type = alarmType.HasValue ? VideoType.Alarm : VideoType.Regular,
                    AlarmType = alarmType,
                    StreamType = isMainStream ? streamType : StreamType.Sub
                };
                video.Name = FileUtils.GetFileName(video.VideoSrc);

                // Known before its file is, so that no cleanup takes the file for one nobody wrote.
                _recordings[channelId] = video;
                // If the adapter fails, the channel is taken out again and the exception is
                // rethrown, so no row is saved for a recording that never started.
                try
                {
                    // Run keeps an exception the adapter throws at once as deep as one its task ends with.
                    Task.Run(() => _cameraSDKs[channel.Device.Manufacturer].StartChannelRecording(video)).Wait();
                }
                catch
                {
                    _recordings.TryRemove(channelId, out _);
                    throw;
                }
                // The row is saved only after the adapter has started. If this save fails, it is
                // logged by Save and the recording still goes on.
                SaveVideo(video, EntityState.Added);
                return drive;
            });
        }

        /// <summary>
        /// Goes on with the file the channel records while its drive has room; otherwise the
        /// channel starts again on another drive.
        /// </summary>
        public async Task<LocalRecordingDrive> KeepChannelRecording(long channelId, StreamType streamType, AlarmType? alarmType = null, bool isMainStream = true)
        {
            // Without a current recording the call goes straight to a fresh start.
            if (_recordings.TryGetValue(channelId, out var video))
            {
                // Sizes are measured again, and the current video's drive is found by its path
                // prefix.
                var drive = (await UpdateLocalRecordingDrives()).FirstOrDefault(d => IsOnDrive(video, d));
                if (drive != null && HasRoom(drive, LocalRecordingDrive.FullThreshold))
                    return drive;
                // The old file is closed and saved before the next one starts on whichever drive
                // then has the most room.
                await HandleStopChannelRecording(channelId);
            }
            return await HandleStartChannelRecording(channelId, streamType, alarmType, isMainStream);
        }

        public Task HandleStopChannelRecording(long channelId)
        {
            return Task.Run(() =>
            {
                if (!_recordings.TryRemove(channelId, out var video))
                    return;
                try
                {
                    // An adapter failure is logged and the row is still closed, so a stopped
                    // channel is not left marked as recording.
                    _cameraSDKs[video.Channel.Device.Manufacturer].StopChannelRecording(video).Wait();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error stopping the recording of channel id {0}", channelId);
                }
                video.IsRecording = false;
                video.EndDateTime = DateTime.Now;
                // A missing file gives a size of 0 instead of throwing.
                video.TotalSize = File.Exists(video.VideoSrc) ? new FileInfo(video.VideoSrc).Length : 0;
                SaveVideo(video, EntityState.Modified);
            });
        }

        public List<Video> GetLocalRecordingByTime(Channel channel, DateTime start, DateTime end)
        {
            using (var context = NewContext())
            {
                // The overlap test includes a video that starts by end and either ends at start or
                // later or is still recording. With a window from 10:00 to 11:00, a video running
                // from 9:30 to 10:15 is included and one from 8:00 to 9:00 is not.
                return context.Video.Where(v => !v.IsLocalMedia && v.ChannelId == channel.Id && v.StartDateTime <= end && (v.EndDateTime >= start || v.IsRecording))
                    .OrderBy(v => v.StartDateTime).ToList();
            }
        }

        public bool IsVideoOnDisk(Video video)
        {
            return !string.IsNullOrEmpty(video.VideoSrc) && File.Exists(video.VideoSrc);
        }

        private void SaveVideo(Video video, EntityState state)
        {
            Save(context =>
            {
                // The channel is attached as an existing row, so saving the video never inserts a
                // copy of it.
                context.Channel.Attach(video.Channel);
                context.Entry(video).State = state;
                // A stop keeps the row's channel: an imported backup gives a recording the new one.
                if (state == EntityState.Modified)
                    context.Entry(video).Property(v => v.ChannelId).IsModified = false;
            });
        }
        #endregion

        #region Cleanup
        /// <summary>
        /// Deletes the oldest recordings of each drive past its limit until the drive has room.
        /// </summary>
        public Task FreeLocalRecordingSpace()
        {
            return Deletion(() =>
            {
                // Only readable drives that lack room at the delete threshold are worked on.
                foreach (var drive in UpdateDrives().Where(d => !d.IsFaulted && !HasRoom(d, LocalRecordingDrive.DeleteThreshold)))
                {
                    // Oldest first. After each delete the sizes are adjusted in memory, so the
                    // loop stops as soon as there is room without measuring the folder again.
                    foreach (var video in RecordedVideos().Where(v => IsOnDrive(v, drive)).OrderBy(v => v.StartDateTime))
                    {
                        if (HasRoom(drive, LocalRecordingDrive.DeleteThreshold))
                            break;
                        // The size is read before the delete, and a missing file counts as 0, so
                        // only its row goes.
                        var size = File.Exists(video.VideoSrc) ? new FileInfo(video.VideoSrc).Length : 0;
                        DeleteVideos(new[] { video }, true);
                        drive.UsedSize -= size;
                        drive.AvailableSize += size;
                    }
                }
            });
        }

        /// <summary>
        /// Deletes the recordings that lie on no drive of local recording: those of drives taken
        /// away, and all of them once local recording has no drive left.
        /// </summary>
        public Task DeleteDriveVideos(bool deleteFromDisk = true)
        {
            return Deletion(() =>
            {
                var drives = GetAllDbDrives();
                // With deleteFromDisk false the files are kept and only the rows are deleted.
                DeleteVideos(RecordedVideos().Where(v => !drives.Any(d => IsOnDrive(v, d))), deleteFromDisk);
            });
        }

        public Task RemoveAllFilesFromDrive(LocalRecordingDrive drive, bool deleteFromDisk = true)
        {
            return Deletion(() =>
            {
                // Rows are deleted without touching their files here, because the folder is
                // emptied below when asked, including files that are not recordings.
                DeleteVideos(RecordedVideos().Where(v => IsOnDrive(v, drive)), false);
                if (deleteFromDisk && Directory.Exists(drive.Path))
                {
                    foreach (var file in Directory.GetFiles(drive.Path, "*", SearchOption.AllDirectories))
                        File.Delete(file);
                }
            });
        }

        public Task DeleteRecordingVideos()
        {
            // Deletes both files and rows of every recording that no channel is writing now.
            return Deletion(() => DeleteVideos(RecordedVideos(), true));
        }

        /// <summary>
        /// Deletes the recordings' files (.dav, FileUtils.GetFilePath) on the drives that no video row
        /// knows, the client's downloads and manual recordings being rows too; any other file is kept.
        /// </summary>
        public void CleanupDrives()
        {
            Deletion(() =>
            {
                // Listed before the known files are read: a recording that starts in between is known by then.
                var files = GetAllDbDrives().Where(d => Directory.Exists(d.Path)).SelectMany(d => Directory.GetFiles(d.Path, "*.dav", SearchOption.AllDirectories)).ToList();
                List<Video> videos;
                using (var context = NewContext())
                {
                    videos = context.Video.Where(v => v.VideoSrc != null).ToList();
                }
                // Full paths are compared ignoring case, and the videos being written are included
                // because their rows may not be saved yet.
                var known = new HashSet<string>(videos.Concat(_recordings.Values).Select(v => Path.GetFullPath(v.VideoSrc)), StringComparer.OrdinalIgnoreCase);
                foreach (var file in files.Where(f => !known.Contains(Path.GetFullPath(f))))
                    File.Delete(file);
            }).Wait();
        }

        /// <summary>
        /// Deletes the recording rows whose file is gone.
        /// </summary>
        public void RemoveDeletedLocalRecordings()
        {
            // Deletes rows only, because their files are already gone, and blocks until it is
            // done.
            Deletion(() => DeleteVideos(RecordedVideos().Where(v => !IsVideoOnDisk(v)), false)).Wait();
        }

        public bool IsDeletionInProgress()
        {
            // True while any Deletion task runs, even when several overlap.
            return _deletions > 0;
        }

        private List<Video> RecordingVideos()
        {
            using (var context = NewContext())
            {
                // Every video that is not local media and has a path, whether it is still being
                // written or not.
                return context.Video.Where(v => !v.IsLocalMedia && v.VideoSrc != null).ToList();
            }
        }

        /// <summary>
        /// The recordings no channel is writing now.
        /// </summary>
        private List<Video> RecordedVideos()
        {
            // The ids of the videos being written are left out, so no cleanup deletes a live file
            // or its row.
            var recording = _recordings.Values.Select(v => v.Id).ToList();
            return RecordingVideos().Where(v => !recording.Contains(v.Id)).ToList();
        }

        private void DeleteVideos(IEnumerable<Video> videos, bool deleteFromDisk)
        {
            // Enumerated once, so the query runs a single time for both the files and the rows.
            var list = videos.ToList();
            if (deleteFromDisk)
            {
                foreach (var video in list.Where(IsVideoOnDisk))
                    File.Delete(video.VideoSrc);
            }
            // The rows are deleted by key in one save, and files already deleted above stay
            // deleted even if this save fails.
            Save(context => list.ForEach(v => context.Entry(v).State = EntityState.Deleted));
        }

        private Task Deletion(Action delete)
        {
            // Incremented before the task is queued, so IsDeletionInProgress is true from the
            // moment a deletion is asked for.
            Interlocked.Increment(ref _deletions);
            return Task.Run(() =>
            {
                try
                {
                    delete();
                }
                catch (Exception ex)
                {
                    // Errors are logged and swallowed, so the returned task does not fault.
                    _logger.Error(ex, "Error deleting local recordings");
                }
                finally
                {
                    Interlocked.Decrement(ref _deletions);
                }
            });
        }
        #endregion

        private DatabaseContext NewContext()
        {
            var context = _contextFactory();
            // What is read here outlives its context.
            context.Configuration.LazyLoadingEnabled = false;
            return context;
        }

        /// <summary>
        /// One new context and one SaveChanges per change, so each call saves all of its changes or
        /// none. Exceptions thrown by the change itself are also caught and give false.
        /// </summary>
        private bool Save(Action<DatabaseContext> change)
        {
            try
            {
                using (var context = NewContext())
                {
                    change(context);
                    context.SaveChanges();
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error saving local recording data");
                return false;
            }
        }
    }
}
