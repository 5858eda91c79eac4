using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data.Entity;
using System.Threading.Tasks;
using System.Windows;
using NLog;
using ValvoTec.Core.Events;
using ValvoTec.Core.Persistence;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Enums;
using ValvoTec.Model.IVS;
using ValvoTec.Model.IVS.FaceDetection;
using ValvoTec.Model.LicensePlate;
using ValvoTec.Model.LiveEvents;
using Action = ValvoTec.Model.Alarms.BaseAction;

namespace ValvoTec.Core.Service
{
    /// <summary>
    /// Declares the runtime alarm coordinator: it holds a data context and raises change events for
    /// license plate, face detection, alarm log and video records, as well as alarm activation and
    /// the blocked flag.
    /// </summary>
    public interface IAlarmManager
    {
        IDbContext DbContext { get; set; }
        event EventHandler<IdEventArgs> LPREventTriggered;
        event EventHandler<IdEventArgs> LPREventChanged;
        event EventHandler<IdEventArgs> FaceDetected;
        event EventHandler<IdEventArgs> FaceDetectionEventChanged;
        event EventHandler<AlarmTriggeredArgs> AlarmActivated;
        event EventHandler<IdEventArgs> AlarmLogChanged;

        event EventHandler<IdEventArgs> VideoChanged;

        event EventHandler AlarmBlockedChanged;

        /// <summary>
        /// Lists alarms only by their Int64 ids, not as entities.
        /// </summary>
        List<Int64> ActiveAlarmIds { get; }

        /// <summary>
        /// The id defaults to 0, so a caller can invalidate without naming an alarm.
        /// </summary>
        void InvalidateAlarmCache(long alarmId = 0);

        bool CreateOrUpdateAlarm(Alarm alarm);

        /// <summary>
        /// Deletion is asynchronous while creation or update is synchronous, so callers must await
        /// the returned task to know the result.
        /// </summary>
        Task<bool> DeleteAlarm(Alarm alarm);

        /// <summary>
        /// The interface does not extend IDisposable, so a variable typed as IAlarmManager cannot
        /// be used in a using statement and Dispose must be called explicitly.
        /// </summary>
        void Dispose();

        /// <summary>
        /// Settable by callers; AlarmBlockedChanged is the matching notification.
        /// </summary>
        bool IsAlarmBlocked { get; set; }

        void ReloadSystemSettings();
    }
}
