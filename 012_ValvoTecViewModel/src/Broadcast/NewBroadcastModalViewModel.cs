/*
 * Runs a two-step broadcast dialog. Step 0 takes the channel from the device tree, and step 1
 * checks the server endpoint before closing the modal with true. Setting SelectedBroadcast with
 * null starts a new broadcast, while any other value is copied and marks the dialog as editing.
 * UpdateFormData pushes that copy's channel back into the tree so the first step shows it.
 */
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Broadcast;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Broadcast
{
    /// <summary>
    /// Two steps: the channel to broadcast, then the server it goes to. The broadcast edited is a
    /// copy, so cancelling leaves the one in the list untouched.
    /// </summary>
    public class NewBroadcastModalViewModel : ModalViewModelBase, INewBroadcastModalViewModel
    {
        private StreamBroadcast _selectedBroadcast = new StreamBroadcast();
        private int _selectedStep;
        private bool _isEditing;

        public NewBroadcastModalViewModel(IViewManager viewManager, IDeviceTreeViewModel<Channel> deviceTreeViewModel) : base(viewManager)
        {
            DeviceTreeViewModel = deviceTreeViewModel;
            Children.Add(deviceTreeViewModel);
        }

        public IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }

        public StreamBroadcast SelectedBroadcast
        {
            get => _selectedBroadcast;
            set
            {
                // Any non-null value counts as editing, even a freshly made broadcast, and this
                // also decides the title.
                _isEditing = value != null;
                // Only the listed fields are copied, so any other property of the broadcast starts
                // at its default in the copy.
                _selectedBroadcast = value == null ? new StreamBroadcast() : new StreamBroadcast
                {
                    Channel = value.Channel,
                    EndPoint = value.EndPoint,
                    AuthenticationKey = value.AuthenticationKey,
                    ServerAlias = value.ServerAlias,
                    HResolution = value.HResolution,
                    HWAcceleration = value.HWAcceleration,
                    StreamType = value.StreamType
                };
                OnPropertyChanged();
                OnPropertyChanged(nameof(TitleKey));
            }
        }

        public int SelectedStep
        {
            get => _selectedStep;
            set { _selectedStep = value; OnPropertyChanged(); }
        }

        public override string TitleKey => IsEditing ? "EditBroadcastTitle" : "NewBroadcastTitle";

        public bool IsEditing => _isEditing;

        /// <summary>
        /// Shows the edited broadcast's channel as the one chosen in the tree.
        /// </summary>
        public void UpdateFormData()
        {
            // A channel whose Id is 0 is treated as no channel, and the tree selection is left as
            // it is.
            if (SelectedBroadcast.Channel != null && SelectedBroadcast.Channel.Id != 0)
                DeviceTreeViewModel.SelectedChannels = new System.Collections.Generic.List<Channel> { SelectedBroadcast.Channel };
        }

        public ICommand NextStepCommand => new DelegateCommand(o => NextStep());

        /// <summary>
        /// Stops at step 0, so going back from the first step does nothing.
        /// </summary>
        public ICommand BackStepCommand => new DelegateCommand(o => { if (SelectedStep > 0) SelectedStep--; });

        private void NextStep()
        {
            if (SelectedStep == 0)
            {
                // When several channels are selected in the tree, only the first is used.
                var channel = DeviceTreeViewModel.SelectedChannels?.FirstOrDefault();
                if (channel == null)
                {
                    _viewManager.ShowWarningMessageModal("WARNING", "SelectDevice");
                    return;
                }
                SelectedBroadcast.Channel = channel;
                SelectedStep = 1;
                return;
            }
            // An empty endpoint, one of only whitespace, or a lone "/" is refused, and the dialog
            // stays on step 1.
            if (string.IsNullOrWhiteSpace(SelectedBroadcast.EndPoint) || SelectedBroadcast.EndPoint == "/")
            {
                _viewManager.ShowWarningMessageModal("WARNING", "ValidationErrorMsg");
                return;
            }
            // Closes with true; the caller takes SelectedBroadcast, which is the edited copy.
            _viewManager.CloseModal(this, true);
        }
    }
}
