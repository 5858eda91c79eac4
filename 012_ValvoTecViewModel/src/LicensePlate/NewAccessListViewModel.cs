/*
 * Edits one LPRAccessList through a list of StringValue wrappers. Setting AccessList copies its
 * plates into ObservablePlateList, and the add and delete commands change only that list. Save
 * writes the plates back onto the access list, stores it through the LPR service and closes the
 * modal with true.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.LicensePlate;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.LicensePlate
{
    /// <summary>
    /// The plates of an access list (allowed or blocked). A plate is kept in capitals, once.
    /// </summary>
    public class NewAccessListViewModel : ModalViewModelBase, INewAccessListViewModel
    {
        private readonly ILPRService _lprService;
        private LPRAccessList _accessList = new LPRAccessList();
        private ObservableCollection<StringValue> _observablePlateList = new ObservableCollection<StringValue>();

        public NewAccessListViewModel(IViewManager viewManager, ILPRService lprService) : base(viewManager)
        {
            _lprService = lprService;
        }

        public LPRAccessList AccessList
        {
            get => _accessList;
            // A null list is replaced by an empty one, so the commands below never meet a null
            // AccessList.
            set { _accessList = value ?? new LPRAccessList(); OnPropertyChanged(); ReloadObservablePlateList(); }
        }

        public ObservableCollection<StringValue> ObservablePlateList
        {
            get => _observablePlateList;
            set { _observablePlateList = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Adds the plate given; an empty plate or one already listed is refused.
        /// </summary>
        public ICommand AddPlateCommand => new DelegateCommand(o =>
        {
            // The plate may come as a string or as a StringValue; " ab 12 " is stored as "AB 12",
            // since only the outer spaces are trimmed.
            var plate = (o as string ?? (o as StringValue)?.Value)?.Trim().ToUpperInvariant();
            if (string.IsNullOrEmpty(plate))
            {
                _viewManager.ShowWarningMessageModal("Warning", "PlateRequired");
                return;
            }
            // Listed plates are compared trimmed and ignoring case, so ab12 is refused when AB12
            // is already there.
            if (ObservablePlateList.Any(p => string.Equals(p.Value?.Trim(), plate, System.StringComparison.OrdinalIgnoreCase)))
            {
                _viewManager.ShowWarningMessageModal("Warning", "PlateAlreadyListed");
                return;
            }
            ObservablePlateList.Add(new StringValue(plate));
        });

        public ICommand DeletePlateCommand => new DelegateCommand(o =>
        {
            // A string parameter is matched exactly, case included, against the listed values.
            var plate = o as StringValue ?? ObservablePlateList.FirstOrDefault(p => p.Value == o as string);
            if (plate != null)
                ObservablePlateList.Remove(plate);
        });

        public ICommand SaveCommand => new DelegateCommand(o =>
        {
            // A list with no name is named after its ListType value.
            if (string.IsNullOrWhiteSpace(AccessList.Name))
                AccessList.Name = AccessList.ListType.ToString();
            // Plates reach the access list only here, so closing without saving leaves its stored
            // plates as they were.
            AccessList.Plates = ObservablePlateList.Select(p => p.Value).ToList();
            if (!_lprService.CreateOrUpdate(AccessList))
            {
                _viewManager.ShowErrorModal("Error", "SaveError");
                return;
            }
            _viewManager.CloseModal(this, true);
        });

        public void ReloadObservablePlateList()
        {
            ObservablePlateList = new ObservableCollection<StringValue>((AccessList.Plates ?? Enumerable.Empty<string>()).Select(p => new StringValue(p)));
        }
    }
}
