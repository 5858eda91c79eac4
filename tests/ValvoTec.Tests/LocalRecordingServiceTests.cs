/*
 * Checks LocalRecordingService against the shared test database. Each test makes its own device,
 * channel and drive directory under unique GUID names, calls the service, and checks both the
 * stored Video rows and the files on disk. The service finds a device's ICameraSDK by manufacturer
 * through the private Index, which wraps the fixture's adapter, so only Melnonex devices can
 * record. Tests that never touch a device pass null for the index. The space test lowers the
 * static LocalRecordingDrive.DeleteThreshold and restores it in finally, because every other test
 * reads the same static value.
 */
using Autofac.Features.Indexed;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Service;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// xUnit runs the test classes of one collection one after another, so these tests never write
    /// to the shared database at the same time.
    /// </summary>
    [Collection("Database")]
    public class LocalRecordingServiceTests : IClassFixture<MelnonexAdapterFixture>
    {
        /// <summary>
        /// xUnit creates one fixture for the whole class, so its adapter and any device connections
        /// it holds outlive each single test.
        /// </summary>
        private readonly MelnonexAdapterFixture _fixture;

        public LocalRecordingServiceTests(MelnonexAdapterFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public async Task AChannelRecordsToADriveThroughItsDevicesAdapterUntilStopped()
        {
            // Assigned inside the using block and used after the context is disposed; its Id is
            // set when SaveChanges stores it.
            Channel channel;
            using (var context = TestDatabase.NewContext())
            {
                var device = _fixture.NewDevice();
                device.Name = "sim-" + Guid.NewGuid().ToString("N");
                device.DeviceGroup = context.DefaultGroup;
                device.Channels.Add(channel = new Channel { Number = 1, Name = "door" });
                context.Device.Add(device);
                context.SaveChanges();
                // Connects through the same adapter the service will get from Index, so the
                // service finds a live connection for this device.
                await _fixture.Adapter.ConnectDevice(device, device.UserName, device.Password, CancellationToken.None);
            }
            // The service gets a factory for contexts, not one context, so it opens its own
            // contexts and stays independent of the one disposed above.
            var service = new LocalRecordingService(TestDatabase.NewContext, new Index(_fixture.Adapter));
            var drive = new LocalRecordingDrive { Path = Path.Combine(TestDatabase.Directory, "drive-" + Guid.NewGuid().ToString("N")), TotalSize = LocalRecordingDrive.MinTotalSize };
            Assert.True(service.CreateOrUpdate(drive));

            // Starting and keeping a recording both return the drive they write to, and that must
            // be the drive just created.
            Assert.Equal(drive.Id, (await service.HandleStartChannelRecording(channel.Id, StreamType.Main)).Id);
            // Half a second of streaming gives the file the non-zero length checked at the end.
            Thread.Sleep(500);
            Assert.Equal(drive.Id, (await service.KeepChannelRecording(channel.Id, StreamType.Main)).Id);
            await service.HandleStopChannelRecording(channel.Id);

            // Single requires exactly one Video for the channel in the last minute: one row for
            // the whole start, keep and stop sequence.
            var video = service.GetLocalRecordingByTime(channel, DateTime.Now.AddMinutes(-1), DateTime.Now).Single();
            Assert.False(video.IsRecording);
            Assert.StartsWith(drive.Path, video.VideoSrc);
            Assert.True(video.TotalSize > 0);
            // The stored TotalSize must equal the file's real length once the recording is
            // stopped.
            Assert.Equal(video.TotalSize, new FileInfo(video.VideoSrc).Length);
        }

        [Fact]
        public async Task AChannelOfADeviceNotConnectedDoesNotRecord()
        {
            Channel channel;
            using (var context = TestDatabase.NewContext())
            {
                // This device is never connected through the adapter, so the service has no live
                // connection to record from.
                var device = new Device { Name = "offline-" + Guid.NewGuid().ToString("N"), DeviceGroup = context.DefaultGroup, Manufacturer = ManufacturerType.Melnonex };
                device.Channels.Add(channel = new Channel { Number = 1 });
                context.Device.Add(device);
                context.SaveChanges();
            }
            var service = new LocalRecordingService(TestDatabase.NewContext, new Index(_fixture.Adapter));
            Assert.True(service.CreateOrUpdate(new LocalRecordingDrive { Path = Path.Combine(TestDatabase.Directory, "drive-" + Guid.NewGuid().ToString("N")), TotalSize = LocalRecordingDrive.MinTotalSize }));

            // Any exception is accepted; the test checks only that the start fails and records
            // nothing.
            await Assert.ThrowsAnyAsync<Exception>(() => service.HandleStartChannelRecording(channel.Id, StreamType.Main));
            // Stopping a channel whose start failed must still complete without throwing.
            await service.HandleStopChannelRecording(channel.Id);

            Assert.Empty(service.GetLocalRecordingByTime(channel, DateTime.Now.AddMinutes(-1), DateTime.Now));
        }

        [Fact]
        public async Task AnEditedCopyOfAConfigurationReplacesItsSchedules()
        {
            Channel channel;
            using (var context = TestDatabase.NewContext())
            {
                var device = new Device { Name = "cfg-" + Guid.NewGuid().ToString("N"), DeviceGroup = context.DefaultGroup };
                device.Channels.Add(channel = new Channel { Number = 1 });
                context.Device.Add(device);
                context.SaveChanges();
            }
            // Configuration handling never reaches a device, so the camera index can be null.
            var service = new LocalRecordingService(TestDatabase.NewContext, null);
            var configuration = new LocalRecordingConfiguration { ChannelId = channel.Id, IsEnabled = true };
            // Initialize must create exactly seven schedules: RemoveRange(1, 6) removes entries 1
            // to 6 and leaves only the first, which Assert.Single checks below.
            configuration.Initialize();
            // Read before anything is stored, so the drop of exactly one can be measured.
            int remaining = service.RemainingRecordingLimit();

            Assert.True(await service.CreateOrUpdate(configuration));
            // Copies the stored configuration, so the second save comes from an edited object
            // rather than the tracked one.
            var copy = new LocalRecordingConfiguration(service.GetByChannelId(channel.Id));
            copy.Schedules.RemoveRange(1, 6);
            Assert.True(await service.CreateOrUpdate(copy));

            var stored = service.GetByChannelId(channel.Id);
            // The configuration's Id equals its channel's Id, so at most one configuration is
            // stored per channel.
            Assert.Equal(channel.Id, stored.Id);
            Assert.Single(stored.Schedules);
            Assert.Single(stored.Schedules[0].TimePeriods);
            // The first save uses up one unit of the limit; saving the edited copy replaces it and
            // uses no second unit.
            Assert.Equal(remaining - 1, service.RemainingRecordingLimit());
            Assert.True(service.HasEnabled());
        }

        [Fact]
        public void WithoutItsWindowsServiceTheConnectionIsOffAndNoChannelReported()
        {
            // No Windows service runs in the tests, so every call that needs it reports the off
            // state.
            var service = new LocalRecordingService(TestDatabase.NewContext, null);

            Assert.False(service.IsConnectionEnabled());
            Assert.Empty(service.GetServiceStatus());
            Assert.Equal(ReturnMessageType.Error, service.StartLocalRecordingService());
            // The failed start must not leave an ambient transaction open on the test's thread.
            Assert.Null(System.Transactions.Transaction.Current);
        }

        /// <summary>
        /// A one-entry version of Autofac's keyed lookup: the indexer throws KeyNotFoundException
        /// for any key other than Melnonex, and TryGetValue returns false with a null value.
        /// </summary>
        private class Index : IIndex<ManufacturerType, ICameraSDK>
        {
            private readonly ICameraSDK _adapter;

            public Index(ICameraSDK adapter)
            {
                _adapter = adapter;
            }

            public ICameraSDK this[ManufacturerType key] => key == ManufacturerType.Melnonex ? _adapter : throw new KeyNotFoundException();

            public bool TryGetValue(ManufacturerType key, out ICameraSDK value)
            {
                value = key == ManufacturerType.Melnonex ? _adapter : null;
                return value != null;
            }
        }
        [Fact]
        public async Task FreeingSpaceDeletesTheOldestRecordingsOfADrivePastItsLimit()
        {
            // The threshold is static and shared by all tests, so the finally block puts the saved
            // value back.
            var deleteThreshold = LocalRecordingDrive.DeleteThreshold;
            // Three 4000-byte files put 12000 bytes on a 10000-byte drive. Deleting only the
            // oldest leaves 8000 bytes, and the test expects that to be enough with a threshold of
            // 1000.
            LocalRecordingDrive.DeleteThreshold = 1000;
            try
            {
                var service = new LocalRecordingService(TestDatabase.NewContext, null);
                var drive = new LocalRecordingDrive { Path = Path.Combine(TestDatabase.Directory, "drive-" + Guid.NewGuid().ToString("N")), TotalSize = 10000 };
                Assert.True(service.CreateOrUpdate(drive));
                using (var context = TestDatabase.NewContext())
                {
                    // hoursAgo runs 3, 2, 1, so 3.dav has the earliest StartDateTime and is the
                    // oldest recording.
                    for (int hoursAgo = 3; hoursAgo > 0; hoursAgo--)
                    {
                        var file = Path.Combine(drive.Path, $"{hoursAgo}.dav");
                        File.WriteAllBytes(file, new byte[4000]);
                        context.Video.Add(new Video { VideoSrc = file, IsLocalMedia = false, StartDateTime = DateTime.Now.AddHours(-hoursAgo), EndDateTime = DateTime.Now, CreatedAt = DateTime.Now });
                    }
                    context.SaveChanges();
                }

                await service.FreeLocalRecordingSpace();

                // Only 3.dav, the oldest file, is removed from disk.
                Assert.Equal(new[] { "1.dav", "2.dav" }, Directory.GetFiles(drive.Path).Select(Path.GetFileName).OrderBy(n => n));
                using (var context = TestDatabase.NewContext())
                {
                    // The oldest file's database row is deleted too, leaving two rows under the
                    // drive path.
                    Assert.Equal(2, context.Video.Count(v => v.VideoSrc.StartsWith(drive.Path)));
                }
                // Updating the drives recalculates UsedSize from what remains: 2 × 4000 = 8000.
                Assert.Equal(8000, (await service.UpdateLocalRecordingDrives()).Single(d => d.Id == drive.Id).UsedSize);
                // Once the await returns, no deletion may still be reported as running.
                Assert.False(service.IsDeletionInProgress());
            }
            finally
            {
                LocalRecordingDrive.DeleteThreshold = deleteThreshold;
            }
        }
    }
}
