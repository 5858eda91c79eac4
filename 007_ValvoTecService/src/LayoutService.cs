/*
 * Saves, deletes and reads layouts, compositions, playlists and channel indexes in a shared
 * database context, taking the context's DbLock for all of this work. The list reads first refresh
 * the layout rows the context already tracks from the database, so changes saved by other contexts
 * show. A save attaches the root model, and on an update it also passes the root's children to the
 * context's AddNew. A failed save or delete rolls the context back and raises nothing; a
 * successful one raises LayoutChanged with the model's real type, as given by
 * ObjectContext.GetObjectType.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Linq;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using ValvoTec.Model.Layouts;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    public class LayoutService : ILayoutService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly DatabaseContext _context;

        public event EventHandler<LayoutChangedEventArgs> LayoutChanged;

        public LayoutService(DatabaseContext context)
        {
            _context = context;
        }

        public void CreateOrUpdate(Layout layout)
        {
            // A bare layout has no children, so an empty array is passed.
            Save(layout, new IPersistenceModel[0]);
        }

        public void CreateOrUpdate(LayoutPlaylist layoutPlaylist)
        {
            lock (_context.DbLock)
            {
                // The setups are swapped for the context's instances under DbLock, which Save
                // takes again on the same thread; a C# lock allows this because it can be
                // re-entered by the thread that holds it.
                layoutPlaylist.WindowSetups = layoutPlaylist.WindowSetups.Select(w => _context.Tracked(w)).ToList();
                // Each composition in the playlist contributes itself, its layout and its channel
                // indexes.
                Save(layoutPlaylist, layoutPlaylist.LayoutCompositions.SelectMany(Children));
            }
        }

        public void CreateOrUpdate(LayoutComposition layoutComposition)
        {
            Save(layoutComposition, Children(layoutComposition));
        }

        public void Delete(Layout layout)
        {
            Remove(layout);
        }

        public void Delete(LayoutPlaylist layoutPlaylist)
        {
            Remove(layoutPlaylist);
        }

        public void Delete(LayoutComposition layoutComposition)
        {
            Remove(layoutComposition);
        }

        public void Delete(LayoutChannelIndex layoutChannelIndex)
        {
            Remove(layoutChannelIndex);
        }

        /// <summary>
        /// The custom layouts: not the rows the compositions keep of their own.
        /// </summary>
        public List<Layout> GetAllLayouts()
        {
            lock (_context.DbLock)
            {
                RefreshLoaded();
                // A layout referenced by any composition is that composition's own row and is left
                // out. For example, with layouts 1, 2 and 3 and a composition using 2, only 1 and
                // 3 come back.
                return _context.Layout.Where(l => !_context.LayoutComposition.Any(c => c.Layout.Id == l.Id)).ToList();
            }
        }

        /// <summary>
        /// The stored visualizations: not the entries a playlist keeps of its own.
        /// </summary>
        public List<LayoutComposition> GetAllVisualizations()
        {
            lock (_context.DbLock)
            {
                RefreshLoaded();
                // Indexes and layout are loaded eagerly with each visualization.
                return _context.LayoutComposition.Where(c => c.LayoutPlaylist == null).Include(c => c.LayoutChannelIndexes).Include(c => c.Layout).ToList();
            }
        }

        public List<LayoutPlaylist> GetAllLayoutPlaylists()
        {
            lock (_context.DbLock)
            {
                RefreshLoaded();
                // The query does not order the nested collections, so they are sorted by id after
                // loading; entries with ids 9, 4 and 7 come back as 4, 7 and 9.
                var playlists = _context.LayoutPlaylist.Include(p => p.LayoutCompositions.Select(c => c.LayoutChannelIndexes)).ToList();
                // A playlist's entries in the order they were added to it.
                playlists.ForEach(p => p.LayoutCompositions.Sort((a, b) => a.Id.CompareTo(b.Id)));
                return playlists;
            }
        }

        public Layout GetLayoutById(long id)
        {
            lock (_context.DbLock)
            {
                // Find may return an instance already tracked, and unlike the list reads it does
                // not refresh that instance first.
                return _context.Layout.Find(id);
            }
        }

        public LayoutComposition GetLayoutCompositionByName(string name)
        {
            lock (_context.DbLock)
            {
                // Only the first composition with that name is returned.
                return _context.LayoutComposition.Include(c => c.LayoutChannelIndexes).FirstOrDefault(c => c.Name == name);
            }
        }

        public LayoutChannelIndex GetLayoutChannelIndexById(long id)
        {
            lock (_context.DbLock)
            {
                return _context.LayoutChannelIndex.Find(id);
            }
        }

        public void Reload(IPersistenceModel model)
        {
            lock (_context.DbLock)
            {
                _context.Reload(model);
            }
        }

        /// <summary>
        /// The layout rows this context loaded take what another context saved since (the modals keep contexts
        /// of their own); those deleted since are dropped.
        /// </summary>
        private void RefreshLoaded()
        {
            // Only Unchanged entries are refreshed. A StoreWins refresh would overwrite the
            // pending edits of modified ones, and added ones have no row to read.
            var loaded = _context.ChangeTracker.Entries().Where(e => e.State == EntityState.Unchanged && (e.Entity is Layout || e.Entity is LayoutComposition || e.Entity is LayoutChannelIndex || e.Entity is LayoutPlaylist)).Select(e => e.Entity).ToList();
            if (loaded.Count > 0)
                ((IObjectContextAdapter)_context).ObjectContext.Refresh(RefreshMode.StoreWins, loaded);
        }

        /// <summary>
        /// A composition, its channel indexes and its layout.
        /// </summary>
        private static IEnumerable<IPersistenceModel> Children(LayoutComposition composition)
        {
            // Null models are dropped, so a composition without a layout yields itself and its
            // indexes. Its LayoutChannelIndexes must not be null, because Concat throws on a null
            // sequence.
            return new IPersistenceModel[] { composition, composition.Layout }.Concat(composition.LayoutChannelIndexes).Where(m => m != null);
        }

        private void Save(IPersistenceModel model, IEnumerable<IPersistenceModel> children)
        {
            // Decided before the attach, so the id the save assigns does not change the operation
            // reported.
            var operation = model.Id == 0 ? DataOperationType.Create : DataOperationType.Update;
            lock (_context.DbLock)
            {
                try
                {
                    _context.AddOrAttach(model);
                    // Children go to AddNew only on an update; a new root is handled by
                    // AddOrAttach alone.
                    if (operation == DataOperationType.Update)
                        _context.AddNew(children.ToList());
                    _context.SaveChanges();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error saving {0}", model.GetType().Name);
                    // The context is shared, so its pending changes are rejected before returning,
                    // and the event is not raised.
                    _context.RejectChanges();
                    return;
                }
            }
            // Raised outside the lock, so handlers do not run while DbLock is held.
            LayoutChanged?.Invoke(this, new LayoutChangedEventArgs(model, ObjectContext.GetObjectType(model.GetType()), operation));
        }

        private void Remove(IPersistenceModel model)
        {
            lock (_context.DbLock)
            {
                try
                {
                    // Removed from its set, the model's cascades reach what the context loaded of it (a playlist's
                    // entries, a composition's indexes and layout); a deleted state alone would leave them.
                    var set = _context.Set(ObjectContext.GetObjectType(model.GetType()));
                    // A detached model is attached first, because Remove needs an instance the set
                    // tracks.
                    set.Remove(_context.Entry(model).State == EntityState.Detached ? set.Attach(model) : model);
                    _context.SaveChanges();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error deleting {0}", model.GetType().Name);
                    _context.RejectChanges();
                    return;
                }
            }
            LayoutChanged?.Invoke(this, new LayoutChangedEventArgs(model, ObjectContext.GetObjectType(model.GetType()), DataOperationType.Delete));
        }
    }
}
