/*
 * Declares the device-import modal: credentials for two accounts, device and DTO lists with a
 * selection and counts, an import command, and an asynchronous refresh.
 */
using ValvoTec.Model.Devices;
using ValvoTec.Model.Devices.Dto;
using ValvoTec.Model.Enums;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface IImportDeviceViewModel : IModalViewModel
    {
        /// <summary>
        /// GetListDevices is synchronous, while RefreshList returns a task of bool, so callers that
        /// need the refresh result must await it.
        /// </summary>
        void GetListDevices();
        List<Device> ListDevices { get; set; }
        List<DeviceDto> DevicesDto { get; set; }
        List<Device> GetList { get; }
        string UserName { get; set; }
        string Password { get; set; }
        string All { get; set; }
        string SelectedItens { get; set; }

        ObservableCollection<DeviceDto> SelectedDevices { get; set; }

        ObservableCollection<DeviceDto> ListDeviceDto { get; set; }

        string UserNameCloud { get; set; }

        ICommand Import { get; }

        Task<bool> RefreshList();
    }
}
