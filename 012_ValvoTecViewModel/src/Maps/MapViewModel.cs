/*
 * Lists the top-level maps, those with no ParentMapId, and offers adding, editing, deleting and
 * opening them through the view manager. The list is rebuilt from the map service in the
 * constructor, after each add or edit modal closes, and on every MapChanged event. Events are
 * handled through the view manager's Invoke, and the subscription ends in OnClosed.
 */
using System.Collections.ObjectModel;
using System.Linq;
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
    /// The map list tab: the maps that are not areas of another, each opened in its own tab.
    /// </summary>
    public class MapViewModel : TabViewModel, IMapViewModel
    {
        private readonly IMapService _mapService;
        private ObservableCollection<Map> _maps;

        public MapViewModel(IViewManager viewManager, IMapService mapService) : base(viewManager)
        {
            _mapService = mapService;
            _mapService.MapChanged += OnMapChanged;
            Reload();
        }

        public ObservableCollection<Map> Maps
        {
            get => _maps;
            set { _maps = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Reloads whether or not the modal saved.
        /// </summary>
        public ICommand AddMapCommand => new DelegateCommand(o => _viewManager.ShowNewMapModal(new Map(), saved => Reload()));

        public ICommand EditMapCommand => new DelegateCommand(o =>
        {
            if (o is Map map)
                _viewManager.ShowNewMapModal(map, saved => Reload());
        });

        public ICommand DeleteMapCommand => new DelegateCommand(o =>
        {
            if (o is Map map)
                _viewManager.ShowConfirmationModal("Warning", "DeleteMapConfirmation", confirmed =>
                {
                    if (confirmed)
                        _mapService.Delete(map);
                });
        });

        public ICommand OpenMapCommand => new DelegateCommand(o =>
        {
            if (o is Map map)
                _viewManager.OpenMap(map);
        });

        public override void OnClosed()
        {
            _mapService.MapChanged -= OnMapChanged;
            base.OnClosed();
        }

        private void OnMapChanged(object sender, MapChangedEventArgs e)
        {
            // Reload replaces a bound collection, so it is run through the view manager's Invoke
            // rather than directly in the event's caller.
            _viewManager.Invoke(Reload);
        }

        private void Reload()
        {
            // Maps with a ParentMapId are areas and are left out; they are reached from their
            // parent's tab.
            Maps = new ObservableCollection<Map>(_mapService.GetAll().Where(m => m.ParentMapId == null));
        }
    }
}
