/*
 * Loads the account's cloud video devices into ListDeviceDto and deletes the checked ones after a
 * confirmation that lists their names. Load first restores the service's tokens from the saved
 * settings when the service has none. It then rebuilds the list and resets DevicesDto and the
 * counters. DeleteCommand gathers the selection and sends one delete request for all of it. It
 * then reports the devices the response lists as failed and calls Load again, so the list shows
 * what is left.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices.Dto;
using ValvoTec.Model.Guardian.Request;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.ImportDevice
{
    /// <summary>
    /// Lists the ValvoTec account's cloud devices and deletes the ones selected from the account.
    /// </summary>
    public class DeleteDeviceValvoTecViewModel : ViewModelBase, IDeleteDeviceValvoTecViewModel
    {
        private readonly IViewManager _viewManager;
        private readonly IGuardianService _guardianService;
        private readonly ISystemSettingsService _settingsService;
        private ObservableCollection<DeviceDto> _listDeviceDto = new ObservableCollection<DeviceDto>();
        private int _all;
        private int _selectedItem;
        private bool _isLoading;

        public DeleteDeviceValvoTecViewModel(IViewManager viewManager, IGuardianService guardianService, ISystemSettingsService settingsService)
        {
            _viewManager = viewManager;
            _guardianService = guardianService;
            _settingsService = settingsService;
        }

        public ObservableCollection<DeviceDto> ListDeviceDto { get => _listDeviceDto; set { _listDeviceDto = value; OnPropertyChanged(); } }
        public int All { get => _all; set { _all = value; OnPropertyChanged(); } }
        public int SelectedItem { get => _selectedItem; set { _selectedItem = value; OnPropertyChanged(); } }
        public List<DeviceDto> DevicesDto { get; set; } = new List<DeviceDto>();
        /// <summary>
        /// The name saved in the settings wins. The service's own user name is used only when that
        /// setting is null.
        /// </summary>
        public string NameUserAccount => _settingsService.GetCurrentSettings().ValvoTecUserName ?? _guardianService.UserName;
        public bool IsLoading { get => _isLoading; set { _isLoading = value; OnPropertyChanged(); } }

        public async Task<bool> Load()
        {
            IsLoading = true;
            // Tokens are copied only when the service has none, so a session that is already
            // signed in keeps its own tokens.
            if (string.IsNullOrEmpty(_guardianService.Token))
            {
                _guardianService.Token = _settingsService.GetCurrentSettings().GuardianToken;
                _guardianService.RefreshToken = _settingsService.GetCurrentSettings().GuardianRefreshToken;
            }
            var result = await _guardianService.GetVideoDevices();
            // A missing response or result list yields an empty list, not an exception. The
            // address falls back from IPv4 to the DDNS name to the serial number, skipping only
            // null values. For example, a device with no IPv4 but a DDNS name shows the DDNS name.
            ListDeviceDto = new ObservableCollection<DeviceDto>((result.response?.results ?? new List<Model.Guardian.Response.Result>()).Select(d => new DeviceDto
            {
                Device_id = d.device_id,
                SerialNumber = d.serial_number,
                Name = d.data?.name,
                Model = d.data?.model,
                Address = d.data?.ipv4 ?? d.data?.ddns ?? d.serial_number,
                IsEnable = true,
            }));
            // DevicesDto and SelectedItem start empty after each load, so an earlier selection
            // does not survive a reload.
            DevicesDto = new List<DeviceDto>();
            All = ListDeviceDto.Count;
            SelectedItem = 0;
            IsLoading = false;
            return result.IsSucess;
        }

        /// <summary>
        /// Deletes the selected devices from the account once confirmed; those the cloud did not
        /// find are told.
        /// </summary>
        public ICommand DeleteCommand => new DelegateCommand(o =>
        {
            // Checked rows and DevicesDto entries are merged. Union drops entries that are equal
            // under DeviceDto's equality.
            var selected = ListDeviceDto.Where(d => d.IsSelectedItem).Union(DevicesDto).ToList();
            if (!selected.Any())
            {
                _viewManager.ShowWarningMessageModal("NameHub", "SelectDevice");
                return;
            }
            _viewManager.ShowConfirmationListMessageModal("MODAL_REMOVE_TITLE", "MODAL_SETTINGS_REMOVE_LABEL", selected.Select(d => d.Name).ToList(), async confirmed =>
            {
                if (!confirmed)
                    return;
                IsLoading = true;
                Hashtable response = await _guardianService.DeleteCallazoAccountVideoDevices(selected.Select(d => new DeleteCallazoAccountVideoDevicesRequest { device_id = d.Device_id }).ToList());
                // The response carries the ids of devices not deleted under failed and an overall
                // flag under status. A missing or mistyped failed value counts as no failures, and
                // a missing or mistyped status counts as false.
                var failed = response["failed"] as List<string> ?? new List<string>();
                if (!(response["status"] as bool? ?? false) || failed.Any())
                    _viewManager.ShowWarningMessageModal("NameHub", "ExportError", null, false, string.Join(", ", selected.Where(d => failed.Contains(d.Device_id)).Select(d => d.Name)));
                // Reloading also clears IsLoading, which was set before the request.
                await Load();
            });
        });
    }
}
