/*
 * Declares CRUD operations for alarm definitions and their parts, raising AlarmsChanged for
 * listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using ValvoTec.Core.Events;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Persistence;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Enums;
using ValvoTec.Model.IVS;
using ValvoTec.Model.LicensePlate;
using Action = ValvoTec.Model.Alarms.BaseAction;

namespace ValvoTec.Core.Service
{
    public interface IAlarmService
    {
        event EventHandler<AlarmsChangedEventArgs> AlarmsChanged;
        bool CreateOrUpdate(Alarm video);
        bool Delete(Alarm alarm);
        /// <summary>
        /// Time periods, schedules, sources and actions are each deleted by their own id,
        /// separately from deleting a whole Alarm.
        /// </summary>
        bool DeleteTimePeriod(long id);
        bool DeleteAlarmSchedule(long id);
        bool DeleteAlarmSource(long id);
        bool DeleteAlarmAction(long id);
        /// <summary>
        /// Combines a data operation type with an event type in one call, so the operation and its
        /// logged event share the same alarm.
        /// </summary>
        void PerformOperationAndLogEvents(Alarm alarm, DataOperationType dataOperationType, EventType eventType);
        Alarm GetById(Int64 id);
        List<Alarm> GetAll();
        List<Alarm> GetActiveAlarms();
        bool DeleteAll();
        List<AlarmLog> GetAllAlarmLog();
    }
}
