/*
 * Defines a device tree view model that is generic in its channel type T; the visualization window
 * uses it with T as Channel. Selection is held as paired selected and unselected lists, one pair
 * for channels and one for devices. Flags hide channels, disable offline devices and hide empty
 * devices, and each tree action has its own command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel.Visualization
{
    public interface IDeviceTreeViewModel<T> : IViewModelBase
    {
        /// <summary>
        /// Signals a change in channel selection but carries no channel data, so handlers read the
        /// selection lists for details.
        /// </summary>
        event EventHandler ChannelSelectedChanged;

        ICameraDisplayParent DisplayParent { get; set; }
        ObservableCollection<DeviceGroupWrapper> DeviceGroupList { get; set; }
        DeviceGroup SelectedDeviceGroup { get; set; }
        List<T> SelectedChannels { get; set; }
        List<T> UnselectedChannels { get; set; }
        List<Device> SelectedDevices { get; set; }
        List<Device> UnselectedDevices { get; set; }
        bool HideChannels { get; set; }
        bool IsAlarmOut { get; }        
        bool IsOfflineDisabled { get; set; }
        bool IsEmptyDevicesHidden { get; set; }
        bool CheckDefault { get; set; }
        ICommand ContextMenuOpeningCommand { get; }
        ICommand ConnectCommand { get; }
        ICommand DisconnectCommand { get; }
        ICommand PlayDeviceCommand { get; }
        ICommand NewGroupCommand { get; }
        ICommand ShowAlarmOutputCommand { get; }
        ICommand DeleteCommand { get; }
        ICommand RenameCommand { get; }
        ICommand SearchCommand { get; }
        ICommand MoveCommand { get; }        
        ICommand MainStreamCommand { get; }
        ICommand ExtraStreamCommand { get; }
        ICommand RenameChannelCommand { get; }
        ICommand ConfigurationCommand { get; }

        void ChangeDisabledDevices(List<Device> devices);
        void ChangeDisabledChannels(List<T> channels);
        void ChangeHiddenChannels(List<T> channels);
        /// <summary>
        /// Unlike the list methods above, these take the concrete Device and Channel model types
        /// rather than T.
        /// </summary>
        void SetChannelAsSelected(Device device, Channel channel);
        void SetChannelsAsUnchecked(List<Channel> channels);
        void SetDevicesAsUnchecked(List<Device> devices);
    }
}
