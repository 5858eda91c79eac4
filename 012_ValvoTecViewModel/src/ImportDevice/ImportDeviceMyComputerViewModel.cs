/*
 * Reads an exported device list from a password-protected zip on this computer and imports the
 * chosen devices. SelectFile asks for a path and a password, then calls ReadFile. ReadFile
 * extracts and parses the JSON and turns each entry into a Device. It asks the export service for
 * a DTO marking that device against the registered ones and keeps the DTO-to-Device pairs in
 * _devices. Import later maps the chosen DTOs back through the same dictionary, so it only accepts
 * entries from the latest read. FilePath and Password are kept so the list can be read again after
 * an import.
 */
using Ionic.Zip;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Utils;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Devices.Dto;
using Channel = ValvoTec.Model.Devices.Channel;

namespace ValvoTec.ViewModel.ImportDevice
{
    /// <summary>
    /// Import from a device list the export wrote on this computer: a zip locked with the
    /// password plus "-Next", holding data-file.json with the devices, their passwords encrypted
    /// with the password.
    /// </summary>
    public class ImportDeviceMyComputerViewModel : ViewModelBase, IImportDeviceMyComputerViewModel
    {
        private readonly IViewManager _viewManager;
        private readonly IExportService _exportService;
        /// <summary>
        /// Keys are the DTOs the list shows, and values are the devices built from the file. The
        /// dictionary is cleared and refilled on each successful read.
        /// </summary>
        private readonly Dictionary<DeviceDto, Device> _devices = new Dictionary<DeviceDto, Device>();
        private ObservableCollection<DeviceDto> _listDeviceDto = new ObservableCollection<DeviceDto>();
        private string _selectedItens;
        private string _all;
        private bool _isImportOk;

        public ImportDeviceMyComputerViewModel(IViewManager viewManager, IExportService exportService)
        {
            _viewManager = viewManager;
            _exportService = exportService;
        }

        public List<Device> ListSelectedDevice { get; set; } = new List<Device>();
        public IDeviceWindowViewModel DeviceModel { get; set; }
        public ObservableCollection<DeviceDto> ListDeviceDto { get => _listDeviceDto; set { _listDeviceDto = value; OnPropertyChanged(); } }
        public List<DeviceDto> DevicesDto { get; set; } = new List<DeviceDto>();
        public string Password { get; private set; }
        public string FilePath { get; private set; }
        public string SelectedItens { get => _selectedItens; set { _selectedItens = value; OnPropertyChanged(); } }
        public string All { get => _all; set { _all = value; OnPropertyChanged(); } }
        /// <summary>
        /// The devices the list shows.
        /// </summary>
        public List<Device> ListedDevices => _devices.Values.ToList();
        public bool IsImportOk { get => _isImportOk; set { _isImportOk = value; OnPropertyChanged(); } }

        /// <summary>
        /// Asks for the file and its password and lists its devices; false when none is read.
        /// </summary>
        public bool SelectFile()
        {
            var path = _viewManager.ShowOpenFileDialog("devices", "Export file");
            if (string.IsNullOrWhiteSpace(path))
                return false;
            var read = false;
            // read becomes true only if the callback runs before ShowTextfieldModal returns, with
            // confirmation and a non-empty password. A cancelled dialog or an empty password
            // leaves it false.
            _viewManager.ShowTextfieldModal("ImportDevicesStatus", "Password", null, (confirmed, password) =>
            {
                if (confirmed && !string.IsNullOrEmpty(password))
                    read = ReadFile(path, password);
            }, false, true);
            return read;
        }

