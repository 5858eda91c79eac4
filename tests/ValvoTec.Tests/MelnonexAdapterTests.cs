/*
 * Tests the camera adapter end to end against a native simulated device reached through P/Invoke,
 * so each result is checked against the simulator's own state rather than against what the adapter
 * reports. The fixture builds the adapter from an Autofac container with mocked settings and peer
 * services, hands out devices with distinct ids, and disconnects every device it connected once
 * xUnit disposes it after the class's tests. Each test drives the adapter's public interface and
 * then reads the simulator's session count, clock, received PTZ commands or stream bytes. Because
 * one fixture and one simulator serve every test, tests compare counts before and after a call
 * rather than absolute values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Service;
using ValvoTec.MelnonexSDK;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Service;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The Melnonex adapter as the programs register it, driving the simulated device (stubs/SimDevice)
    /// at its default settings: 127.0.0.1:37777, admin/admin123, 4 channels, 3 recordings per channel.
    /// </summary>
    public class MelnonexAdapterFixture : IDisposable
    {
        /// <summary>
        /// Resolved once per fixture and registered as SingleInstance, so every test in the class
        /// shares this adapter and the connections it holds.
        /// </summary>
        public ICameraSDK Adapter { get; }
        /// <summary>
        /// Incremented before use, so the first device gets Id 2; Interlocked keeps ids distinct
        /// even if devices are created concurrently.
        /// </summary>
        private long _nextId = 1;
        /// <summary>
        /// Only devices made through Connect are tracked for Dispose; a device from NewDevice alone
        /// stays the caller's to disconnect.
        /// </summary>
        private readonly List<Device> _connected = new List<Device>();

        public MelnonexAdapterFixture()
        {
            // Sets the DataDirectory value that connection strings substitute, and does so before
            // any service is resolved from the container.
            AppDomain.CurrentDomain.SetData("DataDirectory", TestDatabase.Directory);
            var builder = new ContainerBuilder();
            // Keyed by manufacturer so that ResolveKeyed below finds it the way a lookup by
            // ManufacturerType does.
            builder.RegisterType<MelnonexAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<MessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<LogLevelManager>().As<ILogLevelManager>().SingleInstance();
            // Moq's LINQ form: GetCurrentSettings returns the SystemSettings instance created
            // here, with default values.
            builder.RegisterInstance(Mock.Of<ISystemSettingsService>(s => s.GetCurrentSettings() == new SystemSettings()));
            builder.RegisterInstance(Mock.Of<IP2PSDK>());
            builder.RegisterInstance(Mock.Of<ICallazoUniqueAccountService>());
            Adapter = builder.Build().ResolveKeyed<ICameraSDK>(ManufacturerType.Melnonex);
        }

        public Device NewDevice(string password = "admin123")
        {
            // Matches the simulator's defaults; any other password gives a device the simulator
            // refuses.
            return new Device { Id = Interlocked.Increment(ref _nextId), Name = "sim", Address = "127.0.0.1", Port = 37777, UserName = "admin", Password = password };
        }

        public Device Connect()
        {
            var device = NewDevice();
            _connected.Add(device);
            // Blocks on the task, so a failure surfaces as an AggregateException; the device is
            // tracked before the attempt, so even a failed one is disconnected in Dispose.
            return Adapter.ConnectDevice(device, device.UserName, device.Password, CancellationToken.None).Result;
        }

        public void Dispose() => _connected.ForEach(d => Adapter.DisconnectDevice(d));
    }

    /// <summary>Reads the simulated device's own state.</summary>
    internal static class SimDevice
    {
        /// <summary>
        /// Sequential layout keeps the field order the native side expects; every field is a 32-bit
        /// int.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PtzCommand { public int Channel, Command, Param1, Param2, Param3, Stop; }

        [StructLayout(LayoutKind.Sequential)]
        public struct Time { public int Year, Month, Day, Hour, Minute, Second; }

        [DllImport("simdevice")] public static extern int sim_sessions();
        [DllImport("simdevice")] public static extern int sim_ptz_count();
        /// <summary>
        /// Reads the index-th PTZ command the simulator received; a test takes the count before its
        /// call as the index of the command it sends.
        /// </summary>
        [DllImport("simdevice")] public static extern int sim_ptz_get(int index, out PtzCommand command);
        /// <summary>
        /// Returned in the unit the stream is addressed in: a stream byte offset is a sim_now value
        /// times BytesPerSecond.
        /// </summary>
        [DllImport("simdevice")] public static extern long sim_now();
        [DllImport("simdevice")] public static extern void sim_stream_bytes(int channel, long position, byte[] buffer, int length);
        /// <summary>
        /// Opens a session directly on the simulator, separate from the adapter's; callers here
        /// discard the error code.
        /// </summary>
        [DllImport("simdevice")] public static extern IntPtr sim_login(string address, int port, string user, string password, int badPassword, int badAddress, out int error);
        [DllImport("simdevice")] public static extern int sim_logout(IntPtr handle);
        [DllImport("simdevice")] public static extern int sim_time_set(IntPtr handle, ref Time time);
        [DllImport("simdevice")] public static extern int sim_record_add(IntPtr handle, int channel, int type, long start, long end);
        [DllImport("simdevice")] public static extern bool sim_melnonex_alarm_report(IntPtr login, int command, byte[] payload, int length);
        /// <summary>
        /// The rate the simulator streams at, e.g. one second of stream is 4096 bytes, or four 1
        /// KiB chunks.
        /// </summary>
        public const int BytesPerSecond = 4096;
    }

    public class MelnonexAdapterTests : IClassFixture<MelnonexAdapterFixture>
    {
        private readonly MelnonexAdapterFixture _fixture;

        public MelnonexAdapterTests(MelnonexAdapterFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void ConnectDevice_WithTheDevicesCredentials_ConnectsWithItsChannels()
        {
            Device device = _fixture.Connect();

            Assert.Equal(DeviceConnectionStatus.Connected, device.ConnectionStatus);
            Assert.Equal(4, device.Channels.Count);
            Assert.Equal("SIM0000000001", device.SerialNumber);
        }

        [Fact]
        public void ConnectDevice_WithAWrongPassword_IsRefused()
        {
            // Counted first, so the assertion shows the refused login left no session open,
            // whatever sessions other tests hold.
            int sessions = SimDevice.sim_sessions();
            Device device = _fixture.NewDevice("wrong");

            device = _fixture.Adapter.ConnectDevice(device, device.UserName, device.Password, CancellationToken.None).Result;

            Assert.Equal(DeviceConnectionStatus.WrongPassword, device.ConnectionStatus);
            Assert.Equal(sessions, SimDevice.sim_sessions());
        }

        [Fact]
        public void DisconnectDevice_LogsOutOfTheDevice()
        {
            Device device = _fixture.Connect();
            // Counted after connecting, so the expected drop of one is this device's own session.
            int sessions = SimDevice.sim_sessions();

            // The device also stays in the fixture's list, so Dispose disconnects it a second
            // time.
            _fixture.Adapter.DisconnectionDeviceAsync(device).Wait();

            Assert.Equal(sessions - 1, SimDevice.sim_sessions());
            Assert.NotEqual(DeviceConnectionStatus.Connected, device.ConnectionStatus);
        }

        [Fact]
        public void ExecutePtzOperation_ReachesTheDevice()
        {
            Device device = _fixture.Connect();
            // Also the index the new command will have in the simulator's list.
            int before = SimDevice.sim_ptz_count();

            _fixture.Adapter.ExecutePtzOperation(device, device.Channels[1], new PtzOperation { Command = Model.PtzCommand.Left, Velocity = 5, IsStart = true });

            Assert.Equal(before + 1, SimDevice.sim_ptz_count());
            SimDevice.sim_ptz_get(before, out var received);
            Assert.Equal(1, received.Channel);
            // Channels[1] arrives as channel 1, the velocity of 5 arrives as Param1, and IsStart
            // true arrives as Stop 0.
            Assert.Equal((int)NetSDKCS.EM_EXTPTZ_ControlType.LEFT_CONTROL, received.Command);
            Assert.Equal(5, received.Param1);
            Assert.Equal(0, received.Stop);
        }

        [Fact]
        public void SynchronizeDeviceTime_WritesTheClockThatGetDeviceTimeReadsBack()
        {
            Device device = _fixture.Connect();
            // A second session straight to the simulator lets the device clock be skewed without
            // going through the adapter.
            IntPtr session = SimDevice.sim_login("127.0.0.1", 37777, "admin", "admin123", 5, 1, out _);
            // One day ahead, so the check below, more than 23 hours ahead, shows GetDeviceTime
            // reads the device's clock with an hour's margin.
            DateTime skewed = DateTime.Now.AddDays(1);
            var time = new SimDevice.Time { Year = skewed.Year, Month = skewed.Month, Day = skewed.Day, Hour = skewed.Hour, Minute = skewed.Minute, Second = skewed.Second };
            SimDevice.sim_time_set(session, ref time);
            SimDevice.sim_logout(session);
            Assert.True(_fixture.Adapter.GetDeviceTime(device) > DateTime.Now.AddHours(23));

            _fixture.Adapter.SynchronizeDeviceTime(device);

            // After syncing, the device clock must be within a minute of the computer's.
            Assert.True(Math.Abs((_fixture.Adapter.GetDeviceTime(device) - DateTime.Now).TotalMinutes) < 1);
        }

        [Fact]
        public void GetRecordFileList_ListsTheRecordingsTheDeviceHolds()
        {
            Device device = _fixture.Connect();
            // The window is taken from the device clock rather than the computer's, so a clock
            // another test skewed still leaves the three one-hour recordings inside the four hours
            // before it.
            DateTime now = _fixture.Adapter.GetDeviceTime(device);

            List<RecordFile> files = _fixture.Adapter.GetRecordFileList(device.Channels[0], now.AddHours(-4), now,
                new List<RecordFileType> { RecordFileType.All }, CancellationToken.None, StreamType.Main).Result;

            Assert.Equal(3, files.Count);
            Assert.All(files, f => Assert.Equal(TimeSpan.FromHours(1), f.EndDate - f.StartDate));
        }

        [Fact]
        public async Task ChannelRecording_LeavesAFileWithTheDevicesBytes()
        {
            Device device = _fixture.Connect();
            var video = new Video { Channel = device.Channels[2], StreamType = StreamType.Main, VideoSrc = Path.Combine(Path.GetTempPath(), $"melnonex-{Guid.NewGuid()}.dav") };
            // before and after bracket the moment the live stream opens, in simulator time.
            long before = SimDevice.sim_now();

            await _fixture.Adapter.StartChannelRecording(video);
            long after = SimDevice.sim_now();
            // Half a second of saving before stopping.
            Thread.Sleep(500);
            Assert.True(await _fixture.Adapter.StopChannelRecording(video));

            byte[] recorded = File.ReadAllBytes(video.VideoSrc);
            File.Delete(video.VideoSrc);
            Assert.NotEmpty(recorded);
            // Saving starts at a chunk (1 KiB) of the live stream that opened at 'before' or later.
            var expected = new byte[recorded.Length];
            // One candidate per 1 KiB chunk over the bracket plus two seconds, e.g. after equal to
            // before gives 2 * 4096 / 1024 = 8 offsets; each one reads recorded.Length bytes from
            // there and compares them.
            Assert.Contains(Enumerable.Range(0, (int)(after - before + 2) * SimDevice.BytesPerSecond / 1024), chunk =>
            {
                // Channel 2 matches Channels[2], the channel being recorded.
                SimDevice.sim_stream_bytes(2, before * SimDevice.BytesPerSecond + chunk * 1024L, expected, expected.Length);
                return expected.SequenceEqual(recorded);
            });
        }

        [Fact]
        public async Task LocalPlayback_StartedAndStoppedMoreTimesThanThePlayerHasPorts_StillStarts()
        {
            var video = new Video { VideoSrc = Path.Combine(Path.GetTempPath(), $"melnonex-{Guid.NewGuid()}.dav") };
            var bytes = new byte[SimDevice.BytesPerSecond];
            // One second of channel 0's stream from offset 0 becomes the file to play.
            SimDevice.sim_stream_bytes(0, 0, bytes, bytes.Length);
            File.WriteAllBytes(video.VideoSrc, bytes);
            try
            {
                // each stop gives its play port back
                for (var i = 0; i < 510; i++)
                {
                    // The same arbitrary window handle every round; only reuse of the play port is
                    // under test.
                    await _fixture.Adapter.StartLocalPlayback(new IntPtr(77), video, null);
                    await _fixture.Adapter.StopLocalPlayback(new IntPtr(77), video);
                }
            }
            finally
            {
                File.Delete(video.VideoSrc);
            }
        }

        [Fact]
        public void AlarmInputsThatChangeInOneReport_EachRaiseTheirAlarm()
        {
            // Built directly rather than through the fixture's container, with a login of its own.
            var messages = new MessageAdapter();
            var raised = new List<(int, bool)>();
            messages.AlarmEvent += (sender, e) => raised.Add((e.ChannelNumber, e.IsActive));
            IntPtr login = SimDevice.sim_login("127.0.0.1", 37777, "admin", "admin123", 0, 0, out _);
            // The callback is registered before listening starts, so the report below reaches this
            // adapter.
            messages.SetDVRMessCallback();
            messages.StartListenMessages(login, new Device { Name = "alarms" }).Wait();

            // The payload sets the first two inputs and leaves the last two at zero, so only
            // inputs 0 and 1 should raise alarms.
            Assert.True(SimDevice.sim_melnonex_alarm_report(login, 8449, new byte[] { 1, 1, 0, 0 }, 4));
            SimDevice.sim_logout(login);

            // Order matters: input 0's alarm must come before input 1's, and the zero inputs must
            // raise nothing.
            Assert.Equal(new[] { (0, true), (1, true) }, raised);
        }
    }
}
