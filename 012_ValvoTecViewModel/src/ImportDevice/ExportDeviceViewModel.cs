/*
 * Lists the stored devices as selectable rows and exports the selected ones into a
 * password-protected archive. The constructor loads devices from the device service and maps each
 * to a DeviceDto that starts selected, then sets the SelectedItens and All counters. The
 * ExportDevices command asks for a destination path and then a password. The export service
 * returns full records for the selected IDs, which are mapped to Root/Result/Data objects,
 * serialized to JSON, written to a temporary staging folder and zipped with AES-256 to the chosen
 * file. The staging folder is deleted afterwards, whether the export succeeded or failed.
 */
using Ionic.Zip;
using Newtonsoft.Json;
using NLog;
using MoreLinq.Extensions;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Devices.Dto;
using ValvoTec.Model.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace ValvoTec.ViewModel.ImportDevice
{
    public class ExportDeviceViewModel : ViewModelBase, IExportDeviceViewModel
    {
        private List<Device> _ListSelectedDevice;
        private List<Device> _devices;
        /// <summary>
        /// Bound rows shown to the user; each row's IsSelectedItem decides whether its Id goes to
        /// the export service.
        /// </summary>
        private ObservableCollection<DeviceDto> _ListDeviceDto;


        private readonly IExportService _exportService;
        private readonly IViewManager _viewManager;
        private string _all;
        private string _selectedItens;
        private List<DeviceDto> _devicesDto;

        public List<DeviceDto> DevicesDto
        {
            get { return _devicesDto; }
            set { _devicesDto = value; }
        }
        public string All
        {
            get
            {
                return _all;
            }
            set
            {
                _all = value;
                OnPropertyChanged("All");
            }
        }

        public string SelectedItens
        {
            get
            {
                return _selectedItens;
            }
            set
            {
                _selectedItens = value;
                OnPropertyChanged("SelectedItens");
            }
        }
        public ObservableCollection<DeviceDto> ListDeviceDto
        {
            get
            {
                return _ListDeviceDto;
            }
            set
            {
                _ListDeviceDto = value;
                OnPropertyChanged("ListDeviceDto");
            }
        }

        public ExportTypeEnum ExportType { get; set; }

        public List<Device> ListSelectedDevice
        {
            get
            {
                return _ListSelectedDevice;
            }
            set
            {
                _ListSelectedDevice = value;
                OnPropertyChanged("ListSelectedDevice");
            }
        }


        public ExportDeviceViewModel(IViewManager viewManager, IExportService exportService,
            IDeviceService deviceService)
        {
            // Collections are created before loading so that a null result from GetAll still
            // leaves valid, empty lists for binding.
            this._ListSelectedDevice = new List<Device>();
            this._devices = new List<Device>();
            this._ListDeviceDto = new ObservableCollection<DeviceDto>();

            _viewManager = viewManager;
            _exportService = exportService;

            // The null-conditional ForEach skips mapping when GetAll returns null; ListDeviceDto
            // then stays empty and both counters become "0".
            _devices = deviceService.GetAll();
            _devices?.ForEach(x =>
            {
                DeviceDto deviceDto = new DeviceDto()
                {
                    Id = x.Id,
                    Address = x.AddressPortOrSerialNumber,
                    Model = x.Model,
                    Name = x.Name,
                    IsSelectedItem = true
                };

                this._ListDeviceDto.Add(deviceDto);
            });

            // Both counters are display strings; because every DTO starts selected they match at
            // construction, e.g. four devices give "4" and "4".
            this.SelectedItens = this._ListDeviceDto.Where(x => x.IsSelectedItem == true).Count().ToString();
            this.All = this._ListDeviceDto.Count().ToString();
        }


        /// <summary>
        /// Each read of this property builds a new DelegateCommand that calls ExportDevicesClick.
        /// </summary>
        public ICommand ExportDevices => new Commands.DelegateCommand(ExportDevicesClick);

        private void ExportDevicesClick(object a)
        {
            var destinationFile = _viewManager.ShowSaveDialog("Choose file to save", "Export file (*.devices)|*.devices", "export");

            // A blank or whitespace path, such as the one from a cancelled dialog, ends the
            // command without asking for a password.
            if (!string.IsNullOrWhiteSpace(destinationFile))
            {
                // The callback receives the confirm flag and the entered text; the export runs
                // only when the user confirmed and the password is not blank.
                _viewManager.ShowTextfieldModal("Export Devices", "Insert password for encryption", null, (b, p) =>
                    {
                        if (b && !string.IsNullOrWhiteSpace(p))
                        {
                            try
                            {
                                // Only the Ids of rows still marked selected are sent, together
                                // with the password, and the service returns the matching device
                                // records.
                                var devices = _exportService.ExportDevices(p, this.ListDeviceDto.Where(x => x.IsSelectedItem == true).Select(x => x.Id).ToList());

                                List<Result> results = new List<Result>();

                                devices.ForEach(device =>
                                {
                                    // One Result per exported device, stamped with the application
                                    // version, the device type name and the last version check
                                    // date as a string.
                                    Result result = new ResultLocal()
                                    {
                                        version = VersionUtils.Version,
                                        type = device.Type.ToString(),
                                        modified_unix = device.LatestVersionCheckDate.ToString(),
                                    };

                                    // The stored device password is encrypted with the user's
                                    // password and Base64-encoded so the bytes fit in the JSON
                                    // text; http_port and web_port both take WebPort. Channels
                                    // with a null or empty name fall back to their number, e.g.
                                    // channel 3 without a name is written as "3".
                                    Data data = new DataLocal()
                                    {
                                        password = Convert.ToBase64String(PasswordUtils.EncryptXmlPassword(device.Password, p)),
                                        http_port = device.WebPort,
                                        username = device.UserName,
                                        device_ipv4 = device.Address,
                                        device_name = device.Name,
                                        manufacturer = device.Manufacturer.ToString(),
                                        serial_device = device.SerialNumber,
                                        web_port = device.WebPort,
                                        service_port = device.Port,
                                        mac_address = device.MacAddress,
                                        device_model = device.Model,
                                        connection_method = device.ConnectionMethod,
                                        browser_type = device.BrowserType,
                                        channels = device.Channels.Select(c => new ValvoTec.Model.Devices.Dto.Channel()
                                        {
                                            channel_id = c.Id,
                                            channel_name = string.IsNullOrEmpty(c.Name) ? c.Number.ToString() : c.Name,
                                            channel_number = c.Number
                                        }).ToList(),
                                        io = device.DeviceGroup.Devices.Select(v => new ValvoTec.Model.Devices.Dto.Io()
                                        {
                                            io_id = v.Id,
                                            io_name = v.Name,
                                            io_type = v.Type.ToString()
                                        }).ToList(),
                                    };

                                    result.data = data;

                                    results.Add(result);
                                });

                                // count is the number of Result entries, so it always equals the
                                // number of devices returned by the service.
                                var root = new Root()
                                {
                                    results = results,
                                    version = VersionUtils.Version,
                                    count = results.Count()
                                };

                                var jsonString = JsonConvert.SerializeObject(root);

                                // Any earlier staging folder is deleted and recreated so the
                                // archive holds only this run's data-file.json, since AddDirectory
                                // adds the whole folder.
                                var folderPath = Path.Combine(Path.GetTempPath(), "ValvoTecDevices");

                                if (Directory.Exists(folderPath))
                                {
                                    Directory.Delete(folderPath, true);
                                }

                                Directory.CreateDirectory(folderPath);

                                File.WriteAllText($"{folderPath}\\data-file.json", jsonString);

                                using (ZipFile zip = new ZipFile())
                                {
                                    // The archive password is the user's password with a fixed
                                    // suffix appended, so opening the archive needs the same
                                    // entered password.
                                    zip.Password = $"{p}-Next";
                                    zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                                    zip.AddDirectory(folderPath);
                                    zip.Save(destinationFile);
                                }

                                // Success is judged only by the destination file existing after
                                // Save; if it is missing, the same error modal as for an exception
                                // is shown.
                                if (File.Exists(destinationFile))
                                {
                                    _viewManager.ShowMessageModal("Export file", "Export file was successfully!", null, null);
                                }
                                else
                                {
                                    _viewManager.ShowErrorModal("Export file error", "Could not export file ", null, true);
                                }

                            }
                            catch (Exception)
                            {
                                // Any exception from the service, serialization, file writing or
                                // zipping ends in this single generic error modal.
                                _viewManager.ShowErrorModal("Export file error", "Could not export file ", null, true);
                            }
                            finally
                            {
                                // Cleanup runs on both success and failure; the path is rebuilt
                                // here because folderPath is scoped to the try block.
                                var stagingFolder = Path.Combine(Path.GetTempPath(), "ValvoTecDevices");

                                // Errors while deleting the staging folder are swallowed so they
                                // cannot replace the message already shown to the user.
                                try
                                {
                                    if (Directory.Exists(stagingFolder))
                                    {
                                        Directory.Delete(stagingFolder, true);
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }, false, true);

                // These resets run as soon as ShowTextfieldModal returns, regardless of whether
                // the user confirmed or the export succeeded.
                _ListSelectedDevice = new List<Device>();
                DevicesDto = new List<DeviceDto>();
            };
        }
    }
}
