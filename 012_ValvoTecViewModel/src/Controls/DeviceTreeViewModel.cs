using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Controls
{
    /// <summary>
    /// The device tree: groups, their devices and the devices' channels (video channels, or alarm
    /// channels when T is AlarmChannel), with check boxes, and the group and device menu commands.
    /// </summary>
    public class DeviceTreeViewModel<T> : ViewModelBase, IDeviceTreeViewModel<T>
    {
        private readonly IViewManager _viewManager;
        private readonly IDeviceService _deviceService;
        private readonly IDeviceGroupService _deviceGroupService;
        private ObservableCollection<DeviceGroupWrapper> _deviceGroupList = new ObservableCollection<DeviceGroupWrapper>();
        private DeviceGroup _selectedDeviceGroup;
        private Device _selectedDevice;
        private string _filter;
        private bool _checkDefault;
        private bool _applyingChecks;
        private bool _isAlarmIn;
        private List<T> _selectedChannels = new List<T>();
        private List<T> _unselectedChannels = new List<T>();
        private List<Device> _unselectedDevices = new List<Device>();
        private List<T> _hiddenChannels = new List<T>();
        private List<T> _disabledChannels = new List<T>();
        private List<Device> _disabledDevices = new List<Device>();
        // Every device row, with those the search hides: their ticks stay in the selection.
        private List<DeviceWrapper> _devices = new List<DeviceWrapper>();

        public event EventHandler ChannelSelectedChanged;

        public DeviceTreeViewModel(IViewManager viewManager, IDeviceService deviceService, IDeviceGroupService deviceGroupService)
        {
            _viewManager = viewManager;
            _deviceService = deviceService;
            _deviceGroupService = deviceGroupService;
            _deviceGroupService.DeviceGroupChanged += OnDeviceGroupChanged;
            _deviceService.DevicesChanged += OnDevicesChanged;
            _deviceService.DeviceStatusChanged += OnDevicesChanged;
            Reload();
        }

        public ICameraDisplayParent DisplayParent { get; set; }
        public ObservableCollection<DeviceGroupWrapper> DeviceGroupList { get => _deviceGroupList; set { _deviceGroupList = value; OnPropertyChanged(); } }
        public DeviceGroup SelectedDeviceGroup { get => _selectedDeviceGroup; set { _selectedDeviceGroup = value; OnPropertyChanged(); } }

        /// <summary>
        /// The checked channels; a host's list checks those channels and unchecks the others.
        /// </summary>
        public List<T> SelectedChannels
        {
            get => _selectedChannels;
            set
            {
                var chosen = value ?? new List<T>();
                _applyingChecks = true;
                foreach (var wrapper in AllChannels().ToList())
                    wrapper.IsChecked = chosen.Any(c => SameChannel(c, wrapper.Content));
                _applyingChecks = false;
                UpdateSelection();
            }
        }
        /// <summary>
        /// The unchecked channels; a host's list (the user permissions) unchecks those channels and checks the others.
        /// </summary>
        public List<T> UnselectedChannels
        {
            get => _unselectedChannels;
            set
            {
                var unchosen = value ?? new List<T>();
                _applyingChecks = true;
                foreach (var wrapper in AllChannels().ToList())
                    wrapper.IsChecked = !unchosen.Any(c => SameChannel(c, wrapper.Content));
                _applyingChecks = false;
                UpdateSelection();
            }
        }
        public List<Device> SelectedDevices { get; set; } = new List<Device>();
        /// <summary>
        /// The unchecked devices; a host's list unchecks those devices (with their channels) and checks the others.
        /// </summary>
        public List<Device> UnselectedDevices
        {
            get => _unselectedDevices;
            set
            {
                var unchosen = value ?? new List<Device>();
                _applyingChecks = true;
                foreach (var wrapper in AllDevices().ToList())
                    wrapper.IsChecked = !unchosen.Any(d => d.Id == wrapper.Content.Id);
                _applyingChecks = false;
                UpdateSelection();
            }
        }
        public bool HideChannels { get; set; }
        public bool IsAlarmOut => typeof(T) == typeof(AlarmChannel);
        /// <summary>
        /// An alarm-channel tree lists the devices' alarm outputs; a host that picks alarm inputs sets this.
        /// </summary>
        public bool IsAlarmIn { get => _isAlarmIn; set { _isAlarmIn = value; Reload(); } }
        public bool IsOfflineDisabled { get; set; }
        public bool IsEmptyDevicesHidden { get; set; }

        /// <summary>
        /// Whether the tree starts with everything checked; a host setting it checks or unchecks all.
        /// </summary>
        public bool CheckDefault
        {
            get => _checkDefault;
            set
            {
                _checkDefault = value;
                _applyingChecks = true;
                foreach (var group in DeviceGroupList)
                    group.IsChecked = value;
                _applyingChecks = false;
                UpdateSelection();
            }
        }

        /// <summary>
        /// The device the tree has selected (or drags); the one the move command moves.
        /// </summary>
        public Device SelectedDevice { get => _selectedDevice; set { _selectedDevice = value; OnPropertyChanged(); } }

        public ICommand ContextMenuOpeningCommand => new DelegateCommand(o => Select(o));
        public ICommand ConnectCommand => new DelegateCommand(async o => { foreach (var device in DevicesOf(o)) await _deviceService.ConnectDevice(device); });
        public ICommand DisconnectCommand => new DelegateCommand(async o => { foreach (var device in DevicesOf(o)) await _deviceService.ManualDisconnectionAsync(device); });
        // The play items act only where the host has cells to play into.
        public ICommand PlayDeviceCommand => new RelayCommand(o => Play(o, _deviceService.NextStreamType()), o => DisplayParent != null);
        public ICommand MainStreamCommand => new RelayCommand(o => Play(o, StreamType.Main), o => DisplayParent != null);
        public ICommand ExtraStreamCommand => new RelayCommand(o => Play(o, StreamType.Sub), o => DisplayParent != null);
        public ICommand NewGroupCommand => new DelegateCommand(o => (_viewManager as INewGroupModalHost)?.ShowNewGroupModal(created => Reload()));
        public ICommand ShowAlarmOutputCommand => new DelegateCommand(o => _viewManager.ShowAlarmOutputList(DevicesOf(o).FirstOrDefault()));
        public ICommand DeleteCommand => new DelegateCommand(o => Delete(o));
        public ICommand RenameCommand => new DelegateCommand(o => Rename(o));
        public ICommand SearchCommand => new DelegateCommand(o => { _filter = o as string; Reload(); });
        public ICommand MoveCommand => new DelegateCommand(o => Move(o as string));
        public ICommand RenameChannelCommand => new DelegateCommand(async o => await RenameChannel(o));
        public ICommand CheckedChannelCommand => new DelegateCommand(o => UpdateSelection());
        public ICommand ConfigurationCommand => new DelegateCommand(o =>
        {
            var channel = (o as ChannelWrapper)?.Content as Channel ?? o as Channel;
            var device = channel?.Device ?? DevicesOf(o).FirstOrDefault();
            if (device != null)
                _viewManager.AddDeviceSettingsTab(DisplayParent, device, channel);
        });

        /// <summary>
        /// Builds the tree again from the stored groups and devices, keeping what was checked; with
        /// a search text, only the devices and channels whose names have it (or all of a group
        /// whose name has it) are shown, and those it hides keep their ticks.
        /// </summary>
        public void Reload()
        {
            var devices = _deviceService.GetAll() ?? new List<Device>();
            // A connected device brings its alarm outputs (the stored ones when it has none of its own).
            foreach (var device in devices.Where(d => d.IsOnline && d.ListAlarmOutputs == null))
                _deviceService.SetAlarmChannelsOutputsToDevice(device);
            var checkedDevices = new HashSet<long>(AllDevices().Where(w => w.IsChecked != false).Select(w => w.Content.Id));
            var checkedChannels = AllChannels().Where(c => c.IsChecked).Select(c => c.Content).ToList();
            var keepChecks = _devices.Any() || DeviceGroupList.Any();
            // The rows opened and the one picked stay so: the view selects the picked row again.
            var closedGroups = new HashSet<long>(DeviceGroupList.Where(g => !g.IsExpanded).Select(g => g.Content.Id));
            var openDevices = new HashSet<long>(ShownDevices().Where(d => d.IsExpanded).Select(d => d.Content.Id));
            var pickedDevice = ShownDevices().FirstOrDefault(d => d.IsSelected)?.Content.Id;
            // The pick is read from the rows shown: a row the search hid may still hold an older pick.
            var pickedChannel = ShownDevices().SelectMany(d => d.Channels).FirstOrDefault(c => c.IsSelected)?.Content;
            var groups = new List<DeviceGroupWrapper>();
            _devices = new List<DeviceWrapper>();
            foreach (var group in _deviceGroupService.GetAll())
            {
                var groupMatches = Matches(group.Name);
                var rows = devices.Where(d => d.DeviceGroup?.Id == group.Id).OrderBy(d => d.Name)
                    .Select(d => new DeviceWrapper(d, (HideChannels ? new List<object>() : ChannelsOf(d)).Select(c => new ChannelWrapper(c, keepChecks ? checkedChannels.Any(k => SameChannel(k, c)) : CheckDefault, !_disabledChannels.Any(k => SameChannel(k, c)), !_hiddenChannels.Any(h => SameChannel(h, c)), IsAlarmOut) { IsSelected = pickedChannel != null && SameChannel(pickedChannel, c) }).ToList(),
                        keepChecks ? checkedDevices.Contains(d.Id) : CheckDefault, (!IsOfflineDisabled || d.IsOnline) && !_disabledDevices.Any(k => k.Id == d.Id)) { IsExpanded = openDevices.Contains(d.Id), IsSelected = pickedDevice == d.Id })
                    .ToList();
                _devices.AddRange(rows);
                // A device shown for its channels' names shows those channels, the same rows as in the selection.
                var wrappers = rows.Where(d => groupMatches || Matches(d.Content.Name) || d.Channels.Any(c => Matches(NameOf(c.Content))))
                    .Select(d => groupMatches || Matches(d.Content.Name) ? d : new DeviceWrapper(d.Content, d.Channels.Where(c => Matches(NameOf(c.Content))).ToList(), d.IsChecked, d.IsEnabled) { IsExpanded = d.IsExpanded, IsSelected = d.IsSelected })
                    .ToList();
                if (IsEmptyDevicesHidden && !wrappers.Any() || !string.IsNullOrEmpty(_filter) && !groupMatches && !wrappers.Any())
                    continue;
                groups.Add(new DeviceGroupWrapper(group, wrappers, keepChecks ? (bool?)null : CheckDefault, true, true, _deviceService) { IsExpanded = !closedGroups.Contains(group.Id) });
            }
            DeviceGroupList = new ObservableCollection<DeviceGroupWrapper>(groups);
            foreach (var channel in AllChannels())
                channel.PropertyChanged += OnChannelPropertyChanged;
            UpdateSelection();
        }

        private bool Matches(string name) => string.IsNullOrWhiteSpace(_filter) || (name ?? "").IndexOf(_filter, StringComparison.OrdinalIgnoreCase) >= 0;

        private static string NameOf(object channel) => (channel as Channel)?.Name ?? (channel as AlarmChannel)?.Name;

        private List<object> ChannelsOf(Device device)
        {
            return (IsAlarmOut ? _deviceService.GetAlarmChannelById(device.Id)?.Where(a => a.IsOutput != IsAlarmIn).OrderBy(a => a.Number).Cast<object>() : device.Channels?.OrderBy(c => c.Number).Cast<object>())?.ToList() ?? new List<object>();
        }

        private IEnumerable<DeviceWrapper> AllDevices() => _devices;

        private IEnumerable<DeviceWrapper> ShownDevices() => DeviceGroupList.SelectMany(g => g.Devices);

        private IEnumerable<ChannelWrapper> AllChannels() => AllDevices().SelectMany(d => d.Channels);

        private void OnChannelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ChannelWrapper.IsChecked) && !_applyingChecks)
                UpdateSelection();
        }

        private void OnDeviceGroupChanged(object sender, EventArgs e)
        {
            _viewManager.Invoke(Reload);
        }

        private void OnDevicesChanged(object sender, Core.Events.DevicesChangedEventArgs e)
        {
            _viewManager.Invoke(Reload);
        }

        /// <summary>
        /// The selected and unselected lists follow the check boxes; the hosts hear of it when the
        /// selection changed (a reload keeps it).
        /// </summary>
        private void UpdateSelection()
        {
            var channels = AllChannels().ToList();
            var selected = channels.Where(c => c.IsChecked && c.IsEnabled).Select(c => c.Content).OfType<T>().ToList();
            var selectedDevices = AllDevices().Where(d => d.IsChecked != false && d.IsEnabled).Select(d => d.Content).ToList();
            var changed = selected.Count != _selectedChannels.Count || selected.Where((c, i) => !SameChannel(c, _selectedChannels[i])).Any()
                || !selectedDevices.Select(d => d.Id).SequenceEqual(SelectedDevices.Select(d => d.Id));
            _selectedChannels = selected;
            _unselectedChannels = channels.Where(c => !c.IsChecked || !c.IsEnabled).Select(c => c.Content).OfType<T>().ToList();
            SelectedDevices = selectedDevices;
            _unselectedDevices = AllDevices().Where(d => d.IsChecked == false || !d.IsEnabled).Select(d => d.Content).ToList();
            if (!changed)
                return;
            OnPropertyChanged(nameof(SelectedChannels));
            ChannelSelectedChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The enabled and checked channels of a device's channel rows (the tree's menu opens on
        /// that device); the tree's selection stays as the checks make it.
        /// </summary>
        public List<T> GetEnabledAndCheckedChannels(IEnumerable<ChannelWrapper> channels)
        {
            return channels.Where(c => c.IsEnabled && c.IsChecked).Select(c => c.Content).OfType<T>().ToList();
        }

        public void ChangeDisabledDevices(List<Device> devices)
        {
            _disabledDevices = devices;
            foreach (var wrapper in AllDevices().Concat(ShownDevices()))
                wrapper.IsEnabled = !devices.Any(d => d.Id == wrapper.Content.Id);
            UpdateSelection();
        }

        public void ChangeDisabledChannels(List<T> channels)
        {
            _disabledChannels = channels;
            foreach (var wrapper in AllChannels())
                wrapper.IsEnabled = !channels.Any(c => SameChannel(c, wrapper.Content));
            UpdateSelection();
        }

        public void ChangeHiddenChannels(List<T> channels)
        {
            _hiddenChannels = channels;
            foreach (var wrapper in AllChannels())
                wrapper.IsVisible = !channels.Any(c => SameChannel(c, wrapper.Content));
        }

        /// <summary>
        /// Checks the device's channel, or the device itself (with its channels) without one.
        /// </summary>
        public void SetChannelAsSelected(Device device, Channel channel)
        {
            foreach (var wrapper in AllDevices().Where(d => d.Content.Id == device.Id && channel == null))
                wrapper.IsChecked = true;
            foreach (var wrapper in AllDevices().Where(d => d.Content.Id == device.Id).SelectMany(d => d.Channels).Where(c => SameChannel(channel, c.Content)))
                wrapper.IsChecked = true;
            UpdateSelection();
        }

        public void SetChannelsAsUnchecked(List<Channel> channels)
        {
            foreach (var wrapper in AllChannels().Where(w => channels.Any(c => SameChannel(c, w.Content))))
                wrapper.IsChecked = false;
            UpdateSelection();
        }

        public void SetDevicesAsUnchecked(List<Device> devices)
        {
            foreach (var wrapper in AllDevices().Where(w => devices.Any(d => d.Id == w.Content.Id)))
                wrapper.IsChecked = false;
            UpdateSelection();
        }

        private static bool SameChannel(object a, object b)
        {
            return a is Channel c1 && b is Channel c2 ? c1.Id == c2.Id : a is AlarmChannel a1 && b is AlarmChannel a2 ? a1.Id == a2.Id : Equals(a, b);
        }

        /// <summary>
        /// A menu's parameter is a row of the tree or what it holds.
        /// </summary>
        private List<Device> DevicesOf(object parameter)
        {
            switch (parameter)
            {
                case DeviceGroupWrapper group:
                    return group.Devices.Select(d => d.Content).ToList();
                case DeviceWrapper device:
                    return new List<Device> { device.Content };
                case Device device:
                    return new List<Device> { device };
                default:
                    return SelectedDevice != null ? new List<Device> { SelectedDevice } : SelectedDevices;
            }
        }

        private void Select(object parameter)
        {
            if (parameter is DeviceGroupWrapper group)
                SelectedDeviceGroup = group.Content;
            else if (DevicesOf(parameter).Count == 1)
                SelectedDevice = DevicesOf(parameter)[0];
        }

        private void Play(object parameter, StreamType streamType)
        {
            if (DisplayParent == null)
                return;
            if (parameter is ChannelWrapper channel)
                DisplayParent.ChangeChannel(channel, streamType);
            else if (parameter is DeviceWrapper device)
                DisplayParent.ChangeChannels(device, streamType);
            else if (parameter is DeviceGroupWrapper group && group.Devices.FirstOrDefault() is DeviceWrapper first)
            {
                // Its devices' channels in sequence, as one device's (the first device's where one cell shows one).
                var channels = new DeviceWrapper(first.Content, group.Devices.SelectMany(d => d.Channels).ToList());
                DisplayParent.ChangeChannels(channels, streamType);
                channels.Channels = null; // the tree's channel rows keep no handler of it
            }
        }

        /// <summary>
        /// A group is deleted with its devices going to the default group; a device is deleted.
        /// </summary>
        private void Delete(object parameter)
        {
            var group = (parameter as DeviceGroupWrapper)?.Content ?? parameter as DeviceGroup;
            // The group button passes no group while none is chosen: the device picked in the tree stays.
            var devices = group == null && parameter != null ? DevicesOf(parameter) : new List<Device>();
            var names = group != null ? new List<string> { group.Name } : devices.Select(d => d.Name).ToList();
            if (!names.Any())
                return;
            _viewManager.ShowConfirmationListMessageModal("MODAL_REMOVE_TITLE", "MODAL_SETTINGS_REMOVE_LABEL", names, confirmed =>
            {
                if (!confirmed)
                    return;
                if (group != null)
                    _deviceGroupService.Delete(group.Id);
                else
                    _deviceService.Delete(devices.Select(d => d.Id).ToList());
                Reload();
            });
        }

        /// <summary>
        /// The group's name was edited in the tree (or is the parameter with the selected group);
        /// an empty or taken name is refused and the stored one comes back.
        /// </summary>
        private void Rename(object parameter)
        {
            var group = (parameter as DeviceGroupWrapper)?.Content ?? parameter as DeviceGroup ?? SelectedDeviceGroup;
            if (group == null)
                return;
            if (parameter is string newName)
                group.Name = newName;
            try
            {
                if (string.IsNullOrWhiteSpace(group.Name))
                    throw new ValidationException("EmptyName", null);
                _deviceGroupService.CreateOrUpdate(group);
            }
            catch (ValidationException)
            {
                _viewManager.ShowWarningMessageModal("WARNING", "GroupNameInvalid");
            }
            Reload();
        }

        /// <summary>
        /// Moves the selected device (or the checked ones) into the named group.
        /// </summary>
        private void Move(string groupName)
        {
            var group = _deviceGroupService.GetDeviceGroupByName(groupName);
            if (group == null)
                return;
            foreach (var device in DevicesOf(null).Where(d => d.DeviceGroup?.Id != group.Id))
            {
                device.DeviceGroup = group;
                _deviceService.CreateOrUpdate(device);
            }
            Reload();
        }

        /// <summary>
        /// The channel's name was edited in the tree: the device takes it and it is stored; when the
        /// device refuses, the stored name comes back. The device is reached off the window thread:
        /// one not connected logs in first, and its news come back to the window thread.
        /// </summary>
        private async Task RenameChannel(object parameter)
        {
            var channel = (parameter as ChannelWrapper)?.Content as Channel ?? parameter as Channel;
            if (channel == null || string.IsNullOrWhiteSpace(channel.Name))
                return;
            if (!await Task.Run(() => _deviceService.SetupChannelName(channel, channel.Name)))
                _viewManager.ShowWarningMessageModal("WARNING", "Settings_Failed_To_Save_In_Device");
            Reload();
        }

        public override void OnClosed()
        {
            _deviceGroupService.DeviceGroupChanged -= OnDeviceGroupChanged;
            _deviceService.DevicesChanged -= OnDevicesChanged;
            _deviceService.DeviceStatusChanged -= OnDevicesChanged;
            base.OnClosed();
        }
    }

    /// <summary>
    /// What shows the new-group modal (the view manager); IViewManager has no member for it.
    /// </summary>
    public interface INewGroupModalHost
    {
        void ShowNewGroupModal(Action<bool> onClosed);
    }
}
