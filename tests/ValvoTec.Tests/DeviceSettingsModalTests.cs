using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Input;
using Autofac;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.MelnevelSDK;
using ValvoTec.MelnonexSDK;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.P2PSDK;
using ValvoTec.Persistence;
using ValvoTec.Service;
using ValvoTec.ViewModel.Controls;
using ValvoTec.ViewModel.DeviceSettings;
using ValvoTec.ViewModel.Visualization;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The device settings tab and the modals through their view models, over the real
    /// DeviceSettingsService and the simulated device's Melnonex (and once Melnevel) adapter, with a
    /// mocked view manager. The device keeps a Melnonex table as the client's JSON; a table the
    /// device never held reads as unsupported.
    /// </summary>
    [Collection("Database")]
    public class DeviceSettingsModalTests : IDisposable
    {
        /// <summary>
        /// Static and advanced with Interlocked.Increment, so every device made here gets its own
        /// Id (16001, 16002, …) across all test instances, since nothing here is saved to a
        /// database.
        /// </summary>
        private static long _nextId = 16000;
        private readonly IContainer _container;
        private readonly IDeviceSettingsService _settings;
        private readonly Mock<IViewManager> _viewManager;
        private readonly Device _device;
        /// <summary>
        /// Devices logged in by Connect, including the one made in the constructor, for Dispose to
        /// log out.
        /// </summary>
        private readonly List<Device> _connected = new List<Device>();

        [DllImport("simdevice")] private static extern int sim_config_set(IntPtr handle, string key, int channel, byte[] data, int len);
        [DllImport("simdevice")] private static extern int sim_config_get(IntPtr handle, string key, int channel, byte[] buffer, int length);
        /// <summary>
        /// Sets alarm output index to state (0 off, 1 on) through a logged-in handle.
        /// </summary>
        [DllImport("simdevice")] private static extern int sim_alarm_out_set(IntPtr handle, int index, int state);
        /// <summary>
        /// Reads an alarm output's state straight from the simulated device, with no login, so a
        /// check does not depend on the adapter.
        /// </summary>
        [DllImport("simdevice")] private static extern int sim_alarm_out_get(int index);

        public DeviceSettingsModalTests()
        {
            PresentationFrameworkShim.Install();
            _viewManager = new Mock<IViewManager>();
            var builder = new ContainerBuilder();
            builder.RegisterType<MelnonexAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<MessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<MelnevelAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<MelnevelMessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<VVEyeAdapter>().As<IP2PSDK>().SingleInstance();
            builder.RegisterType<LogLevelManager>().As<ILogLevelManager>().SingleInstance();
            // Mock.Of with this expression makes GetCurrentSettings return a default
            // SystemSettings.
            builder.RegisterInstance(Mock.Of<ISystemSettingsService>(s => s.GetCurrentSettings() == new SystemSettings()));
            builder.RegisterInstance(Mock.Of<ICallazoUniqueAccountService>());
            // Not a single instance: each Resolve builds a new service over the same singleton
            // adapters.
            builder.RegisterType<DeviceSettingsService>().As<IDeviceSettingsService>();
            builder.RegisterType<DatabaseContext>().AsSelf().InstancePerDependency().ExternallyOwned();
            builder.RegisterType<DeviceService>().As<IDeviceService>();
            _container = builder.Build();
            _settings = _container.Resolve<IDeviceSettingsService>();
            // The shared Melnonex device most tests use, connected before any test body runs.
            _device = Connect(ManufacturerType.Melnonex);
            // A confirmed message runs its callback, as the user closing it does.
            _viewManager.Setup(v => v.ShowMessageModal(It.IsAny<string>(), It.IsAny<string>(), null, It.IsAny<Action<bool>>(), false, null, null))
                .Callback<string, string, List<string>, Action<bool>, bool, string, string>((t, m, l, callback, b, m1, m2) => callback?.Invoke(true));
        }

        public void Dispose()
        {
            // Each device is logged out by the adapter of its own manufacturer, resolved as the
            // same singleton that logged it in.
            _connected.ForEach(d => _container.ResolveKeyed<ICameraSDK>(d.Manufacturer).DisconnectDevice(d));
            _container.Dispose();
        }

        private Device Connect(ManufacturerType manufacturer)
        {
            // The device is built here, not loaded from the database.
            var device = new Device { Id = Interlocked.Increment(ref _nextId), Name = "sim", Address = "127.0.0.1", Port = 37777, UserName = "admin", Password = "admin123", Manufacturer = manufacturer };
            var adapter = _container.ResolveKeyed<ICameraSDK>(manufacturer);
            // Only the Melnevel adapter is initialized before connecting; the singleton means
            // later calls reach the same instance.
            if (adapter is MelnevelAdapter melnevel) melnevel.InitializeSDK();
            _connected.Add(device);
            // Returns the Device the adapter gives back from the login, blocking on Result.
            return adapter.ConnectDevice(device, device.UserName, device.Password, CancellationToken.None).Result;
        }

        /// <summary>
        /// Channel -1 stores a device-wide table, which is the default here; per-channel tables
        /// pass the channel's number.
        /// </summary>
        private static void Seed(string key, string table, int channel = -1)
        {
            var handle = SimDevice.sim_login("127.0.0.1", 37777, "admin", "admin123", 0, 0, out _);
            var json = System.Text.Encoding.ASCII.GetBytes(table);
            sim_config_set(handle, key, channel, json, json.Length);
            SimDevice.sim_logout(handle);
        }

        private static string Held(string key, int channel = -1)
        {
            var handle = SimDevice.sim_login("127.0.0.1", 37777, "admin", "admin123", 0, 0, out _);
            var buffer = new byte[32 * 1024];
            int length = sim_config_get(handle, key, channel, buffer, buffer.Length);
            SimDevice.sim_logout(handle);
            // A negative length from sim_config_get gives null, so a missing table does not read
            // as empty text.
            return length < 0 ? null : System.Text.Encoding.ASCII.GetString(buffer, 0, length);
        }

        /// <summary>
        /// The four tables the maintenance modal's general tab reads: name and number, video
        /// standard, packet settings and overwrite.
        /// </summary>
        private static void SeedGeneral()
        {
            Seed("General", "{\"MachineName\":\"sim\",\"LocalNo\":8}");
            Seed("VideoStandard", "\"PAL\"");
            Seed("MediaGlobal", "{\"PacketLength\":60,\"PacketType\":\"Duration\"}");
            Seed("StorageGroup", "[{\"OverWrite\":true}]");
        }

        private MaintenanceModalViewModel Maintenance(Device device)
        {
            // Built directly with the mocked view manager and the shared service; Load reads the
            // device's tables.
            var viewModel = new MaintenanceModalViewModel(_viewManager.Object, _settings) { Device = device };
            viewModel.Load();
            return viewModel;
        }

        /// <summary>
        /// Matches the success message with exactly these arguments and counts it.
        /// </summary>
        private void VerifySaved(Times times) => _viewManager.Verify(v => v.ShowMessageModal("Success", "Settings_Saved_Successfully", null, It.IsAny<Action<bool>>(), false, null, null), times);
        /// <summary>
        /// Matches any warning shown with a confirm button, whatever its title and text.
        /// </summary>
        private void VerifyRefused(Times times) => _viewManager.Verify(v => v.ShowWarningMessageModal(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<Action<bool>>(), false, null, null, "ConfirmButton", true), times);

        [Fact]
        public void Maintenance_ReadsTheDeviceNameAndSavesAChangedOneThatTheDeviceHolds()
        {
            SeedGeneral();
            var viewModel = Maintenance(_device);
            // The seeded MachineName, LocalNo 8 and "PAL" must appear as the name, the number and
            // the video system.
            Assert.Equal(("sim", 8, VideoSystemType.PAL), (viewModel.DeviceName, viewModel.NumberOfDevices, viewModel.VideoSystemType));
            viewModel.DeviceName = "recepcao";
            viewModel.SaveCommand.Execute(null);

            // The save writes General with the new name, while MediaGlobal keeps its seeded
            // PacketType.
            Assert.Contains("\"MachineName\": \"recepcao\"", Held("General"));
            Assert.Contains("\"PacketType\": \"Duration\"", Held("MediaGlobal"));
            VerifySaved(Times.Once());
            _viewManager.Verify(v => v.CloseModal(viewModel, true, false), Times.Once());
            // A newly loaded modal reads the name from the device, not from this view model.
            Assert.Equal("recepcao", Maintenance(_device).DeviceName);
        }

        [Fact]
        public void Maintenance_ATabTheDeviceDoesNotHoldIsUnsupported_AndARefusedSaveShowsTheFailure()
        {
            // No test seeds a table for this tab, so its read fails and the tab shows as
            // unsupported.
            var viewModel = Maintenance(_device);
            viewModel.SelectedIndex = MaintenanceModalViewModel.Rs232Tab;
            viewModel.OnTabChanged.Execute(null);
            Assert.True(viewModel.IsUnsupported);
            Assert.False(viewModel.IsSelectedTabEnabled);

            // Applying an unsupported tab shows one warning and no success message.
            viewModel.ApplyCommand.Execute(null);

            VerifyRefused(Times.Once());
            VerifySaved(Times.Never());
        }

        [Fact]
        public void Maintenance_OnMelnevel_TheGeneralTabIsUnsupportedAndItsSaveIsRefused()
        {
            // The Melnevel adapter's general-tab read gives nothing, so the modal opens as
            // unsupported.
            var viewModel = Maintenance(Connect(ManufacturerType.Melnevel));
            Assert.True(viewModel.IsUnsupported);

            viewModel.SaveCommand.Execute(null);

            VerifyRefused(Times.Once());
        }

        [Fact]
        public void Disk_SavesTheRemoteStorage_ButRefusesAnAddressThatIsNotOne()
        {
            // A device-wide NAS list with one FTP entry, and the storage limits read with it.
            Seed("NAS", "[{\"Protocol\":\"FTP\",\"Enable\":true,\"Address\":\"10.0.0.5\",\"Port\":21,\"UserName\":\"ftp\",\"Password\":\"x\",\"Directory\":\"/rec\"}]");
            Seed("RemoteStorageLimit", "[{\"FileLength\":100,\"Interval\":5,\"Channels\":[]}]");
            // The tab is chosen before Load, so the first read already fills the remote storage
            // fields.
            var viewModel = new DiskModalViewModel(_viewManager.Object, _settings) { Device = _device, SelectedIndex = DiskModalViewModel.RemoteStorageTab };
            viewModel.Load();
            Assert.Equal(("10.0.0.5", "/rec"), (viewModel.IpAddress, viewModel.RemotePath));

            // 300 is outside the 0–255 range of an octet, so the save is refused and the device
            // keeps 10.0.0.5.
            viewModel.IpAddress = "10.0.0.300";
            viewModel.SaveCommand.Execute(null);
            VerifyRefused(Times.Once());
            Assert.Contains("10.0.0.5", Held("NAS"));

            // A valid address is saved, and this is the only success message of the test.
            viewModel.IpAddress = "10.0.0.9";
            viewModel.SaveCommand.Execute(null);
            Assert.Contains("10.0.0.9", Held("NAS"));
            VerifySaved(Times.Once());
        }

        [Fact]
        public void Abnormality_SavesAChangedActionThatTheDeviceHolds()
        {
            // The missing-storage table with detection on and every action off.
            Seed("StorageNotExist", "{\"Enable\":true,\"EventHandler\":{\"AlarmOutEnable\":false,\"AlarmOutLatch\":10,\"TipEnable\":false,\"MailEnable\":false,\"MessageEnable\":false,\"BeepEnable\":false}}");
            var viewModel = new AbnormalityViewModel(_viewManager.Object, _settings) { Device = _device };
            viewModel.Load();
            Assert.True(viewModel.Settings.IsStorageDetectionEnabled);

            // Switching on the buzzer must become BeepEnable true in the table on apply.
            viewModel.Settings.IsStorageBuzzerEnabled = true;
            viewModel.ApplyCommand.Execute(null);

            Assert.Contains("\"BeepEnable\": true", Held("StorageNotExist"));
            VerifySaved(Times.Once());
        }

        [Fact]
        public void AccountSettings_AUserTheDeviceRefusesShowsTheFailure()
        {
            // The user window is answered at once as confirmed with the user it was given.
            _viewManager.Setup(v => v.ShowDeviceSettingsUserWindow(It.IsAny<AccountSettings>(), It.IsAny<UserInfo>(), It.IsAny<Action<bool, UserInfo>>()))
                .Callback<AccountSettings, UserInfo, Action<bool, UserInfo>>((a, user, callback) => callback(true, user));
            // A Melnevel device, whose refusal of the new user must show one warning.
            var viewModel = new DeviceAccountSettingsViewModel(_viewManager.Object, _settings) { Device = Connect(ManufacturerType.Melnevel) };
            viewModel.Load();

            viewModel.NewUserCommand.Execute(null);

            VerifyRefused(Times.Once());
        }

        [Fact]
        public void Ivs_SavesTheChannelsAVideoLossRecords_ToTheChannelAndThoseCheckedToCopyTo()
        {
            var channel = _device.Channels[0];
            // Every channel's LossDetect records to the first channel, so a copy target already
            // holds a table to overwrite.
            foreach (var c in _device.Channels)
                Seed("LossDetect", "{\"Enable\":true,\"EventHandler\":{\"RecordEnable\":true,\"RecordChannels\":[" + channel.Number + "],\"RecordLatch\":10,\"AlarmOutEnable\":false,\"AlarmOutLatch\":10,\"PtzLinkEnable\":false,\"SnapshotEnable\":false,\"TipEnable\":false,\"MailEnable\":false,\"MessageEnable\":false,\"BeepEnable\":false}}", c.Number);
            var viewModel = new IvsConfigViewModel(_viewManager.Object, _settings) { Channel = channel };
            viewModel.Load();
            Assert.True(viewModel.IsVideoLossDetectionEnabled);
            // Only the first channel is checked on load, as seeded.
            Assert.Equal(new[] { channel.Number }, viewModel.VideoLossRecordingChannelCheckItemList.Where(c => c.IsChecked).Select(c => c.Content));

            // Adds the second channel to the recording list and checks the first entry of the
            // copy-to list.
            viewModel.VideoLossRecordingChannelCheckItemList[1].IsChecked = true;
            viewModel.ChannelList[0].IsChecked = true;
            viewModel.SaveCommand.Execute(null);

            // Both the edited channel and the copied one must now record to the first and second
            // channels. The \s* in the pattern allows the spaces and line breaks between elements.
            foreach (var number in new[] { channel.Number, viewModel.ChannelList[0].Content.Number })
                Assert.Matches("\"RecordChannels\": \\[\\s*" + channel.Number + ",\\s*" + _device.Channels[1].Number + "\\s*\\]", Held("LossDetect", number));
            VerifySaved(Times.Once());
        }

        [Fact]
        public void Ivs_SavesAMotionZoneDrawnInItsModalThatTheDeviceHolds()
        {
            var channel = _device.Channels[0];
            // One detection window whose Region has 18 values of 0, one per row, with no cell
            // marked.
            Seed("MotionDetect", "{\"Enable\":true,\"Level\":3,\"MotionDetectWindow\":[{\"Id\":0,\"Name\":\"porta\",\"Sensitive\":3,\"Threshold\":5,\"Region\":[" + string.Join(",", Enumerable.Repeat("0", 18))
                + "]}],\"EventHandler\":{\"Dejitter\":5,\"RecordEnable\":false,\"RecordLatch\":10,\"AlarmOutEnable\":false,\"AlarmOutLatch\":10,\"PtzLinkEnable\":false,\"SnapshotEnable\":false,\"TipEnable\":false,\"MailEnable\":false,\"MessageEnable\":false,\"BeepEnable\":false}}", channel.Number);
            // The zone modal is expected with 18 rows and 22 columns, and is scripted as the
            // user's drawing.
            _viewManager.Setup(v => v.ShowMotionDetectionZoneModal(channel, It.IsAny<List<MotionRegion>>(), 18, 22, It.IsAny<Action<bool, List<MotionRegion>>>()))
                .Callback<Channel, List<MotionRegion>, int, int, Action<bool, List<MotionRegion>>>((c, regions, rows, columns, callback) =>
                {
                    var zone = new VideoDetectionZoneViewModel(_viewManager.Object) { Channel = c, Rows = rows, Columns = columns, MotionRegion = regions };
                    zone.Load();
                    // The user drags over the cell of row 2 and screen column 2 (model column 19), and sets the sensitivity.
                    var grid = (RegionSelectorViewModel)zone.RegionSelectorViewModel;
                    // Passing the negation of the cell's current state toggles it, so an unmarked
                    // cell becomes marked.
                    grid.SelectPoint(2, 19, !grid.GetPoint(2, 19));
                    grid.RefreshComponent();
                    zone.Sensitivity = 5;
                    zone.SaveCommand.Execute(null);
                    callback(true, zone.MotionRegion);
                });
            var viewModel = new IvsConfigViewModel(_viewManager.Object, _settings) { Channel = channel, SelectedIndex = IvsConfigViewModel.MotionTab };
            viewModel.Load();

            viewModel.MotionDetectionZoneCommand.Execute(null);
            viewModel.SaveCommand.Execute(null);

            var held = Held("MotionDetect", channel.Number);
            // Row 2 becomes 524288, which is 1 << 19, so bit 19 is set for model column 19. Rows
            // 0, 1 and 3 stay 0.
            Assert.Matches("\"Region\": \\[\\s*0,\\s*0,\\s*524288,\\s*0,", held);
            // the zone's window on the device's 8192-wide axes: x over the 22 columns, y over the 18 rows
            Assert.Matches("\"Window\": \\[\\s*744,\\s*910,\\s*1116,\\s*1365\\s*\\]", held);
            Assert.Contains("\"Sensitive\": 5", held);
            VerifySaved(Times.Once());
        }

        [Fact]
        public void AlarmOutputList_ShowsTheDevicesStates_AndSwitchesOneThatTheDeviceHolds_OrShowsTheFailure()
        {
            var device = Connect(ManufacturerType.Melnevel);
            var handle = SimDevice.sim_login("127.0.0.1", 37777, "admin", "admin123", 0, 0, out _);
            // Output 0 starts off and output 1 on, set on the device before the list loads.
            sim_alarm_out_set(handle, 0, 0);
            sim_alarm_out_set(handle, 1, 1);
            SimDevice.sim_logout(handle);
            var viewModel = new AlarmOutputListViewModel(_viewManager.Object, _container.Resolve<IDeviceService>()) { Device = device };
            viewModel.Load();
            Assert.Equal(new[] { (0, false), (1, true) }, viewModel.Outputs.Select(o => (o.Number, o.State)));

            // The action on an output switches it. Output 0 goes from off to on on the device and
            // in the list, with no warning.
            viewModel.ActionCommand.Execute(viewModel.Outputs[0]);
            Assert.Equal(1, sim_alarm_out_get(0));
            Assert.True(viewModel.Outputs[0].State);
            VerifyRefused(Times.Never());

            // A device that is gone refuses the switch.
            _container.ResolveKeyed<ICameraSDK>(ManufacturerType.Melnevel).DisconnectDevice(device);
            // The switch fails on the logged-out device. Output 1 stays on, and the failure
            // message shows once.
            viewModel.ActionCommand.Execute(viewModel.Outputs[1]);
            Assert.Equal(1, sim_alarm_out_get(1));
            _viewManager.Verify(v => v.ShowWarningMessageModal("ErrorTitle", "Settings_Failed_To_Save_In_Device", null, false, null, null, "ConfirmButton", true), Times.Once());
        }

        [Fact]
        public void Encoder_AChannelWhoseEncoderTheDeviceDoesNotGiveIsUnsupported()
        {
            // An Encode table with no formats, so the channel has no encoder to read.
            Seed("Encode", "{}", _device.Channels[0].Number);
            var viewModel = new EncoderModalViewModel(_viewManager.Object, _settings, _container.Resolve<IDeviceService>()) { Channel = _device.Channels[0] };
            viewModel.Load();

            Assert.True(viewModel.IsUnsupported);
            Assert.False(viewModel.IsAudioVideoEnabled || viewModel.IsSelectedTabEnabled);
            // The copy-to list holds every other channel, one fewer than the device has.
            Assert.Equal(_device.Channels.Count - 1, viewModel.ChannelList.Count);
        }

        [Fact]
        public void Encoder_ReadsTheChannelsStreamsAndSavesAChangedBitRateThatTheDeviceHolds()
        {
            var channel = _device.Channels[1];
            const string format = "{\"AudioEnable\":false,\"VideoEnable\":true,\"Audio\":{\"Compression\":\"AAC\"},\"Video\":{\"Compression\":\"H.264\",\"BitRate\":2048,\"BitRateControl\":\"CBR\",\"Quality\":4,\"FPS\":25,\"Width\":1920,\"Height\":1080}}";
            // Three main-stream formats and one extra, all at 2048 kb/s and 25 fps, so the main
            // stream list has three entries.
            Seed("Encode", "{\"MainFormat\":[" + format + "," + format + "," + format + "],\"ExtraFormat\":[" + format + "]}", channel.Number);
            Seed("VideoWaterMark", "{\"Enable\":false,\"String\":\"\"}", channel.Number);
            var viewModel = new EncoderModalViewModel(_viewManager.Object, _settings, _container.Resolve<IDeviceService>()) { Channel = channel };
            viewModel.Load();
            Assert.False(viewModel.IsUnsupported);
            Assert.Equal((2048, 25, 3), (viewModel.SelectedMainStreamAvProperties.BitRate, viewModel.SelectedMainStreamAvProperties.FPS, viewModel.MainStreamAvProperties.Count));

            // Changing the selected main format's bit rate must show up as 4096 in the saved
            // Encode table.
            viewModel.SelectedMainStreamAvProperties.BitRate = 4096;
            viewModel.SaveCommand.Execute(null);

            Assert.Contains("\"BitRate\": 4096", Held("Encode", channel.Number));
            VerifySaved(Times.Once());
        }

        [Fact]
        public void RemoteDevices_ReadsTheCamerasWithTheirRemoteChannel_AndSavesAnEditedListThatTheDeviceHolds()
        {
            // The common part of each camera's JSON; each seed appends the camera's address and
            // closes the object.
            const string camera = "{\"Enable\":true,\"Name\":\"porta\",\"ProtocolType\":\"Melnonex\",\"Port\":37777,\"UserName\":\"admin\",\"Password\":\"x\",\"DeviceType\":\"IPC\",\"Address\":";
            // The adapter reads the list as channel 0 and saves it as the whole device's.
            foreach (var channel in new[] { 0, -1 })
                Seed("RemoteDevice", "{\"RemoteDevice0\":" + camera + "\"10.0.0.21\"},\"RemoteDevice1\":" + camera + "\"10.0.0.22\"}}", channel);
            // One matrix camera entry, laid out as the SDK struct with nChannelID 2 at that
            // field's offset. As the check shows, the first camera reads remote channel 2 and the
            // second reads 0.
            var matrix = new byte[Marshal.SizeOf<MelnonexSDK.Structs.DH_MATRIX_CAMERA_INFO>()];
            BitConverter.GetBytes(2).CopyTo(matrix, (int)Marshal.OffsetOf<MelnonexSDK.Structs.DH_MATRIX_CAMERA_INFO>("nChannelID"));
            var handle = SimDevice.sim_login("127.0.0.1", 37777, "admin", "admin123", 0, 0, out _);
            // Stored device-wide as the struct's raw bytes, not JSON.
            sim_config_set(handle, "MatrixCameras", -1, matrix, matrix.Length);
            SimDevice.sim_logout(handle);
            var viewModel = new RemoteDeviceModalViewModel(_viewManager.Object, _settings) { Device = _device };
            viewModel.Load();
            Assert.Equal(new[] { ("10.0.0.21", 2), ("10.0.0.22", 0) }, viewModel.DeviceList.Select(d => (d.Address, d.RemoteChannel)));

            // The edit modal refuses an address that is not one, and hands the edited camera back when it closes.
            _viewManager.Setup(v => v.ShowNewRemoteDeviceModal(It.IsAny<RemoteDevice>(), false, It.IsAny<Action<bool, RemoteDevice>>()))
                .Callback<RemoteDevice, bool, Action<bool, RemoteDevice>>((device, isNew, callback) =>
                {
                    var edit = new NewRemoteDeviceModalViewModel(_viewManager.Object) { NewDevice = device };
                    foreach (var address in new[] { "10.0.0.300", "10.0.0.31" })
                    {
                        edit.NewDevice.Address = address;
                        edit.SaveCommand.Execute(null);
                    }
                    callback(true, edit.NewDevice);
                });
            // The warning counted here comes only from the refused address.
            viewModel.EditDeviceCommand.Execute(viewModel.DeviceCheckedList[0]);
            VerifyRefused(Times.Once());
            viewModel.DeviceCheckedList[1].IsChecked = true;
            viewModel.DeleteCheckedDeviceCommand.Execute(null);
            viewModel.SaveCommand.Execute(null);

            var held = Held("RemoteDevice");
            // [^}]* keeps the match inside one camera's object, so the new address and remote
            // channel 2 must belong to the same camera.
            Assert.Matches("\"Address\": \"10.0.0.31\",[^}]*\"RemoteChannel\": 2", held);
            Assert.DoesNotContain("10.0.0.22", held);
            VerifySaved(Times.Once());
        }

        [Fact]
        public void NewIpFilter_ClosesOnlyWithAnAddressOrRange()
        {
            // "192.168.1" has only three parts, so the first save is refused. The range 10 to 20
            // then closes the modal.
            var viewModel = new NewIpFilterModalViewModel(_viewManager.Object) { NewIp = new IpAddressRange("192.168.1") };
            viewModel.SaveCommand.Execute(null);
            viewModel.IsRange = true;
            viewModel.NewIp.InitialIp = "192.168.1.10";
            viewModel.NewIp.FinalIp = "192.168.1.20";
            viewModel.SaveCommand.Execute(null);

            VerifyRefused(Times.Once());
            _viewManager.Verify(v => v.CloseModal(viewModel, true, false), Times.Once());
        }

        [Fact]
        public void RecordingTimePlan_GivesThePeriodsAndDaysTyped_AndRefusesOneEndingBeforeItStarts()
        {
            // One alarm period from 08:00 to 12:00 on Monday.
            var viewModel = new RecordingTimePlanViewModel(_viewManager.Object)
            {
                TimePeriods = new List<TimePeriod> { new TimePeriod { StartTime = DateTime.MinValue.AddHours(8), EndTime = DateTime.MinValue.AddHours(12), PeriodType = PeriodType.Alarm } },
                DayOfWeek = DayOfWeekAndHoliday.Monday,
            };
            viewModel.Load();
            Assert.Equal((TimeSpan.FromHours(8), true), (viewModel.PeriodOneStartTime, viewModel.IsPeriodOneAlarm));

            viewModel.PeriodTwoStartTime = TimeSpan.FromHours(20);
            // A period that ends at 18:00 after starting at 20:00 is refused.
            viewModel.PeriodTwoEndTime = TimeSpan.FromHours(18);
            viewModel.ConfirmCommand.Execute(null);
            VerifyRefused(Times.Once());

            // One day is 24:00, the end of the day, which the plan gives back as 23:59:59.
            viewModel.PeriodTwoEndTime = TimeSpan.FromDays(1);
            viewModel.IsFridayChecked = true;
            viewModel.ConfirmCommand.Execute(null);

            // The day the plan opened with stays chosen, and the checked Friday is added.
            Assert.Equal(new List<DayOfWeekAndHoliday> { DayOfWeekAndHoliday.Monday, DayOfWeekAndHoliday.Friday }, viewModel.SelectedDays);
            Assert.Equal(new[] { ("08:00:00", "12:00:00", PeriodType.Alarm), ("20:00:00", "23:59:59", PeriodType.Normal) },
                viewModel.TimePeriods.Select(p => (p.StartTime.ToString("HH:mm:ss"), p.EndTime.ToString("HH:mm:ss"), p.PeriodType)));
            _viewManager.Verify(v => v.CloseModal(viewModel, true, false), Times.Once());
        }

        [Fact]
        public void RecordingDiaryRow_MarksTheCellsOfItsPeriodsAndGivesThemBack()
        {
            var row = new RecordingDiaryControlViewModel
            {
                TimePeriods = new List<TimePeriod>
                {
                    new TimePeriod { PeriodType = PeriodType.Normal, StartTime = DateTime.Today.AddHours(8), EndTime = DateTime.Today.AddHours(12) },
                    new TimePeriod { PeriodType = PeriodType.Normal, StartTime = DateTime.Today.AddHours(23), EndTime = DateTime.Today.Add(new TimeSpan(23, 59, 0)) },
                },
            };

            // Cells are half an hour: 08:00–12:00 marks 8 cells and 23:00–23:59 marks 2, so 10 in
            // all.
            Assert.Equal(10, row.CustomDateTimes.Count(c => c.IsNormalPeriod));
            // The periods read back from the marked cells. The 23:59 end widens to its cell's end,
            // 23:59:59.
            Assert.Equal(new[] { ("08:00:00", "12:00:00"), ("23:00:00", "23:59:59") }, row.TimePeriods.Select(p => (p.StartTime.ToString("HH:mm:ss"), p.EndTime.ToString("HH:mm:ss"))));
        }

        [Fact]
        public void AlarmPeriod_RefusesASeventhPeriodInADay_AndSavesThePeriodsMarked()
        {
            var viewModel = new AlarmPeriodViewModel(_viewManager.Object);
            viewModel.Load();
            var monday = viewModel.Days[(int)DayOfWeek.Monday].CustomDateTimes;
            // Marks cells 0, 4, 8, 12, 16 and 20, six separate half-hour periods on Monday.
            for (int i = 0; i < 6; i++) monday[i * 4].IsAlarmPeriod = true;
            // false means the six periods are accepted.
            Assert.False(viewModel.UpdateDiaryControls(1, 20, 20));
            monday[30].IsAlarmPeriod = true;
            // Cell 30 would be a seventh period: the call returns true and the cell is unmarked
            // again.
            Assert.True(viewModel.UpdateDiaryControls(1, 30, 30));
            Assert.False(monday[30].IsAlarmPeriod);
            monday[1].IsAlarmPeriod = true;
            // Cell 1 joins cell 0 into one period, so there are still six and the change stands.
            Assert.False(viewModel.UpdateDiaryControls(1, 1, 1));

            viewModel.SaveCommand.Execute(null);

            var periods = viewModel.PeriodList.Single(s => s.DayOfWeek == DayOfWeek.Monday).TimePeriods;
            Assert.Equal(6, periods.Count);
            // The joined cells 0 and 1 give 00:00 to 01:00.
            Assert.Equal((TimeSpan.Zero, TimeSpan.FromHours(1)), (periods[0].StartTime.TimeOfDay, periods[0].EndTime.TimeOfDay));
        }

        [Fact]
        public void DeviceSettingsUserGroup_RefusesAnEmptyOrTakenName()
        {
            var admin = new GroupInfo { Id = 1, GroupName = "admin", PermissionList = new List<PermissionType>() };
            var account = new AccountSettings { DeviceGroups = new List<GroupInfo> { admin }, PermissionList = new List<PermissionType> { new PermissionType { Name = "Live" } } };
            var viewModel = new DeviceSettingsUserGroupViewModel(_viewManager.Object) { AccountSettings = account, GroupInfo = new GroupInfo { GroupName = "" } };
            viewModel.Load();
            // An empty name and then the existing "admin" are each refused, two warnings in all.
            viewModel.SaveCommand.Execute(null);
            viewModel.GroupInfo.GroupName = "admin";
            viewModel.SaveCommand.Execute(null);
            VerifyRefused(Times.Exactly(2));

            viewModel.GroupInfo.GroupName = "operators";
            // Checking the first permission node must put "Live" in the group's permission list on
            // save.
            viewModel.Permissions.Children[0].IsChecked = true;
            viewModel.SaveCommand.Execute(null);
            Assert.Equal("Live", viewModel.GroupInfo.PermissionList.Single().Name);
            _viewManager.Verify(v => v.CloseModal(viewModel, true, false), Times.Once());
        }

        [Fact]
        public void TheClientContainerMakesEveryScreenTheViewManagerShows()
        {
            TestDatabase.NewContext().Dispose();
            var builder = View.ClientContainer.CreateBuilder();
            // Registered after the client's own registrations, so by Autofac's last-registration
            // rule this mock is the view manager resolved.
            builder.RegisterInstance(_viewManager.Object).As<IViewManager>();
            using (var container = builder.Build())
            {
                Assert.NotNull(container.Resolve<IDeviceSettingsViewModel>().DeviceTreeViewModel);
                // Each screen type must resolve and give an instance assignable to it.
                foreach (var type in new[] { typeof(IRecordingSettingsViewModel), typeof(INewIpFilterModalViewModel), typeof(IRecordingTimePlanViewModel), typeof(IMaintenanceModalViewModel), typeof(IDiskModalViewModel),
                    typeof(IRemoteDeviceModalViewModel), typeof(INewRemoteDeviceModalViewModel), typeof(IDeviceSettingsUserGroupViewModel), typeof(IEncoderModalViewModel),
                    typeof(IIvsConfigViewModel), typeof(Core.ViewModel.Visualization.IAlarmOutputListViewModel), typeof(AlarmPeriodViewModel), typeof(AbnormalityViewModel),
                    typeof(DeviceAccountSettingsViewModel), typeof(AlarmSettingsPtzViewModel) })
                    Assert.IsAssignableFrom(type, container.Resolve(type));
            }
        }

        [Fact]
        public void DeviceSettingsTab_OpensTheModalOfTheDeviceAndChannelChosen_AndNoneForADisconnectedDevice()
        {
            var viewModel = new DeviceSettingsViewModel(_viewManager.Object);
            Assert.True(viewModel.NoItemTextVisibility);
            // Chooses the device and its third channel. The network settings then open for the
            // device and the encoder settings for the channel.
            viewModel.SetSelected(_device, _device.Channels[2]);
            viewModel.OpenNetworkDeviceSettings.Execute(null);
            viewModel.OpenEncoderDeviceSettings.Execute(null);
            _viewManager.Verify(v => v.ShowNetworkDeviceSettings(_device, null));
            _viewManager.Verify(v => v.ShowEncoderDeviceSettings(_device.Channels[2], null));
            Assert.True(viewModel.HeaderTextVisibility);

            // An offline device shows the disconnected text and hides the device buttons.
            viewModel.SetSelected(new Device { ConnectionStatus = DeviceConnectionStatus.Offline }, null);
            Assert.True(viewModel.DisconnectedDeviceVisibility);
            Assert.False(viewModel.DeviceButtonVisibility);
        }

        [Fact]
        public void OnAFreshDevice_TheTabsModalsOpenFilled_AndAnAppliedAlarmIsReadBack()
        {
            TestDatabase.NewContext().Dispose();
            var builder = View.ClientContainer.CreateBuilder();
            builder.RegisterInstance(_viewManager.Object).As<IViewManager>();
            using (var container = builder.Build())
            {
                var devices = container.Resolve<IDeviceService>();
                var device = devices.ConnectDevice(new Device { Name = "Fresh", Address = "127.0.0.1", Port = 37777, UserName = "admin", Password = "admin123", Manufacturer = ManufacturerType.Melnonex }, false).Result;
                try
                {
                    // Reads the alarm outputs first, as the view manager does before a modal
                    // opens.
                    devices.UpdateAlarmOut(device);
                    var channel = device.Channels.Last();
                    // Each modal as the view manager opens it, and each tab of it but those left out: the serial port and the face rules, which
                    // the device has not, and the table that the save of Abnormality_ above leaves as its read refuses.
                    T Opened<T>(Action<T> set, int tabs = 1, params int[] leftOut)
                    {
                        // Resolves the modal, applies the caller's setup, then runs Load and
                        // FirstLoad. The cast goes through object because a generic T cannot be
                        // cast directly to the class.
                        var viewModel = container.Resolve<T>();
                        set(viewModel);
                        var modal = (ValvoTec.ViewModel.DeviceSettings.BaseDeviceSettings)(object)viewModel;
                        modal.Load();
                        modal.FirstLoad();
                        for (var tab = 0; tab < tabs; tab++)
                        {
                            // Modals with one tab skip the loop. Otherwise every tab but those in
                            // leftOut is selected; for example, tabs 5 with Rs232Tab left out
                            // checks the other four.
                            if (tabs == 1 || leftOut.Contains(tab)) continue;
                            // SelectedIndex and OnTabChanged are found by reflection on the
                            // concrete type and set or run as the view's tab control does.
                            modal.GetType().GetProperty("SelectedIndex").SetValue(modal, tab);
                            ((ICommand)modal.GetType().GetProperty("OnTabChanged").GetValue(modal)).Execute(null);
                            Assert.False(modal.IsUnsupported, typeof(T).Name + " tab " + tab);
                        }
                        Assert.False(modal.IsUnsupported, typeof(T).Name);
                        return viewModel;
                    }
                    // The network modal's six tabs, and its address and port, must come from the
                    // connected device.
                    var network = (NetworkModalViewModel)Opened<INetworkModalViewModel>(v => v.Device = device, 6);
                    Assert.Equal(("127.0.0.1", 37777), (network.IpDevice.IpValue, network.ConnectionTcpPort));
                    Opened<IEncoderModalViewModel>(v => v.Channel = channel, 3);
                    Opened<IRecordingSettingsViewModel>(v => v.Channel = channel, 2);
                    Opened<IDiskModalViewModel>(v => v.Device = device, 2);
                    Opened<IMaintenanceModalViewModel>(v => v.Device = device, 5, MaintenanceModalViewModel.Rs232Tab);
                    Opened<IRemoteDeviceModalViewModel>(v => v.Device = device);
                    Opened<IIvsConfigViewModel>(v => v.Channel = channel, 5, IvsConfigViewModel.FacialTab);
                    Opened<IImageSettingViewModel>(v => v.Channel = channel);
                    Opened<IPtzControlConfigViewModel>(v => v.Channel = channel);
                    var abnormality = Opened<AbnormalityViewModel>(v => v.Device = device, 5, AbnormalityViewModel.NonexistentTab);
                    Opened<DeviceAccountSettingsViewModel>(v => v.Device = device);
                    var alarm = (AlarmSettingsViewModel)Opened<IAlarmSettingsViewModel>(v => ((ValvoTec.ViewModel.DeviceSettings.BaseDeviceSettings)v).Device = device);

                    alarm.Name = "Portao";
                    alarm.ApplyCommand.Execute(null);

                    // A new modal reads back the name applied.
                    Assert.Equal("Portao", ((AlarmSettingsViewModel)Opened<IAlarmSettingsViewModel>(v => ((ValvoTec.ViewModel.DeviceSettings.BaseDeviceSettings)v).Device = device)).Name);

                    // A change in the second tab of the abnormalities, saved, is read back.
                    abnormality.SelectedIndex = AbnormalityViewModel.LowSpaceTab;
                    abnormality.OnTabChanged.Execute(null);
                    abnormality.Settings.MinimumFreeSpace = 25;
                    abnormality.SaveCommand.Execute(null);
                    // The new modal chooses the low-space tab before loading, so it reads the
                    // saved 25 from the device.
                    Assert.Equal(25, Opened<AbnormalityViewModel>(v => { v.Device = device; v.SelectedIndex = AbnormalityViewModel.LowSpaceTab; }).Settings.MinimumFreeSpace);

                    // The local disks are the device's; "Somente leitura" on one, confirmed, makes it read-only.
                    _viewManager.Setup(v => v.ShowConfirmationModal(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<Action<bool>>(), false, null, null))
                        .Callback<string, string, Action<bool>, bool, string, string>((t, m, callback, b, m1, m2) => callback(true));
                    // The confirmation set up just above answers yes, so the disk command goes
                    // ahead.
                    var disks = (DiskModalViewModel)Opened<IDiskModalViewModel>(v => v.Device = device);
                    // The device gives one disk, named 0 and read-write.
                    Assert.Equal(new[] { (0, HddType.ReadWrite) }, disks.DiskInfoList.Select(d => (d.Name, d.Type)));
                    disks.SetDiskReadOnlyModeCommand.Execute(disks.DiskInfoList[0]);
                    Assert.Equal(HddType.ReadOnly, disks.DiskInfoList.Single().Type);

                    // The remote storage applied twice reads back the second values; the remote devices save is taken.
                    DiskModalViewModel Remote() => (DiskModalViewModel)Opened<IDiskModalViewModel>(v => { v.Device = device; v.SelectedIndex = DiskModalViewModel.RemoteStorageTab; });
                    var remote = Remote();
                    // Applies 200 and then 300 on the same modal; the reopened one must read 300.
                    foreach (var size in new[] { 200, 300 })
                    {
                        remote.FileSize = size;
                        remote.ApplyCommand.Execute(null);
                    }
                    Assert.Equal(300, Remote().FileSize);
                    Opened<IRemoteDeviceModalViewModel>(v => v.Device = device).SaveCommand.Execute(null);
                    // No step of this test, from opening the modals to the saves, showed a
                    // warning.
                    VerifyRefused(Times.Never());
                    VerifySaved(Times.Exactly(4));
                }
                finally
                {
                    // Logs the device out even when a check fails, so the simulated device is free
                    // for the next test.
                    devices.DisconnectDevice(device);
                }
            }
        }
    }
}
