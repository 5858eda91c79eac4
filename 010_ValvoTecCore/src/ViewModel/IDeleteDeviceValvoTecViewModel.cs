/*
 * Declares a device-deletion view model. It holds device DTOs both as an ObservableCollection for
 * binding and as a List, along with counts, a read-only account name and a delete command.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvoTec.Model.Devices.Dto;

namespace ValvoTec.Core.ViewModel
{
    public interface IDeleteDeviceValvoTecViewModel : IViewModelBase
    {
        ObservableCollection<DeviceDto> ListDeviceDto { get; set; }

        ICommand DeleteCommand { get; }

        int All { get; set; }

        int SelectedItem { get; set; }

        List<DeviceDto> DevicesDto { get; set; }

        string NameUserAccount { get;}

        bool IsLoading { get; set; }
    }
}
