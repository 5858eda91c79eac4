/*
 * Keeps the alarms, their parts and the alarm log in the database context, with every read taken
 * under the context's DbLock and returned untracked, with sources and their devices, actions,
 * schedules and time periods loaded. Alarm saves and deletes go to the alarm manager.
 * AlarmsChanged is raised with the operation only after the manager succeeds, so listeners never
 * hear of a change that failed. The smaller parts (time periods, schedules, sources, actions) are
 * removed directly through the context's Save helper.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    /// <summary>
    /// The alarms as the configuration screens keep them: saving and deleting goes through the
    /// AlarmManager, so the alarms it fires are always those saved.
    /// </summary>
    public class AlarmService : IAlarmService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly DatabaseContext _context;
        private readonly IAlarmManager _alarmManager;

        public event EventHandler<AlarmsChangedEventArgs> AlarmsChanged;

        public AlarmService(DatabaseContext context, IAlarmManager alarmManager)
        {
            _context = context;
            _alarmManager = alarmManager;
        }

        public bool CreateOrUpdate(Alarm alarm)
        {
            // Chosen before the manager runs: an Id of 0 reports Create, and any other Id reports
            // Update.
            var operation = alarm.Id == 0 ? DataOperationType.Create : DataOperationType.Update;
            if (!_alarmManager.CreateOrUpdateAlarm(alarm))
                return false;
            AlarmsChanged?.Invoke(this, new AlarmsChangedEventArgs(alarm, operation));
            return true;
        }

        public bool Delete(Alarm alarm)
        {
            // Blocks on the manager's task until the delete finishes; a false result leaves the
            // event unraised.
            if (!_alarmManager.DeleteAlarm(alarm).Result)
                return false;
            AlarmsChanged?.Invoke(this, new AlarmsChangedEventArgs(alarm, DataOperationType.Delete));
            return true;
        }

        public bool DeleteTimePeriod(long id) => Remove(_context.TimePeriod, id);

        public bool DeleteAlarmSchedule(long id) => Remove(_context.Schedule, id);

        public bool DeleteAlarmSource(long id) => Remove(_context.AlarmSource, id);

        public bool DeleteAlarmAction(long id) => Remove(_context.Action, id);

        /// <summary>
        /// Saves or deletes the alarm and writes the event to the system log.
        /// </summary>
        public void PerformOperationAndLogEvents(Alarm alarm, DataOperationType dataOperationType, EventType eventType)
        {
            // The log entry is written only when the save or delete succeeded; the user is left
            // null when nobody is logged in.
            var done = dataOperationType == DataOperationType.Delete ? Delete(alarm) : CreateOrUpdate(alarm);
            if (!done)
                return;
            Save(() => _context.Log.Add(new Log { DateTime = DateTime.Now, User = UserState.LoggedUser?.UserName, EventType = eventType, Observation = alarm.Name, Level = "Info" }));
        }

        public Alarm GetById(long id)
        {
            lock (_context.DbLock)
            {
                return Alarms().FirstOrDefault(a => a.Id == id);
            }
        }

        public List<Alarm> GetAll()
        {
            lock (_context.DbLock)
            {
                return Alarms().ToList();
            }
        }

        public List<Alarm> GetActiveAlarms()
        {
            // The manager's ids are read before the lock is taken, and the query keeps only the
            // alarms whose Id is among them.
            var ids = _alarmManager.ActiveAlarmIds;
            lock (_context.DbLock)
            {
                return Alarms().Where(a => ids.Contains(a.Id)).ToList();
            }
        }

        public bool DeleteAll()
        {
            // All stops at the first alarm that fails to delete, so the later alarms stay and the
            // result is false; with no alarms it returns true.
            return GetAll().All(Delete);
        }

        public List<AlarmLog> GetAllAlarmLog()
        {
            lock (_context.DbLock)
            {
                return _context.AlarmLog.AsNoTracking().Include(a => a.Device).OrderByDescending(a => a.StartDateTime).ToList();
            }
        }

        private IQueryable<Alarm> Alarms()
        {
            // AsNoTracking makes the returned alarms detached from the context, so editing them
            // writes nothing until they go back through CreateOrUpdate.
            return _context.Alarm.AsNoTracking().Include(a => a.AlarmSources.Select(s => s.Device)).Include(a => a.Actions).Include(a => a.Schedules.Select(s => s.TimePeriods));
        }

        private bool Remove<T>(DbSet<T> set, long id) where T : class
        {
            return Save(() =>
            {
                // Find with an unknown id gives null and nothing is removed, so the result is only
                // whatever Save reports.
                var stored = set.Find(id);
                if (stored != null)
                    set.Remove(stored);
            });
        }

        private bool Save(Action change)
        {
            return _context.Save(change, _logger, "alarm data");
        }
    }
}
