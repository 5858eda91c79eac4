using ValvoTec.Model.Devices.Dto;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Import from a ValvoTec account. The list is read-only here, unlike in the export contract.
    /// </summary>
    public interface IImportDeviceValvoTecViewModel
    {
        ObservableCollection<DeviceDto> ListDeviceDto { get; }

        /// <summary>
        /// Takes no arguments, so it must act on state the view model already holds.
        /// </summary>
        void Import();

        bool ErrorValidation { get; set; }
        List<DeviceDto> DevicesDto { get; set; }
        string NameUserAccount { get; set; }
        string SelectedItens { get; set; }
    }
}
