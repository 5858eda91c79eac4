/*
 * Declares storage and query operations for alarm log entries, including counting and two
 * retention cleanups.
 */
using System;
using System.Collections.Generic;
using ValvoTec.Core.Persistence;
using ValvoTec.Model.Alarms;
using Action = ValvoTec.Model.Alarms.BaseAction;

namespace ValvoTec.Core.Service
{
    public interface IAlarmLogService
    {
        bool CreateOrUpdate(AlarmLog alarmLog);
        List<AlarmLog> GetAll();
        /// <summary>
        /// Filters by lists of statuses and alarm types together with a start and end date.
        /// </summary>
        List<AlarmLog> GetByFilters(List<AlarmLogStatus> status, List<AlarmType> types, DateTime startDate, DateTime endDate);
        AlarmLog GetById(long id);
        int CountByStatus(AlarmLogStatus status);
        int CountAll();
        /// <summary>
        /// The two cleanups take a plain int, interpreted either by date or by record count.
        /// </summary>
        bool CleanOldLogsByDate(int logDate);
        bool CleanOldLogsByRecords(int recordNumber);
    }
}
