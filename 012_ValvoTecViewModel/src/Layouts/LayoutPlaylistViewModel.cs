using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Layouts;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Layouts
{
    /// <summary>
    /// The playlists tab: playlists of visualizations that the live view shows in turn.
    /// </summary>
    public class LayoutPlaylistViewModel : TabViewModel, ILayoutPlaylistViewModel
    {
        private readonly ILayoutService _layoutService;
        private LayoutPlaylist _selectedLayoutPlaylist;

        public LayoutPlaylistViewModel(IViewManager viewManager, ILayoutService layoutService) : base(viewManager)
        {
            _layoutService = layoutService;
            LayoutLists = new ObservableCollection<LayoutPlaylist>(_layoutService.GetAllLayoutPlaylists());
            Visualizations = new ObservableCollection<LayoutComposition>(_layoutService.GetAllVisualizations());
            SelectedLayoutPlaylist = LayoutLists.FirstOrDefault();
        }

        /// <summary>
        /// The live view the tab was opened from, which plays the playlist.
        /// </summary>
        public IVisualizationWindowViewModel VisualizationViewModel { get; set; }
        public ObservableCollection<LayoutPlaylist> LayoutLists { get; set; }
        /// <summary>
        /// The visualizations a playlist may take.
        /// </summary>
        public ObservableCollection<LayoutComposition> Visualizations { get; }
        public ObservableCollection<LayoutComposition> LayoutCompositions { get; set; }
        public LayoutPlaylist SelectedLayoutPlaylist
        {
            get => _selectedLayoutPlaylist;
            set
            {
                _selectedLayoutPlaylist = value;
                LayoutCompositions = new ObservableCollection<LayoutComposition>(value?.LayoutCompositions ?? Enumerable.Empty<LayoutComposition>());
                OnPropertyChanged(null);
            }
        }

        public ICommand PlayLayoutPlaylist => new DelegateCommand(o => _viewManager.ChangeVisualizationPlaylist(VisualizationViewModel, o as LayoutPlaylist ?? SelectedLayoutPlaylist));

        /// <summary>
        /// Adds a playlist by the name given; an empty or taken name is refused.
        /// </summary>
        public ICommand AddLayoutPlaylist => new DelegateCommand(o =>
        {
            var name = (o as string)?.Trim();
            if (string.IsNullOrEmpty(name) || LayoutLists.Any(p => p.Name == name))
            {
                _viewManager.ShowWarningMessageModal("WARNING", "LayoutPlaylistNameInvalid");
                return;
            }
            var playlist = new LayoutPlaylist { Name = name };
            _layoutService.CreateOrUpdate(playlist);
            LayoutLists.Add(playlist);
            SelectedLayoutPlaylist = playlist;
        });

        public ICommand DeleteLayoutPlaylist => new DelegateCommand(o =>
        {
            var playlist = o as LayoutPlaylist ?? SelectedLayoutPlaylist;
            if (playlist == null)
                return;
            _layoutService.Delete(playlist);
            LayoutLists.Remove(playlist);
            SelectedLayoutPlaylist = LayoutLists.FirstOrDefault();
        });

        /// <summary>
        /// Adds an entry of the playlist's own made from the visualization: the visualization stays as it is.
        /// </summary>
        public ICommand AddLayoutComposition => new DelegateCommand(o =>
        {
            if (o is LayoutComposition composition && SelectedLayoutPlaylist != null)
                LayoutCompositions.Add(new LayoutComposition
                {
                    Name = composition.Name, Rows = composition.Rows, Columns = composition.Columns, Duration = composition.Duration,
                    LiveEventsEnabled = composition.LiveEventsEnabled, LiveEventsTypesSelected = composition.LiveEventsTypesSelected,
                    Layout = composition.Layout == null ? null : new Layout { RowSize = composition.Layout.RowSize, ColumnSize = composition.Layout.ColumnSize,
                        RowSeparatorData = composition.Layout.RowSeparatorData, ColumnSeparatorData = composition.Layout.ColumnSeparatorData },
                    LayoutChannelIndexes = composition.LayoutChannelIndexes.Select(i => new LayoutChannelIndex { ChannelId = i.ChannelId, Count = i.Count, X = i.X, Y = i.Y,
                        FisheyeType = i.FisheyeType, FisheyeVisualization = i.FisheyeVisualization }).ToList()
                });
        });

        public ICommand DeleteLayoutComposition => new DelegateCommand(o => { if (o is LayoutComposition composition) LayoutCompositions.Remove(composition); });

        public ICommand EditLayoutComposition => new DelegateCommand(o => _viewManager.ShowLayoutCompositionModal(Stored(o as LayoutComposition), false, saved =>
        {
            if (!saved)
                return;
            Visualizations.Clear();
            _layoutService.GetAllVisualizations().ForEach(Visualizations.Add);
        }));

        /// <summary>
        /// The entry to edit as stored: one added since the last save is stored first, else the modal would edit
        /// the visualization of its name.
        /// </summary>
        private LayoutComposition Stored(LayoutComposition entry)
        {
            if (entry?.Id == 0)
                SaveLayoutComposition.Execute(null);
            return entry;
        }

        /// <summary>
        /// Saves the chosen playlist with its entries in their order; the entries taken out are deleted.
        /// </summary>
        public ICommand SaveLayoutComposition => new DelegateCommand(o =>
        {
            if (SelectedLayoutPlaylist == null)
                return;
            SelectedLayoutPlaylist.LayoutCompositions.Except(LayoutCompositions).ToList().ForEach(_layoutService.Delete);
            SelectedLayoutPlaylist.LayoutCompositions = LayoutCompositions.ToList();
            _layoutService.CreateOrUpdate(SelectedLayoutPlaylist);
        });
    }
}
