/*
 * Checks that a password-protected backup archive round-trips a device with its channel, extra IP
 * and LPR channel, an alarm with its source and schedule, and a photo file. A wrong password must
 * come back flagged rather than imported. The right password must restore every piece, with the
 * alarm pointing at the imported device's id. Each check opens a fresh context from TestDatabase,
 * so it reads what was persisted rather than tracked entities.
 */
using System;
using System.IO;
using System.Linq;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using ValvoTec.Service;
using Xunit;

namespace ValvoTec.Tests
{
    [Collection("Database")]
    public class ExportServiceTests
    {
        [Fact]
        public void ABackupComesBackWithItsDevicesAndAlarms()
        {
            // A unique name lets the test find its own rows among those other tests leave in the
            // shared database file; it also names the photo and archive files.
            var name = "nvr-" + Guid.NewGuid().ToString("N");
            var photo = Path.Combine(TestDatabase.Directory, name + ".jpg");
            // A real file stands behind the photo record, since the last assertion needs a file at
            // the imported photo's path.
            File.WriteAllText(photo, "jpg");
            using (var context = TestDatabase.NewContext())
            {
                // On a freshly built database DefaultGroup can be null, and then a group is added
                // for the device.
                var group = context.DefaultGroup ?? context.DeviceGroup.Add(new DeviceGroup { Name = "DefaultGroup" });
                var device = new Device { Name = name, Address = "10.0.0.9", SerialNumber = name, DeviceGroup = group, Password = "dev-pass" };
                device.Channels.Add(new Channel { Number = 1, Name = "gate" });
                device.ExtraIp.Add(new ExtraIp { Ip = "10.0.0.10" });
                context.Device.Add(device);
                // The LPR row is later looked up with Find by the channel's Id, so its key follows
                // the channel.
                context.LPRChannel.Add(new LPRChannel { Channel = device.Channels[0], DateEnabled = DateTime.Today, LastProcessedFileDateTime = DateTime.Today, LastProcessedLPREventTime = DateTime.Today });
                var alarm = new Alarm { Name = name, Type = AlarmType.VideoMotion };
                alarm.AlarmSources.Add(new AlarmSource(device, 1));
                alarm.Schedules.Add(new Schedule { DayOfWeek = DayOfWeek.Monday, TimePeriods = { new TimePeriod { StartTime = DateTime.Today, EndTime = DateTime.Today.AddHours(1) } } });
                context.Alarm.Add(alarm);
                context.Photo.Add(new Photo { Channel = device.Channels[0], ImageSrc = photo, Name = name, CreatedAt = DateTime.Now });
                context.SaveChanges();
            }
            var settings = new SystemSettingsService(TestDatabase.NewContext());
            var service = new ExportService(TestDatabase.NewContext, settings);
            var archive = Path.Combine(TestDatabase.Directory, name + ".zip");

            // The archive is written from everything saved above, encrypted with a password
            // different from the device's own.
            service.CreateBackupFile("backup-pass", archive, true, false);
            Assert.True(service.ImportBackupFile("wrong", archive, true).WrongPassword);
            // imported under another photo folder than the one the backup brings back
            settings.GetCurrentSettings().PhotoDirectory = Path.Combine(TestDatabase.Directory, name);
            var results = service.ImportBackupFile("backup-pass", archive, true);

            Assert.True(results.OperationResult);
            Assert.Empty(results.InvalidAlarms);
            // Single also fails if the import duplicated the device instead of restoring one.
            var imported = service.GetDevices().Single(d => d.Name == name);
            Assert.Equal("dev-pass", imported.Password);
            Assert.Equal("gate", imported.Channels.Single().Name);
            Assert.Equal("10.0.0.10", imported.ExtraIp.Single().Ip);
            using (var context = TestDatabase.NewContext())
                Assert.NotNull(context.LPRChannel.Find(imported.Channels.Single().Id));
            var importedAlarm = service.ExportAlarms().Single(a => a.Name == name);
            // The imported alarm's source must point at the imported device's id, not at a stale
            // one.
            Assert.Equal(imported.Id, importedAlarm.AlarmSources.Single().DeviceId);
            Assert.Single(importedAlarm.Schedules.Single().TimePeriods);
            var channelId = imported.Channels.Single().Id;
            using (var context = TestDatabase.NewContext())
                Assert.True(File.Exists(context.Photo.Single(p => p.ChannelId == channelId).ImageSrc));
        }
    }
}
