/*
 * Checks the alarm log service's two clean-up rules and its filter against the shared test
 * database. A helper empties the log table, saves a new device and then adds one log per (days
 * ago, keep) pair through the service that the test goes on to use, so each test sees only its own
 * logs.
 */
using System;
using System.Linq;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Service;
using Xunit;

namespace ValvoTec.Tests
{
    [Collection("Database")]
    public class AlarmLogServiceTests
    {
        /// <summary>
        /// Each pair gives a log that starts that many days before now and ends now. Every create
        /// must report success before the service is returned.
        /// </summary>
        private static AlarmLogService NewServiceWithLogs(out Device device, params (int daysAgo, bool keep)[] logs)
        {
            using (var context = TestDatabase.NewContext())
            {
                // Clearing every log first means the counts below see only the logs this helper
                // adds.
                context.AlarmLog.RemoveRange(context.AlarmLog.ToList());
                device = new Device { Name = "dvr-" + Guid.NewGuid(), DeviceGroup = new DeviceGroup { Name = "group-" + Guid.NewGuid() } };
                context.Device.Add(device);
                context.SaveChanges();
            }
            var service = new AlarmLogService(TestDatabase.NewContext());
            foreach (var (daysAgo, keep) in logs)
            {
                Assert.True(service.CreateOrUpdate(new AlarmLog { AlarmName = "door", AlarmType = AlarmType.AlarmLocal, StartDateTime = DateTime.Now.AddDays(-daysAgo), EndDateTime = DateTime.Now, Device = device, KeepLog = keep }));
            }
            return service;
        }

        [Fact]
        public void CleanByDateDeletesOnlyOldLogsNotKept()
        {
            var service = NewServiceWithLogs(out _, (1, false), (10, false), (10, true), (30, false));

            // With a cutoff of 7 days, the 10-day and 30-day logs not marked keep are removed.
            // That leaves the kept 10-day log, which sorts first, and the 1-day log.
            Assert.True(service.CleanOldLogsByDate(7));

            var left = service.GetAll().OrderBy(a => a.StartDateTime).ToList();
            Assert.Equal(2, left.Count);
            Assert.True(left[0].KeepLog);
            Assert.True(left[1].StartDateTime > DateTime.Now.AddDays(-2));
        }

        [Fact]
        public void CleanByRecordsKeepsTheNewestOnes()
        {
            var service = NewServiceWithLogs(out _, (1, false), (2, false), (3, false), (4, true), (5, false));

            // Of five logs aged 1 to 5 days, the newest two stay and the 4-day log stays because
            // it is kept, so the 3-day and 5-day logs go.
            Assert.True(service.CleanOldLogsByRecords(2));

            // Rounding each age to whole days hides the time that passed between creating the logs
            // and reading them.
            var left = service.GetAll().Select(a => (int)Math.Round((DateTime.Now - a.StartDateTime).TotalDays)).OrderBy(d => d).ToList();
            Assert.Equal(new[] { 1, 2, 4 }, left);
        }

        [Fact]
        public void FiltersByStatusTypeAndDate()
        {
            var service = NewServiceWithLogs(out _, (1, false), (20, false));

            // With all statuses, local alarms and the last five days, only the 1-day log is in
            // range. The 20-day log falls outside the window.
            var found = service.GetByFilters(Enum.GetValues(typeof(AlarmLogStatus)).Cast<AlarmLogStatus>().ToList(), new[] { AlarmType.AlarmLocal }.ToList(), DateTime.Now.AddDays(-5), DateTime.Now);

            Assert.Single(found);
            Assert.Empty(service.GetByFilters(Enum.GetValues(typeof(AlarmLogStatus)).Cast<AlarmLogStatus>().ToList(), new[] { AlarmType.VideoLoss }.ToList(), DateTime.Now.AddDays(-30), DateTime.Now));
        }
    }
}
