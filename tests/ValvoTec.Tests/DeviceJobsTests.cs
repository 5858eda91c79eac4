using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Autofac;
using Moq;
using ValvoTec.Core;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.MelnonexSDK;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Persistence;
using ValvoTec.Service;
using ValvoTec.ViewModel.DeviceSettings;
using ValvoTec.ViewModel.Devices;
using ValvoTec.ViewModel.ImportDevice;
using Xunit;

namespace ValvoTec.Tests
{
    /// <summary>
    /// The devices tab's and the device settings modals' jobs, through their view models
    /// as the container builds them, over the test database, the Melnonex adapter and the simulated
    /// device; the view manager is mocked.
    /// </summary>
    [Collection("Database")]
    public class DeviceJobsTests : IDisposable
    {
        /// <summary>
        /// Built anew for each test, so singletons such as the services and adapters never carry
        /// over between tests.
        /// </summary>
        private readonly IContainer _container;
        private readonly Mock<IViewManager> _viewManager = ViewManagerMock.New();
        private readonly Mock<IGuardianService> _guardian = new Mock<IGuardianService>();
        private readonly IDeviceService _devices;
        /// <summary>
        /// Devices a test connected; Dispose logs each out so the simulated device is free for the
        /// next test.
        /// </summary>
        private readonly List<Device> _connected = new List<Device>();

        /// <summary>
        /// Writes len bytes of data as the device's table for key and channel, with channel -1 used
        /// for device-wide tables.
        /// </summary>
        [DllImport("simdevice")] private static extern int sim_config_set(IntPtr handle, string key, int channel, byte[] data, int len);
        /// <summary>
        /// Copies the table for key and channel into buffer and returns the number of bytes
        /// written. Held treats a negative result as no bytes.
        /// </summary>
        [DllImport("simdevice")] private static extern int sim_config_get(IntPtr handle, string key, int channel, byte[] buffer, int length);

        public DeviceJobsTests()
        {
            Assert.NotNull(TestDatabase.Directory);
            var builder = new ContainerBuilder();
            // A new context for each dependency, which the container does not dispose; whoever
            // resolves it owns and disposes it.
            builder.RegisterType<DatabaseContext>().AsSelf().InstancePerDependency().ExternallyOwned();
            builder.RegisterType<SystemSettingsService>().As<ISystemSettingsService>().SingleInstance();
            // Adapters are keyed by ManufacturerType, so a service picks the adapter for a
            // device's Manufacturer at run time.
            builder.RegisterType<MelnonexAdapter>().Keyed<ICameraSDK>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<MessageAdapter>().Keyed<IMessageAdapter>(ManufacturerType.Melnonex).SingleInstance();
            builder.RegisterType<LogLevelManager>().As<ILogLevelManager>().SingleInstance();
            builder.RegisterInstance(Mock.Of<IP2PSDK>());
            builder.RegisterInstance(Mock.Of<ICallazoUniqueAccountService>());
            builder.RegisterType<DeviceService>().As<IDeviceService>().SingleInstance();
            builder.RegisterType<DeviceGroupService>().As<IDeviceGroupService>().SingleInstance();
            builder.RegisterType<DeviceSettingsService>().As<IDeviceSettingsService>().SingleInstance();
            builder.RegisterType<ExportService>().As<IExportService>().SingleInstance();
            builder.RegisterInstance(_guardian.Object);
            builder.RegisterInstance(_viewManager.Object);
            // Registers as themselves the view models of the devices, device-settings and import
            // namespaces, so tests resolve them with their real dependencies.
            builder.RegisterAssemblyTypes(typeof(DeviceWindowViewModel).Assembly)
                .Where(t => t.Namespace == typeof(DeviceWindowViewModel).Namespace || t.Namespace == typeof(IvsConfigViewModel).Namespace || t.Namespace == typeof(ImportDeviceValvoTecViewModel).Namespace).AsSelf();
            _container = builder.Build();
            _devices = _container.Resolve<IDeviceService>();
        }

        public void Dispose()
        {
            _connected.ForEach(d => _devices.DisconnectDevice(d));
            // The null-conditional with "== true" skips devices without a name. Only names from
            // NewName are deleted, so rows other tests made are left alone.
            _devices.GetAll().Where(d => d.Name?.StartsWith("Job-") == true).ToList().ForEach(d => _devices.Delete(d.Id));
            _container.Dispose();
        }

