/*
 * Holds one device and at most one of its channels, and derives from them which settings buttons
 * and notices the tab shows. Every way of choosing ends in SetSelected: the tree event, the two
 * properties, or a call from another screen. SetSelected stores both values and raises a change
 * for every property, so all the visibility flags are read again. Device commands open their modal
 * with the device. Channel commands use the chosen channel, or else the device's lowest-numbered
 * channel.
 */
using System;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Permissions;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// The device settings tab: the device and channel chosen (in the tree, or by the screen that
    /// opened the tab) and a command per settings modal.
    /// </summary>
    public class DeviceSettingsViewModel : TabViewModel, IDeviceSettingsViewModel
    {
        private Device _selectedDevice;
        private Channel _selectedChannel;

        /// <summary>
        /// The tree is optional: the tab works through SetSelected without one.
        /// </summary>
        public DeviceSettingsViewModel(IViewManager viewManager, IDeviceTreeViewModel<Channel> deviceTreeViewModel = null) : base(viewManager)
        {
            DeviceTreeViewModel = deviceTreeViewModel;
            if (deviceTreeViewModel != null)
            {
                // The tree becomes a child of the tab, and its channel selection event drives this
                // tab's selection.
                Children.Add(deviceTreeViewModel);
                deviceTreeViewModel.ChannelSelectedChanged += (s, e) =>
                {
                    // Only the first selected channel is used. With no channel selected, the first
                    // selected device is taken and the channel is cleared.
                    var channel = deviceTreeViewModel.SelectedChannels?.FirstOrDefault();
                    SetSelected(channel?.Device ?? deviceTreeViewModel.SelectedDevices?.FirstOrDefault(), channel);
                };
            }
        }

        public Device SelectedDevice
        {
            get { return _selectedDevice; }
            // Choosing the same device again keeps its channel; a different device clears it.
            set { SetSelected(value, value == _selectedDevice ? _selectedChannel : null); }
        }

        public Channel SelectedChannel
        {
            get { return _selectedChannel; }
            // A channel brings its own device along; a null channel keeps the current device and
            // clears the channel.
            set { SetSelected(value?.Device ?? SelectedDevice, value); }
        }

        public IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }

        public bool DeviceButtonVisibility => SelectedDevice != null && NoErrorMessage;
        public bool ChannelButtonVisibility => SelectedChannel != null && NoErrorMessage;
        public bool HeaderTextVisibility => SelectedDevice != null;
        public bool NoItemTextVisibility => SelectedDevice == null;
        /// <summary>
        /// Any status other than Connected counts as disconnected, which also hides both button
        /// groups through NoErrorMessage.
        /// </summary>
        public bool DisconnectedDeviceVisibility => SelectedDevice != null && SelectedDevice.ConnectionStatus != DeviceConnectionStatus.Connected;

        /// <summary>
        /// The user signed in may not configure devices, or has this channel's settings restricted.
        /// </summary>
        public bool UserForbiddenDeviceConfigVisibility
        {
            get
            {
                // With nobody signed in the notice stays hidden. A restriction counts only if its
                // type is DeviceSettings and it names the chosen channel's id.
                var user = UserState.LoggedUser;
                return SelectedDevice != null && user != null && (!user.HasSystemPermission(SystemPermission.DeviceConfiguration)
                    || (SelectedChannel != null && user.ChannelRestrictions?.Any(r => r.Type == ChannelPermissionType.DeviceSettings && r.ChannelId == SelectedChannel.Id) == true));
            }
        }

        /// <summary>
        /// Only NVR and DVR devices report remote settings capability.
        /// </summary>
        public bool RemoteDeviceCapability => SelectedDevice != null && (SelectedDevice.Type == DeviceType.NVR || SelectedDevice.Type == DeviceType.DVR);

        public bool NoErrorMessage => !DisconnectedDeviceVisibility && !UserForbiddenDeviceConfigVisibility;

        /// <summary>
        /// The device is checked again when the command runs, so a command does nothing while no
        /// device is chosen.
        /// </summary>
        private ICommand DeviceCommand(Action<Device> open) => new DelegateCommand(o => { if (SelectedDevice != null) open(SelectedDevice); });
        private ICommand ChannelCommand(Action<Channel> open) => new DelegateCommand(o =>
        {
            // Example: with no channel chosen and channels numbered 3, 1 and 2, the modal opens
            // for channel 1. A device without channels opens nothing.
            var channel = SelectedChannel ?? SelectedDevice?.Channels?.OrderBy(c => c.Number).FirstOrDefault();
            if (channel != null) open(channel);
        });

        public ICommand OpenNetworkDeviceSettings => DeviceCommand(d => _viewManager.ShowNetworkDeviceSettings(d));
        public ICommand OpenRemoteDeviceSettings => DeviceCommand(d => _viewManager.ShowRemoteDeviceSettings(d));
        public ICommand OpenEncoderDeviceSettings => ChannelCommand(c => _viewManager.ShowEncoderDeviceSettings(c));
        public ICommand OpenImageDeviceSettings => ChannelCommand(c => _viewManager.ShowImageSettingView(c));
        public ICommand OpenPtzDeviceSettings => ChannelCommand(c => _viewManager.ShowPtzControlModalView(c));
        public ICommand OpenIvsDeviceSettings => ChannelCommand(c => _viewManager.ShowIvsDeviceSettings(c));
        public ICommand OpenAlarmDeviceSettings => DeviceCommand(d => _viewManager.ShowAlarmSettingsModalView(d));
        public ICommand OpenAbnormalityDeviceSettings => DeviceCommand(d => _viewManager.ShowAbnormalityModalView(d));
        public ICommand OpenRecordingDeviceSettings => ChannelCommand(c => _viewManager.ShowRecordingSettings(c));
        public ICommand OpenDiskDeviceSettings => DeviceCommand(d => _viewManager.ShowDiskDeviceSettings(d));
        public ICommand OpenAccountsDeviceSettings => DeviceCommand(d => _viewManager.ShowAccountSettingsModal(d));
        public ICommand OpenMaintenanceDeviceSettings => DeviceCommand(d => _viewManager.ShowMaintenanceDeviceSettings(d));
        public ICommand OpenWebInterfaceDeviceSettings => DeviceCommand(d => _viewManager.OpenWebInterface(d));
        public ICommand CheckForFirmwareUpdate => DeviceCommand(d => _viewManager.ShowFirmwareUpdateModal(d));

        public void SetSelected(Device device, Channel channel)
        {
            _selectedDevice = device;
            // A channel is never kept without a device.
            _selectedChannel = device != null ? channel : null;
            OnPropertyChanged(string.Empty);
        }
    }
}
