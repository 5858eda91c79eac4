/*
 * Stores maps, their nested areas and the channel placements on them, and raises MapChanged after
 * a map is saved or deleted. Reads use AsNoTracking, so the screens hold detached copies. Writes
 * go through Store, which copies those values onto the row the context tracks, and every write
 * runs inside Save, which reports whether it succeeded. Events fire and new ids are copied back
 * only when Save returns true.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    /// <summary>
    /// Maps (an image with channels placed on it, and areas: maps inside a map) in the database.
    /// </summary>
    public class MapService : IMapService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".bmp", ".gif" };
        private readonly DatabaseContext _context;

        public event EventHandler<MapChangedEventArgs> MapChanged;

        public MapService(DatabaseContext context)
        {
            _context = context;
        }

        public void CreateOrUpdate(Map map)
        {
            // Chosen before saving, because a new map's Id is filled in once the save succeeds.
            var operation = map.Id == 0 ? DataOperationType.Create : DataOperationType.Update;
            Map row = null;
            if (Save(() =>
            {
                // SetValues in Store copies scalar properties only, so the parent link must travel
                // through the foreign key. ParentMap wins when it is set.
                map.ParentMapId = map.ParentMap?.Id ?? map.ParentMapId;
                row = Store(map);
            }))
            {
                map.Id = row.Id;
                MapChanged?.Invoke(this, new MapChangedEventArgs(map, operation));
            }
        }

        public List<Map> GetAll()
        {
            lock (_context.DbLock)
            {
                return _context.Map.AsNoTracking().Include(m => m.MapChannels.Select(c => c.Channel.Device)).Include(m => m.Areas).ToList();
            }
        }

        public bool IsChannelMapped(Channel channel)
        {
            return GetMapChannel(channel) != null;
        }

        /// <summary>
        /// The map goes with its channels and its areas.
        /// </summary>
        public void Delete(Map map)
        {
            // A map whose id is no longer stored gives Remove null, and nothing is removed.
            if (Save(() => Remove(_context.Map.Include(m => m.Areas).FirstOrDefault(m => m.Id == map.Id))))
                MapChanged?.Invoke(this, new MapChangedEventArgs(map, DataOperationType.Delete));
        }

        public bool IsImageValid(string path)
        {
            // The checks short-circuit, so File.Exists runs before the length is read. The
            // extension test ignores case, so "plan.PNG" passes, while an empty file fails.
            return !string.IsNullOrWhiteSpace(path) && File.Exists(path) && ImageExtensions.Contains(Path.GetExtension(path).ToLowerInvariant()) && new FileInfo(path).Length > 0;
        }

        public void CreateOrUpdateMapChannel(MapChannel mapChannel)
        {
            MapChannel row = null;
            if (Save(() =>
            {
                // As for maps, the keys come from the navigation properties when these are set,
                // since only scalar values are copied.
                mapChannel.MapId = mapChannel.Map?.Id ?? mapChannel.MapId;
                mapChannel.ChannelId = mapChannel.Channel?.Id ?? mapChannel.ChannelId;
                row = Store(mapChannel);
            }))
                mapChannel.Id = row.Id;
        }

        public void DeleteMapChannel(MapChannel mapChannel)
        {
            Save(() =>
            {
                // A placement that is already gone leaves nothing to remove.
                var stored = _context.MapChannel.Find(mapChannel.Id);
                if (stored != null)
                    _context.MapChannel.Remove(stored);
            });
        }

        public MapChannel GetMapChannel(Channel channel)
        {
            lock (_context.DbLock)
            {
                // The first placement of the channel on any map, with its Map loaded.
                // IsChannelMapped only checks this for null.
                return _context.MapChannel.AsNoTracking().Include(c => c.Map).FirstOrDefault(c => c.ChannelId == channel.Id);
            }
        }

        public MapChannel GetMapChannel(Map map, Channel channel)
        {
            lock (_context.DbLock)
            {
                return _context.MapChannel.AsNoTracking().FirstOrDefault(c => c.MapId == map.Id && c.ChannelId == channel.Id);
            }
        }

        private void Remove(Map map)
        {
            if (map == null)
                return;
            // Areas are maps whose ParentMapId is this map, and they are removed depth first: for
            // map A with area B holding area C, C is removed, then B, then A.
            foreach (var area in _context.Map.Include(m => m.Areas).Where(m => m.ParentMapId == map.Id).ToList())
                Remove(area);
            _context.Map.Remove(map);
        }

        /// <summary>
        /// The row this context keeps takes the values the screens' copy holds, so no second copy
        /// of it, nor of the channels and devices it shows, is attached.
        /// </summary>
        private T Store<T>(T entity) where T : class, IPersistenceModel
        {
            var set = _context.Set<T>();
            // An Id of 0, or an id with no stored row, gets a new row from Create, which is added
            // to the set. Otherwise Find returns the tracked row, loading it if needed.
            var row = (entity.Id == 0 ? null : set.Find(entity.Id)) ?? set.Add(set.Create());
            _context.Entry(row).CurrentValues.SetValues(entity);
            return row;
        }

        private bool Save(Action change)
        {
            return _context.Save(change, _logger, "map data");
        }
    }
}
