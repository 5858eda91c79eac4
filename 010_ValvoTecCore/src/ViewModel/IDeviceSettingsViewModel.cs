using System;
using System.ServiceModel;
using System.Windows.Input;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Utils;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel
{
    /// <summary>
    /// Settings tab contract: the device and channel selected in the tree and the commands that
    /// open each settings page.
    /// </summary>
    public interface IDeviceSettingsViewModel : ITabViewModel
    {
        Device SelectedDevice { get; set; }

        Channel SelectedChannel { get; set; }

        /// <summary>
        /// Boolean that indicates whether the "Settings" button will be visible.
        /// </summary>
        bool DeviceButtonVisibility { get; }

        /// <summary>
        /// Boolean that indicates whether the "Settings" button will be visible.
        /// </summary>
        bool ChannelButtonVisibility { get; }

        /// <summary>
        /// Boolean that indicates whether the header text will be visible.
        /// </summary>
        bool HeaderTextVisibility { get; }

        /// <summary>
        /// Boolean that indicates whether the "No item selected" text will be visible.
        /// </summary>
        bool NoItemTextVisibility { get; }

        /// <summary>
        /// These read-only flags are computed by the implementation for the view to bind to.
        /// </summary>
        bool DisconnectedDeviceVisibility { get; }

        bool UserForbiddenDeviceConfigVisibility { get; }

        bool RemoteDeviceCapability { get; }

        bool NoErrorMessage { get; }

        
        IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }
        
        /// <summary>
        /// Each command opens one settings page; the contract does not say whether they act on the
        /// device, the channel or both.
        /// </summary>
        ICommand OpenNetworkDeviceSettings { get; }

        ICommand OpenRemoteDeviceSettings { get; }

        ICommand OpenEncoderDeviceSettings { get; }

        ICommand OpenImageDeviceSettings { get; }

        ICommand OpenPtzDeviceSettings { get; }

        ICommand OpenIvsDeviceSettings { get; }
        
        ICommand OpenAlarmDeviceSettings { get; }

        ICommand OpenAbnormalityDeviceSettings { get; }

        ICommand OpenRecordingDeviceSettings { get; }

        ICommand OpenDiskDeviceSettings { get; }

        ICommand OpenAccountsDeviceSettings { get; }

        ICommand OpenMaintenanceDeviceSettings { get; }

        ICommand OpenWebInterfaceDeviceSettings { get; }

        /// <summary>
        /// Can be bound to check for a firmware update.
        /// </summary>
        ICommand CheckForFirmwareUpdate { get; }

        /// <summary>
        /// Sets the device and the channel together; there is no separate setter for either one.
        /// </summary>
        void SetSelected(Device device, Channel channel);
    }
}
