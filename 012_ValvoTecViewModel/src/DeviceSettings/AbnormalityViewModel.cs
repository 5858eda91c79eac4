/*
 * Shows the abnormal-event settings of one device through five tabs. SelectedIndex chooses which
 * of the service's five getter and setter pairs is used. LoadTab reads the current tab into
 * Settings, while Apply and Save write Settings back and pass the result to ReportSave.
 * OnTabChanged must run after SelectedIndex changes so that Settings belongs to the tab that will
 * be written.
 */
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// What a device does on an abnormal event, one tab each: no storage, low space, storage
    /// failure, network lost, IP conflict. A tab is read when shown and written by Apply or Save.
    /// 010 has no interface for it.
    /// </summary>
    public class AbnormalityViewModel : BaseDeviceSettings
    {
        /// <summary>
        /// These are the tab positions. Any index other than 0 to 3 falls through to the IP
        /// conflict pair in both LoadTab and SaveTab.
        /// </summary>
        public const int NonexistentTab = 0, LowSpaceTab = 1, FailureTab = 2, NetAbortTab = 3, IpConflictTab = 4;
        private readonly IDeviceSettingsService _deviceSettingsService;
        private int _selectedIndex;

        public AbnormalityViewModel(IViewManager viewManager, IDeviceSettingsService deviceSettingsService) : base(viewManager, deviceSettingsService)
        {
            _deviceSettingsService = deviceSettingsService;
        }

        /// <summary>
        /// The selected tab's settings as the device gave them; the view edits them in place.
        /// </summary>
        public AbnormalitySettings Settings { get; private set; } = new AbnormalitySettings();

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Apply and Save both write the current tab; they differ only in the flag passed to
        /// ReportSave, false here and true below.
        /// </summary>
        public ICommand ApplyCommand => new DelegateCommand(o => ReportSave(SaveTab(), false));
        public ICommand SaveCommand => new DelegateCommand(o => ReportSave(SaveTab(), true));
        public ICommand OnTabChanged => new DelegateCommand(o => LoadTab());

        public override void Load()
        {
            // Loads the tab at the current SelectedIndex, which is 0 until the view changes it.
            base.Load();
            LoadTab();
        }

        private void LoadTab()
        {
            AbnormalitySettings read;
            switch (SelectedIndex)
            {
                case NonexistentTab: read = _deviceSettingsService.GetStorageNonexistentSettings(Device); break;
                case LowSpaceTab: read = _deviceSettingsService.GetStorageLowSpaceSettings(Device); break;
                case FailureTab: read = _deviceSettingsService.GetStorageFailureSettings(Device); break;
                case NetAbortTab: read = _deviceSettingsService.GetNetAbortSettings(Device); break;
                default: read = _deviceSettingsService.GetIpConflictSettings(Device); break;
            }
            // A null or invalid reading marks the tab unsupported and swaps in blank settings, so
            // the view still binds to an object.
            IsUnsupported = read == null || !read.IsValid;
            Settings = IsUnsupported ? new AbnormalitySettings() : read;
            // Settings has a private setter that does not notify, so the change is raised here.
            OnPropertyChanged(nameof(Settings));
        }

        private bool SaveTab()
        {
            // Writes Settings to the tab at the current index, so Settings must have been loaded
            // for that same index before Apply or Save runs.
            switch (SelectedIndex)
            {
                case NonexistentTab: return _deviceSettingsService.SetStorageNonexistentSettings(Device, Settings);
                case LowSpaceTab: return _deviceSettingsService.SetStorageLowSpaceSettings(Device, Settings);
                case FailureTab: return _deviceSettingsService.SetStorageFailureSettings(Device, Settings);
                case NetAbortTab: return _deviceSettingsService.SetNetAbortSettings(Device, Settings);
                default: return _deviceSettingsService.SetIpConflictSettings(Device, Settings);
            }
        }
    }
}