        /// <summary>
        /// Gives names like "Job-3f2a9c1b7d4e": the prefix plus the first 12 hex digits of a new
        /// GUID, unique per call and matched by Dispose.
        /// </summary>
        private static string NewName() => "Job-" + Guid.NewGuid().ToString("N").Substring(0, 12);

        /// <summary>
        /// Fills the fields a user types into the new-device modal for the simulated device; only
        /// the password varies between tests.
        /// </summary>
        private DeviceMenuWindowViewModel NewDeviceModal(string name, string password = "admin123")
        {
            var modal = _container.Resolve<DeviceMenuWindowViewModel>();
            modal.Name = name;
            modal.Address = "127.0.0.1";
            modal.Port = 37777;
            modal.UserName = "admin";
            modal.Password = password;
            return modal;
        }

        private Device Connected()
        {
            // Blocking on Result keeps the test sequential, and the status check stops the test
            // early if the simulated device refused the login.
            var device = _devices.ConnectDevice(new Device { Name = NewName(), Address = "127.0.0.1", Port = 37777, UserName = "admin", Password = "admin123", Manufacturer = ManufacturerType.Melnonex }).Result;
            Assert.Equal(DeviceConnectionStatus.Connected, device.ConnectionStatus);
            _connected.Add(device);
            return device;
        }

        private static void Seed(string key, int channel, string table)
        {
            // Each seed uses its own login and logout, so it does not depend on the adapter's
            // session.
            var handle = SimDevice.sim_login("127.0.0.1", 37777, "admin", "admin123", 0, 0, out _);
            var json = Encoding.ASCII.GetBytes(table);
            sim_config_set(handle, key, channel, json, json.Length);
            SimDevice.sim_logout(handle);
        }

        private static Newtonsoft.Json.Linq.JToken Held(string key, int channel)
        {
            var handle = SimDevice.sim_login("127.0.0.1", 37777, "admin", "admin123", 0, 0, out _);
            // 32 KiB is the largest table read back; a longer table would be cut short.
            var buffer = new byte[32 * 1024];
            var length = sim_config_get(handle, key, channel, buffer, buffer.Length);
            SimDevice.sim_logout(handle);
            return Newtonsoft.Json.Linq.JToken.Parse(Encoding.ASCII.GetString(buffer, 0, Math.Max(length, 0)));
        }

        /// <summary>
        /// Builds the EventHandler object with every action off and latches of 10. The argument
        /// goes first, so it must end with a comma, as in Handler("\"Dejitter\":5,").
        /// </summary>
        private static string Handler(string more = "") => "\"EventHandler\":{" + more + "\"RecordEnable\":false,\"RecordLatch\":10,\"AlarmOutEnable\":false,\"AlarmOutLatch\":10,"
            + "\"PtzLinkEnable\":false,\"SnapshotEnable\":false,\"TipEnable\":false,\"MailEnable\":false,\"MessageEnable\":false,\"BeepEnable\":false}";

