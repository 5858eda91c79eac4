using System;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;
using ValvoTec.ViewModel.Commands;
using ValvoTec.ViewModel.Visualization;

namespace ValvoTec.ViewModel.Layouts
{
    /// <summary>
    /// Composes a visualization: a grid like the live view's, filled from the device tree, saved
    /// under a name of its own.
    /// </summary>
    public class LayoutCompositionViewModel : VisualizationWindowViewModel, ILayoutCompositionViewModel
    {
        private LayoutComposition _layoutComposition = new LayoutComposition();
        private LayoutComposition _unsaved;

        public LayoutCompositionViewModel(IViewManager viewManager, IDeviceService deviceService, ILayoutService layoutService,
            ISystemSettingsService settingsService, IDeviceSettingsService deviceSettingsService,
            ILayoutSelectorViewModel layoutSelectorViewModel, IPtzControlViewModel ptzControlViewModel,
            IDeviceTreeViewModel<Channel> deviceTreeViewModel = null)
            : base(viewManager, deviceService, layoutService, settingsService, deviceSettingsService, layoutSelectorViewModel, ptzControlViewModel, deviceTreeViewModel)
        {
        }

        /// <summary>
        /// The composition's seconds in a playlist.
        /// </summary>
        public int Duration { get => LayoutComposition.Duration; set => LayoutComposition.Duration = value; }
        public bool PrivateComposition { get; set; }

        /// <summary>
        /// The visualization edited; a stored one, or an unsaved grid (the live tab's), opens in the grid.
        /// An unsaved one under a stored visualization's name is saved over that visualization, or, under a new
        /// name, as a new one; a stored one (a visualization or a playlist's entry) is opened and edited as this
        /// modal's context loaded it.
        /// </summary>
        public LayoutComposition LayoutComposition
        {
            get => _layoutComposition;
            set
            {
                var grid = value ?? new LayoutComposition();
                _layoutComposition = grid.Id == 0 ? Visualizations.FirstOrDefault(v => v.Name != null && v.Name == grid.Name) ?? grid
                    : Visualizations.Concat(LayoutPlaylists.SelectMany(p => p.LayoutCompositions)).FirstOrDefault(v => v.Id == grid.Id) ?? grid;
                _unsaved = grid.Id == 0 && _layoutComposition != grid ? grid : null;
                if (grid.Id != 0 || grid.LayoutChannelIndexes.Count > 0)
                    OpenVisualization(grid.Id == 0 ? grid : _layoutComposition);
                OnPropertyChanged();
                OnPropertyChanged(nameof(Duration));
            }
        }

        public ICommand CloseCommand => new DelegateCommand(o => _viewManager.CloseModal(this, false, true));

        /// <summary>
        /// Saves the grid under the composition's name; an empty name or one another visualization
        /// holds is refused (a playlist's entry keeps the name of the visualization it was made from).
        /// A save that fails is shown and the modal stays open.
        /// </summary>
        public ICommand SaveCommand => new DelegateCommand(o =>
        {
            var name = LayoutComposition.Name?.Trim();
            if (string.IsNullOrEmpty(name) || LayoutComposition.LayoutPlaylist == null && Visualizations.Any(v => v.Name == name && v.Id != LayoutComposition.Id))
            {
                _viewManager.ShowWarningMessageModal("WARNING", string.IsNullOrEmpty(name) ? "LayoutCompositionNameEmpty" : "LayoutCompositionNameExists");
                return;
            }
            if (_unsaved != null && name != _unsaved.Name)
            {
                // The visualization the grid came from stays as stored; the grid, which its tab holds, takes the new name.
                _unsaved.Duration = Duration;
                _layoutService.Reload(LayoutComposition);
                _layoutComposition = _unsaved;
            }
            LayoutComposition.Name = name;
            var composition = CurrentComposition(LayoutComposition);
            var saved = false;
            EventHandler<LayoutChangedEventArgs> stored = (sender, e) => saved = true;
            _layoutService.LayoutChanged += stored;
            _layoutService.CreateOrUpdate(composition);
            _layoutService.LayoutChanged -= stored;
            if (!saved)
            {
                _viewManager.ShowWarningMessageModal("ErrorTitle", "LayoutCompositionNotSaved");
                return;
            }
            LayoutComposition = composition;
            _viewManager.CloseModal(this, true);
        });

        /// <summary>
        /// The composition modal does not rename the tab it was opened from.
        /// </summary>
        protected override void ShowName(string name)
        {
        }
    }
}
