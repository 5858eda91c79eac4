using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValvoTec.Model;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    internal static class ContextExtensions
    {
        /// <summary>
        /// Each service keeps a context of its own, so an entity another service loaded is swapped
        /// for this context's copy of the same row before it is saved beside the service's own
        /// entities; otherwise it would be inserted again.
        /// </summary>
        public static T Tracked<T>(this DatabaseContext context, T entity) where T : class, IPersistenceModel
        {
            if (entity == null || entity.Id == 0)
                return entity;
            return context.Set<T>().Find(entity.Id) ?? entity;
        }

        /// <summary>
        /// An entity another service loaded, saved here, takes the place of this context's own copy of
        /// its row (loaded, say, by a check of its name), which could not be tracked beside it.
        /// </summary>
        public static void ForgetOwnCopy<T>(this DatabaseContext context, T entity) where T : class, IPersistenceModel
        {
            var copy = entity.Id == 0 ? null : context.Set<T>().Local.FirstOrDefault(e => e.Id == entity.Id && e != entity);
            if (copy != null)
                context.Entry(copy).State = EntityState.Detached;
        }

        /// <summary>
        /// Marks the unsaved children of an updated entity as new: attaching an entity this context
        /// did not load makes its whole graph unchanged.
        /// </summary>
        public static void AddNew(this DatabaseContext context, IEnumerable<IPersistenceModel> children)
        {
            foreach (var child in children)
            {
                if (child.Id == 0)
                    context.Entry(child).State = EntityState.Added;
            }
        }

        /// <summary>
        /// Runs a query for plain entities: a proxy keeps the rows the query related to it and attaches
        /// them again with it when it is saved, even once they have left its lists.
        /// </summary>
        public static List<T> WithoutProxies<T>(this DatabaseContext context, Func<List<T>> query)
        {
            context.Configuration.ProxyCreationEnabled = false;
            try
            {
                return query();
            }
            finally
            {
                context.Configuration.ProxyCreationEnabled = true;
            }
        }

        /// <summary>
        /// Attaches an updated entity whose child lists hold rows this context does not track (new ones, or
        /// copies another context loaded, whose own rows are deleted beforehand): they join after it as new
        /// rows, since attached with it two new ones would share the key 0.
        /// </summary>
        public static void AttachWithNewChildren(this DatabaseContext context, IPersistenceModel model, params IList[] children)
        {
            var untracked = children.Select(list => list.Cast<object>().Where(c => context.Entry(c).State == EntityState.Detached).ToList()).ToList();
            for (var i = 0; i < children.Length; i++)
                untracked[i].ForEach(children[i].Remove);
            context.AddOrAttach(model);
            for (var i = 0; i < children.Length; i++)
                untracked[i].ForEach(c => { children[i].Add(c); context.Entry(c).State = EntityState.Added; });
        }

        /// <summary>
        /// Drops what a failed save left pending, so the context's next save does not try it again.
        /// </summary>
        public static void RejectChanges(this DatabaseContext context)
        {
            foreach (var entry in context.ChangeTracker.Entries().ToList())
            {
                entry.State = entry.State == EntityState.Added ? EntityState.Detached : EntityState.Unchanged;
            }
        }

        /// <summary>
        /// Makes the change and saves it under the context's lock; a failure is logged with what
        /// was being saved and leaves nothing pending.
        /// </summary>
        public static bool Save(this DatabaseContext context, Action change, Logger logger, string what)
        {
            lock (context.DbLock)
            {
                try
                {
                    change();
                    context.SaveChanges();
                    return true;
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "Error saving " + what);
                    context.RejectChanges();
                    return false;
                }
            }
        }
    }
}
