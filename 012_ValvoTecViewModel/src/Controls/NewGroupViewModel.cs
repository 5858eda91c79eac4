/*
 * Validates the typed name, then creates the group through the group service. The two commands
 * share Save and differ only in what follows a success: closing the modal, or clearing the name
 * for another entry.
 */
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Controls
{
    /// <summary>
    /// The modal that makes a device group: save closes it, save-and-continue leaves it open for the
    /// next name.
    /// </summary>
    public class NewGroupViewModel : ModalViewModelBase, INewGroupViewModel
    {
        private readonly IDeviceGroupService _deviceGroupService;
        private string _groupName;

        public NewGroupViewModel(IViewManager viewManager, IDeviceGroupService deviceGroupService) : base(viewManager)
        {
            _deviceGroupService = deviceGroupService;
        }

        public override string TitleKey => "NewGroup";

        public string GroupName { get => _groupName; set { _groupName = value; OnPropertyChanged(); } }

        public ICommand SaveCommand => new DelegateCommand(o =>
        {
            if (Save())
                _viewManager.CloseModal(this, true);
        });

        public ICommand SaveAndContinueCommand => new DelegateCommand(o =>
        {
            if (Save())
                GroupName = "";
        });

        /// <summary>
        /// An empty name or one another group has is refused.
        /// </summary>
        private bool Save()
        {
            // The trimmed name is checked and stored; for example, " Lobby " is tested as "Lobby"
            // and saved as "Lobby". A name of only spaces is refused.
            if (string.IsNullOrWhiteSpace(GroupName) || _deviceGroupService.NameExists(GroupName.Trim()))
            {
                _viewManager.ShowWarningMessageModal("WARNING", "GroupNameInvalid");
                return false;
            }
            try
            {
                _deviceGroupService.CreateOrUpdate(new DeviceGroup { Name = GroupName.Trim() });
                return true;
            }
            catch (ValidationException)
            {
                _viewManager.ShowWarningMessageModal("WARNING", "GroupNameInvalid");
                return false;
            }
        }
    }
}
