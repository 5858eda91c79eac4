/*
 * Modal view model contract for managing remote devices of one Device. It keeps a found list and a
 * configured list, each mirrored as a checkable ObservableCollection, plus a device type filter, a
 * selected index and an enabled flag. Commands cover selecting all in either list, adding single
 * or selected entries, refreshing, editing, deleting checked entries, creating a device, updating
 * the list and saving.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;

namespace ValvoTec.Core.ViewModel
{
    public interface IRemoteDeviceModalViewModel : IModalViewModel
    {
        Device Device { get; set; }
        List<RemoteDevice> FoundDeviceList { get; set; }
        /// <summary>
        /// Each plain List has a CheckItem wrapper collection beside it, so the two shapes of the
        /// same entries both live on the contract and an implementation has to keep them in step.
        /// </summary>
        ObservableCollection<CheckItem<RemoteDevice>> FoundDeviceCheckedList { get; set; }
        List<RemoteDevice> DeviceList { get; set; }
        ObservableCollection<CheckItem<RemoteDevice>> DeviceCheckedList { get; set; }
        List<string> DeviceTypes { get; set; }
        string DeviceTypeFilter { get; set; }
        int SelectedIndex { get; set; }
        bool IsRemoteDeviceModalEnabled { get; set; }

        ICommand SelectAllFoundDevicesCommand { get; }
        ICommand AddSingleCommand { get; }
        ICommand RefreshCommand { get; }
        ICommand AddSelectedCommand { get; }
        ICommand SelectAllDevicesCommand { get; }
        ICommand EditDeviceCommand { get; }
        ICommand DeleteCheckedDeviceCommand { get; }
        ICommand NewDeviceCommand { get; }
        ICommand UpdateListCommand { get; }
        ICommand SaveCommand { get; }
    }
}
