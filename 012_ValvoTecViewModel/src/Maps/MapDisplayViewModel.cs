/*
 * Shows one stored map in a tab. Setting Map reloads the map's placed channels and child areas
 * from the map service into check-item collections, which the view binds and the commands edit.
 * Commands read the shared Point, which UpdatePointCommand sets from the last click, to place new
 * channels and areas or to move dropped ones. Each add, move or delete is written through the
 * service at once, and the local collections are updated to match. The tab subscribes to the
 * service's MapChanged in the constructor and unsubscribes in OnClosed, and it closes itself when
 * its map is no longer stored.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Maps
{
    /// <summary>
    /// A map in its tab: its channels and areas where they were placed. In edit mode the channels
    /// chosen in the tree are placed at the point last clicked, and moved items are saved.
    /// </summary>
    public class MapDisplayViewModel : TabViewModel, IMapDisplayViewModel
    {
        private readonly IMapService _mapService;
        private Map _map;
        /// <summary>
        /// Each entry wraps a placed channel with the checked flag that the selection and delete
        /// commands read.
        /// </summary>
        private ObservableCollection<CheckItem<MapChannel>> _mapChannels = new ObservableCollection<CheckItem<MapChannel>>();
        /// <summary>
        /// Child maps, whose ParentMapId is this map's Id, shown as areas on the image; Reload
        /// replaces this collection as a whole.
        /// </summary>
        private ObservableCollection<CheckItem<Map>> _areas = new ObservableCollection<CheckItem<Map>>();
        private bool _isViewChecked = true;
        /// <summary>
        /// Last point set by UpdatePointCommand, and every placement uses it; before any click it
        /// is the default point (0,0).
        /// </summary>
        private Point _point;

        public MapDisplayViewModel(IViewManager viewManager, IMapService mapService, IDeviceTreeViewModel<Channel> deviceTreeViewModel) : base(viewManager)
        {
            _mapService = mapService;
            // Subscribed here and removed in OnClosed; without the removal the service would keep
            // calling this tab after it closed.
            _mapService.MapChanged += OnMapChanged;
            DeviceTreeViewModel = deviceTreeViewModel;
            Children.Add(deviceTreeViewModel);
        }

        public Map Map
        {
            get => _map;
            // Setting the map refreshes both collections, so opening an area or going back
            // replaces what is shown rather than adding to it.
            set { _map = value; OnPropertyChanged(); Reload(); }
        }

        public ObservableCollection<CheckItem<MapChannel>> MapChannels
        {
            get => _mapChannels;
            set { _mapChannels = value; OnPropertyChanged(); }
        }

        public ObservableCollection<CheckItem<Map>> Areas
        {
            get => _areas;
            set { _areas = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// True in view mode, false in edit mode.
        /// </summary>
        public bool IsViewChecked
        {
            get => _isViewChecked;
            set { _isViewChecked = value; OnPropertyChanged(); }
        }

        public IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }

        public Point Point
        {
            get => _point;
            set { _point = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Each get builds a new DelegateCommand; the commands keep no state of their own.
        /// </summary>
        public ICommand DeleteSelectedCommand => new DelegateCommand(o =>
        {
            // ToList takes a copy first, because DeleteChannel removes from the same collection
            // the filter reads, and a live enumeration would throw.
            foreach (var item in MapChannels.Where(c => c.IsChecked).ToList())
                DeleteChannel(item);
            foreach (var item in Areas.Where(a => a.IsChecked).ToList())
                DeleteArea(item);
        });

        /// <summary>
        /// Places the channels dropped (a device's own, or those chosen in the tree) at the point; a
        /// camera or area icon dropped on the map is moved there and saved.
        /// </summary>
        public ICommand AddDeviceCommand => new DelegateCommand(o =>
        {
            // The type tests run in order: a dropped MapChannel or Map is moved to the point, and
            // anything else is treated as channels to add.
            if (o is MapChannel moved)
            {
                moved.PositionX = Point.X;
                moved.PositionY = Point.Y;
                _mapService.CreateOrUpdateMapChannel(moved);
            }
            else if (o is Map area)
            {
                area.PositionX = Point.X;
                area.PositionY = Point.Y;
                _mapService.CreateOrUpdate(area);
            }
            else
                AddChannels(o is Channel channel ? new List<Channel> { channel } : (o as DeviceWrapper)?.Content.Channels ?? DeviceTreeViewModel?.SelectedChannels);
        });

        /// <summary>
        /// The camera given, else those selected.
        /// </summary>
        public ICommand DeleteDeviceCommand => new DelegateCommand(o =>
        {
            // The copy made by ToList lets DeleteChannel remove from MapChannels while this loop
            // runs.
            foreach (var item in o is CheckItem<MapChannel> given ? new List<CheckItem<MapChannel>> { given } : MapChannels.Where(c => c.IsChecked).ToList())
                DeleteChannel(item);
        });

        public ICommand ShowCameraCommand => new DelegateCommand(o =>
        {
            // Accepts a check item, a bare MapChannel or nothing; with nothing it shows the first
            // checked channel, and with none checked it does nothing.
            var channel = (o as CheckItem<MapChannel>)?.Content.Channel ?? (o as MapChannel)?.Channel ?? MapChannels.FirstOrDefault(c => c.IsChecked)?.Content.Channel;
            if (channel != null)
                _viewManager.ShowChannelModal(channel);
        });

        /// <summary>
        /// The channels and areas are reloaded only when the modal reports a save.
        /// </summary>
        public ICommand EditMapCommand => new DelegateCommand(o => _viewManager.ShowNewMapModal(Map, saved => { if (saved) Reload(); }));

        public ICommand DeleteMapCommand => new DelegateCommand(o => _viewManager.ShowConfirmationModal("Warning", "DeleteMapConfirmation", confirmed =>
        {
            if (!confirmed)
                return;
            _mapService.Delete(Map);
            _viewManager.CloseTab(this);
        }));

        public ICommand AddAreaCommand => new DelegateCommand(o =>
            _viewManager.ShowNewMapModal(new Map { ParentMapId = Map.Id, PositionX = Point.X, PositionY = Point.Y }, saved => { if (saved) Reload(); }));

        /// <summary>
        /// The area given, else the one selected.
        /// </summary>
        public ICommand EditAreaCommand => new DelegateCommand(o =>
        {
            var area = o as CheckItem<Map> ?? Areas.FirstOrDefault(a => a.IsChecked);
            if (area != null)
                _viewManager.ShowNewMapModal(area.Content, saved => { if (saved) Reload(); });
        });

        /// <summary>
        /// The area given, else those selected.
        /// </summary>
        public ICommand DeleteAreaCommand => new DelegateCommand(o =>
        {
            foreach (var area in o is CheckItem<Map> given ? new List<CheckItem<Map>> { given } : Areas.Where(a => a.IsChecked).ToList())
                DeleteArea(area);
        });

        public ICommand GoBackCommand => new DelegateCommand(o =>
        {
            // A top-level map has no parent and stays shown; when the parent is no longer among
            // the stored maps, the current map is kept.
            if (Map?.ParentMapId != null)
                Map = _mapService.GetAll().FirstOrDefault(m => m.Id == Map.ParentMapId) ?? Map;
        });

        public ICommand OpenAreaCommand => new DelegateCommand(o =>
        {
            // Opening an area replaces Map in this same tab, which reloads its content;
            // GoBackCommand returns through ParentMapId.
            var area = (o as CheckItem<Map>)?.Content ?? o as Map;
            if (area != null)
                Map = area;
        });

        public ICommand ClearSelectionCommand => new DelegateCommand(o =>
        {
            // Unchecks every item and saves nothing.
            foreach (var item in MapChannels)
                item.IsChecked = false;
            foreach (var item in Areas)
                item.IsChecked = false;
        });

        /// <summary>
        /// Keeps where the channels and areas are now (after being dragged).
        /// </summary>
        public ICommand SaveMapChannelCommand => new DelegateCommand(o =>
        {
            // Each entry is saved as a MapChannel built from the shown one, with Id, MapId and
            // ChannelId set explicitly from that entry and the current map.
            foreach (var item in MapChannels)
                _mapService.CreateOrUpdateMapChannel(new MapChannel(item.Content) { Id = item.Content.Id, MapId = Map.Id, ChannelId = item.Content.ChannelId });
            foreach (var area in Areas)
                _mapService.CreateOrUpdate(area.Content);
        });

        public ICommand UpdatePointCommand => new DelegateCommand(o =>
        {
            // Only a Point argument is taken; any other value leaves the last point.
            if (o is Point point)
                Point = point;
        });

        public ICommand SelectMapChannelCommand => new DelegateCommand(o =>
        {
            // A click toggles the item, so several items can be checked at once for the delete
            // commands.
            if (o is CheckItem<MapChannel> item)
                item.IsChecked = !item.IsChecked;
        });

        public ICommand SelectAreaCommand => new DelegateCommand(o =>
        {
            if (o is CheckItem<Map> item)
                item.IsChecked = !item.IsChecked;
        });

        public override void OnClosed()
        {
            // Unsubscribes before the base close so that no map event reaches the closed tab.
            _mapService.MapChanged -= OnMapChanged;
            base.OnClosed();
        }

        /// <summary>
        /// A map deleted elsewhere (the "Mapas" list) closes its tab, as a delete from the tab does;
        /// so does its area shown here, which goes with it.
        /// </summary>
        private void OnMapChanged(object sender, MapChangedEventArgs e)
        {
            // Only a delete counts, and only when this map's Id is no longer among the stored
            // maps; deleting any other map leaves the tab open.
            if (e.DataOperationType == DataOperationType.Delete && Map != null && _mapService.GetAll().All(m => m.Id != Map.Id))
                _viewManager.CloseTab(this);
        }

        /// <summary>
        /// A channel already on the map stays where it is.
        /// </summary>
        private void AddChannels(List<Channel> channels)
        {
            // Nothing happens before a map is set or when no channels were given.
            if (Map == null || channels == null)
                return;
            // The filter compares ChannelId and runs lazily, one channel at a time. A channel
            // given twice is therefore placed once, because the second copy already sees the entry
            // the first one added.
            foreach (var channel in channels.Where(c => MapChannels.All(m => m.Content.ChannelId != c.Id)))
            {
                var mapChannel = new MapChannel { MapId = Map.Id, ChannelId = channel.Id, PositionX = Point.X, PositionY = Point.Y };
                // Saved before Channel is set on it, so the object passed to the service carries
                // only the ids and the position.
                _mapService.CreateOrUpdateMapChannel(mapChannel);
                // The Channel is filled in locally so the shown item and ShowCameraCommand can
                // reach it without a reload.
                mapChannel.Channel = channel;
                MapChannels.Add(new CheckItem<MapChannel>(mapChannel));
            }
        }

        private void DeleteChannel(CheckItem<MapChannel> item)
        {
            // The store is changed first and the collection second, so a throwing service leaves
            // the item shown.
            _mapService.DeleteMapChannel(item.Content);
            MapChannels.Remove(item);
        }

        private void DeleteArea(CheckItem<Map> item)
        {
            _mapService.Delete(item.Content);
            Areas.Remove(item);
        }

        private void Reload()
        {
            // Contents come from the stored map with the same Id, not from the Map object itself;
            // with no map, or no stored match, both lists come out empty.
            var stored = Map == null ? null : _mapService.GetAll().FirstOrDefault(m => m.Id == Map.Id);
            // New collections replace the old ones, so every item's checked state is lost on
            // reload.
            MapChannels = new ObservableCollection<CheckItem<MapChannel>>((stored?.MapChannels ?? new List<MapChannel>()).Select(c => new CheckItem<MapChannel>(c)));
            Areas = new ObservableCollection<CheckItem<Map>>((stored?.Areas ?? new List<Map>()).Select(a => new CheckItem<Map>(a)));
        }
    }
}
