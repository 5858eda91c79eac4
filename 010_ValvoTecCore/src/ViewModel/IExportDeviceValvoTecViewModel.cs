using ValvoTec.Model.Devices.Dto;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// View-model contract for exporting devices to a ValvoTec account. Only the member shapes are
    /// fixed here.
    /// </summary>
    public interface IExportDeviceValvoTecViewModel
    {
        ObservableCollection<DeviceDto> ListDeviceDto { get; set; }
        ICommand ExportCommand { get; }
        bool IsLoading { get; set; }
        bool ErrorValidation { get; set; }
        /// <summary>
        /// Both counts are held as integers here, while the other import and export contracts hold
        /// them as strings.
        /// </summary>
        int SelectedItens { get; set; }
        int All { get; set; }
        IViewManager ViewManager { get; set; }
        List<DeviceDto> DevicesDto { get; set; }
        string NameUserAccount { get; set; }
    }
}
