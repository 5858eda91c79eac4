/*
 * Runs the import window. Three child view models handle the origin step, the file import and the
 * account import. This one copies the chosen origin's list into its own properties for display.
 * SelectOriginCommand stores the origin and calls RefreshList. Import passes the checked, enabled
 * entries to the matching child and then refreshes, so imported devices show their new marking.
 * DeviceModel is forwarded to every child so each can reload the device grids.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Devices.Dto;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.ImportDevice
{
    /// <summary>
    /// The import window: the origin chosen (a file of this computer or the ValvoTec account)
    /// lists its devices, marked new, divergent or registered, and the selected ones are imported.
    /// </summary>
    public class ImportDeviceViewModel : ModalViewModelBase, IImportDeviceViewModel
    {
        private readonly ISystemSettingsService _settingsService;
        private List<Device> _listDevices = new List<Device>();
        private ObservableCollection<DeviceDto> _listDeviceDto = new ObservableCollection<DeviceDto>();
        private ObservableCollection<DeviceDto> _selectedDevices = new ObservableCollection<DeviceDto>();
        private ImportExportType _origin = ImportExportType.None;
        private IDeviceWindowViewModel _deviceModel;
        private string _all;
        private string _selectedItens;

        public ImportDeviceViewModel(IViewManager viewManager, ISystemSettingsService settingsService, ImportDeviceSelectOriginViewModel selectOrigin, ImportDeviceMyComputerViewModel myComputer, ImportDeviceValvoTecViewModel valvoTec)
            : base(viewManager)
        {
            _settingsService = settingsService;
            SelectOrigin = selectOrigin;
            MyComputer = myComputer;
            ValvoTec = valvoTec;
            Children.AddRange(new IViewModelBase[] { selectOrigin, myComputer, valvoTec });
        }

        public override string TitleKey => "ImportDevicesStatus";

        public ImportDeviceSelectOriginViewModel SelectOrigin { get; }
        public ImportDeviceMyComputerViewModel MyComputer { get; }
        public ImportDeviceValvoTecViewModel ValvoTec { get; }

        /// <summary>
        /// The device tab that opened the window; it shows the devices imported.
        /// </summary>
        public IDeviceWindowViewModel DeviceModel
        {
            get => _deviceModel;
            // One assignment reaches all three children, so none of them is left without the
            // device tab.
            set { _deviceModel = value; SelectOrigin.DeviceModel = MyComputer.DeviceModel = ValvoTec.DeviceModel = value; }
        }

        public ImportExportType Origin { get => _origin; private set { _origin = value; OnPropertyChanged(); } }
        public List<Device> ListDevices { get => _listDevices; set { _listDevices = value; OnPropertyChanged(); } }
        public List<DeviceDto> DevicesDto { get; set; } = new List<DeviceDto>();
        /// <summary>
        /// The listed devices whose entries are selected.
        /// </summary>
        public List<Device> GetList => ListDevices.Where((d, i) => i < ListDeviceDto.Count && ListDeviceDto[i].IsSelectedItem).ToList();
        public string UserName { get; set; }
        public string Password { get; set; }
        public string UserNameCloud { get; set; }
        public string All { get => _all; set { _all = value; OnPropertyChanged(); } }
        public string SelectedItens { get => _selectedItens; set { _selectedItens = value; OnPropertyChanged(); } }
        public ObservableCollection<DeviceDto> SelectedDevices { get => _selectedDevices; set { _selectedDevices = value; OnPropertyChanged(); } }
        public ObservableCollection<DeviceDto> ListDeviceDto { get => _listDeviceDto; set { _listDeviceDto = value; OnPropertyChanged(); } }

        /// <summary>
        /// Chooses the origin (MyComputer asks for the file and its password) and lists its devices.
        /// </summary>
        public ICommand SelectOriginCommand => new DelegateCommand(async o =>
        {
            // && binds tighter than ||. So a parameter that is not an origin returns here, and so
            // does MyComputer when no file was read; either way Origin and the list stay
            // unchanged.
            if (!(o is ImportExportType origin) || origin == ImportExportType.MyComputer && !MyComputer.SelectFile())
                return;
            Origin = origin;
            await RefreshList();
        });

        public ICommand Import => new DelegateCommand(o =>
        {
            // Disabled entries are skipped even when they are checked.
            var selected = ListDeviceDto.Where(d => d.IsSelectedItem && d.IsEnable).ToList();
            if (!selected.Any())
            {
                _viewManager.ShowWarningMessageModal("NameHub", "SelectDevice");
                return;
            }
            bool imported;
            if (Origin == ImportExportType.MyComputer)
            {
                // The password stored when the file was read is used to decrypt the device
                // passwords.
                MyComputer.Import(selected, MyComputer.Password);
                imported = MyComputer.IsImportOk;
            }
            else
            {
                // Handing the selection over as DevicesDto makes ValvoTec.Import use these entries
                // instead of its own checked rows.
                ValvoTec.DevicesDto = selected;
                ValvoTec.Import();
                imported = !ValvoTec.ErrorValidation;
            }
            if (imported)
                _viewManager.ShowSuccessModal("ImportDevicesStatus", "Success");
            else
                _viewManager.ShowErrorModal("ImportDevicesStatus", "ErrorPassword");
            // The origin's list is read again without awaiting, so registered devices show their
            // new marking.
            GetListDevices();
        });

        /// <summary>
        /// Because this is async void, the caller cannot await it, and an exception from
        /// RefreshList is not returned to the caller.
        /// </summary>
        public async void GetListDevices()
        {
            await RefreshList();
        }

        /// <summary>
        /// Lists the devices of the origin again; false when they cannot be read.
        /// </summary>
        public async Task<bool> RefreshList()
        {
            var read = true;
            if (Origin == ImportExportType.MyComputer)
                read = MyComputer.FilePath != null && MyComputer.ReadFile(MyComputer.FilePath, MyComputer.Password);
            else if (Origin != ImportExportType.None)
                read = await ValvoTec.Load();
            var list = Origin == ImportExportType.MyComputer ? MyComputer.ListDeviceDto : Origin == ImportExportType.None ? new ObservableCollection<DeviceDto>() : ValvoTec.ListDeviceDto;
            UserNameCloud = _settingsService.GetCurrentSettings().ValvoTecUserName;
            ListDeviceDto = list;
            // Taken from the same child as the DTO list above, so GetList can pair the two by
            // index.
            ListDevices = Origin == ImportExportType.MyComputer ? MyComputer.ListedDevices : Origin == ImportExportType.None ? new List<Device>() : ValvoTec.ListedDevices;
            DevicesDto = list.Where(d => d.IsSelectedItem).ToList();
            SelectedDevices = new ObservableCollection<DeviceDto>(DevicesDto);
            SelectedItens = DevicesDto.Count.ToString();
            // The counters are recomputed from the new list, for instance 2 of 7 when two entries
            // come preselected.
            All = list.Count.ToString();
            // The list is replaced even when reading failed. For a file, that means the previous
            // read's entries, since a failed ReadFile leaves them in place.
            return read;
        }
    }
}