        /// <summary>
        /// Polls at most 200 times, 50 ms apart, about 10 seconds in all. It then asserts once more
        /// so that a condition that never held fails the test.
        /// </summary>
        private static void WaitUntil(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void Ivs_ASecondTabChosenInTheModal_IsReadAndSavedToTheDevice()
        {
            // The lowest-numbered channel, so the seeded channel is the one the view model reads.
            var channel = Connected().Channels.OrderBy(c => c.Number).First();
            // BlindDetect is the table the masking tab reads, and its Level 3 must show as the
            // masking sensitivity.
            Seed("BlindDetect", channel.Number, "{\"Enable\":true,\"Level\":3," + Handler() + "}");
            var ivs = _container.Resolve<IvsConfigViewModel>();
            ivs.Channel = channel;
            ivs.Load();

            // The view's tab control sets SelectedIndex and runs OnTabChanged.
            ivs.SelectedIndex = IvsConfigViewModel.MaskingTab;
            ivs.OnTabChanged.Execute(null);
            Assert.Equal(3, ivs.CameraMaskingSensitivity);
            ivs.CameraMaskingSensitivity = 5;
            // Index 1 of the recording list; the held RecordChannels must then be exactly that
            // item's channel.
            ivs.CameraMaskingRecordingChannelCheckItemList[1].IsChecked = true;
            ivs.SaveCommand.Execute(null);

            var held = Held("BlindDetect", channel.Number);
            Assert.Equal(5, (int)held["Level"]);
            Assert.Equal(new[] { ivs.CameraMaskingRecordingChannelCheckItemList[1].Content }, held["EventHandler"]["RecordChannels"].Select(c => (int)c));
            // The arguments must match exactly, so this also checks the title and message keys the
            // save shows.
            _viewManager.Verify(v => v.ShowMessageModal("Success", "Settings_Saved_Successfully", null, It.IsAny<Action<bool>>(), false, null, null));
        }

        [Fact]
        public void Image_AColourChangeOnATableOfProfiles_KeepsTheOtherProfiles()
        {
            var channel = Connected().Channels.OrderBy(c => c.Number).First();
            // One table holding two colour profiles for the channel, with brightness 50 and 40.
            Seed("VideoColor", channel.Number, "[[{\"Brightness\":50,\"Contrast\":50,\"Hue\":50,\"Saturation\":50},{\"Brightness\":40,\"Contrast\":40,\"Hue\":40,\"Saturation\":40}]]");
            var image = _container.Resolve<ImageSettingViewModel>();
            image.Channel = channel;
            image.FirstLoad();
            image.Brightness = 61;
            image.ApplyCommand.Execute(null);

            // The outer array's first element is the list of profiles. Only the first profile
            // changes, from 50 to 61, and the second must keep its 40.
            var profiles = Held("VideoColor", channel.Number)[0];
            Assert.Equal(new[] { 61, 40 }, profiles.Select(p => (int)p["Brightness"]));
        }

        [Fact]
        public void IpFilter_AnEntryAddedToTheBlockedList_StaysWhenPermitidosIsShown_AndAplicarStoresIt()
        {
            var device = Connected();
            // Channel -1 makes this a device-wide table, with one trusted address and an empty
            // blocked list.
            Seed("AccessFilter", -1, "{\"Enable\":false,\"Type\":\"BannedList\",\"TrustList\":[\"10.0.0.1\"],\"BannedList\":[]}");
            // The new-filter dialog is answered at once, as confirmed with 10.0.0.9.
            _viewManager.Setup(v => v.ShowNewIpFilter(It.IsAny<IpAddressRange>(), It.IsAny<Action<bool, IpAddressRange>>()))
                .Callback<IpAddressRange, Action<bool, IpAddressRange>>((ip, done) => done(true, new IpAddressRange("10.0.0.9")));
            var network = _container.Resolve<NetworkModalViewModel>();
            network.Device = device;
            network.Load();
            network.SelectedIndex = 3;
            network.OnTabChanged.Execute(null);

            // The view runs OnTabChanged on each change of its tab controls, the filter's own tabs too.
            network.IpFilterIndex = 1;
            network.OnTabChanged.Execute(null);
            network.NewFilteredIpCommand.Execute(null);
            // The new entry is added while the filter's second list is shown. The view then
            // switches back to the first list before applying, and the checks show that the entry
            // survived the switch and the trusted list was kept.
            network.IsIpFilterActive = true;
            network.IpFilterIndex = 0;
            network.OnTabChanged.Execute(null);
            network.ApplyCommand.Execute(null);

            var held = Held("AccessFilter", -1);
            Assert.True((bool)held["Enable"]);
            Assert.Equal(new[] { "10.0.0.9" }, held["BannedList"].Select(i => (string)i));
            Assert.Equal(new[] { "10.0.0.1" }, held["TrustList"].Select(i => (string)i));
        }

        [Fact]
        public void Alarm_TheInputChosenInTheList_IsTheOneSaved()
        {
            var device = Connected();
            // Two alarm inputs, 0 and 1, with different names, so the name read back shows which
            // input the modal loaded.
            Seed("Alarm", 0, "{\"Enable\":true,\"Name\":\"Porta\"," + Handler("\"Dejitter\":5,") + "}");
            Seed("Alarm", 1, "{\"Enable\":true,\"Name\":\"Janela\"," + Handler("\"Dejitter\":5,") + "}");
            // As the view manager does before the modal opens.
            _devices.UpdateAlarmOut(device);
            var alarm = _container.Resolve<AlarmSettingsViewModel>();
            alarm.Device = device;
            alarm.Load();

            // The list shows inputs one-based; choosing the entry "2" selects position 1.
            alarm.ChannelNumber = alarm.AlarmInputsList.IndexOf(2);
            Assert.Equal("Janela", alarm.Name);
            alarm.IsBuzzerEnabled = true;
            alarm.ApplyCommand.Execute(null);

            // Only input 1 gets the beep, and input 0's table is left as seeded.
            Assert.True((bool)Held("Alarm", 1)["EventHandler"]["BeepEnable"]);
            Assert.False((bool)Held("Alarm", 0)["EventHandler"]["BeepEnable"]);
        }

        [Fact]
        public void EditedDevice_ReconnectsAtItsNewAddress()
        {
            // Captures the callback and device the tab hands to the new-device modal, so the test
            // can close the modal itself by calling the callback.
            Action<List<Device>> saved = null;
            Device edited = null;
            _viewManager.Setup(v => v.ShowNewDeviceModal(It.IsAny<Action<List<Device>>>(), It.IsAny<Device>()))
                .Callback<Action<List<Device>>, Device>((callback, device) => { saved = callback; edited = device; });
            var tab = _container.Resolve<DeviceWindowViewModel>();
            var connections = 0;
            // Counts each time IsLoading falls back to false, which is one finished connection
            // pass.
            tab.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(tab.IsLoading) && !tab.IsLoading) connections++; };
            var name = NewName();
            tab.NewDeviceCommand.Execute(null);
            var modal = NewDeviceModal(name);
            modal.SaveCommand.Execute(null);
            // Calling the captured callback with the modal's DevicesToConnect does what closing
            // the modal does: it makes the tab connect them.
            saved(modal.DevicesToConnect);
            _connected.Add(modal.DevicesToConnect[0]);
            WaitUntil(() => !tab.IsLoading && tab.DeviceList.Any(i => i.Content.Name == name && i.Content.IsOnline));

