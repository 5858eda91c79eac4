/*
 * Reads, counts, saves and deletes alarm logs through one shared database context. Every query and
 * save runs under the context's DbLock, so other users of the same context cannot interleave with
 * it. Saves and deletions never throw to the caller: on failure they log the error, reject the
 * context's pending changes and return false. The two cleaning methods only build the set of logs
 * to remove, and the private Clean loads that set and deletes it in one save.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValvoTec.Core.Service;
using ValvoTec.Model.Alarms;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    /// <summary>
    /// Logs marked KeepLog are never cleaned.
    /// </summary>
    public class AlarmLogService : IAlarmLogService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly DatabaseContext _context;

        public AlarmLogService(DatabaseContext context)
        {
            _context = context;
        }

        public bool CreateOrUpdate(AlarmLog alarmLog)
        {
            lock (_context.DbLock)
            {
                try
                {
                    // The log's device goes through the context's Tracked before the log itself is
                    // attached, so the log and the context refer to the same device object in this
                    // save.
                    alarmLog.Device = _context.Tracked(alarmLog.Device);
                    _context.AddOrAttach(alarmLog);
                    _context.SaveChanges();
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error saving alarm log");
                    // Rejecting the changes keeps the failed log from being written again by the
                    // next, unrelated SaveChanges on this shared context.
                    _context.RejectChanges();
                    return false;
                }
            }
        }

        public List<AlarmLog> GetAll()
        {
            lock (_context.DbLock)
            {
                return _context.AlarmLog.Include(a => a.Device).ToList();
            }
        }

        public List<AlarmLog> GetByFilters(List<AlarmLogStatus> status, List<AlarmType> types, DateTime startDate, DateTime endDate)
        {
            lock (_context.DbLock)
            {
                // An empty status or type list matches nothing, because Contains is then false for
                // every row. The date range includes both ends, and the newest start comes first.
                return _context.AlarmLog.Include(a => a.Device)
                    .Where(a => status.Contains(a.AlarmLogStatus) && types.Contains(a.AlarmType) && a.StartDateTime >= startDate && a.StartDateTime <= endDate)
                    .OrderByDescending(a => a.StartDateTime)
                    .ToList();
            }
        }

        public AlarmLog GetById(long id)
        {
            lock (_context.DbLock)
            {
                // A log this context loaded before is read again: the AlarmManager ends it elsewhere.
                var log = _context.AlarmLog.Include(a => a.Device).FirstOrDefault(a => a.Id == id);
                if (log != null)
                    _context.Reload(log);
                return log;
            }
        }

        public int CountByStatus(AlarmLogStatus status)
        {
            lock (_context.DbLock)
            {
                return _context.AlarmLog.Count(a => a.AlarmLogStatus == status);
            }
        }

        public int CountAll()
        {
            lock (_context.DbLock)
            {
                return _context.AlarmLog.Count();
            }
        }

        /// <summary>
        /// Deletes the logs started more than logDate days ago.
        /// </summary>
        public bool CleanOldLogsByDate(int logDate)
        {
            // Example: with logDate 30, a log is removed when it started more than 30 days before
            // the current local time. Logs with KeepLog set stay whatever their age.
            var limit = DateTime.Now.AddDays(-logDate);
            return Clean(_context.AlarmLog.Where(a => !a.KeepLog && a.StartDateTime < limit));
        }

        /// <summary>
        /// Keeps the newest recordNumber logs and deletes the older ones.
        /// </summary>
        public bool CleanOldLogsByRecords(int recordNumber)
        {
            lock (_context.DbLock)
            {
                // Example: with recordNumber 100, the ids of the 100 latest starts are kept, and
                // ties on start time go to the higher id so the cut is the same on every run.
                // KeepLog logs count toward those 100, and recordNumber 0 keeps no id, so every
                // log without KeepLog is deleted.
                var newest = _context.AlarmLog.OrderByDescending(a => a.StartDateTime).ThenByDescending(a => a.Id).Select(a => a.Id).Take(recordNumber).ToList();
                return Clean(_context.AlarmLog.Where(a => !a.KeepLog && !newest.Contains(a.Id)));
            }
        }

        private bool Clean(IQueryable<AlarmLog> oldLogs)
        {
            lock (_context.DbLock)
            {
                try
                {
                    // The query runs here, inside the lock, and all matching logs go in a single
                    // SaveChanges. An empty list deletes nothing and still returns true.
                    _context.AlarmLog.RemoveRange(oldLogs.ToList());
                    _context.SaveChanges();
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error cleaning old alarm logs");
                    _context.RejectChanges();
                    return false;
                }
            }
        }
    }
}
