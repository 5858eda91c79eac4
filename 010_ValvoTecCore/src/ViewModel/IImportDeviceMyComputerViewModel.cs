/*
 * Declares the import of devices from a local source: a selected-device list, device and DTO lists
 * for display, selection counts held as strings, and an Import method taking the DTOs and a
 * password.
 */
using ValvoTec.Model.Devices;
using ValvoTec.Model.Devices.Dto;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ValvoTec.Core.ViewModel
{
    public interface IImportDeviceMyComputerViewModel
    {
        List<Device> ListSelectedDevice { get; set; }

        IDeviceWindowViewModel DeviceModel { get; set; }

        ObservableCollection<DeviceDto> ListDeviceDto { get; set; }

        List<DeviceDto> DevicesDto { get; set; }

        /// <summary>
        /// Password is get-only here, while Import takes its own password argument, so callers pass
        /// the password explicitly.
        /// </summary>
        string Password { get; }

        void Import(List<DeviceDto> list, string password);

        string SelectedItens { get; set; }
        string All { get; set; }

        bool IsImportOk { get; set; }
    }
}
