/*
 * Checks that the alarm manager opens a log and raises an activation only for a device event that
 * matches an enabled alarm's type, device and channel within its schedule. It also checks that the
 * matching inactive event closes the log and that events are ignored while the manager is blocked.
 * Events go through the test's own message adapter and a one-key index, so they reach the manager
 * synchronously with no device connected.
 */
using Autofac.Features.Indexed;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Service;
using Xunit;

namespace ValvoTec.Tests
{
    [Collection("Database")]
    public class AlarmManagerTests
    {
        [Fact]
        public void ADeviceEventOpensAndClosesTheLogOfItsScheduledAlarm()
        {
            Device device;
            Alarm alarm;
            using (var context = TestDatabase.NewContext())
            {
                device = new Device { Name = "dvr-" + Guid.NewGuid(), DeviceGroup = new DeviceGroup { Name = "group-" + Guid.NewGuid() } };
                alarm = new Alarm { Name = "motion at the gate", Type = AlarmType.VideoMotion, Status = AlarmStatus.Enabled };
                alarm.AlarmSources.Add(new AlarmSource(device, 1));
                // A single period from midnight to 23:59:59 on the current weekday keeps the alarm
                // within its schedule while the test runs.
                alarm.Schedules.Add(new Schedule { DayOfWeek = DateTime.Now.DayOfWeek, TimePeriods = { new TimePeriod { StartTime = DateTime.Today, EndTime = DateTime.Today.AddDays(1).AddSeconds(-1) } } });
                context.Alarm.Add(alarm);
                context.SaveChanges();
            }
            var adapter = new MessageAdapter();
            // The index maps only one manufacturer to the fake adapter. This event path runs with
            // null for the manager's two other dependencies.
            var manager = new AlarmManager(TestDatabase.NewContext(), new Index<ManufacturerType, IMessageAdapter>(ManufacturerType.Melnonex, adapter), null,
                new SystemSettingsService(TestDatabase.NewContext()), null);
            var activations = new List<bool>();
            manager.AlarmActivated += (s, e) => activations.Add(e.IsActive);

            // The first event has the wrong channel (2 instead of source channel 1) and the second
            // has the wrong alarm type, so neither may activate the alarm.
            adapter.Raise(new AlarmEventArgs(true, device, AlarmType.VideoMotion, 2));
            adapter.Raise(new AlarmEventArgs(true, device, AlarmType.VideoLoss, 1));
            Assert.Empty(manager.ActiveAlarmIds);

            adapter.Raise(new AlarmEventArgs(true, device, AlarmType.VideoMotion, 1));
            Assert.Equal(new[] { alarm.Id }, manager.ActiveAlarmIds);
            adapter.Raise(new AlarmEventArgs(false, device, AlarmType.VideoMotion, 1));

            Assert.Empty(manager.ActiveAlarmIds);
            // There must be exactly one activation followed by one deactivation, in that order.
            Assert.Equal(new[] { true, false }, activations);
            using (var context = TestDatabase.NewContext())
            {
                // Single also proves that the closing event updated the one log instead of adding
                // a second. The log keeps its pending status after it is closed.
                var log = context.AlarmLog.Single(l => l.AlarmId == alarm.Id);
                Assert.Equal(AlarmLogStatus.Pending, log.AlarmLogStatus);
                Assert.True(log.EndDateTime >= log.StartDateTime);
            }

            // Once the manager is blocked, even a fully matching event leaves no alarm active.
            manager.IsAlarmBlocked = true;
            adapter.Raise(new AlarmEventArgs(true, device, AlarmType.VideoMotion, 1));
            Assert.Empty(manager.ActiveAlarmIds);
        }

        /// <summary>
        /// Minimal one-entry keyed index. The indexer throws KeyNotFoundException for any other
        /// key, while TryGetValue returns false.
        /// </summary>
        private class Index<TKey, TValue> : IIndex<TKey, TValue>
        {
            private readonly Dictionary<TKey, TValue> _values = new Dictionary<TKey, TValue>();

            public Index(TKey key, TValue value)
            {
                _values[key] = value;
            }

            public TValue this[TKey key] => _values[key];

            public bool TryGetValue(TKey key, out TValue value) => _values.TryGetValue(key, out value);
        }

        /// <summary>
        /// Only AlarmEvent is ever raised, through Raise. The other events stay unfired, and the
        /// listen and stop calls do nothing and finish at once.
        /// </summary>
        private class MessageAdapter : IMessageAdapter
        {
            public event EventHandler<AlarmEventArgs> AlarmEvent;
            public event EventHandler<LPREventArgs> LPRAlarmEvent;
            public event EventHandler<FaceDetectionEventArgs> FaceDetectionEvent;
            public event EventHandler<FaceRecognitionEventArgs> FaceRecognitionEvent;
            public event EventHandler<RemoteDeviceEventArgs> RemoteDevicesChanged;
            public event EventHandler<AlarmEventArgs> SMDEvent;
            public event EventHandler<LiveEventArgs> LiveEvent;

            public void Raise(AlarmEventArgs e) => AlarmEvent?.Invoke(this, e);

            public void SetDVRMessCallback() { }
            public Task StartListenMessages(IntPtr loginId, Device device) => Task.CompletedTask;
            public Task StartListenIVS(IntPtr loginId, Device device, IvsTrigger trigger, CancellationToken? cancellationToken = default(CancellationToken?)) => Task.CompletedTask;
            public void StopListenMessages(IntPtr loginId) { }
            public void StopListenIVS(IntPtr loginId, Device device, IvsTrigger trigger) { }
        }
    }
}
