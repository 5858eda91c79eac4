/*
 * Keeps two lists of remote cameras for one recorder. FoundDeviceList is filled when the service
 * raises RemoteDevicesChanged after Search. DeviceList is read by Load and changed by the add,
 * edit and delete commands. Every change goes through Refresh, which rebuilds the checkbox
 * wrappers and the type list from the two lists. Save sends both lists and the enabled flag read
 * at load in a single call. The event handler is attached in the constructor and detached in
 * OnClosed.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// A recorder's remote cameras: those it found on the network (searched through
    /// GetRemoteDevices, answered by RemoteDevicesChanged) and those it records, saved back whole.
    /// </summary>
    public class RemoteDeviceModalViewModel : BaseDeviceSettings, IRemoteDeviceModalViewModel
    {
        private readonly IDeviceSettingsService _deviceSettingsService;
        /// <summary>
        /// Read in Load and sent back unchanged by SaveCommand; nothing in this class changes it
        /// otherwise.
        /// </summary>
        private bool _isEnabled;
        private string _deviceTypeFilter;

        public RemoteDeviceModalViewModel(IViewManager viewManager, IDeviceSettingsService deviceSettingsService) : base(viewManager, deviceSettingsService)
        {
            _deviceSettingsService = deviceSettingsService;
            // Attached for the whole life of the modal, so search answers arriving after Load
            // still reach it until OnClosed.
            _deviceSettingsService.RemoteDevicesChanged += OnRemoteDevicesChanged;
        }

        public List<RemoteDevice> FoundDeviceList { get; set; } = new List<RemoteDevice>();
        public ObservableCollection<CheckItem<RemoteDevice>> FoundDeviceCheckedList { get; set; } = new ObservableCollection<CheckItem<RemoteDevice>>();
        public List<RemoteDevice> DeviceList { get; set; } = new List<RemoteDevice>();
        public ObservableCollection<CheckItem<RemoteDevice>> DeviceCheckedList { get; set; } = new ObservableCollection<CheckItem<RemoteDevice>>();
        public List<string> DeviceTypes { get; set; } = new List<string>();

        /// <summary>
        /// Setting the filter rebuilds the found list at once; null or empty shows devices of every
        /// type.
        /// </summary>
        public string DeviceTypeFilter
        {
            get { return _deviceTypeFilter; }
            set { _deviceTypeFilter = value; Refresh(); }
        }

        public int SelectedIndex { get; set; }
        public bool IsRemoteDeviceModalEnabled { get; set; }

        public ICommand SelectAllFoundDevicesCommand => new DelegateCommand(o => CheckAll(FoundDeviceCheckedList));
        public ICommand SelectAllDevicesCommand => new DelegateCommand(o => CheckAll(DeviceCheckedList));
        /// <summary>
        /// Accepts either a checkbox wrapper or a bare RemoteDevice. Any other parameter becomes
        /// null, which Add skips.
        /// </summary>
        public ICommand AddSingleCommand => new DelegateCommand(o => Add(new[] { (o as CheckItem<RemoteDevice>)?.Content ?? o as RemoteDevice }));
        public ICommand AddSelectedCommand => new DelegateCommand(o => Add(FoundDeviceCheckedList.Where(c => c.IsChecked).Select(c => c.Content)));
        public ICommand RefreshCommand => new DelegateCommand(o => Search());
        public ICommand UpdateListCommand => new DelegateCommand(o => Load());
        public ICommand DeleteCheckedDeviceCommand => new DelegateCommand(o =>
        {
            // Refresh builds the wrappers from DeviceList's own objects, so an entry is removed
            // when a checked wrapper holds it.
            DeviceList.RemoveAll(d => DeviceCheckedList.Any(c => c.IsChecked && c.Content == d));
            Refresh();
        });
        /// <summary>
        /// Opens the editor as new with port 37777 preset. A confirmed result goes through Add, so
        /// it is given a free local channel in place of any channel it had.
        /// </summary>
        public ICommand NewDeviceCommand => new DelegateCommand(o => _viewManager.ShowNewRemoteDeviceModal(new RemoteDevice { Port = 37777 }, true, (ok, device) =>
        {
            if (ok) Add(new[] { device });
        }));
        public ICommand EditDeviceCommand => new DelegateCommand(o =>
        {
            var device = (o as CheckItem<RemoteDevice>)?.Content ?? o as RemoteDevice;
            if (device == null) return;
            // The editor gets a new RemoteDevice built from the entry. Only a confirmed result
            // replaces the entry, and it goes at the original's index.
            _viewManager.ShowNewRemoteDeviceModal(new RemoteDevice(device), false, (ok, edited) =>
            {
                if (!ok) return;
                DeviceList[DeviceList.IndexOf(device)] = edited;
                Refresh();
            });
        });
        /// <summary>
        /// The whole list replaces the device's setting; ReportSave receives what the service
        /// returns.
        /// </summary>
        public ICommand SaveCommand => new DelegateCommand(o => ReportSave(_deviceSettingsService.SetRemoteDeviceSettings(Device,
            new RemoteDeviceSettings { IsEnabled = _isEnabled, DeviceList = DeviceList, FoundDeviceList = FoundDeviceList }), true));

        /// <summary>
        /// Reads the cameras the device records and starts a search for those it can find.
        /// </summary>
        public override void Load()
        {
            base.Load();
            // A null or invalid answer marks the device unsupported. The modal is then disabled,
            // the list is empty and no search starts.
            var settings = _deviceSettingsService.GetRemoteDeviceSettings(Device);
            IsUnsupported = settings == null || !settings.IsValid;
            _isEnabled = settings?.IsEnabled ?? false;
            IsRemoteDeviceModalEnabled = !IsUnsupported;
            DeviceList = settings?.DeviceList ?? new List<RemoteDevice>();
            Refresh();
            if (!IsUnsupported) Search();
        }

        private void Search() => _deviceSettingsService.GetRemoteDevices(Device);

        private void OnRemoteDevicesChanged(object sender, RemoteDeviceEventArgs e)
        {
            // The service raises this for every recorder, so answers for any other device id are
            // ignored.
            if (e.Device?.Id != Device?.Id) return;
            _viewManager.Invoke(() =>
            {
                // A null answer empties the found list.
                FoundDeviceList = e.RemoteDevices ?? new List<RemoteDevice>();
                Refresh();
            });
        }

        /// <summary>
        /// A found camera goes to the first local channel no camera takes yet.
        /// </summary>
        private void Add(IEnumerable<RemoteDevice> devices)
        {
            // Null entries are dropped, and each kept one is added as a new RemoteDevice built
            // from the found one.
            foreach (var found in devices.Where(d => d != null).ToList())
            {
                var device = new RemoteDevice(found);
                // Takes the lowest channel from 0 to Channels.Count − 1 that no listed camera
                // uses. The cast to int? lets FirstOrDefault give null rather than 0 when none is
                // free. With four channels and 0 and 2 taken, the next camera gets 1 and the one
                // after gets 3.
                var free = Enumerable.Range(0, Device.Channels.Count).Where(c => DeviceList.All(d => d.LocalChannel != c)).Cast<int?>().FirstOrDefault();
                // Once the channels run out, the remaining devices are not added; the ones already
                // added stay.
                if (free == null) break;
                device.LocalChannel = free.Value;
                DeviceList.Add(device);
            }
            Refresh();
        }

        private static void CheckAll(ObservableCollection<CheckItem<RemoteDevice>> items)
        {
            // Works as a toggle: if any item is unchecked, all become checked, otherwise all are
            // unchecked. An empty list stays as it is.
            bool check = items.Any(i => !i.IsChecked);
            foreach (var item in items) item.IsChecked = check;
        }

        private void Refresh()
        {
            // New wrappers are created here, so check marks set earlier are not carried over after
            // any change.
            DeviceTypes = FoundDeviceList.Select(d => d.Type).Where(t => !string.IsNullOrEmpty(t)).Distinct().ToList();
            FoundDeviceCheckedList = new ObservableCollection<CheckItem<RemoteDevice>>(FoundDeviceList
                .Where(d => string.IsNullOrEmpty(DeviceTypeFilter) || d.Type == DeviceTypeFilter).Select(d => new CheckItem<RemoteDevice>(d)));
            DeviceCheckedList = new ObservableCollection<CheckItem<RemoteDevice>>(DeviceList.Select(d => new CheckItem<RemoteDevice>(d)));
            OnPropertyChanged(string.Empty);
        }

        public override void OnClosed()
        {
            // Detaching stops the service from calling into a closed modal.
            _deviceSettingsService.RemoteDevicesChanged -= OnRemoteDevicesChanged;
            base.OnClosed();
        }
    }
}
