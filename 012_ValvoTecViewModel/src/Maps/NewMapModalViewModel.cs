/*
 * Edits one Map in a modal, new or already stored, and saves it through the map service. The name
 * must be non-blank, and the image path must pass IsImageValid both when it is chosen and again on
 * save. The modal closes with true only when the service raised MapChanged during the save call.
 */
using System;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Maps
{
    /// <summary>
    /// Names a map (or an area) and chooses its image; both are needed to save it.
    /// </summary>
    public class NewMapModalViewModel : ModalViewModelBase, INewMapModalViewModel
    {
        private readonly IMapService _mapService;
        /// <summary>
        /// Starts as a new map, and the setter turns null into a new map, so TitleKey and the
        /// commands never see a null Map.
        /// </summary>
        private Map _map = new Map();

        public NewMapModalViewModel(IViewManager viewManager, IMapService mapService) : base(viewManager)
        {
            _mapService = mapService;
        }

        public Map Map
        {
            get => _map;
            // TitleKey depends on Map.Id, so its change is raised along with Map's.
            set { _map = value ?? new Map(); OnPropertyChanged(); OnPropertyChanged(nameof(TitleKey)); }
        }

        /// <summary>
        /// An Id of 0 marks a map that is not stored yet.
        /// </summary>
        public override string TitleKey => Map.Id == 0 ? "NewMap" : "EditMap";

        public ICommand ChooseImagePathCommand => new DelegateCommand(o => _viewManager.ShowOpenImageDialog((chosen, path) =>
        {
            if (!chosen)
                return;
            // An invalid choice keeps the old path and shows a warning.
            if (_mapService.IsImageValid(path))
                Map.ImagePath = path;
            else
                _viewManager.ShowWarningMessageModal("Warning", "InvalidImage");
        }));

        public ICommand SaveCommand => new DelegateCommand(o =>
        {
            if (string.IsNullOrWhiteSpace(Map.MapName))
            {
                _viewManager.ShowWarningMessageModal("Warning", "MapNameRequired");
                return;
            }
            if (!_mapService.IsImageValid(Map.ImagePath))
            {
                _viewManager.ShowWarningMessageModal("Warning", "InvalidImage");
                return;
            }
            // The service tells of a save only when it succeeded.
            var saved = false;
            // The flag can only be set by an event raised during the CreateOrUpdate call itself,
            // because the handler is removed right after that call.
            EventHandler<MapChangedEventArgs> onSaved = (s, e) => saved = true;
            _mapService.MapChanged += onSaved;
            _mapService.CreateOrUpdate(Map);
            _mapService.MapChanged -= onSaved;
            if (!saved)
            {
                _viewManager.ShowErrorModal("Error", "SaveError");
                return;
            }
            // Closes with a true result; each failed check returns earlier and leaves the modal
            // open.
            _viewManager.CloseModal(this, true);
        });
    }
}
