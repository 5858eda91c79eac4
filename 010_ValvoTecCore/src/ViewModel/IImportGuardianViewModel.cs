/*
 * Exposes a get-only observable list of device DTOs with a parameterless Import method.
 */
using ValvoTec.Model.Devices.Dto;
using System.Collections.ObjectModel;

namespace ValvoTec.Core.ViewModel
{
    public interface IImportGuardianViewModel
    {
        ObservableCollection<DeviceDto> ListDeviceDto { get; }
        void Import();
    }
}
