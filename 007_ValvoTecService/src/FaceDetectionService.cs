/*
 * Stores face-detection events in the database and tells subscribers when one is created or
 * changes. The constructor subscribes to the alarm manager. A new detection is passed on as
 * FaceDetectionEventChanged with Create, and a change from the manager is passed on as
 * FaceDetectionDownloadCompleted with Update. In both cases the event is first reloaded by id.
 * Every database access holds _context.DbLock, and the service's own events are raised only after
 * that lock is released.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Model.Devices;
using ValvoTec.Model.IVS.FaceDetection;
using ValvoTec.Persistence;

namespace ValvoTec.Service
{
    /// <summary>
    /// The faces the devices detected, as the AlarmManager keeps them with their pictures.
    /// </summary>
    public class FaceDetectionService : IFaceDetectionService
    {
        private static Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly DatabaseContext _context;

        public event EventHandler<EntityChangedEventArgs<FaceDetectionEvent>> FaceDetectionEventChanged;
        public event EventHandler<EntityChangedEventArgs<FaceDetectionEvent>> FaceDetectionDownloadCompleted;

        public FaceDetectionService(DatabaseContext context, IAlarmManager alarmManager)
        {
            _context = context;
            alarmManager.FaceDetected += (s, e) => Raise(FaceDetectionEventChanged, e.Id, DataOperationType.Create);
            alarmManager.FaceDetectionEventChanged += (s, e) => Raise(FaceDetectionDownloadCompleted, e.Id, DataOperationType.Update);
        }

        public bool CreateOrUpdate(FaceDetectionEvent faceEvent)
        {
            // An Id of 0 means the event has never been saved, so the notification reports Create;
            // any other Id is reported as Update.
            var operation = faceEvent.Id == 0 ? DataOperationType.Create : DataOperationType.Update;
            lock (_context.DbLock)
            {
                try
                {
                    // The event's Channel is swapped for whatever _context.Tracked returns for it
                    // before the event itself is added or attached.
                    faceEvent.Channel = _context.Tracked(faceEvent.Channel);
                    _context.AddOrAttach(faceEvent);
                    _context.SaveChanges();
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Error saving face detection event");
                    // RejectChanges runs before returning false, and no FaceDetectionEventChanged
                    // is raised for a failed save.
                    _context.RejectChanges();
                    return false;
                }
            }
            // This is raised outside the lock and carries the caller's own instance, not a
            // reloaded copy.
            FaceDetectionEventChanged?.Invoke(this, new EntityChangedEventArgs<FaceDetectionEvent>(faceEvent, operation));
            return true;
        }

        public FaceDetectionEvent GetEventById(long id)
        {
            lock (_context.DbLock)
            {
                // Returns a detached copy with Channel and its Device loaded, or null when no row
                // has this id.
                return _context.FaceDetectionEvent.AsNoTracking().Include(e => e.Channel.Device).FirstOrDefault(e => e.Id == id);
            }
        }

        public List<FaceDetectionEvent> GetEventsByChannel(Channel channel)
        {
            lock (_context.DbLock)
            {
                // Only channel.Id is compared, and events come newest StartDate first.
                return _context.FaceDetectionEvent.AsNoTracking().Include(e => e.Channel.Device).Where(e => e.ChannelId == channel.Id).OrderByDescending(e => e.StartDate).ToList();
            }
        }

        private void Raise(EventHandler<EntityChangedEventArgs<FaceDetectionEvent>> handler, long id, DataOperationType operation)
        {
            // Skips the database read when nobody is subscribed; an id that no longer exists also
            // raises nothing.
            var faceEvent = handler == null ? null : GetEventById(id);
            if (faceEvent != null)
                handler(this, new EntityChangedEventArgs<FaceDetectionEvent>(faceEvent, operation));
        }
    }
}
