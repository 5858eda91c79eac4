/*
 * Declares the device management tab. It holds two grids, one of configured devices and one of
 * found devices, and each is an ObservableCollection of CheckItem<Device> so rows can be checked
 * for bulk actions. CheckItem is aliased to its Device form. The tab also keeps total and online
 * counters and default login credentials, each with a changed flag. Commands cover adding,
 * editing, deleting, sorting, import and export, selection, and connecting or disconnecting one
 * device or all.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Threading;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Utils;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Settings;
using CheckItem = ValvoTec.Core.Wrappers.CheckItem<ValvoTec.Model.Devices.Device>;

namespace ValvoTec.Core.ViewModel
{
    public interface IDeviceWindowViewModel : ITabViewModel
    {
        string DefaultUsername { get; set; }
        string DefaultPassword { get; set; }
        bool ChangedDefaultUser { get; set; }
        bool ChangedDefaultPassword { get; set; }

        int DeviceCounter { get; set; }

        int OnlineDeviceCounter { get; set; }

        bool IsLoading { get; set; }

        ObservableCollection<CheckItem> FoundDeviceList { get; set; }

        ObservableCollection<CheckItem> DeviceList { get; set; }

        /// <summary>
        /// Returns void, so callers get no result from reloading the grids.
        /// </summary>
        void ReloadGrids();

        void RemoveDuplicatesFoundDevices();

        ICommand ExportCommand { get; }

        ICommand ImportCommand { get; }

        ICommand AddCommand { get; }

        ICommand AddSingleCommand { get; }

        ICommand DeleteSingleDeviceCommand { get; }

        ICommand DeleteCheckedDeviceCommand { get; }

        ICommand EditDeviceCommand { get; }

        ICommand NewDeviceCommand { get; }

        ICommand ResetDefaultLoginCommand { get; }

        ICommand SaveDefaultLoginCommand { get; }

        ICommand SelectAllDevicesCommand { get; }

        ICommand RefreshCommand { get; }

        ICommand OpenCallazoCloudCommand { get; }

        ICommand SortDeviceListCommand { get; }

        ICommand SortFoundDeviceListCommand { get; }

        ICommand OpenWebInterfaceDeviceSettings { get; }

        ICommand OpenFirmwareVersionModal { get; }

        ICommand ManualConnectAllCommand { get; }
        /// <summary>
        /// The manual connect and disconnect commands come as pairs, one acting on a single device
        /// and one on all devices.
        /// </summary>
        ICommand ManualConnectionCommand { get; }
        ICommand ManualDisconnectionCommand { get; }
        ICommand ManualDisconnectionAllCommand { get; }

        ICommand EditingMultipleDevicesCommand { get; }

        ICommand SelectAllFoundDevicesCommand { get; }
    }
}
