/*
 * Backs up and restores the system database and media, and builds the device lists shown when
 * devices are imported or exported. Export reads entities through a proxy-free context, serializes
 * them into one XML entry and zips it with the media files under the export password. Import reads
 * that entry, extracts the media, snapshots the database file, optionally clears the current data,
 * then adds settings, devices, alarms and channel-bound data in that order, because alarms and
 * channel data are matched against the devices just added. A failure after the snapshot restores
 * it. The device list methods compare devices by MAC address, serial number and address.
 */
using Ionic.Zip;
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Serialization;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Export;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Devices.Dto;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.Settings;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    /// <summary>
    /// A backup is a zip, encrypted with its password, holding the system data as XML (device
    /// passwords encrypted with the same password) and, when asked, the photo and video files.
    /// Imported rows get new ids; the channels they point to are found by their device and number.
    /// </summary>
    public class ExportService : IExportService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Name of the XML entry inside the zip; import reads only this entry into memory and
        /// extracts every other file entry as media.
        /// </summary>
        private const string DataEntry = "ValvoTecBackup.xml";
        /// <summary>
        /// Tag of the database snapshot taken before an import; RollbackDatabase expects the
        /// snapshot as DatabaseContext.import.sdf in the data directory.
        /// </summary>
        private const string BackupSuffix = "import";
        // Photos and videos lie flat in two folders of the zip; their names carry their device,
        // channel and time.
        private const string PhotosFolder = "Photos";
        /// <summary>
        /// On import, any entry whose name starts with Photos goes to the photo folder, and every
        /// other non-XML entry goes to the video folder.
        /// </summary>
        private const string VideosFolder = "Videos";
        /// <summary>
        /// One static instance built with the overrides below serves both writing and reading, so
        /// both sides skip the same members. An XmlSerializer made with overrides is not cached by
        /// the framework, so building one per call would generate serialization code each time.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ExportableSystemData), IgnoredMembers());
        /// <summary>
        /// Every method takes a fresh context from this factory and disposes it, so entities
        /// returned by one method are detached from any later context.
        /// </summary>
        private readonly Func<DatabaseContext> _contextFactory;
        private readonly ISystemSettingsService _systemSettingsService;

        public ExportService(Func<DatabaseContext> contextFactory, ISystemSettingsService systemSettingsService)
        {
            _contextFactory = contextFactory;
            _systemSettingsService = systemSettingsService;
        }

        #region Export
        /// <summary>
        /// Reads everything through one proxy-free context, while ExportDevices and ExportAlarms
        /// open their own; photo and video rows are exported only when asked, and videos only when
        /// IsLocalMedia is set.
        /// </summary>
        public void CreateBackupFile(string exportPassword, string archivePath, bool backupPhotos, bool backupVideos)
        {
            using (var context = NewContext())
            {
                // Playlists bring their compositions along, so the separate composition list takes
                // only compositions with no playlist, which keeps each composition once in the
                // XML.
                var data = new ExportableSystemData
                {
                    Version = VersionUtils.ExportFileVersion,
                    SoftwareVersion = VersionUtils.Version,
                    SystemSettings = context.CurrentSystemSettings,
                    LocalRecordingDrives = context.LocalRecordingDrive.ToList(),
                    DeviceGroups = context.DeviceGroup.ToList(),
                    Devices = ExportDevices(exportPassword),
                    UserGroups = context.UserGroup.ToList(),
                    LayoutPlaylists = context.LayoutPlaylist.Include(p => p.LayoutCompositions.Select(c => c.LayoutChannelIndexes)).Include(p => p.LayoutCompositions.Select(c => c.Layout)).ToList(),
                    LayoutCompositions = context.LayoutComposition.Where(c => c.LayoutPlaylist == null).Include(c => c.LayoutChannelIndexes).Include(c => c.Layout).ToList(),
                    Alarms = ExportAlarms(),
                    LocalRecordingConfigurations = context.LocalRecordingConfiguration.Include(c => c.Schedules.Select(s => s.TimePeriods)).ToList(),
                    Maps = context.Map.Include(m => m.MapChannels).ToList(),
                    LPRChannels = context.LPRChannel.ToList(),
                    LPRAccessLists = context.LPRAccessList.ToList(),
                    Photos = backupPhotos ? context.Photo.ToList() : new List<Photo>(),
                    Videos = backupVideos ? context.Video.Where(v => v.IsLocalMedia).ToList() : new List<Video>()
                };

                // The password and AES-256 encryption apply to every entry added afterwards; Zip64
                // is used only when an entry or the archive needs it.
                using (var zip = new ZipFile { Password = exportPassword, Encryption = EncryptionAlgorithm.WinZipAes256, UseZip64WhenSaving = Zip64Option.AsNecessary })
                {
                    // The whole XML is built in memory and stored as one entry.
                    var xml = new MemoryStream();
                    Serializer.Serialize(xml, data);
                    zip.AddEntry(DataEntry, xml.ToArray());
                    // A photo or video row whose file is missing on disk is still exported as a
                    // row; Distinct adds a file shared by several rows only once.
                    foreach (var file in data.Photos.Select(p => p.ImageSrc).Where(File.Exists).Distinct())
                        zip.AddFile(file, PhotosFolder);
                    foreach (var file in data.Videos.Select(v => v.VideoSrc).Where(File.Exists).Distinct())
                        zip.AddFile(file, VideosFolder);
                    zip.Save(archivePath);
                }
            }
        }

        public SystemSettings ExportSystemSettings()
        {
            return _systemSettingsService.GetCurrentSettings();
        }

        /// <summary>
        /// Filtering happens in memory after every alarm is loaded: a null id list returns all
        /// alarms and an empty list returns none.
        /// </summary>
        public List<Alarm> ExportAlarms(List<long> alarmIds = null)
        {
            using (var context = NewContext())
            {
                // Loaded first, the devices fill in those of the device actions too.
                context.Device.Load();
                return context.Alarm.Include(a => a.AlarmSources.Select(s => s.Device)).Include(a => a.Actions).Include(a => a.Schedules.Select(s => s.TimePeriods))
                    .ToList().Where(a => alarmIds == null || alarmIds.Contains(a.Id)).ToList();
            }
        }

        /// <summary>
        /// Each device carries its password encrypted with the key, in ExportEncryptedPassword.
        /// </summary>
        public List<Device> ExportDevices(string encryptionKey, List<long> deviceIds = null)
        {
            // Same id rule as ExportAlarms: null means all devices, and an empty list means none.
            var devices = GetDevices().Where(d => deviceIds == null || deviceIds.Contains(d.Id)).ToList();
            // Devices without a password get no ExportEncryptedPassword, so ImportDevices will not
            // try to decrypt one for them; the encrypted bytes are stored as Base64 so they fit in
            // XML text.
            foreach (var device in devices.Where(d => d.Password != null))
                device.ExportEncryptedPassword = Convert.ToBase64String(PasswordUtils.EncryptXmlPassword(device.Password, encryptionKey));
            return devices;
        }

        /// <summary>
        /// Loads devices with their channels, PTZ tours and presets, extra IPs, and the group with
        /// its devices. The context is disposed without saving, so ExportDevices can set the
        /// encrypted password on these devices without touching the database.
        /// </summary>
        public List<Device> GetDevices()
        {
            using (var context = NewContext())
            {
                return context.Device.Include(d => d.Channels.Select(c => c.PtzTours.Select(t => t.PresetList))).Include(d => d.ExtraIp).Include(d => d.DeviceGroup.Devices).ToList();
            }
        }
        #endregion

        #region Import
        /// <summary>
        /// Only a wrong zip password is reported through WrongPassword, and other errors while
        /// reading the archive propagate. Any error after the snapshot is logged and rolled back,
        /// and OperationResult is never set to true.
        /// </summary>
        public ImportResults ImportBackupFile(string password, string archivePath, bool isReplace)
        {
            var results = new ImportResults();
            ExportableSystemData data;
            Version version;
            // These are the settings from before the import; ImportChannelData later builds media
            // paths from them, not from the imported ones.
            var settings = _systemSettingsService.GetCurrentSettings();
            try
            {
                using (var zip = ZipFile.Read(archivePath))
                using (var stream = new MemoryStream())
                {
                    zip[DataEntry].ExtractWithPassword(stream, password);
                    stream.Position = 0;
                    data = (ExportableSystemData)Serializer.Deserialize(stream);
                    // A file with no Version is read as the current export format.
                    version = new Version(data.Version ?? VersionUtils.ExportFileVersion);
                    // Into the backup's folders, which the import stores and the rows are made from; where this
                    // computer cannot make one (another's drive), into the current one, as the import goes on.
                    string Folder(string backup, string current) { try { Directory.CreateDirectory(backup); return backup; } catch (Exception) { return current; } }
                    // For example, a backup whose photo directory was D:\Photos extracts there
                    // when that directory can be created, and into the current photo directory
                    // otherwise.
                    var (photos, videos) = (Folder(data.SystemSettings.PhotoDirectory, settings.PhotoDirectory), Folder(data.SystemSettings.RecordingDirectory, settings.RecordingDirectory));
                    foreach (var entry in zip.Where(e => !e.IsDirectory && e.FileName != DataEntry))
                    {
                        // Each entry keeps its path inside the zip below the chosen folder, and
                        // DoNotOverwrite leaves an existing file untouched, so importing the same
                        // backup twice keeps the first copies.
                        entry.ExtractWithPassword(entry.FileName.StartsWith(PhotosFolder) ? photos : videos, ExtractExistingFileAction.DoNotOverwrite, password);
                    }
                }
            }
            catch (BadPasswordException)
            {
                results.WrongPassword = true;
                return results;
            }

            // The database file is copied before any change; success deletes the copy, and any
            // failure below restores it.
            FileUtils.BackupDatabase(BackupSuffix);
            var recordings = new List<Video>();
            try
            {
                // Replace mode clears the current data first and sets the service recordings aside
                // to reattach later; merge mode adds to what exists, and AddDevices skips devices
                // already registered.
                if (isReplace)
                    recordings = DeleteSystemData();
                ImportSettings(data.SystemSettings);
                // Added, the file's channels take new ids; what points to a channel in the file names its old one.
                var fileChannelIds = data.Devices.SelectMany(d => d.Channels).ToDictionary(c => c, c => c.Id);
                // Waited synchronously because alarms and channel data are matched against the
                // devices it adds. A device password that cannot be decrypted throws here, wrapped
                // in an AggregateException by Wait, and the whole import is rolled back.
                ImportDevices(data.Devices, password, version).Wait();
                // Alarms whose devices are missing are reported back and are not treated as a
                // failure.
                results.InvalidAlarms = ImportAlarms(data.Alarms, version);
                ImportChannelData(data, settings, recordings, fileChannelIds);
                results.OperationResult = true;
                // Deleted only on success; after a failure RollbackDatabase consumes the snapshot
                // instead.
                FileUtils.DeleteDatabaseBackup(BackupSuffix);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error importing the backup {0}", archivePath);
                // Restores the database file and reloads the system settings, so the values
                // written by ImportSettings are dropped from memory too.
                RollbackDatabase();
            }
            return results;
        }

        /// <summary>
        /// Alarms whose sources are devices not registered here are not imported; they are
        /// returned.
        /// </summary>
        public List<Alarm> ImportAlarms(List<Alarm> alarmList, Version exportFileVersion)
        {
            // All valid alarms are saved in one SaveChanges at the end, so one failing alarm
            // stores none of them; IsSame is tried against every stored device, including those
            // just imported.
            var invalid = new List<Alarm>();
            using (var context = _contextFactory())
            {
                var devices = context.Device.ToList();
                foreach (var alarm in alarmList)
                {
                    // A source or device action with no device finds no match either, so it makes
                    // its alarm invalid.
                    var sources = alarm.AlarmSources.Select(s => new { Source = s, Device = devices.FirstOrDefault(d => s.Device != null && d.IsSame(s.Device)) }).ToList();
                    var actionDevices = alarm.Actions.OfType<DeviceAction>().Select(a => new { Action = a, Device = devices.FirstOrDefault(d => a.Device != null && d.IsSame(a.Device)) }).ToList();
                    if (sources.Any(s => s.Device == null) || actionDevices.Any(a => a.Device == null))
                    {
                        invalid.Add(alarm);
                        continue;
                    }
                    // Replaced by the stored device tracked by this context, so adding the alarm
                    // links existing device rows instead of inserting the deserialized copies.
                    sources.ForEach(s => s.Source.Device = s.Device);
                    actionDevices.ForEach(a => a.Action.Device = a.Device);
                    context.Alarm.Add(alarm);
                }
                context.SaveChanges();
            }
            return invalid;
        }

        /// <summary>
        /// Devices already registered are skipped; the others join the group of their name, or the
        /// default group. Completes with the devices added.
        /// </summary>
        public Task<List<Device>> ImportDevices(List<Device> devices, string encryptionKey, Version exportFileVersion)
        {
            // Runs on a pool thread, and devices without an encrypted password keep whatever
            // Password they came with. All decryption happens before AddDevices, so one bad
            // password throws ExportException, faults the task and adds no device at all.
            return Task.Run(() =>
            {
                foreach (var device in devices.Where(d => !string.IsNullOrEmpty(d.ExportEncryptedPassword)))
                {
                    string password = null;
                    try
                    {
                        // A CryptographicException leaves password null and ends in the
                        // ExportException below; a malformed Base64 string throws its own
                        // FormatException instead.
                        password = PasswordUtils.DecryptXmlPassword(Convert.FromBase64String(device.ExportEncryptedPassword), encryptionKey, exportFileVersion);
                    }
                    catch (CryptographicException)
                    {
                    }
                    device.Password = password ?? throw new ExportException("ErrorPassword");
                }
                return AddDevices(devices);
            });
        }

        /// <summary>
        /// Marks every device as cloud-enabled, including those AddDevices then skips as already
        /// registered; a failure is logged and completes the task with false instead of faulting
        /// it.
        /// </summary>
        public Task<bool> ImportCloudDevices(List<Device> devices)
        {
            return Task.Run(() =>
            {
                try
                {
                    devices.ForEach(d => d.IsCallazoCloudEnabled = true);
                    AddDevices(devices);
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error importing cloud devices");
                    return false;
                }
            });
        }

        /// <summary>
        /// Puts back the database as it was when the last import began.
        /// </summary>
        public void RollbackDatabase()
        {
            // The folder comes from the AppDomain's DataDirectory value; with no snapshot present
            // nothing happens, so a second call after a rollback does nothing.
            var folder = AppDomain.CurrentDomain.GetData("DataDirectory").ToString();
            var backup = Path.Combine(folder, $"DatabaseContext.{BackupSuffix}.sdf");
            if (!File.Exists(backup))
                return;
            // The live database file is overwritten with the snapshot, the snapshot is deleted,
            // and the settings are reloaded from the restored data.
            File.Copy(backup, Path.Combine(folder, "DatabaseContext.sdf"), true);
            File.Delete(backup);
            _systemSettingsService.ReloadSystemSettings();
        }

        /// <summary>
        /// Devices matching a stored one by IsSame are neither added nor returned, so the returned
        /// list is exactly what was inserted.
        /// </summary>
        private List<Device> AddDevices(List<Device> devices)
        {
            using (var context = _contextFactory())
            {
                var stored = context.Device.ToList();
                var added = devices.Where(d => !stored.Any(s => s.IsSame(d))).ToList();
                foreach (var device in added)
                {
                    var groupName = device.DeviceGroup?.Name;
                    // The group is looked up by name: first among groups added earlier in this
                    // loop, then in the database. Failing both, the device's own deserialized
                    // group is inserted as new, and the default group is used only when the device
                    // has none. For example, two new devices in an unknown group Lobby share one
                    // new Lobby row.
                    device.DeviceGroup = context.DeviceGroup.Local.FirstOrDefault(g => g.Name == groupName) ?? context.DeviceGroup.FirstOrDefault(g => g.Name == groupName) ?? device.DeviceGroup ?? context.DefaultGroup;
                    // A null ExtraIp becomes an empty list before the device is added.
                    device.ExtraIp = device.ExtraIp ?? new List<ExtraIp>();
                    context.Device.Add(device);
                }
                context.SaveChanges();
                return added;
            }
        }

        /// <summary>
        /// The local recording service's recordings are in no backup: they are kept, with no channel,
        /// and returned with the channels and devices they had.
        /// </summary>
        private List<Video> DeleteSystemData()
        {
            using (var context = _contextFactory())
            {
                // Read untracked, with channel and device, so their channel number and device
                // survive the deletions below and can be matched again later.
                var recordings = context.Video.AsNoTracking().Include(v => v.Channel.Device).Where(v => !v.IsLocalMedia && v.ChannelId != null).ToList();
                // The tracked rows lose their channel here, so they no longer reference the
                // channels removed below.
                context.Video.Where(v => !v.IsLocalMedia && v.ChannelId != null).ToList().ForEach(v => v.ChannelId = null);
                context.Alarm.RemoveRange(context.Alarm);
                context.LayoutPlaylist.RemoveRange(context.LayoutPlaylist);
                context.LayoutComposition.RemoveRange(context.LayoutComposition);
                context.Layout.RemoveRange(context.Layout);
                // Child maps are removed and saved first, so no parent is deleted while a child
                // still points at it.
                context.Map.RemoveRange(context.Map.Where(m => m.ParentMapId != null));
                context.SaveChanges();
                context.Map.RemoveRange(context.Map);
                context.LPRChannel.RemoveRange(context.LPRChannel);
                context.LPRAccessList.RemoveRange(context.LPRAccessList);
                // Saved before the devices go: their delete cascades to the LPR channels first.
                context.SaveChanges();
                // Alarm channels point at their device without cascading, so they go first.
                context.AlarmChannel.RemoveRange(context.AlarmChannel);
                context.Device.RemoveRange(context.Device);
                // Every group except the one named DefaultGroup is removed; devices imported
                // without a group fall back to the default group in AddDevices.
                context.DeviceGroup.RemoveRange(context.DeviceGroup.Where(g => g.Name != "DefaultGroup"));
                context.SaveChanges();
                return recordings;
            }
        }

        /// <summary>
        /// The values of the file, but not its salts and secrets, which the file does not carry.
        /// </summary>
        private void ImportSettings(SystemSettings imported)
        {
            // Copies every mapped property of the single tracked settings row from the file by
            // name through reflection, except the kept ones. Id is among the kept names, so the
            // row is updated in place rather than replaced.
            using (var context = _contextFactory())
            {
                var settings = context.CurrentSystemSettings;
                var entry = context.Entry(settings);
                var kept = new[] { nameof(SystemSettings.Id), nameof(SystemSettings.Salt), nameof(SystemSettings.CloudSalt), nameof(SystemSettings.EncryptedDevicePassword), nameof(SystemSettings.EncryptedEmailPassword),
                    nameof(SystemSettings.EncryptedPassword), nameof(SystemSettings.EncryptedCloudPassword), nameof(SystemSettings.EncryptedAccessControlPassword), nameof(SystemSettings.CloudUsername), nameof(SystemSettings.DefaultDeviceUser) };
                foreach (var name in entry.CurrentValues.PropertyNames.Except(kept))
                    entry.CurrentValues[name] = typeof(SystemSettings).GetProperty(name).GetValue(imported);
                context.SaveChanges();
            }
            // Reloaded after saving so the settings service reflects the imported values.
            _systemSettingsService.ReloadSystemSettings();
        }

        /// <summary>
        /// Access lists, drives, user groups, and what points to channels: layouts, maps, LPR,
        /// local recording, photos and videos; the recordings kept go to the channel of the same number
        /// of the same device.
        /// </summary>
        private void ImportChannelData(ExportableSystemData data, SystemSettings settings, List<Video> recordings, Dictionary<Model.Devices.Channel, long> fileChannelIds)
        {
            // Everything is added to this one context and saved once at the end, so a failure
            // stores none of it.
            using (var context = _contextFactory())
            {
                var stored = context.Device.Include(d => d.Channels).ToList();
                // The device of the same name first: others may share an address.
                Device Match(Device device) => stored.FirstOrDefault(s => s.Name == device.Name) ?? stored.FirstOrDefault(s => s.IsSame(device));
                // Maps each old channel id in the file to the new id of the channel with the same
                // number on the matching stored device. Unmatched channels are left out, and for a
                // repeated old id the first mapping wins. For example, old id 12, which is channel
                // 3 of device Gate, maps to the id of channel 3 of the stored Gate.
                var channelIds = data.Devices.SelectMany(d => d.Channels.Select(c => new { Old = fileChannelIds[c], New = Match(d)?.GetChannelByNumber(c.Number)?.Id }))
                    .Where(c => c.New != null).GroupBy(c => c.Old).ToDictionary(c => c.Key, c => c.First().New.Value);
                // Everything below that points at a channel is dropped when its old id is not in
                // the map, except videos, which are kept without a channel.
                bool Known(long channelId) => channelIds.ContainsKey(channelId);

                // Access lists go in as new rows, keyed by their id in the file so the LPR
                // channels below can find their black and white lists; Add returns the entity it
                // adds.
                var accessLists = data.LPRAccessLists.ToDictionary(l => l.Id, l => context.LPRAccessList.Add(l));
                // Drives already present by path and user groups already present by name are not
                // added again.
                context.LocalRecordingDrive.AddRange(data.LocalRecordingDrives.Where(d => !context.LocalRecordingDrive.Any(s => s.Path == d.Path)));
                context.UserGroup.AddRange(data.UserGroups.Where(g => !context.UserGroup.Any(s => s.Name == g.Name)));

                foreach (var composition in data.LayoutPlaylists.SelectMany(p => p.LayoutCompositions).Concat(data.LayoutCompositions))
                {
                    // Indexes to unknown channels are dropped and the rest are moved to the new
                    // ids, so a composition may come in with fewer entries than it had.
                    composition.LayoutChannelIndexes = composition.LayoutChannelIndexes.Where(i => Known(i.ChannelId)).ToList();
                    composition.LayoutChannelIndexes.ForEach(i => i.ChannelId = channelIds[i.ChannelId]);
                }
                // Adding a playlist adds its compositions too; the standalone compositions are
                // added separately.
                context.LayoutPlaylist.AddRange(data.LayoutPlaylists);
                context.LayoutComposition.AddRange(data.LayoutCompositions);

                foreach (var map in data.Maps)
                {
                    map.MapChannels = map.MapChannels.Where(m => Known(m.ChannelId)).ToList();
                    map.MapChannels.ForEach(m => m.ChannelId = channelIds[m.ChannelId]);
                    // Parents are relinked by object using the file's ids, because inserting gives
                    // every map a new id.
                    map.ParentMap = data.Maps.FirstOrDefault(p => p.Id == map.ParentMapId);
                }
                context.Map.AddRange(data.Maps);

                // An LPR channel's id is its channel's id, so it takes the new channel id; it is
                // skipped when that channel already has an LPR row, as can happen in a merge
                // import.
                foreach (var lprChannel in data.LPRChannels.Where(l => Known(l.Id) && context.LPRChannel.Find(channelIds[l.Id]) == null))
                {
                    lprChannel.Id = channelIds[lprChannel.Id];
                    // A list is linked only when the file holds one with that id; otherwise the
                    // link is null.
                    lprChannel.Blacklist = lprChannel.BlacklistId.HasValue && accessLists.ContainsKey(lprChannel.BlacklistId.Value) ? accessLists[lprChannel.BlacklistId.Value] : null;
                    lprChannel.Whitelist = lprChannel.WhitelistId.HasValue && accessLists.ContainsKey(lprChannel.WhitelistId.Value) ? accessLists[lprChannel.WhitelistId.Value] : null;
                    // Alarm channels start empty, and secondary channels are not carried over.
                    lprChannel.AlarmChannels = new List<AlarmChannel>();
                    lprChannel.SecondaryChannels = null;
                    context.LPRChannel.Add(lprChannel);
                }

                // A new configuration is built for the new channel, only when that channel has
                // none, with its schedules produced by CloneSchedules.
                foreach (var configuration in data.LocalRecordingConfigurations.Where(c => Known(c.ChannelId)))
                {
                    var channel = context.Channel.Find(channelIds[configuration.ChannelId]);
                    if (context.LocalRecordingConfiguration.Find(channel.Id) == null)
                        context.LocalRecordingConfiguration.Add(new LocalRecordingConfiguration { ChannelId = channel.Id, Channel = channel, IsEnabled = configuration.IsEnabled, IsExtra = configuration.IsExtra, Schedules = configuration.CloneSchedules(configuration.Schedules, false) });
                }

                // Photos on unknown channels are dropped, while videos are kept with no channel.
                foreach (var photo in data.Photos.Where(p => Known(p.ChannelId)))
                {
                    photo.ChannelId = channelIds[photo.ChannelId];
                    // Rebuilt from the file name alone under the current photo directory; for
                    // example, C:\Data and cam1.jpg give C:\Data\Photos\cam1.jpg.
                    photo.ImageSrc = Path.Combine(settings.PhotoDirectory, PhotosFolder, Path.GetFileName(photo.ImageSrc));
                    context.Photo.Add(photo);
                }
                foreach (var video in data.Videos)
                {
                    video.ChannelId = video.ChannelId.HasValue && Known(video.ChannelId.Value) ? channelIds[video.ChannelId.Value] : (long?)null;
                    video.VideoSrc = Path.Combine(settings.RecordingDirectory, VideosFolder, Path.GetFileName(video.VideoSrc));
                    context.Video.Add(video);
                }
                // Empty unless in replace mode. A recording is matched the same way as the channel
                // map (device by name, else by IsSame, then channel by number), and no match
                // leaves it without a channel.
                foreach (var recording in recordings)
                {
                    // The running service may have deleted one since (a full drive frees its oldest).
                    var row = context.Video.Find(recording.Id);
                    if (row != null)
                        row.ChannelId = Match(recording.Channel.Device)?.GetChannelByNumber(recording.Channel.Number)?.Id;
                }
                context.SaveChanges();
            }
        }
        #endregion

        #region Device lists
        /// <summary>
        /// The entry of a device, by how it matches the devices of the list (the other side of the
        /// import or export): by MAC address, serial number, or address and port.
        /// </summary>
        public List<DeviceDto> GetDtoDeviceList(Device device, List<Device> deviceList, bool importing, ImportExportType importExportType = ImportExportType.None)
        {
            // The first list entry that agrees on a MAC address, a serial number or an address
            // that is non-empty on the list entry; empty values on the list side never match.
            var match = deviceList.FirstOrDefault(d => (!string.IsNullOrEmpty(d.MacAddress) && d.MacAddress == device.MacAddress)
                || (!string.IsNullOrEmpty(d.SerialNumber) && d.SerialNumber == device.SerialNumber)
                || (!string.IsNullOrEmpty(d.AddressPortOrSerialNumber) && d.AddressPortOrSerialNumber == device.AddressPortOrSerialNumber));

            var cloud = importExportType == ImportExportType.CallazoAccount || importExportType == ImportExportType.CallazoCloud;
            // The first check that holds wins: the cloud types need a serial number, and an import
            // without a password is a password error; after that the device is new, divergent or
            // already registered. For example, an imported device with a password whose MAC
            // matches an entry with another port is DivergentData.
            var message = cloud && string.IsNullOrEmpty(device.SerialNumber) ? ImportExportDeviceMessageEnum.SerialNumberRequired
                : importing && device.Password == null ? ImportExportDeviceMessageEnum.ErrorPassword
                : match == null ? ImportExportDeviceMessageEnum.NewDevice
                : IsDivergent(device, match, importExportType) ? ImportExportDeviceMessageEnum.DivergentData
                : ImportExportDeviceMessageEnum.DeviceAlreadyRegistered;
            // Only new and divergent devices can be chosen, and they start selected.
            var selectable = message == ImportExportDeviceMessageEnum.NewDevice || message == ImportExportDeviceMessageEnum.DivergentData;

            // Always exactly one entry, returned as a list.
            return new List<DeviceDto>
            {
                new DeviceDto
                {
                    Id = device.Id,
                    Device_id = device.Device_id,
                    SerialNumber = device.SerialNumber,
                    Name = device.Name,
                    Model = device.Model,
                    Address = device.AddressPortOrSerialNumber,
                    Icon = Icons(message),
                    Conflict = GetLanguage(message),
                    IsEnable = selectable,
                    IsSelectedItem = selectable
                }
            };
        }

        /// <summary>
        /// Whether y differs from x where it matters: text of x that is empty is not compared; the
        /// password counts only with a different user name as well.
        /// </summary>
        public bool IsDivergent(Device x, Device y, ImportExportType importExportType = ImportExportType.None)
        {
            if (x == null || y == null)
                return false;
            // For example, the same address and name with HttpPort 80 against 8080 is divergent,
            // while a different password under the same user name is not.
            return x.Port != y.Port || x.HttpPort != y.HttpPort || x.P2pHttpPort != y.P2pHttpPort
                || (!string.IsNullOrEmpty(x.Address) && x.Address != y.Address)
                || (!string.IsNullOrEmpty(x.Name) && x.Name != y.Name)
                || (!string.IsNullOrEmpty(x.AddressPortOrSerialNumber) && x.AddressPortOrSerialNumber != y.AddressPortOrSerialNumber)
                || (!string.IsNullOrEmpty(x.Password) && x.Password != y.Password && x.UserName != y.UserName);
        }

        /// <summary>
        /// The devices to check that the base list already has, by serial number or address.
        /// </summary>
        public List<Device> GetDuplicateRegisterDevices(List<Device> devicesToCheck, List<DeviceDto> baseDevices)
        {
            // A serial number counts only when the device to check has one; the address comparison
            // applies even when both sides are empty.
            return devicesToCheck.Where(d => baseDevices.Any(b => (!string.IsNullOrEmpty(d.SerialNumber) && b.SerialNumber == d.SerialNumber) || b.Address == d.AddressPortOrSerialNumber)).ToList();
        }

        public string Icons(ImportExportDeviceMessageEnum message)
        {
            // Every message other than new and divergent gets the warning icon, already registered
            // included.
            switch (message)
            {
                case ImportExportDeviceMessageEnum.NewDevice:
                    return "ValvoTec_NewDevice";
                case ImportExportDeviceMessageEnum.DivergentData:
                    return "ValvoTec_EditDeviceRegistry";
                default:
                    return "ValvoTec_WarningNegativeCircle24";
            }
        }

        public string GetLanguage(ImportExportDeviceMessageEnum message)
        {
            var texts = new Dictionary<ImportExportDeviceMessageEnum, string[]>
            {
                // English, Portuguese, Spanish, in the order of IdiomOptions.
                [ImportExportDeviceMessageEnum.NewDevice] = new[] { "New device", "Novo dispositivo", "Nuevo dispositivo" },
                [ImportExportDeviceMessageEnum.DivergentData] = new[] { "Divergent", "Divergente", "Divergente" },
                [ImportExportDeviceMessageEnum.DeviceAlreadyRegistered] = new[] { "Already registered", "Já cadastrado", "Ya registrado" },
                [ImportExportDeviceMessageEnum.SerialNumberRequired] = new[] { "Serial number required", "Número de série obrigatório", "Número de serie obligatorio" },
                [ImportExportDeviceMessageEnum.ErrorPassword] = new[] { "Wrong password", "Senha incorreta", "Contraseña incorrecta" },
            };
            // SelectedLanguage cast to int indexes the array, so the enum's order must match the
            // columns; a message with no entry throws KeyNotFoundException.
            return texts[message][(int)_systemSettingsService.GetCurrentSettings().SelectedLanguage];
        }
        #endregion

        /// <summary>
        /// The face groups of alarms are kept on the devices, not in backups.
        /// </summary>
        private static XmlAttributeOverrides IgnoredMembers()
        {
            var overrides = new XmlAttributeOverrides();
            overrides.Add(typeof(Alarm), nameof(Alarm.FaceDictionary), new XmlAttributes { XmlIgnore = true });
            return overrides;
        }

        /// <summary>
        /// Plain entities with no proxies, fit to be written as XML; what is read is what is
        /// included.
        /// </summary>
        private DatabaseContext NewContext()
        {
            var context = _contextFactory();
            // Used for export reads; the import methods use _contextFactory directly and leave
            // this setting unchanged.
            context.Configuration.ProxyCreationEnabled = false;
            return context;
        }
    }
}
