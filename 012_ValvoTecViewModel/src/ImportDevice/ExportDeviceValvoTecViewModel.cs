/*
 * Builds a device export screen: it loads the locally stored devices through the export service
 * and the video devices the remote Guardian service already holds, matches them by MAC address,
 * serial number or address key, and labels each local device as imported, divergent, not imported
 * or without a serial. The rows in ListDeviceDto drive the view, and the user ticks rows to
 * export. ExportCommand turns the ticked local devices into VideoDevicesRequest objects and, after
 * a confirmation modal, POSTs new ones and PUTs divergent ones. The Guardian token and account are
 * set on the shared service before remote calls, and a successful export rebuilds the list through
 * GetListDevices.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.AppCenter.Analytics;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Devices.Dto;
using ValvoTec.Model.Guardian.Request;
using Data = ValvoTec.Model.Guardian.Request.Data;
using ValvoTec.Model.Settings;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.ImportDevice
{
    /// <summary>
    /// View model that owns both device lists and the rows built from them; GetListDevices must
    /// have filled _devices before ExportCommand can find anything to send.
    /// </summary>
    public class ExportDeviceValvoTecViewModel : ViewModelBase, IExportDeviceValvoTecViewModel
    {
        /// <summary>
        /// Backing rows for the view; GetListDevices replaces the whole collection rather than
        /// clearing it, so bindings see one ListDeviceDto change notification.
        /// </summary>
        private ObservableCollection<DeviceDto> _listDevicesDto = new ObservableCollection<DeviceDto>();

        private readonly IExportService _exportService;
        /// <summary>
        /// Local devices from the export service; ExportCommand picks its requests from here by
        /// serial number, so it depends on the last GetListDevices run.
        /// </summary>
        private List<Device> _devices = new List<Device>();
        /// <summary>
        /// Remote devices rebuilt from the Guardian response on each load, used only to compare
        /// against _devices.
        /// </summary>
        private List<Device> _devicesVideo = new List<Device>();

        private bool _error;
        private int _all;
        /// <summary>
        /// The SelectedItens getter ignores this field and counts ticked rows; the field only takes
        /// what the setter is given.
        /// </summary>
        private int _selectedItens;
        private string _name;
        private string _password;

        private IViewManager _viewManager = null;
        private readonly IGuardianService _service;

        private readonly ISystemSettingsService _settings;

        private bool _isLoading = false;

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// Reset to an empty list at the end of a load and after each export command run.
        /// </summary>
        public List<DeviceDto> DevicesDto { get; set; }
        /// <summary>
        /// Filled from the stored settings on each load; it raises no change notification.
        /// </summary>
        public string NameUserAccount { get; set; }

        public IViewManager ViewManager
        {
            get => _viewManager;
            set => _viewManager = value;
        }

        public ObservableCollection<DeviceDto> ListDeviceDto
        {
            get => _listDevicesDto;
            set
            {
                _listDevicesDto = value;
                OnPropertyChanged("ListDeviceDto");
            }
        }

        public bool ErrorValidation
        {
            get => _error;
            set
            {
                _error = value;
                OnPropertyChanged("ErrorValidation");
            }
        }

        public string UserName
        {
            get => _name;
            set
            {
                _name = value;
                OnPropertyChanged("UserName");
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged("Password");
            }
        }

        /// <summary>
        /// Reads the live count of ticked rows, so assigning any value just raises the notification
        /// that makes bindings re-read that count.
        /// </summary>
        public int SelectedItens
        {
            get => ListDeviceDto.Where(x => x.IsSelectedItem).Count();
            set
            {
                _selectedItens = value;
                OnPropertyChanged("SelectedItens");
            }
        }

        public int All
        {
            get { return _all; }
            set
            {
                _all = value;
                OnPropertyChanged("All");
            }
        }

        /// <summary>
        /// Construction starts a load at once: GetListDevices is async void, so the constructor
        /// returns before the remote list arrives, and IsLoading reports progress meanwhile.
        /// </summary>
        public ExportDeviceValvoTecViewModel(IExportService exportService, IGuardianService service, IViewManager viewManager, ISystemSettingsService settings)
        {
            _exportService = exportService;

            _service = service;
            // The token pair comes from the exported system settings and must be on the service
            // before GetListDevices calls GetVideoDevices.
            _service.Token = exportService.ExportSystemSettings().GuardianToken;
            _service.RefreshToken = exportService.ExportSystemSettings().GuardianRefreshToken;

            _settings = settings;
            _viewManager = viewManager;

            GetListDevices();
        }

        /// <summary>
        /// Returns the conflict label for the current UI language: 1 is imported, 2 divergent, 3
        /// not imported, and any other number gives the "selected" label. For example,
        /// GetLanguage(4) with Spanish selected returns "Seleccionado". A language outside the
        /// three cases gives an empty string.
        /// </summary>
        public string GetLanguage(int selected)
        {
            switch (_settings.GetCurrentSettings().SelectedLanguage)
            {
                case IdiomOptions.Portuguese:
                    switch (selected)
                    {
                        case 1:
                            return "Importado";

                        case 2:
                            return "Divergente";

                        case 3:
                            return "NÃO importado";
                        default:
                            return "Selecionado";
                    }
                case IdiomOptions.English:
                    switch (selected)
                    {
                        case 1:
                            return "Imported";

                        case 2:
                            return "Divergent";

                        case 3:
                            return "NOT imported";

                        default:
                            return "Selected";
                    }
                case IdiomOptions.Spanish:
                    switch (selected)
                    {
                        case 1:
                            return "Importado";

                        case 2:
                            return "Divergente";

                        case 3:
                            return "NO importado";

                        default:
                            return "Seleccionado";
                    }
            }
            return "";
        }

        /// <summary>
        /// Rebuilds every list from scratch, so it serves both for the first load and for the
        /// refresh after a successful export.
        /// </summary>
        public async void GetListDevices()
        {
            IsLoading = true;
            ListDeviceDto = new ObservableCollection<DeviceDto>();
            _devices = new List<Device>();
            _devicesVideo = new List<Device>();
            NameUserAccount = _settings.GetCurrentSettings().ValvoTecUserName;

            // Local devices are read before the remote call, so the matching below compares
            // against this snapshot.
            _devices = _exportService.GetDevices();

            // The Guardian account is the "email" entry of the user information the login view
            // model returns for the current token; the cast expects a string there.
            _service.AccountLogin = (string)_viewManager.GetLoginWebViewModel().GetUserInformation(_service.Token)["email"];
            _service.InstalationId = _settings.GetInstallationId();

            (await _service.GetVideoDevices())?.response?.results.ForEach(v =>
            {
                // Picks the first non-empty address in the order ipv4, ipv6, ddns, then falls back
                // to the serial number. For example, with no ipv4 but an ipv6 value, the ipv6
                // value becomes Address.
                var address = !string.IsNullOrEmpty(v?.data?.ipv4) ?
                                (v?.data?.ipv4) : !string.IsNullOrEmpty(v?.data?.ipv6)
                                    ? v?.data?.ipv6 : !string.IsNullOrEmpty(v?.data?.ddns) ? v?.data?.ddns : v?.serial_number;


                // Wired is the default, so a connection method not listed in the switch keeps
                // Wired.
                var connectionType = DeviceConnectionMethod.Wired;

                // Local, Ddns and Ipv6 map to Ip; P2P maps to InternetEasy; Gateway maps to Wired.
                // ExportCommand maps these back in the opposite direction.
                switch (v.data.connection_methodx)
                {
                    case ValvoTec.Model.Guardian.Response.Connection.Local:
                    case ValvoTec.Model.Guardian.Response.Connection.Ddns:
                    case ValvoTec.Model.Guardian.Response.Connection.Ipv6:
                        connectionType = DeviceConnectionMethod.Ip;
                        break;

                    case ValvoTec.Model.Guardian.Response.Connection.P2P:
                        connectionType = DeviceConnectionMethod.InternetEasy;
                        break;

                    case ValvoTec.Model.Guardian.Response.Connection.Gateway:
                        connectionType = DeviceConnectionMethod.Wired;
                        break;

                }

                // BrowserType is converted by enum name, so both enums must share member names;
                // otherwise Enum.Parse throws. Any manufacturer text other than the Hikvision name
                // becomes Callazo.
                _devicesVideo.Add(new Device()
                {
                    Id = 0,
                    Device_id = v.device_id,
                    ConnectionMethod = connectionType,
                    BrowserType = (DeviceBrowserType)Enum.Parse(typeof(BrowserType), v.data.browser_type.ToString()),
                    Address = address,
                    Port = v.data.service_port,
                    HttpPort = v.data.http_port,
                    WebPort = v.data.web_port,
                    Manufacturer = ManufacturerType.Melnevel.ToString() == v.data.manufacturer ? ManufacturerType.Melnevel : ManufacturerType.Melnonex,
                    Model = v.data.model,
                    SerialNumber = v.serial_number,
                    Password = v.data.password,
                    Name = v.data.name
                });
            });

            // For each local device, collects the remote devices that share a non-empty MAC
            // address, serial number or AddressPortOrSerialNumber with it. The branches below then
            // use only the first match.
            _devices.ForEach(item =>
            {
                var list = _devicesVideo.Where(c => !string.IsNullOrEmpty(c.MacAddress) && !string.IsNullOrEmpty(item.MacAddress) && item.MacAddress == c.MacAddress).ToList();
                list.AddRange(_devicesVideo.Where(c => !string.IsNullOrEmpty(c.SerialNumber) && !string.IsNullOrEmpty(item.SerialNumber) && item.SerialNumber == c.SerialNumber));
                list.AddRange(_devicesVideo.Where(c => !string.IsNullOrEmpty(c.AddressPortOrSerialNumber) && !string.IsNullOrEmpty(item.AddressPortOrSerialNumber) && c.AddressPortOrSerialNumber == item.AddressPortOrSerialNumber));

                // A remote entry that matches on more than one key was added once per key;
                // Distinct leaves it in the list once.
                list = list.Distinct().ToList();   
                
                // Imported: the device has a serial, at least one remote match, and the first
                // match does not differ, so the row gets the add icon and cannot be ticked.
                if (!string.IsNullOrEmpty(item.SerialNumber) && list != null && list.Any() && !IsDivergent(item, list.FirstOrDefault()))
                {
                    ListDeviceDto.Add(new DeviceDto()
                    {
                        Id = item.Id,
                        Address = item.Address,
                        SerialNumber = item.SerialNumber,
                        Name = item.Name,
                        Model = item.Model,
                        Icon = Icons("add_device"),
                        Conflict = GetLanguage(1),
                        IsSelectedItem = false,
                        IsEnable = false
                    });
                }
                else if (!string.IsNullOrEmpty(item.SerialNumber) && IsDivergent(item, list.FirstOrDefault()))
                {
                    ListDeviceDto.Add(new DeviceDto()
                    {
                        Id = item.Id,
                        Address = item.Address,
                        SerialNumber = item.SerialNumber,
                        Name = item.Name,
                        Model = item.Model,
                        Icon = Icons("remove_divergent"),
                        Conflict = GetLanguage(2),
                        IsSelectedItem = false,
                        IsEnable = true
                    });
                }
                else if (string.IsNullOrEmpty(item.SerialNumber))
                {
                    ListDeviceDto.Add(new DeviceDto()
                    {
                        Id = item.Id,
                        Address = item.Address,
                        SerialNumber = item.SerialNumber,
                        Name = item.Name,
                        Model = item.Model,
                        Icon = Icons("remove"),
                        Conflict = GetLanguage(4),
                        IsSelectedItem = false,
                        IsEnable = false
                    });
                }
                else
                {
                    ListDeviceDto.Add(new DeviceDto()
                    {
                        Id = item.Id,
                        Address = item.Address,
                        SerialNumber = item.SerialNumber,
                        Name = item.Name,
                        Model = item.Model,
                        Icon = Icons("remove_orange"),
                        Conflict = GetLanguage(3),
                        IsSelectedItem = false,
                        IsEnable = true
                    });
                }
            });

            // All counts every row, including rows that cannot be ticked.
            All = ListDeviceDto.Count();
            SelectedItens = ListDeviceDto.Where(x => x.IsSelectedItem).Count();
            IsLoading = false;
            DevicesDto = new List<DeviceDto>();
        }

        /// <summary>
        /// Compares a local device x with a remote device y and returns true at the first
        /// difference found. Ports are always compared; address, name and address key count only
        /// when the local value is non-empty. For example, local Port 8000 against remote Port
        /// 37777 returns true. A password difference counts only when the user names differ as
        /// well.
        /// </summary>
        public bool IsDivergent(Device x, Device y)
        {          
            if (x == null || y == null)
                return false;

            if (x.Port != y.Port)
                return true;

            if (!string.IsNullOrEmpty(x.Address) && x.Address != y.Address)
                return true;

            if (x.HttpPort != y.HttpPort)
                return true;

            if (!string.IsNullOrEmpty(x.Name) && x.Name != y.Name)
                return true;

            if (x.P2pHttpPort != y.P2pHttpPort)
                return true;

            if (!string.IsNullOrEmpty(x.AddressPortOrSerialNumber) && x.AddressPortOrSerialNumber != y.AddressPortOrSerialNumber)
                return true;

            if (!string.IsNullOrEmpty(x.Password) && !x.Password.Equals(y.Password) && !x.UserName.Equals(y.UserName))
                return true;
            return false;
        }

        /// <summary>
        /// Maps a row state key to the icon name the view uses: both remove states show "remove",
        /// and an unknown key gives an empty string.
        /// </summary>
        public string Icons(string alert)
        {
            switch (alert)
            {
                case "add_device":
                    {
                        return "add";
                    }
                case "remove":
                    {
                        return "remove";
                    }
                case "remove_divergent":
                    {
                        return "remove";
                    }
                case "remove_orange":
                    {
                        return "remove_orange";
                    }
            }
            return string.Empty;
        }

        /// <summary>
        /// Each read of this property builds a new command around the same handler.
        /// </summary>
        public ICommand ExportCommand
        {
            get
            {
                return new DelegateCommand(async a =>
                {
                    // Selects local devices whose serial number is on a ticked row, so two local
                    // devices that share a serial are both included.
                    var includes = _devices.Where(x => ListDeviceDto.Where(c => c.IsSelectedItem).Select(c => c.SerialNumber).Contains(x.SerialNumber)).ToList();
                    // Divergent rows are found by comparing Conflict with GetLanguage(2), so this
                    // works only while the language gives the same label the row was built with.
                    var remove = _devices.Where(x => ListDeviceDto.Where(c => c.IsSelectedItem && c.Conflict.Equals(GetLanguage(2))).Select(c => c.SerialNumber).Contains(x.SerialNumber)).ToList();

                    var list = new List<VideoDevicesRequest>();

                    includes.ForEach(x =>
                    {
                        var channels = new List<ValvoTec.Model.Guardian.Request.Channel>();

                        var multibox = new List<Multibox>();

                        // The same single default input and output entry is sent in multiboxes and
                        // again in local_alarm.
                        var input = new ValvoTec.Model.Guardian.Request.Input() { index = 0, name = "Entrada" };
                        var output = new ValvoTec.Model.Guardian.Request.Output() { index = 0, name = "Entrada" };

                        var multibox2 = new Multibox()
                        {
                            inputs = new List<ValvoTec.Model.Guardian.Request.Input>() { input },
                            outputs = new List<ValvoTec.Model.Guardian.Request.Output>() { output }
                        };

                        multibox.Add(multibox2);

                        // Each local channel becomes a request channel whose index is its Id and
                        // whose order is its Number, grouped under the device group name.
                        x.Channels.ForEach(v =>
                        {
                            channels.Add(new ValvoTec.Model.Guardian.Request.Channel()
                            {
                                index = v.Id,
                                name = v.Name,
                                order = v.Number,
                                group_name = x.DeviceGroup.Name
                            });
                        });

                        VideoDevicesRequest request = new VideoDevicesRequest()
                        {
                            type = x.Type.ToString(),
                            serial_number = string.IsNullOrEmpty(x.SerialNumber) ? "" : x.SerialNumber,
                            data = new Data()
                            {
                                ipv4 = x.Address != null ? x.Address : "",
                                ddns = "",
                                ipv6 = "",
                                browser_typex = (BrowserType)Enum.Parse(typeof(DeviceBrowserType), x.BrowserType.ToString()),
                                connection_methodx = x.ConnectionMethod == DeviceConnectionMethod.InternetEasy ? Connection.P2P
                                                     : (x.ConnectionMethod == DeviceConnectionMethod.Ip ? Connection.Local
                                                     : (x.ConnectionMethod == DeviceConnectionMethod.Wired ? Connection.Gateway : Connection.Ddns)),
                                http_port = x.HttpPort,
                                service_port = x.Port,
                                web_port = x.WebPort,
                                name = x.Name,
                                model = x.Model,
                                password = x.Password,
                                compatibility_mode = true,
                                username = x.UserName,
                                manufacturer = x.Manufacturer.ToString(),
                                channels = channels,
                                local_alarm = new LocalAlarm()
                                {
                                    inputs = new List<ValvoTec.Model.Guardian.Request.Input>() { new ValvoTec.Model.Guardian.Request.Input() { index = 0, name = "Entrada" } },
                                    outputs = new List<ValvoTec.Model.Guardian.Request.Output>() { new ValvoTec.Model.Guardian.Request.Output() { index = 0, name = "Entrada" } }
                                },
                                multiboxes = multibox
                            }
                        };
                        list.Add(request);
                    });

                    // An empty request list means no ticked row had a matching local device, so
                    // the user is asked to select one instead.
                    if (list.Any())
                    {
                        // The modal lists the device names, and the callback does the upload only
                        // when the user confirms.
                        _viewManager.ShowConfirmationListMessageModal("ExportDialogBoxTitle", "ExportDialogBoxMessage", list.Select(x => x.data.name).ToList(),
                        async action =>
                        {
                            if (action)
                            {
                                IsLoading = true;

                                // The token is read again from current settings here, not from the
                                // values set when the view model was built.
                                _service.Token = _settings.GetCurrentSettings().GuardianToken;

                                // Requests whose serial is not among the divergent devices are new
                                // devices; duplicate serials are collapsed to the first request so
                                // each device is POSTed once.
                                var removeList = list.Where(x => !remove.Where(c => !string.IsNullOrEmpty(c.SerialNumber)).Select(c => c.SerialNumber).Contains(x.serial_number)).ToList();
                                removeList = removeList.GroupBy(x => x.serial_number).Select(c => c.First()).ToList();

                                // Requests for divergent devices are sent as updates with PUT and
                                // are not deduplicated.
                                var updateList = list.Where(x => remove.Where(c => !string.IsNullOrEmpty(c.SerialNumber)).Select(c => c.SerialNumber).Contains(x.serial_number)).ToList();

                                // Each request falls in exactly one of the two lists, so at least
                                // one call below runs and replaces this empty table before its
                                // status is read.
                                Hashtable response = new Hashtable();

                                if (removeList.Any())
                                {
                                    response = await _service.PostVideoDevices(removeList);
                                }

                                if (updateList.Any())
                                {
                                    var putResponse = await _service.PutVideoDevices(updateList);
                                    // The PUT result replaces the POST result only when there was
                                    // no POST or the POST succeeded.
                                    if (!removeList.Any() || (bool)response["status"])
                                        response = putResponse;
                                }

                                // When both calls run, a failed POST response is kept, so the
                                // status checked shows a failure from either call.
                                if ((bool)response["status"])
                                {
                                    // On success, the export event is reported both to the
                                    // Guardian service and to App Center analytics.
                                    _viewManager.ShowWarningMessageModal("NameHub", "ExportSucessful");

                                    _service.SendInformationElastic(ElasticType.SMHUImportDevice);
                                    Analytics.TrackEvent(ElasticType.SMHUImportDevice.ToString());

                                    // Reloading rebuilds the rows against the updated remote list
                                    // and clears IsLoading at its end.
                                    GetListDevices();
                                }
                                else
                                {
                                    // On failure no reload happens, so the loading flag is cleared
                                    // here and the rows keep their ticks.
                                    IsLoading = false;
                                    _viewManager.ShowWarningMessageModal("NameHub", "ExportError");
                                }

                                updateList = null;
                            }
                        });
                    }
                    else
                    {
                        _viewManager.ShowWarningMessageModal("NameHub", "SelectDevice");
                    }
                    // This runs as soon as the modal call returns and does not wait for the upload
                    // started by the confirmation callback.
                    IsLoading = false;

                    DevicesDto = new List<DeviceDto>();
                });
            }
        }
    }
}
