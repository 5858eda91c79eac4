/*
 * Reads and prunes the event log rows in the database. Every query is run and turned into a list
 * while the context's DbLock is held, so callers never get a query that would run later outside
 * the lock. All deletions go through Clean, which removes the chosen rows, saves, and turns any
 * error into a logged message and a false result. The static CleanOldLogs applies the retention
 * settings to this service and to the alarm log service alike.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    /// <summary>
    /// The system's event log kept in the local database.
    /// </summary>
    public class LogService : ILogService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly DatabaseContext _context;

        public LogService(DatabaseContext context)
        {
            _context = context;
        }

        public List<Log> GetLogs()
        {
            lock (_context.DbLock)
            {
                return _context.Log.OrderByDescending(l => l.DateTime).ToList();
            }
        }

        /// <summary>
        /// The end day is searched whole.
        /// </summary>
        public List<Log> GetLogsWithFilters(DateTime startDate, DateTime endDate, List<EventType> eventsTypeSelected)
        {
            // Midnight after endDate's day, used as an exclusive bound: an endDate of 15:30 still
            // lets in rows up to the end of that day. startDate is used as given, with its time,
            // and an empty event type list matches no rows.
            var end = endDate.Date.AddDays(1);
            lock (_context.DbLock)
            {
                return _context.Log
                    .Where(l => l.DateTime >= startDate && l.DateTime < end && eventsTypeSelected.Contains(l.EventType))
                    .OrderByDescending(l => l.DateTime)
                    .ToList();
            }
        }

        public void CleanOldLogsByDate(int logDate)
        {
            // With logDate 30, every row older than exactly 30 days before the local now is
            // deleted. The query is only built here; it runs inside Clean's lock.
            var limit = DateTime.Now.AddDays(-logDate);
            Clean(_context.Log.Where(l => l.DateTime < limit));
        }

        /// <summary>
        /// Keeps the newest recordNumber logs and deletes the older ones.
        /// </summary>
        public void CleanOldLogsByRecords(int recordNumber)
        {
            lock (_context.DbLock)
            {
                // Ids of the rows to keep, with ties on DateTime broken by the higher Id. With 150
                // rows and recordNumber 100, the 50 oldest go, and recordNumber 0 keeps nothing.
                // Clean takes DbLock again, which the same thread can do because lock is
                // reentrant.
                var newest = _context.Log.OrderByDescending(l => l.DateTime).ThenByDescending(l => l.Id).Select(l => l.Id).Take(recordNumber).ToList();
                Clean(_context.Log.Where(l => !newest.Contains(l.Id)));
            }
        }

        /// <summary>
        /// Keeps the system and alarm logs the settings ask for: those of the last days, or the
        /// newest records.
        /// </summary>
        public static void CleanOldLogs(SystemSettings settings, ILogService logService, IAlarmLogService alarmLogService)
        {
            if (settings.IsStoreLogDaysOption)
                logService.CleanOldLogsByDate((int)settings.SelectedStoreLogDaysOption);
            else
                logService.CleanOldLogsByRecords(settings.SelectedStoreLogRecordsOption);
            if (settings.IsStoreAlarmLogDaysOption)
                alarmLogService.CleanOldLogsByDate((int)settings.SelectedStoreAlarmLogDaysOption);
            else
                alarmLogService.CleanOldLogsByRecords(settings.SelectedStoreAlarmLogRecordsOption);
        }

        public bool DeleteAllLogs()
        {
            return Clean(_context.Log);
        }

        private bool Clean(IQueryable<Log> oldLogs)
        {
            lock (_context.DbLock)
            {
                try
                {
                    // Rows are loaded first because RemoveRange takes entities. An error from the
                    // query or from the save gives false, which DeleteAllLogs passes on.
                    _context.Log.RemoveRange(oldLogs.ToList());
                    _context.SaveChanges();
                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error cleaning old logs");
                    _context.RejectChanges();
                    return false;
                }
            }
        }
    }
}
