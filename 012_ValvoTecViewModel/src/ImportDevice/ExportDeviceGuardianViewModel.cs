/*
 * Builds a list of devices for the user to pick from and sends the picked ones to a remote
 * video-device service. InitializeAsync loads devices from the export service and remote devices
 * from the guardian service, pairs them by MAC address or serial number, and tags each local
 * device as unmatched, matched, or matched with differing settings. ExportCommand turns the
 * selected local devices into requests, posts them, and then calls InitializeAsync again to
 * rebuild the list. Any exception during loading only sets ErrorValidation, which the view can
 * show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Devices.Dto;
using ValvoTec.ViewModel.Commands;
using System.Collections.ObjectModel;
using ValvoTec.Model;
using ValvoTec.Model.Guardian.Request;
using Channel = ValvoTec.Model.Guardian.Request.Channel;
using Data = ValvoTec.Model.Guardian.Request.Data;

namespace ValvoTec.ViewModel.ImportDevice
{
    public class ExportDeviceGuardianViewModel : ViewModelBase, IExportDeviceGuardianViewModel
    {
        /// <summary>
        /// Rows shown to the user, one per device from the export service; each row's Address is
        /// the key ExportCommand uses to find the device again.
        /// </summary>
        private ObservableCollection<DeviceDto> _listDeviceDto = new ObservableCollection<DeviceDto>();
        private readonly IExportService _exportService;
        /// <summary>
        /// Remote devices rebuilt from the guardian service response on each load.
        /// </summary>
        private List<Device> _deviceList = new List<Device>();
        /// <summary>
        /// Devices returned by the export service; these are the devices listed and exported.
        /// </summary>
        private List<Device> _guardianDevices = new List<Device>();
        private string _all;
        private string _selectedItens;
        private string _userName;
        private string _password;
        private bool _errorValidation;
        private IViewManager _viewManager;
        private readonly IGuardianService _guardianService;

        public ObservableCollection<DeviceDto> ListDeviceDto
        {
            get
            {
                return _listDeviceDto;
            }
            set
            {
                _listDeviceDto = value;
                OnPropertyChanged(nameof(ListDeviceDto));
            }
        }

        public bool ErrorValidation
        {
            get
            {
                return _errorValidation;
            }
            set
            {
                _errorValidation = value;
                OnPropertyChanged(nameof(ErrorValidation));
            }
        }

        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                OnPropertyChanged(nameof(UserName));
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        public string SelectedItens
        {
            get => _selectedItens;
            set
            {
                _selectedItens = value;
                OnPropertyChanged(nameof(SelectedItens));
            }
        }

        /// <summary>
        /// Total row count as text; SelectedItens holds the selected row count the same way.
        /// </summary>
        public string All
        {
            get => _all;
            set
            {
                _all = value;
                OnPropertyChanged(nameof(All));
            }
        }

        /// <summary>
        /// ExportDeviceGuardianViewModel constructor
        /// </summary>
        public ExportDeviceGuardianViewModel(IExportService exportService, IGuardianService service, IViewManager viewManager)
        {
            _exportService = exportService;
            _guardianService = service;
            _viewManager = viewManager;
            // Not awaited, so loading starts during construction and finishes later on the
            // dispatcher.
            InitializeAsync();
        }

        /// <summary>
        /// Async void, so callers cannot await it or see its exceptions; the catch block turns any
        /// failure into ErrorValidation = true.
        /// </summary>
        private async void InitializeAsync()
        {
            try
            {
            var loadExportSettings = _exportService.ExportSystemSettings();
            var uuid = loadExportSettings.ValvoTecUserName;
            // Reloading clears the list, the local devices and the remote devices.
            ListDeviceDto.Clear();
            _guardianDevices.Clear();
            _deviceList.Clear();
            _guardianDevices = _exportService.GetDevices();
            // The login view model is asked for user information with the current token, and its
            // "Email" entry becomes the account the guardian service uses.
            _guardianService.AccountLogin = (string)_viewManager.GetLoginWebViewModel().GetUserInformation(_guardianService.Token)["Email"];
            var result = await _guardianService.GetVideoDevices();
            result?.response?.results?.ForEach(a =>
            {
                // Picks the first non-empty address in the order IPv4, IPv6, DDNS, and falls back
                // to the serial number; for example, empty ipv4 with ipv6 "fe80::1" gives Address
                // "fe80::1".
                var ip = !string.IsNullOrEmpty(a.data.ipv4) ? a.data.ipv4 :
                    !string.IsNullOrEmpty(a.data.ipv6) ? a.data.ipv6 :
                    !string.IsNullOrEmpty(a.data.ddns) ? a.data.ddns : a.serial_number;
                _deviceList.Add(new Device
                {
                    Id = 0,
                    Address = ip,
                    Port = a.data.service_port,
                    HttpPort = a.data.http_port,
                    WebPort = a.data.web_port,
                    Manufacturer = ManufacturerType.Unknown.ToString() == a.data.manufacturer ? ManufacturerType.Unknown : ManufacturerType.GuardianAPI,
                    Model = a.data.model,
                    SerialNumber = a.serial_number,
                    Password = Convert.ToBase64String(PasswordUtils.EncryptXmlPassword(a.data.password, Password)),
                    Name = a.data.name
                });
            });

            _guardianDevices.ForEach(device =>
            {
                // Remote matches are found by MAC address and by serial number, ignoring empty
                // values on either side.
                var returnDevices = _deviceList.Where(c =>
                    !string.IsNullOrEmpty(c.MacAddress) && !string.IsNullOrEmpty(device.MacAddress) && device.MacAddress == c.MacAddress).ToList();
                returnDevices.AddRange(_deviceList.Where(c => !string.IsNullOrEmpty(c.SerialNumber) &&
                    !string.IsNullOrEmpty(device.SerialNumber) && c.SerialNumber == device.SerialNumber));
                // Removes the duplicate when the same remote entry was found by both MAC address
                // and serial number.
                returnDevices = returnDevices.Distinct().ToList();
                // Only the first match is compared; a match with equal settings gets the
                // "Conflict" tag, and every new row starts selected.
                if (returnDevices != null && returnDevices.Any() && !IsDivergent(device, returnDevices.FirstOrDefault()))
                {
                    ListDeviceDto.Add(new DeviceDto
                    {
                        Id = device.Id,
                        Address = device.AddressPortOrSerialNumber,
                        Name = device.Name,
                        Model = device.Model,
                        Icon = Icons("warning"),
                        Conflict = "Conflict",
                        IsSelectedItem = true
                    });
                }
                else if (IsDivergent(device, returnDevices.FirstOrDefault()))
                {
                    ListDeviceDto.Add(new DeviceDto
                    {
                        Id = device.Id,
                        Address = device.AddressPortOrSerialNumber,
                        Name = device.Name,
                        Model = device.Model,
                        Icon = Icons("warningLight"),
                        Conflict = "WarningLight",
                        IsSelectedItem = true
                    });
                }
                else
                {
                    ListDeviceDto.Add(new DeviceDto
                    {
                        Id = device.Id,
                        Address = device.AddressPortOrSerialNumber,
                        Name = device.Name,
                        Model = device.Model,
                        Icon = Icons("deviceIco"),
                        Conflict = "None",
                        IsSelectedItem = true
                    });
                }
            });
            // Counts are set only after every row has been added.
            All = ListDeviceDto.Count().ToString();
            SelectedItens = ListDeviceDto.Where(x => x.IsSelectedItem).Count().ToString();
            }
            catch (Exception)
            {
                ErrorValidation = true;
            }
        }

        /// <summary>
        /// IsDivergent
        /// </summary>
        public bool IsDivergent(Device x, Device y)
        {
            if (x == null || y == null)
            {
                return false;
            }

            if (x.Port != y.Port)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(x.Address) && x.Address != y.Address)
            {
                return true;
            }

            if (x.HttpPort != y.HttpPort)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(x.Name) && x.Name != y.Name)
            {
                return true;
            }

            if (x.P2pHttpPort != y.P2pHttpPort)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(x.AddressPortOrSerialNumber) && x.AddressPortOrSerialNumber != y.AddressPortOrSerialNumber)
            {
                return true;
            }

            // When the local password is non-empty, a difference in either the password or the
            // user name counts as divergent.
            if (!string.IsNullOrEmpty(x.Password) && (!x.Password.Equals(y.Password) || !string.Equals(x.UserName, y.UserName)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps a status key to a UI pack resource path; an unknown key yields an empty string.
        /// </summary>
        public string Icons(string alert)
        {
            switch (alert)
            {
                case "deviceIco": return "/ValvoTec.UI;component/Skins/Icons/icon-02-import-sucess.png";
                case "warningLight":
                    {
                        return "/ValvoTec.UI;component/Skins/Icons/WhiteLabel/ico-tooltip-alert.png";
                    }
                case "warning": return "/ValvoTec.UI;component/Skins/Icons/CloseConnection.png";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// ExportCommand
        /// </summary>
        public ICommand ExportCommand
        {
            get
            {
                // The getter builds a new command on every read, so the command holds no state
                // between uses.
                return new DelegateCommand(async obj =>
                {
                    var loadSettings = _exportService.ExportSystemSettings();
                    var uuid = loadSettings.ValvoTecUserName;
                    // Selects devices from the export service whose AddressPortOrSerialNumber
                    // equals the Address of a selected row; InitializeAsync filled that Address
                    // from the same property.
                    var device = _guardianDevices.Where(c => ListDeviceDto.Where(x => x.IsSelectedItem).Select(d => d.Address).Contains(c.AddressPortOrSerialNumber)).ToList();
                    var devices = new List<VideoDevicesRequest>();
                    device.ForEach(x =>
                    {
                        var channels = new List<Channel>();
                        x.Channels.ForEach(v =>
                        {
                            channels.Add(new Channel()
                            {
                                index = v.Id,
                                name = v.Name,
                                order = v.Number,
                                group_name = x.DeviceGroup.Name
                            });
                        });

                        var result = new VideoDevicesRequest()
                        {
                            type = x.Type.ToString(),
                            serial_number = x.SerialNumber,
                            data = new Data
                            {
                                ipv4 = x.Address,
                                ddns = "",
                                ipv6 = "",
                                http_port = x.HttpPort,
                                service_port = x.Port,
                                web_port = x.WebPort,
                                name = x.Name,
                                model = x.Model,
                                password = Convert.ToBase64String(PasswordUtils.EncryptXmlPassword(x.Password, Password)),
                                compatibility_mode = true,
                                username = x.UserName,
                                manufacturer = x.Manufacturer.ToString(),
                                channels = channels
                            }
                        };
                        devices.Add(result);
                    });
                    var response = await _guardianService.PostVideoDevices(devices);
                    // The response must hold a boolean "isError" entry, or the cast throws.
                    var isValidation = (bool)response["isError"];
                    if (isValidation)
                    {
                        // ErrorValidation is only raised here, never cleared, so an earlier error
                        // stays visible.
                        ErrorValidation = isValidation;
                    }
                    // Reloads both lists so that the conflict tags reflect what was just posted.
                    InitializeAsync();
                });
            }
        }

    }
}