            // Runs one edit through the tab as the user would, then waits for the tab's next
            // connection pass to finish. Waiting on the counter, not on IsLoading, keeps an
            // earlier pass's end from ending the wait.
            void Edit(string address)
            {
                var before = connections;
                tab.EditDeviceCommand.Execute(tab.DeviceList.Single(i => i.Content.Name == name));
                var edit = _container.Resolve<DeviceMenuWindowViewModel>();
                edit.SelectedDevice = edited;
                edit.Address = address;
                edit.SaveCommand.Execute(null);
                // Each edit can give new Device instances, so they are all recorded for Dispose to
                // log out.
                _connected.AddRange(edit.DevicesToConnect);
                saved(edit.DevicesToConnect);
                WaitUntil(() => connections > before);
            }

            // No device answers there: the login at the new address fails.
            Edit("127.0.0.9");
            WaitUntil(() => !tab.DeviceList.Single(i => i.Content.Name == name).Content.IsOnline);
            // "localhost" reaches the simulated device again, so the device must come back online
            // under the new address.
            Edit("localhost");
            WaitUntil(() => tab.DeviceList.Single(i => i.Content.Name == name).Content.IsOnline);
            Assert.Equal("localhost", tab.DeviceList.Single(i => i.Content.Name == name).Content.Address);
        }

        [Fact]
        public async Task AccountImport_ADeviceWithAnAddress_ConnectsByIt()
        {
            var name = NewName();
            // A device other tests stored at the simulated one would make the import skip this one as registered.
            _devices.GetAll().Where(d => d.IsSame(new Device { Name = name, Address = "127.0.0.1", Port = 37777, SerialNumber = "SIM0000000001" })).ToList().ForEach(d => _devices.Delete(d.Id));
            // One device as the cloud account lists it, carrying an address, port and credentials.
            var account = new Model.Guardian.Response.Result { device_id = name, serial_number = "SIM0000000001", type = "NVR",
                data = new Model.Guardian.Response.Data { name = name, ipv4 = "127.0.0.1", service_port = 37777, username = "admin", password = "admin123" } };
            // Only the call with false is set up, so the import must ask with that argument to see
            // this device.
            _guardian.Setup(g => g.GetVideoDevices(false)).ReturnsAsync(new Model.Guardian.Response.VideoResult { IsSucess = true,
                response = new Model.Guardian.Response.VideoDevicesResponse { results = new List<Model.Guardian.Response.Result> { account } } });
            var tab = _container.Resolve<DeviceWindowViewModel>();
            var import = _container.Resolve<ImportDeviceValvoTecViewModel>();
            import.DeviceModel = tab;
            // Load reports whether the account's list was read.
            Assert.True(await import.Load());
            import.Import();

            // The imported device must connect through the address it carried.
            tab.ManualConnectionCommand.Execute(tab.DeviceList.Single(i => i.Content.Name == name));
            _connected.Add(tab.DeviceList.Single(i => i.Content.Name == name).Content);
            WaitUntil(() => !tab.IsLoading && tab.DeviceList.Single(i => i.Content.Name == name).Content.IsOnline);
            // A device that came from the account must be marked as cloud-enabled.
            Assert.True(tab.DeviceList.Single(i => i.Content.Name == name).Content.IsCallazoCloudEnabled);
        }

