/*
 * Declares a device-import list tied to an account name and to the device window view model, with
 * the display collection exposed read-only.
 */
using ValvoTec.Model.Devices;
using ValvoTec.Model.Devices.Dto;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ValvoTec.Core.ViewModel
{
    public interface IImportIsicDevicesViewModel : IViewModelBase
    {
        ObservableCollection<DeviceDto> ListDeviceDto { get; }

        IDeviceWindowViewModel DeviceModel { get; set; }
        List<DeviceDto> DevicesDto { get; set; }
        string NameUserAccount { get; set; }

        string SelectedItens { get; set; }
    }
}
