using ValvoTec.Model;
using System;
using System.Collections.Generic;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Contract for reading and pruning the stored event log.
    /// </summary>
    public interface ILogService
    {
        /// <summary>
        /// Get all events logs from local db.
        /// </summary>
        /// <returns></returns>
        List<Log> GetLogs();

        /// <summary>
        /// Get logs with filters.
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="eventsTypeSelected"></param>
        /// <returns></returns>
        List<Log> GetLogsWithFilters(DateTime startDate, DateTime endDate, List<EventType> eventsTypeSelected);

        /// <summary>
        /// Clean old event logs from local db by date.
        /// </summary>
        /// <param name="logDate"></param>
        void CleanOldLogsByDate(int logDate);

        /// <summary>
        /// Clean old event logs from local db by number of records.
        /// </summary>
        /// <param name="recordNumber"></param>
        void CleanOldLogsByRecords(int recordNumber);

        /// <summary>
        /// Removes every log record; returns whether the removal succeeded.
        /// </summary>
        bool DeleteAllLogs();
    }
}
