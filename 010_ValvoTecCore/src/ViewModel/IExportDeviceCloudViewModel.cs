/*
 * Declares an export view model over device DTOs, with an Export method and string-typed total and
 * selected counts. Unlike the others, it extends no base interface.
 */
using System.Collections.ObjectModel;
using ValvoTec.Model.Devices.Dto;

namespace ValvoTec.Core.ViewModel
{
    public interface IExportDeviceCloudViewModel
    {
        ObservableCollection<DeviceDto> ListDeviceDto { get; set; }

        void Export();

        string All { get; set; }

        string SelectedItens { get; set; }
    }
}
