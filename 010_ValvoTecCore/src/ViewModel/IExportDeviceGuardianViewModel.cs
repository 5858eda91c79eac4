/*
 * Exposes a settable observable list of device DTOs, an export command and a flag for a validation
 * error.
 */
using ValvoTec.Model.Devices.Dto;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface IExportDeviceGuardianViewModel
    {
        ObservableCollection<DeviceDto> ListDeviceDto { get; set; }
        ICommand ExportCommand { get; }
        bool ErrorValidation { get; set; }
    }
}
