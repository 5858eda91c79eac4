/*
 * Edits how one channel reads plates. Picking a channel in the device tree loads its LPRChannel
 * from the LPR service, which is null when plate reading is off for that channel. Every edit goes
 * through Update, which changes the selected LPRChannel, saves it through the service and
 * re-raises the notifications that drive the flags. The allowed and blocked lists, secondary
 * channels and alarm outputs are chosen in modals opened through the view manager, and their
 * callbacks then call Update.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.LicensePlate
{
    /// <summary>
    /// Plate reading per channel: turned on or off, its allowed and blocked lists, its secondary
    /// channels and the alarm outputs its plates run. Each change is saved at once.
    /// </summary>
    public class LicensePlateFeaturesViewModel : ModalViewModelBase, ILicensePlateFeaturesViewModel
    {
        private readonly ILPRService _lprService;
        private bool _filterDevicesByLPR;
        private Device _selectedDevice;
        private Channel _selectedChannel;
        private LPRChannel _selectedLPRChannel;
        private bool _isAccessListEnabled;

        public LicensePlateFeaturesViewModel(IViewManager viewManager, ILPRService lprService, IDeviceTreeViewModel<Channel> deviceTreeViewModel) : base(viewManager)
        {
            _lprService = lprService;
            DeviceTreeViewModel = deviceTreeViewModel;
            if (DeviceTreeViewModel != null)
            {
                Children.Add(DeviceTreeViewModel);
                // Only the first of the tree's selected channels is shown; with none selected,
                // everything is cleared to null.
                DeviceTreeViewModel.ChannelSelectedChanged += (s, e) =>
                {
                    var channel = DeviceTreeViewModel.SelectedChannels?.FirstOrDefault();
                    SetSelected(channel?.Device, channel);
                };
            }
        }

        public IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }

        public bool FilterDevicesByLPR
        {
            get => _filterDevicesByLPR;
            set { _filterDevicesByLPR = value; OnPropertyChanged(); }
        }

        public Device SelectedDevice
        {
            get => _selectedDevice;
            set { _selectedDevice = value; OnPropertyChanged(); }
        }

        public Channel SelectedChannel
        {
            get => _selectedChannel;
            set { _selectedChannel = value; OnPropertyChanged(); OnPropertyChanged(nameof(NoItemTextVisibility)); }
        }

        public LPRChannel SelectedLPRChannel
        {
            get => _selectedLPRChannel;
            set
            {
                _selectedLPRChannel = value;
                // The switch starts on when either list is attached, so a channel with only a
                // blocked list shows it as on.
                _isAccessListEnabled = value != null && (value.BlacklistId != null || value.WhitelistId != null);
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsSelectedChannelLPR));
                OnPropertyChanged(nameof(IsAccessListEnabled));
                OnPropertyChanged(nameof(IsSecondaryChannelsConfigured));
            }
        }

        public bool NoItemTextVisibility => SelectedChannel == null;

        public bool IsSelectedChannelLPR
        {
            get => SelectedLPRChannel != null;
            set { }
        }

        public bool IsAccessListEnabled
        {
            get => _isAccessListEnabled;
            set { _isAccessListEnabled = value; OnPropertyChanged(); }
        }

        public bool IsSecondaryChannelsConfigured
        {
            // True only when a SecondaryChannels object is attached, whatever its list holds.
            get => SelectedLPRChannel?.SecondaryChannels != null;
            set { }
        }

        /// <summary>
        /// Shows only the channels that read plates, or all again.
        /// </summary>
        public ICommand ChangeFilterStateCommand => new DelegateCommand(o =>
        {
            FilterDevicesByLPR = !FilterDevicesByLPR;
            // The Ids of channels that read plates; an LPRChannel with no Channel gives null here
            // and matches nothing.
            var lprChannelIds = _lprService.GetAllLPRChannels().Select(l => l.Channel?.Id).ToList();
            var devices = DeviceTreeViewModel?.SelectedDevices.Concat(DeviceTreeViewModel.UnselectedDevices ?? new List<Device>()) ?? Enumerable.Empty<Device>();
            // With the filter on, every channel of the tree's selected and unselected devices that
            // is not in that Id list is hidden; with it off, an empty list hides nothing.
            DeviceTreeViewModel?.ChangeHiddenChannels(FilterDevicesByLPR ? devices.SelectMany(d => d.Channels).Where(c => !lprChannelIds.Contains(c.Id)).ToList() : new List<Channel>());
        });

        public ICommand ChangeLPREnabledStateCommand => new DelegateCommand(o =>
        {
            if (SelectedChannel == null)
                return;
            if (SelectedLPRChannel == null)
            {
                // The new LPRChannel takes the channel's own Id. It becomes the selection only
                // when the service reports the save worked, and likewise it is cleared only after
                // a successful delete.
                var lprChannel = new LPRChannel { Id = SelectedChannel.Id, Channel = SelectedChannel };
                if (_lprService.CreateOrUpdate(lprChannel))
                    SelectedLPRChannel = lprChannel;
            }
            else if (_lprService.DeleteLPRChannel(SelectedLPRChannel.Id))
            {
                SelectedLPRChannel = null;
            }
        });

        /// <summary>
        /// Turning the lists off takes them away from the channel.
        /// </summary>
        public ICommand ChangeAccessListEnabledStateCommand => new DelegateCommand(o =>
        {
            // The flag is flipped first. Turning it on stores nothing until a list is configured;
            // turning it off detaches both lists and their Ids.
            IsAccessListEnabled = !IsAccessListEnabled;
            if (!IsAccessListEnabled && SelectedLPRChannel != null)
                Update(l => { l.Blacklist = null; l.BlacklistId = null; l.Whitelist = null; l.WhitelistId = null; });
        });

        public ICommand ConfigureBlacklistCommand => new DelegateCommand(o => ConfigureList(false));

        public ICommand DisassociateBlacklistCommand => new DelegateCommand(o => Update(l => { l.Blacklist = null; l.BlacklistId = null; }));

        public ICommand ConfigureWhitelistCommand => new DelegateCommand(o => ConfigureList(true));

        public ICommand DisassociateWhitelistCommand => new DelegateCommand(o => Update(l => { l.Whitelist = null; l.WhitelistId = null; }));

        public ICommand ConfigureSecondaryChannelsCommand => new DelegateCommand(o => _viewManager.ShowSelectChannelModal(channels =>
        {
            if (channels == null || SelectedLPRChannel == null)
                return;
            // An existing SecondaryChannels object is reused so its other values stay; only its
            // LPRChannels list is replaced.
            var secondary = SelectedLPRChannel.SecondaryChannels ?? new SecondaryChannels();
            // Only chosen channels that also read plates end up in the list: choosing channels 3
            // and 7 when only 7 has an LPRChannel stores one entry.
            secondary.LPRChannels = _lprService.GetAllLPRChannels().Where(l => channels.Any(c => c.Id == l.Channel?.Id)).ToList();
            Update(l => l.SecondaryChannels = secondary);
        }));

        public ICommand ClearSecondaryChannelCommand => new DelegateCommand(o => Update(l => { l.SecondaryChannels = null; l.SecondaryChannelsId = null; }));

        public ICommand ConfigureAlarmChannelsCommand => new DelegateCommand(o =>
        {
            // The selector gets a copy of the current alarm outputs, so nothing on the channel
            // changes until the user confirms; a cancel leaves them as they were.
            if (SelectedLPRChannel != null)
                _viewManager.ShowAlarmSelector(SelectedLPRChannel.AlarmChannels.ToList(), (chosen, alarms) =>
                {
                    if (chosen)
                        Update(l => l.AlarmChannels = alarms);
                });
        });

        public void SetSelected(Device device, Channel channel)
        {
            SelectedDevice = device;
            SelectedChannel = channel;
            // The LPRChannel is fetched by the channel's Id; null means plate reading is off for
            // that channel.
            SelectedLPRChannel = channel == null ? null : _lprService.GetLPRChannelByChannelId(channel.Id);
        }

        private void ConfigureList(bool isWhitelist)
        {
            if (SelectedLPRChannel == null)
                return;
            _viewManager.ShowLicensePlateAccessList(isWhitelist, (saved, list) =>
            {
                // A cancelled modal or a missing list changes nothing; otherwise the list and its
                // Id are attached to the side chosen by isWhitelist.
                if (!saved || list == null)
                    return;
                Update(l =>
                {
                    if (isWhitelist) { l.Whitelist = list; l.WhitelistId = list.Id; }
                    else { l.Blacklist = list; l.BlacklistId = list.Id; }
                });
            });
        }

        private void Update(System.Action<LPRChannel> change)
        {
            // With no LPRChannel there is nothing to change, so every command that calls this does
            // nothing while plate reading is off.
            if (SelectedLPRChannel == null)
                return;
            change(SelectedLPRChannel);
            if (!_lprService.CreateOrUpdate(SelectedLPRChannel))
                _viewManager.ShowErrorModal("Error", "SaveError");
            // Assigning the same object again re-raises its notifications and recomputes the
            // access-list flag from the Ids just changed.
            SelectedLPRChannel = SelectedLPRChannel;
        }
    }
}
