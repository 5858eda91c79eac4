using ValvoTec.Model.Devices;
using ValvoTec.Model.Devices.Dto;
using ValvoTec.Model.Enums;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// View-model contract for exporting selected devices, in the format chosen by ExportType.
    /// </summary>
    public interface IExportDeviceViewModel
    {
        ObservableCollection<DeviceDto> ListDeviceDto { get; set; }
        List<Device> ListSelectedDevice { get; set; }
        /// <summary>
        /// Held as a string, unlike the integer counts in the ValvoTec export contract, so bindings
        /// must not assume one type for both.
        /// </summary>
        string All { get; set; }
        string SelectedItens { get; set; }
        ExportTypeEnum ExportType { get; set; }
        ICommand ExportDevices { get; }

        List<DeviceDto> DevicesDto { get; set; }
         
    }
}
