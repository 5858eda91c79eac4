/*
 * Loads the account's cloud devices into a list marked against the devices already registered, and
 * imports the chosen ones as cloud devices. Load restores the service tokens from the settings if
 * needed and fetches the devices. It converts each one to a Device and pairs it with the DTO the
 * export service produces, keeping the pairs in _devices. Import maps the chosen DTOs back through
 * that dictionary and hands the devices to the export service. A subclass can override
 * IsIsicImport to fetch and mark the devices as the other import type with the same code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Devices.Dto;
using Data = ValvoTec.Model.Guardian.Response.Data;
using Result = ValvoTec.Model.Guardian.Response.Result;

namespace ValvoTec.ViewModel.ImportDevice
{
    /// <summary>
    /// Import from the ValvoTec account: the account's devices in the cloud, each marked as new,
    /// divergent or already registered; the ones selected are added as cloud devices.
    /// </summary>
    public class ImportDeviceValvoTecViewModel : ViewModelBase, IImportDeviceValvoTecViewModel
    {
        protected readonly IViewManager _viewManager;
        private readonly IExportService _exportService;
        private readonly IGuardianService _guardianService;
        private readonly ISystemSettingsService _settingsService;
        /// <summary>
        /// Pairs each listed DTO with the Device built from the cloud data. It is rebuilt on every
        /// Load.
        /// </summary>
        private readonly Dictionary<DeviceDto, Device> _devices = new Dictionary<DeviceDto, Device>();
        private ObservableCollection<DeviceDto> _listDeviceDto = new ObservableCollection<DeviceDto>();
        private bool _errorValidation;
        private string _selectedItens;

        public ImportDeviceValvoTecViewModel(IViewManager viewManager, IExportService exportService, IGuardianService guardianService, ISystemSettingsService settingsService)
        {
            _viewManager = viewManager;
            _exportService = exportService;
            _guardianService = guardianService;
            _settingsService = settingsService;
        }

        public ObservableCollection<DeviceDto> ListDeviceDto { get => _listDeviceDto; private set { _listDeviceDto = value; OnPropertyChanged(); } }
        public bool ErrorValidation { get => _errorValidation; set { _errorValidation = value; OnPropertyChanged(); } }
        public List<DeviceDto> DevicesDto { get; set; } = new List<DeviceDto>();
        public string NameUserAccount { get; set; }
        public string SelectedItens { get => _selectedItens; set { _selectedItens = value; OnPropertyChanged(); } }
        /// <summary>
        /// The devices the list shows.
        /// </summary>
        public List<Device> ListedDevices => _devices.Values.ToList();
        public IDeviceWindowViewModel DeviceModel { get; set; }

        /// <summary>
        /// Whether the list is the one of an ISIC Lite import.
        /// </summary>
        protected virtual bool IsIsicImport => false;

        /// <summary>
        /// Reads the account's devices; false (and ErrorValidation) when the cloud does not answer.
        /// </summary>
        public async Task<bool> Load()
        {
            var settings = _settingsService.GetCurrentSettings();
            // Set without a change notification, so a bound view sees the new name only when it
            // reads the property again.
            NameUserAccount = settings.ValvoTecUserName ?? _guardianService.UserName;
            if (string.IsNullOrEmpty(_guardianService.Token))
            {
                _guardianService.Token = settings.GuardianToken;
                _guardianService.RefreshToken = settings.GuardianRefreshToken;
            }
            // ErrorValidation reflects the request's outcome, but the list below is rebuilt either
            // way. It is empty when the response has no results.
            var result = await _guardianService.GetVideoDevices(IsIsicImport);
            ErrorValidation = !result.IsSucess;
            var registered = _exportService.GetDevices();
            _devices.Clear();
            foreach (var cloudDevice in result.response?.results ?? new List<Result>())
            {
                var device = ToDevice(cloudDevice);
                // Only the first DTO the export service returns is kept. A DTO that compares equal
                // to an earlier one overwrites that earlier pair.
                _devices[_exportService.GetDtoDeviceList(device, registered, true, IsIsicImport ? ImportExportType.IsicLite : ImportExportType.CallazoAccount).First()] = device;
            }
            ListDeviceDto = new ObservableCollection<DeviceDto>(_devices.Keys);
            // The service's preselected entries become the selection, and SelectedItens shows how
            // many there are.
            DevicesDto = ListDeviceDto.Where(d => d.IsSelectedItem).ToList();
            SelectedItens = DevicesDto.Count.ToString();
            return result.IsSucess;
        }

        /// <summary>
        /// The address is the IPv4, else the main IP, else the DDNS name, else the serial number.
        /// </summary>
        private static Device ToDevice(Result result)
        {
            var data = result.data ?? new Data();
            var device = new Device
            {
                Device_id = result.device_id,
                SerialNumber = result.serial_number,
                Name = data.name,
                Model = data.model,
                Address = new[] { data.ipv4, data.main_ip, data.ddns, result.serial_number }.FirstOrDefault(a => !string.IsNullOrEmpty(a)),
                DomainAddress = data.ddns,
                Port = data.service_port,
                HttpPort = data.http_port,
                WebPort = data.web_port,
                CompatibilityMode = data.compatibility_mode,
                UserName = string.IsNullOrEmpty(data.username) ? "admin" : data.username,
            };
            // A null password leaves the value a new Device starts with.
            if (data.password != null)
                device.Password = data.password;
            if (Enum.TryParse(data.manufacturer, out ManufacturerType manufacturer))
                device.Manufacturer = manufacturer;
            // An unknown or missing type text leaves the default DeviceType.
            if (Enum.TryParse(result.type, out DeviceType type))
                device.Type = type;
            return device;
        }

        /// <summary>
        /// Adds the selected devices (DevicesDto, else those checked in the list).
        /// </summary>
        public void Import()
        {
            // DevicesDto wins whenever it has entries; the import window fills it before calling.
            // Otherwise the checked rows are used.
            var selected = DevicesDto?.Any() == true ? DevicesDto : ListDeviceDto.Where(d => d.IsSelectedItem).ToList();
            // DTOs from an older Load are not in the dictionary, so they are dropped.
            var devices = selected.Where(_devices.ContainsKey).Select(d => _devices[d]).ToList();
            if (!devices.Any())
            {
                _viewManager.ShowWarningMessageModal("NameHub", "SelectDevice");
                return;
            }
            // Result blocks until the service finishes. A false result sets ErrorValidation, and
            // the error is shown after the grids reload.
            ErrorValidation = !_exportService.ImportCloudDevices(devices).Result;
            DeviceModel?.ReloadGrids();
            if (ErrorValidation)
                _viewManager.ShowErrorModal("ErrorTitle", "FailAddDeviceGuardian");
        }
    }
}
