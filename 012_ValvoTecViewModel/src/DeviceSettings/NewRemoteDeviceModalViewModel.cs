/*
 * Holds one remote camera while it is typed in or edited, and closes the modal as confirmed only
 * when the entry passes the checks in Save. On a failed check a warning is shown and the modal
 * stays open with the typed values kept. IsDeviceNew only chooses the title key.
 */
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.DeviceSettings
{
    /// <summary>
    /// Adds or edits one remote camera of a recorder; the remote device modal saves the list.
    /// </summary>
    public class NewRemoteDeviceModalViewModel : ModalViewModelBase, INewRemoteDeviceModalViewModel
    {
        /// <summary>
        /// Starts as an empty device, so the bindings have an object before the caller sets one.
        /// </summary>
        private RemoteDevice _newDevice = new RemoteDevice();

        public NewRemoteDeviceModalViewModel(IViewManager viewManager) : base(viewManager)
        {
        }

        public RemoteDevice NewDevice
        {
            get { return _newDevice; }
            set
            {
                _newDevice = value;
                OnPropertyChanged();
            }
        }

        public bool IsDeviceNew { get; set; }

        public override string TitleKey => IsDeviceNew ? "NewRemoteDevice" : "EditRemoteDevice";

        public ICommand SaveCommand => new DelegateCommand(Save);

        private void Save(object obj)
        {
            // The port must lie between 1 and 65535 inclusive: 0 and 65536 are refused, while
            // 37777 passes.
            if (!NewIpFilterModalViewModel.IsAddress(NewDevice.Address) || NewDevice.Port <= 0 || NewDevice.Port > 65535)
            {
                _viewManager.ShowWarningMessageModal("ERROR", "ERROR_INVALID_FIELD");
                return;
            }
            // Reached only after both checks pass, so a refused entry never closes the modal.
            _viewManager.CloseModal(this, true);
        }
    }
}
