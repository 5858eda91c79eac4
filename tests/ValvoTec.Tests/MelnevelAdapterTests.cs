/*
 * Runs MelnevelAdapter, resolved from Autofac as the programs register it, against a simulated
 * device on the network and a native simdevice library. Each test builds a new container and
 * adapter, connects a new Device whose Id comes from a static counter, tests one adapter feature
 * and disconnects. The P/Invoke functions let a test act on the simulator directly. A test can log
 * in with its own handle to change the device clock, or read the log of PTZ commands the simulator
 * received. Results are therefore checked on the device side, not only through the adapter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Autofac;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.MelnevelSDK;
using ValvoTec.Model;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using ValvoTec.P2PSDK;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The Melnevel adapter as the programs register it, against the simulated device of
    /// stubs/SimDevice (127.0.0.1:37777, admin/admin123 unless SIMDEVICE_* say otherwise).
    /// </summary>
    public class MelnevelAdapterTests
    {
        /// <summary>
        /// Interlocked.Increment gives every device a distinct Id, starting at 9101, even if tests
        /// run on different threads.
        /// </summary>
        private static long _nextDeviceId = 9100;

        /// <summary>
        /// Sequential layout passes the fields to native code in their declared order, as six
        /// consecutive ints.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SimPtzCommand
        {
            /// <summary>
            /// Default struct equality compares all six fields, so Assert.Contains matches a
            /// command only if every field is equal.
            /// </summary>
            public int Channel, Command, Param1, Param2, Param3, Stop;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SimTime
        {
            public int Year, Month, Day, Hour, Minute, Second;
        }

        [DllImport("simdevice")] private static extern long sim_login(string address, int port, string user, string password, int badPassword, int badAddress, out int error);
        [DllImport("simdevice")] private static extern int sim_logout(long handle);
        [DllImport("simdevice")] private static extern int sim_time_set(long handle, ref SimTime time);
        [DllImport("simdevice")] private static extern int sim_ptz_count();
        [DllImport("simdevice")] private static extern int sim_ptz_get(int index, out SimPtzCommand command);

        private static MelnevelAdapter CreateAdapter()
        {
            var builder = new ContainerBuilder();
            // SingleInstance and keyed by manufacturer as in the programs; the resolved ICameraSDK
            // is cast back to reach the adapter's own members.
            builder.RegisterType<MelnevelAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<MelnevelMessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<VVEyeAdapter>().As<IP2PSDK>().SingleInstance();
            // The account service is a Moq mock with no setups.
            builder.RegisterInstance(new Mock<ICallazoUniqueAccountService>().Object);
            var adapter = (MelnevelAdapter)builder.Build().ResolveKeyed<ICameraSDK>(ManufacturerType.Melnevel);
            // The SDK is initialised before any call on the adapter.
            adapter.InitializeSDK();
            return adapter;
        }

        /// <summary>
        /// A null password falls back to SIMDEVICE_PASSWORD and then to the built-in default; any
        /// other value is used as given.
        /// </summary>
        private static Device SimulatedDevice(string password)
        {
            return new Device
            {
                Id = Interlocked.Increment(ref _nextDeviceId),
                Name = "simulated",
                Address = Environment.GetEnvironmentVariable("SIMDEVICE_ADDRESS") ?? "127.0.0.1",
                Port = int.Parse(Environment.GetEnvironmentVariable("SIMDEVICE_PORT") ?? "37777"),
                Password = password ?? Environment.GetEnvironmentVariable("SIMDEVICE_PASSWORD") ?? "admin123",
                Manufacturer = ManufacturerType.Melnevel,
            };
        }

        [Fact]
        public void ConnectDevice_WithTheRightPassword_IsConnectedUntilDisconnected()
        {
            var adapter = CreateAdapter();
            var device = SimulatedDevice(null);
            int connectedEvents = 0;
            // Counts every DeviceConnected event raised during the test.
            adapter.DeviceConnected += (sender, e) => connectedEvents++;

            adapter.ConnectDevice(device, device.UserName, device.Password, CancellationToken.None).Wait();

            Assert.Equal(DeviceConnectionStatus.Connected, device.ConnectionStatus);
            Assert.True(adapter.PingDevice(device.Id));
            // The adapter fills Channels from the device; the expected count comes from
            // SIMDEVICE_CHANNELS, 4 when the variable is not set.
            Assert.Equal(int.Parse(Environment.GetEnvironmentVariable("SIMDEVICE_CHANNELS") ?? "4"), device.Channels.Count);

            // DisconnectDevice returns the device it disconnected.
            Assert.Same(device, adapter.DisconnectDevice(device));
            Assert.Equal(DeviceConnectionStatus.Offline, device.ConnectionStatus);
            Assert.False(adapter.PingDevice(device.Id));
            // Both the connect and the disconnect raise DeviceConnected, so the count is 2.
            Assert.Equal(2, connectedEvents);
        }

        [Fact]
        public void ConnectDevice_WithAWrongPassword_ReportsWrongPasswordAndStaysDisconnected()
        {
            var adapter = CreateAdapter();
            var device = SimulatedDevice("not-the-password");

            adapter.ConnectDevice(device, device.UserName, device.Password, CancellationToken.None).Wait();

            Assert.Equal(DeviceConnectionStatus.WrongPassword, device.ConnectionStatus);
            Assert.False(adapter.PingDevice(device.Id));
            // A device that never connected gives null from DisconnectDevice.
            Assert.Null(adapter.DisconnectDevice(device));
        }

        [Fact]
        public void ExecutePtzOperation_PanLeft_ReachesTheDevice()
        {
            var adapter = CreateAdapter();
            var device = SimulatedDevice(null);
            adapter.ConnectDevice(device, device.UserName, device.Password, CancellationToken.None).Wait();
            // The command log's count before the call, so only commands sent by this call are
            // read.
            int before = sim_ptz_count();

            adapter.ExecutePtzOperation(device, device.Channels[1], new PtzOperation { Command = PtzCommand.Left, IsStart = true, Velocity = 5 });

            // Reads each new entry by index; an entry that cannot be read becomes an all-zero
            // struct, which never matches the expected command.
            var received = Enumerable.Range(before, sim_ptz_count() - before).Select(i => sim_ptz_get(i, out SimPtzCommand command) == 1 ? command : default);
            // Param1 carries Velocity 5, and Stop is 0 because IsStart is true.
            Assert.Contains(new SimPtzCommand { Channel = 1, Command = 2 /* PAN_LEFT */, Param1 = 5, Stop = 0 }, received);
            adapter.DisconnectDevice(device);
        }

        [Fact]
        public void SetEmailSettings_IsWhatGetEmailSettingsReadsBack()
        {
            var adapter = CreateAdapter();
            var device = SimulatedDevice(null);
            adapter.ConnectDevice(device, device.UserName, device.Password, CancellationToken.None).Wait();

            // The settings are written, then read back below field by field.
            Assert.True(adapter.SetEmailSettings(device, new NetworkSettings
            {
                IsSmtpEnabled = true, SmtpAddress = new IpAddressRange("smtp.example.org"), SmtpPort = 465, SmtpUser = "mailer", SmtpPass = "secret",
                SmtpSender = "dvr@example.org", Subject = "Alarm", SmtpRecipients = new List<string> { "a@example.org", "b@example.org" },
                CryptographyMethod = CryptographyMethodType.Ssl
            }));
            var read = adapter.GetEmailSettings(device);

            Assert.True(read.IsValid);
            Assert.True(read.IsSmtpEnabled);
            // One tuple comparison checks seven fields in a single assertion.
            Assert.Equal(("smtp.example.org", 465, "mailer", "secret", "dvr@example.org", "Alarm", CryptographyMethodType.Ssl),
                (read.SmtpAddress.IpValue, read.SmtpPort, read.SmtpUser, read.SmtpPass, read.SmtpSender, read.Subject, read.CryptographyMethod));
            Assert.Equal(new[] { "a@example.org", "b@example.org" }, read.SmtpRecipients);
            adapter.DisconnectDevice(device);
        }

        [Fact]
        public void CheckDeviceTime_OfADeviceAnHourAhead_IsWrongUntilSynchronised()
        {
            var adapter = CreateAdapter();
            var device = SimulatedDevice(null);
            adapter.ConnectDevice(device, device.UserName, device.Password, CancellationToken.None).Wait();
            // A second login of the test's own, so the clock can be changed apart from the
            // adapter's connection.
            long handle = sim_login(device.Address, device.Port, device.UserName, device.Password, -1, -2, out _);
            DateTime ahead = DateTime.Now.AddHours(1);
            var time = new SimTime { Year = ahead.Year, Month = ahead.Month, Day = ahead.Day, Hour = ahead.Hour, Minute = ahead.Minute, Second = ahead.Second };
            // Sets the device clock one hour ahead.
            sim_time_set(handle, ref time);
            sim_logout(handle);

            // Allows one minute either way for the time taken by the calls.
            Assert.InRange(adapter.GetDeviceTime(device), ahead.AddMinutes(-1), ahead.AddMinutes(1));
            // The call with true reports the wrong clock as false. The call with false then
            // returns true, and after it the device clock reads within a minute of now.
            Assert.False(adapter.CheckDeviceTime(device, true));
            Assert.True(adapter.CheckDeviceTime(device, false));
            Assert.InRange(adapter.GetDeviceTime(device), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            adapter.DisconnectDevice(device);
        }

        [Fact]
        public void GetRecordFileList_OfSeveralTypes_ListsTheRecordingsOfEach()
        {
            var adapter = CreateAdapter();
            var device = SimulatedDevice(null);
            adapter.ConnectDevice(device, device.UserName, device.Password, CancellationToken.None).Wait();

            // The device holds 3 regular recordings in the hours before it started and a motion one a day before.
            var files = adapter.GetRecordFileList(device.Channels[0], DateTime.Now.AddHours(-26), DateTime.Now,
                new List<RecordFileType> { RecordFileType.Regular, RecordFileType.Alarm, RecordFileType.Detect }, CancellationToken.None, StreamType.Main).Result;

            // Alarm is requested too, but only Regular and Detect are counted.
            Assert.Equal(3, files.Count(f => f.RecordFileType == RecordFileType.Regular));
            Assert.Single(files, f => f.RecordFileType == RecordFileType.Detect);
            adapter.DisconnectDevice(device);
        }

        [Fact]
        public void StartChannelRecording_WritesTheChannelStreamToTheFileUntilStopped()
        {
            var adapter = CreateAdapter();
            var device = SimulatedDevice(null);
            adapter.ConnectDevice(device, device.UserName, device.Password, CancellationToken.None).Wait();
            // A temporary file is the recording target and is deleted at the end.
            var video = new Video { Channel = device.Channels[0], StreamType = StreamType.Main, VideoSrc = Path.GetTempFileName() };

            adapter.StartChannelRecording(video).Wait();
            Assert.True(video.IsRecording);
            Thread.Sleep(500);
            // StopChannelRecording returns true once the recording has stopped.
            Assert.True(adapter.StopChannelRecording(video).Result);
            long length = new FileInfo(video.VideoSrc).Length;
            // The length after another 200 ms must equal the length at stop time, showing nothing
            // was written after the stop.
            Thread.Sleep(200);

            Assert.False(video.IsRecording);
            Assert.True(length > 0);
            Assert.Equal(length, new FileInfo(video.VideoSrc).Length);
            File.Delete(video.VideoSrc);
            adapter.DisconnectDevice(device);
        }

        [Fact]
        public void SetAutoRegisterDeviceConfig_IsReadBack_AndTheRegisterServerStartsAndStops()
        {
            var adapter = CreateAdapter();
            var device = SimulatedDevice(null);
            adapter.ConnectDevice(device, device.UserName, device.Password, CancellationToken.None).Wait();
            // Six values to write, compared field by field after reading back.
            var written = new AutoRegisterDeviceModel { RegistersNumber = 1, RegisterID = "reg-7", ServerAddress = "10.0.0.5", ConnectionPort = 9500, IsEnabled = true, ServersNumber = 1 };

            Assert.Equal(Core.Enums.AutoRegisterDeviceConfigStatus.SuccessSettingConfiguration, adapter.SetAutoRegisterDeviceConfig(device.Id, written));
            var read = adapter.GetAutoRegisterDeviceConfig(device.Id);
            // The register server's settings must be set before it can start listening.
            adapter.SetSystemSettings(new SystemSettings { RegisterServerEnabled = true, RegisterServerIP = "127.0.0.1", RegisterServerPort = 9500 });

            // Boxed object arrays compare element by element, including the int and bool fields.
            Assert.Equal(new object[] { 1, "reg-7", "10.0.0.5", 9500, true, 1 }, new object[] { read.RegistersNumber, read.RegisterID, read.ServerAddress, read.ConnectionPort, read.IsEnabled, read.ServersNumber });
            Assert.True(adapter.StartListenRegisterServer());
            Assert.True(adapter.StopListenRegisterServer());
            adapter.DisconnectDevice(device);
        }

        [Fact]
        public void GetSmartAudioSettings_IsNotSupported()
        {
            var adapter = CreateAdapter();
            var device = SimulatedDevice(null);

            // Throws NotSupportedException for a device that was never connected.
            Assert.Throws<NotSupportedException>(() => adapter.GetSmartAudioSettings(new Channel { Device = device }));
        }

        [Fact]
        public void LocalPlayback_StartedAndStoppedMoreTimesThanThePlayerHasPorts_StillStarts()
        {
            var adapter = CreateAdapter();
            var video = new Video { VideoSrc = Path.GetTempFileName() };
            // 4096 zero bytes give the player a file that is not empty.
            File.WriteAllBytes(video.VideoSrc, new byte[4096]);
            try
            {
                // each stop gives its play port back
                for (var i = 0; i < 510; i++)
                {
                    adapter.StartLocalPlayback(new IntPtr(1), video, null).Wait();
                    adapter.StopLocalPlayback(new IntPtr(1), video).Wait();
                }
            }
            finally
            {
                File.Delete(video.VideoSrc);
            }
        }
    }
}