        /// <summary>
        /// Lists the devices of the file, each marked as new, divergent or already registered; a
        /// wrong password or a file that is not a device list is refused.
        /// </summary>
        public bool ReadFile(string path, string password)
        {
            JObject root;
            try
            {
                using (var zip = ZipFile.Read(path))
                using (var stream = new MemoryStream())
                {
                    // The first entry whose name ends in data-file.json is used. If no entry
                    // matches, First throws, which lands in the catch below just like a wrong
                    // password or invalid JSON.
                    zip.Entries.First(e => e.FileName.EndsWith("data-file.json")).ExtractWithPassword(stream, password + "-Next");
                    root = JObject.Parse(System.Text.Encoding.UTF8.GetString(stream.ToArray()));
                }
            }
            catch (Exception)
            {
                // Every failure shows the same password error. The earlier FilePath, Password and
                // list stay as they were.
                _viewManager.ShowErrorModal("ErrorTitle", "ErrorPassword");
                return false;
            }
            FilePath = path;
            Password = password;
            // The registered devices are read once and passed to every DTO comparison below.
            var registered = _exportService.GetDevices();
            _devices.Clear();
            // Entries that are not objects are skipped. A file without a results array lists
            // nothing but still returns true.
            foreach (var result in root["results"]?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                var device = ToDevice(result["data"]?.ToObject<DataLocal>() ?? new DataLocal(), result["type"]?.ToString());
                // GetDtoDeviceList returns a list, and only its first DTO is kept. When two DTOs
                // compare equal, the later device replaces the earlier one.
                _devices[_exportService.GetDtoDeviceList(device, registered, true, ImportExportType.MyComputer).First()] = device;
            }
            ListDeviceDto = new ObservableCollection<DeviceDto>(_devices.Keys);
            // Entries the export service marks selected become the starting selection. The
            // counters then show, for instance, 3 selected of 5.
            DevicesDto = ListDeviceDto.Where(d => d.IsSelectedItem).ToList();
            SelectedItens = DevicesDto.Count.ToString();
            All = ListDeviceDto.Count.ToString();
            return true;
        }

        /// <summary>
        /// The password stays in ExportEncryptedPassword exactly as read; it is decrypted only at
        /// import. A missing channel list becomes an empty one.
        /// </summary>
        private static Device ToDevice(DataLocal data, string type)
        {
            var device = new Device
            {
                Name = data.device_name,
                Address = data.device_ipv4,
                Port = data.service_port,
                WebPort = data.web_port,
                HttpPort = data.http_port,
                UserName = data.username,
                ExportEncryptedPassword = data.password,
                SerialNumber = data.serial_device,
                MacAddress = data.mac_address,
                Model = data.device_model,
                ConnectionMethod = data.connection_method,
                BrowserType = data.browser_type,
                CompatibilityMode = data.compatibility_mode,
                Channels = data.channels?.Select(c => new Channel { Name = c.channel_name, Number = c.channel_number }).ToList() ?? new List<Channel>(),
            };
            // Manufacturer and type are parsed by enum name or number. An unknown or missing text
            // leaves the Device's default value.
            if (Enum.TryParse(data.manufacturer, out ManufacturerType manufacturer))
                device.Manufacturer = manufacturer;
            if (Enum.TryParse(type, out DeviceType deviceType))
                device.Type = deviceType;
            return device;
        }

        /// <summary>
        /// Adds the listed devices of the entries given, their passwords decrypted with the
        /// password; the device tab shows them.
        /// </summary>
        public void Import(List<DeviceDto> list, string password)
        {
            // DTOs not produced by the latest ReadFile are dropped, since only the dictionary maps
            // a DTO back to its device.
            var devices = list.Where(_devices.ContainsKey).Select(d => _devices[d]).ToList();
            try
            {
                // Result waits for the import. A failure arrives wrapped in an AggregateException,
                // which the catch below handles, and leaves ListSelectedDevice unchanged. The
                // version parsed from VersionUtils.ExportFileVersion is passed to the service
                // along with the password.
                ListSelectedDevice = _exportService.ImportDevices(devices, password, new Version(VersionUtils.ExportFileVersion)).Result;
                IsImportOk = true;
            }
            catch (Exception)
            {
                IsImportOk = false;
            }
            // The device grids reload whether the import succeeded or not.
            DeviceModel?.ReloadGrids();
        }
    }
}