        [Fact]
        public void EditingSeveral_AConnectedDeviceWithANewPassword_LogsInAgainWithIt()
        {
            var tab = _container.Resolve<DeviceWindowViewModel>();
            var name = Connected().Name;
            WaitUntil(() => tab.DeviceList.Any(i => i.Content.Name == name && i.Content.IsOnline));
            // The multi-edit modal is replaced by a callback that sets a wrong password on the one
            // device chosen and saves.
            _viewManager.Setup(v => v.ShowEditingMultipleDevicesModalView(It.IsAny<List<Device>>())).Callback<List<Device>>(devices =>
            {
                var modal = _container.Resolve<EditingMultipleDevicesModalViewModel>();
                modal.DevicesChecked = devices;
                devices.Single().Password = "wrong";
                modal.SaveCommand.Execute(null);
            });

            tab.DeviceList.Single(i => i.Content.Name == name).IsChecked = true;
            tab.EditingMultipleDevicesCommand.Execute(null);

            // WrongPassword can only come from a new login made with the changed password.
            WaitUntil(() => !tab.IsLoading && tab.DeviceList.Single(i => i.Content.Name == name).Content.ConnectionStatus == DeviceConnectionStatus.WrongPassword);
        }

        [Fact]
        public void Synchronize_AFailedLoginIsReported_AndNothingIsStored()
        {
            var name = NewName();
            var modal = NewDeviceModal(name, "wrong");

            // The synchronize login uses the wrong password, and IsSynchronizing turns false when
            // it has ended.
            modal.SynchronizeCommand.Execute(null);
            WaitUntil(() => !modal.IsSynchronizing);

            _viewManager.Verify(v => v.ShowWarningMessageModal("WARNING", "FAILED_TO_ACCESS_DEVICE_MESSAGE", null, false, null, null, "ConfirmButton", true));
            Assert.False(modal.IsDeviceSynchronized);
            // A failed synchronize must leave no stored device of that name.
            Assert.DoesNotContain(_devices.GetAll(), d => d.Name == name);
        }

        [Fact]
        public void DeviceSearch_ListsTheSimulatedDevice_WhichAddedConnects()
        {
            // A device other tests stored at the simulated one would leave the search's list as already listed.
            _devices.GetAll().Where(d => d.Address == "127.0.0.1" && d.Port == 37777).ToList().ForEach(d => _devices.Delete(d.Id));
            var tab = _container.Resolve<DeviceWindowViewModel>();
            // The refresh starts the device search, whose results arrive in the background.
            tab.RefreshCommand.Execute(null);
            WaitUntil(() => tab.FoundDeviceList.Any());
            // Single also checks that the simulated device is the only one found.
            var found = tab.FoundDeviceList.Single();
            Assert.Equal(("127.0.0.1", 37777, "02:00:00:00:00:01", "NVR"), (found.Content.Address, found.Content.Port, found.Content.MacAddress, found.Content.Model));

            // Its maker (Unknown to ManufacturerUtils) is read as Melnonex.
            found.IsChecked = true;
            // Found devices are added with the tab's default credentials.
            tab.DefaultUsername = "admin";
            tab.DefaultPassword = "admin123";
            tab.AddCommand.Execute(null);
            // Named by its model and address, as found devices are.
            WaitUntil(() => !tab.IsLoading && tab.DeviceList.Any(i => i.Content.Name == "NVR_127.0.0.1" && i.Content.IsOnline));
            var added = tab.DeviceList.Single(i => i.Content.Name == "NVR_127.0.0.1").Content;
            // Recorded for Dispose, in case a check below fails before the device is removed.
            _connected.Add(added);

            // This device's name lacks the "Job-" prefix, so Dispose would not delete it. The test
            // takes it offline and deletes it itself.
            tab.ManualDisconnectionAllCommand.Execute(null);
            WaitUntil(() => !tab.DeviceList.Single(i => i.Content.Name == "NVR_127.0.0.1").Content.IsOnline);
            _devices.Delete(added.Id);
        }
    }
}
