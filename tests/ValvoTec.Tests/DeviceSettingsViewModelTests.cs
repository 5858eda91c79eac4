/*
 * Drives the device settings view models end to end. Each test connects a device to the simulator
 * through the real DeviceService, loads a modal, changes one value and runs its apply command. It
 * then reads the value back through DeviceSettingsService or straight from the simulator's stored
 * table. The constructor builds an Autofac container with both manufacturer adapters keyed by
 * ManufacturerType, and every device Connect returns is recorded in _connected so Dispose can
 * disconnect it before the container is disposed. Seed and Held log into the simulator directly,
 * so a test can plant a table before Load and inspect exactly what ApplyCommand wrote.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Autofac;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.MelnevelSDK;
using ValvoTec.MelnonexSDK;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.P2PSDK;
using ValvoTec.Persistence;
using ValvoTec.Service;
using ValvoTec.ViewModel;
using ValvoTec.ViewModel.DeviceSettings;
using ValvoTec.ViewModel.Playback;
using ValvoTec.ViewModel.Resources.Localization;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The device settings modals, the download modal and the device information modal over
    /// DeviceService and DeviceSettingsService on the test database and the simulated device, as
    /// the programs register them; the view manager is mocked.
    /// </summary>
    [Collection("Database")]
    public class DeviceSettingsViewModelTests : IDisposable
    {
        /// <summary>
        /// Owns every registration for one test; Dispose disposes it only after the disconnections,
        /// because those calls still go through services it holds.
        /// </summary>
        private readonly IContainer _container;
        private readonly IDeviceService _devices;
        private readonly IDeviceSettingsService _settings;
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets a fresh mock and its Verify
        /// calls see only that test's modals.
        /// </summary>
        private readonly Mock<IViewManager> _viewManager = ViewManagerMock.New();
        /// <summary>
        /// Every device Connect returns, so that Dispose can disconnect each one and no connection
        /// outlives its test.
        /// </summary>
        private readonly List<Device> _connected = new List<Device>();

        /// <summary>
        /// Raw access to the simulator's configuration store by table name and channel; Seed and
        /// Held use these to write and read the text without the adapters.
        /// </summary>
        [DllImport("simdevice")] private static extern int sim_config_set(IntPtr handle, string key, int channel, byte[] data, int len);
        [DllImport("simdevice")] private static extern int sim_config_get(IntPtr handle, string key, int channel, byte[] buffer, int length);

        public DeviceSettingsViewModelTests()
        {
            // Stops at once when the shared test database is missing, before any service is built
            // on it.
            Assert.NotNull(TestDatabase.Directory);
            var builder = new ContainerBuilder();
            // A new DatabaseContext for each resolve, which the container never disposes: whoever
            // resolves one owns it.
            builder.RegisterType<DatabaseContext>().AsSelf().InstancePerDependency().ExternallyOwned();
            // Adapters are keyed by ManufacturerType so the services can pick one per device;
            // SingleInstance makes one adapter per container, shared by every device of that make.
            builder.RegisterType<MelnevelAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<MelnevelMessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnevel).SingleInstance();
            builder.RegisterType<MelnonexAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<MessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<VVEyeAdapter>().As<IP2PSDK>().SingleInstance();
            builder.RegisterType<LogLevelManager>().As<ILogLevelManager>().SingleInstance();
            builder.RegisterType<SystemSettingsService>().As<ISystemSettingsService>().InstancePerDependency();
            builder.RegisterInstance(new Mock<ICallazoUniqueAccountService>().Object);
            builder.RegisterType<DeviceService>().As<IDeviceService>().InstancePerDependency();
            builder.RegisterType<DeviceSettingsService>().As<IDeviceSettingsService>().InstancePerDependency();
            _container = builder.Build();
            ((MelnevelAdapter)_container.ResolveKeyed<ICameraSDK>(ManufacturerType.Melnevel)).InitializeSDK();
            _devices = _container.Resolve<IDeviceService>();
            _settings = _container.Resolve<IDeviceSettingsService>();
        }

        public void Dispose()
        {
            _connected.ForEach(d => _devices.DisconnectDevice(d));
            _container.Dispose();
        }

        /// <summary>
        /// Connects a new device record with a unique name to the simulator and blocks on the task
        /// with Result. The assertion ends the test here when the connection fails, rather than in
        /// a later step, and the device is then remembered for Dispose.
        /// </summary>
        private Device Connect(ManufacturerType manufacturer = ManufacturerType.Melnevel)
        {
            var device = _devices.ConnectDevice(new Device
            {
                Name = "Simulated " + Guid.NewGuid().ToString("N"),
                Address = "127.0.0.1",
                Port = 37777,
                Password = "admin123",
                Manufacturer = manufacturer,
            }).Result;
            Assert.Equal(DeviceConnectionStatus.Connected, device.ConnectionStatus);
            _connected.Add(device);
            return device;
        }

        /// <summary>
        /// Gives the device a table as the adapter writes it.
        /// </summary>
        private static void Seed(string key, int channel, string table)
        {
            // Opens its own session, writes the ASCII bytes of the JSON table under the key and
            // channel, then logs out, so the device holds the table before any view model loads.
            var handle = SimDevice.sim_login("127.0.0.1", 37777, "admin", "admin123", 0, 0, out _);
            var json = Encoding.ASCII.GetBytes(table);
            sim_config_set(handle, key, channel, json, json.Length);
            SimDevice.sim_logout(handle);
        }

        private static string Held(string key, int channel)
        {
            var handle = SimDevice.sim_login("127.0.0.1", 37777, "admin", "admin123", 0, 0, out _);
            // A 32 KiB buffer bounds the table read back; a negative length from sim_config_get
            // becomes 0 through Math.Max, giving an empty string.
            var buffer = new byte[32 * 1024];
            var length = sim_config_get(handle, key, channel, buffer, buffer.Length);
            SimDevice.sim_logout(handle);
            return Encoding.ASCII.GetString(buffer, 0, Math.Max(length, 0));
        }

        /// <summary>
        /// Reloads the device from the service instead of using the connected object, so the
        /// channels stored by the connection are present; the lowest-numbered channel is taken.
        /// </summary>
        private Channel FirstChannel(Device device) => _devices.GetById(device.Id).Channels.OrderBy(c => c.Number).First();

        /// <summary>
        /// Matches ShowMessageModal with exactly this title and message and every other argument at
        /// null or false.
        /// </summary>
        private void VerifyMessage(string title, string message) =>
            _viewManager.Verify(v => v.ShowMessageModal(title, message, null, null, false, null, null));

        [Fact]
        public void Network_ReadsTheEmailTabAndSavesItBackToTheDevice()
        {
            var device = Connect();
            var network = new NetworkModalViewModel(_viewManager.Object, _settings, _devices) { Device = device };
            network.Load();
            // Index 4 is the email tab; running OnTabChanged after setting it loads that tab from
            // the device, as the view would.
            network.SelectedIndex = 4;
            network.OnTabChanged.Execute(null);

            network.SmtpAddress = new IpAddressRange("smtp.example.org");
            network.SmtpPort = 587;
            network.SmtpRecipients.Add("guarda@example.org");
            network.ApplyCommand.Execute(null);

            // Read through a fresh service call, so the check is on what the device holds; the
            // next assertion shows Apply left the view model's port as edited.
            var read = _settings.GetEmailSettings(device);
            Assert.Equal(("smtp.example.org", 587), (read.SmtpAddress.IpValue, read.SmtpPort));
            Assert.Equal(587, network.SmtpPort);
            VerifyMessage(Labels.SUCCESS_LABEL, Labels.EMAIL_SETTINGS_SUCCESS);
        }

        [Fact]
        public void Network_EmailTabOfAMelnonexDevice_KeepsTheTestMailIntervalWhenApplied()
        {
            var device = Connect(ManufacturerType.Melnonex);
            var network = new NetworkModalViewModel(_viewManager.Object, _settings, _devices) { Device = device };
            network.Load();
            network.SelectedIndex = 4;
            network.OnTabChanged.Execute(null);
            // The simulated device's interval shows as 60 in the tab before anything is applied.
            Assert.Equal(60, network.SmtpTestEmailInterval);

            // Applied with no edits, so any change in the stored interval could only come from the
            // unit handling between tab and device.
            network.ApplyCommand.Execute(null);

            // minutes in the tab, seconds on the device: the device's hour stays an hour
            Assert.Equal(60, _settings.GetEmailSettings(device).SmtpTestEmailInterval);
        }

        [Fact]
        public void Image_ReadsTheChannelsColoursAndSavesAChangeBack()
        {
            var image = new ImageSettingViewModel(_viewManager.Object, _devices, _settings) { Channel = FirstChannel(Connect()) };
            image.FirstLoad();
            // Load must have found image settings on the channel for Apply to have anything to
            // write.
            Assert.False(image.IsUnsupported);

            image.Brightness = 61;
            image.ApplyCommand.Execute(null);

            Assert.Equal(61, _settings.GetImageSettings(image.Channel).Brightness);
            // The image modal's message is checked as these literal strings rather than resource
            // labels.
            VerifyMessage("Apply", "Updated!");
        }

        [Fact]
        public void Ptz_ReadsTheChannelsPtzSettingsAndSavesAChangeBack()
        {
            var ptz = new PtzControlConfigViewModel(_settings, _viewManager.Object) { Channel = FirstChannel(Connect()) };
            ptz.Load();
            Assert.True(ptz.IsPtzModalEnabled);

            ptz.Address = 7;
            ptz.ApplyCommand.Execute(null);

            Assert.Equal(7, _settings.GetPtzControlSettings(ptz.Channel).Address);
            // The view model still shows 7 after Apply, so applying does not overwrite the edited
            // value.
            Assert.Equal(7, ptz.Address);
        }

        [Fact]
        public void Alarm_ReadsAnAlarmInputAndSavesTheChannelsItRecordsBack()
        {
            var device = Connect(ManufacturerType.Melnonex);
            // Plants alarm input 0 with recording on for channel 0 only and every other action
            // off, so both the added beep and the added channel can be seen afterwards.
            Seed("Alarm", 0, "{\"Enable\":true,\"Name\":\"Porta\",\"EventHandler\":{\"Dejitter\":5,\"RecordEnable\":true,\"RecordChannels\":[0],\"RecordLatch\":10,"
                + "\"AlarmOutEnable\":false,\"AlarmOutLatch\":10,\"PtzLinkEnable\":false,\"SnapshotEnable\":false,\"MessageEnable\":false,\"BeepEnable\":false,\"TipEnable\":false,\"MailEnable\":false}}");
            // Run before the modal is built, so Load finds the device's alarm channels.
            _devices.SetAlarmChannelsOutputsToDevice(device);
            var alarm = new AlarmSettingsViewModel(_viewManager.Object, _settings) { Device = device };
            alarm.Load();
            // One recording check item per stored channel of the device.
            Assert.Equal(_devices.GetById(device.Id).Channels.Count, alarm.ChannelRecordingCheckItemList.Count);

            alarm.IsBuzzerEnabled = true;
            // Content holds the channel number; ticking channel 1 beside the seeded channel 0 must
            // give [0, 1] on the device.
            alarm.ChannelRecordingCheckItemList.Single(c => c.Content == 1).IsChecked = true;
            alarm.ApplyCommand.Execute(null);

            // Parsed straight from the simulator's table, so the assertions check what Apply wrote
            // rather than a service read.
            var held = Newtonsoft.Json.Linq.JObject.Parse(Held("Alarm", 0))["EventHandler"];
            Assert.True((bool)held["BeepEnable"]);
            Assert.Equal(new[] { 0, 1 }, held["RecordChannels"].Select(c => (int)c));
            // The name read from the seeded table survives Apply in the view model.
            Assert.Equal("Porta", alarm.Name);
            Assert.True(alarm.ChannelRecordingCheckItemList.Single(c => c.Content == 1).IsChecked);
            VerifyMessage("Success", "Success");
        }

        [Fact]
        public void Recording_ReadsThePreRecordingTimeAndSavesAChangeBack()
        {
            var device = Connect(ManufacturerType.Melnonex);
            var channel = FirstChannel(device);
            // Both tables are planted before Load, which must read the pre-recording time of 4
            // from the first.
            Seed("Record", channel.Number, "{\"PreRecord\":4}");
            Seed("RecordMode", channel.Number, "{\"Mode\":0}");
            // The diary factory hands out a new mock each call; SelectedIndex is set before Load
            // so Load sees the chosen tab.
            var recording = new RecordingSettingsViewModel(_viewManager.Object, _settings, () => new Mock<IRecordingDiaryControlViewModel>().Object) { Channel = channel, SelectedIndex = 1 };
            recording.Load();
            Assert.Equal(4, recording.PreRecordingTime);

            recording.PreRecordingTime = 9;
            recording.ApplyCommand.Execute(null);

            // The space after the colon matches the table as written back, not a compact JSON
            // form.
            Assert.Contains("\"PreRecord\": 9", Held("Record", channel.Number));
            VerifyMessage(Views.MessageModal_RecordSettingsSaveSuccessfullyHeader, Views.MessageModal_RecordSettingsSaveSuccessfullyText);
        }

        [Fact]
        public void DeviceUser_FillsANewUserOfTheDevicesAccounts_AndRefusesMissingOrUnequalPasswordsOrNoPermission()
        {
            var accounts = _settings.GetDeviceAccountSettings(Connect());
            Assert.True(accounts.IsValid);
            // the simulated device names no rights; a device answers with its groups' rights
            var right = new PermissionType { Id = 1, Name = "Live" };
            accounts.DeviceGroups[0].PermissionList = new List<PermissionType> { right };
            var user = new DeviceSettingsUserViewModel(_viewManager.Object) { AccountSettings = accounts, UserInfo = new UserInfo() };
            user.Load();

            // Four saves in turn: no password, unequal passwords, no permission, then a valid
            // user. The Never check before the fourth save shows that none of the first three
            // closed the modal.
            user.SaveCommand.Execute(null);
            user.Password = "a";
            user.PasswordConfirmation = "b";
            user.SaveCommand.Execute(null);
            user.PasswordConfirmation = "a";
            user.SaveCommand.Execute(null);
            _viewManager.Verify(v => v.CloseModal(user, true, false), Times.Never);
            user.Permissions.Children[0].IsChecked = true;
            user.SaveCommand.Execute(null);

            // Each refusal raises its own warning, keyed by the first condition that failed.
            _viewManager.Verify(v => v.ShowWarningMessageModal("USER_ERROR_PASSWORD", "WARNING", null, false, null, null, "ConfirmButton", true));
            _viewManager.Verify(v => v.ShowWarningMessageModal("USER_ERROR_PASSWORD_DIFF", "ERROR", null, false, null, null, "ConfirmButton", true));
            _viewManager.Verify(v => v.ShowWarningMessageModal("USER_ERROR_NO_PERMISSION", "ERROR", null, false, null, null, "ConfirmButton", true));
            _viewManager.Verify(v => v.CloseModal(user, true, false));
            // After the valid save, UserInfo carries the password and the selected group is the
            // account's first group.
            Assert.Equal(("a", accounts.DeviceGroups[0].GroupName), (user.UserInfo.Password, user.SelectedUserGroup.GroupName));
            Assert.Equal(new[] { "Live" }, user.UserInfo.PermissionList.Select(p => p.Name));
        }

        [Fact]
        public void Download_ClosesWithTheChosenTimes_AsksFirstOverAnHour_AndThoseTimesDownload()
        {
            var device = Connect(ManufacturerType.Melnonex);
            var channel = FirstChannel(device);
            var now = _devices.GetDeviceTime(device);
            // A two-hour range, over the one-hour limit, which must bring up the confirmation; it
            // is still verified below to close.
            var longer = new DownloadRecordFileViewModel(_viewManager.Object, _devices) { EndTime = now, StartTime = now.AddHours(-2) };
            longer.DownloadCommand.Execute(null);
            // A ten-minute range ending two hours back: under an hour, so no confirmation, and the
            // Times.Once below counts only the first range.
            var download = new DownloadRecordFileViewModel(_viewManager.Object, _devices) { EndTime = now.AddHours(-2), StartTime = now.AddHours(-2).AddMinutes(-10) };

            download.DownloadCommand.Execute(null);

            _viewManager.Verify(v => v.ShowConfirmationModal("Modal_Message_DownloadTimeExceedsOneHour", "Modal_Error_OneHourTitle", It.IsAny<Action<bool>>(), false, null, null), Times.Once);
            _viewManager.Verify(v => v.CloseModal(longer, true, false));
            _viewManager.Verify(v => v.CloseModal(download, true, false));
            // End minus start, that is two hours back minus two hours ten back, gives the
            // ten-minute offset.
            Assert.Equal(TimeSpan.FromMinutes(10), download.ExportDateOffset);
            // The chosen times are passed to the device service directly to show a download over
            // them starts.
            Assert.True(_devices.StartPlaybackDownloadByTime(device, channel, download.StartTime, download.EndTime, download.SearchedStreamType).Result);
        }

        [Fact]
        public void DeviceInformation_ShowsTheDevicesFirmware()
        {
            var device = Connect(ManufacturerType.Melnonex);

            // The constructor alone fills the firmware number; no Load call is made.
            var information = new DeviceInformationModalViewModel(_viewManager.Object, _devices, "Informações", true, device);

            Assert.False(string.IsNullOrEmpty(information.DeviceFirmwareNumber));
            // The view model shows only the part of the firmware version before the first comma.
            Assert.Equal(_devices.GetDeviceFirmwareVersion(device).Split(',')[0], information.DeviceFirmwareNumber);
            Assert.Same(device, information.Device);
        }
    }
}
