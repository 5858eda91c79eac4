using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Model.Devices;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// Base of the device settings modals: the device whose settings they read and save, and
    /// whether the device supports them.
    /// </summary>
    public abstract class BaseDeviceSettings : ModalViewModelBase
    {
        private Device _device;
        private bool _isUnsupported;

        protected BaseDeviceSettings(IViewManager viewManager, IDeviceSettingsService deviceSettingsService) : base(viewManager)
        {
        }

        public virtual Device Device
        {
            get { return _device; }
            set
            {
                _device = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The device answered that it does not support these settings.
        /// </summary>
        public bool IsUnsupported
        {
            get { return _isUnsupported; }
            set
            {
                _isUnsupported = value;
                OnPropertyChanged();
            }
        }

        public override void Load()
        {
            IsUnsupported = false;
        }

        /// <summary>
        /// The first read when the modal opens.
        /// </summary>
        public virtual void FirstLoad()
        {
            Load();
        }

        /// <summary>
        /// Tells the user whether the device took what was saved; a confirmed save closes the modal
        /// when the message is dismissed.
        /// </summary>
        protected void ReportSave(bool saved, bool close)
        {
            if (saved)
                _viewManager.ShowMessageModal("Success", "Settings_Saved_Successfully", null, ok => { if (close) _viewManager.CloseModal(this, true); });
            else
                _viewManager.ShowWarningMessageModal("ErrorTitle", "Settings_Failed_To_Save_In_Device");
        }
    }
}
