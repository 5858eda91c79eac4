/*
 * The visualization tab view, with its icon, title and index. It switches the side list between
 * saved visualizations and playlists. Back and Next buttons step through the favorites list, and
 * their enabled state follows the selection. Selection in the live event type list and the view
 * model's SelectedLiveEventsTypes are kept in step both ways; the view detaches its own handler
 * while it writes the selection. The view also seeks instant playback from a slider and hands
 * camera grid clicks and drops to CameraGridCells.
 */
using System.Linq;
using ValvoTec.Core;
using ValvoTec.Model.LiveEvents.Enums;
using ValvoTec.ViewModel.Visualization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValvoTec.View.Visualization
{
    /// <summary>
    /// Interaction logic for VisualizationWindowView.xaml
    /// </summary>
    public partial class VisualizationWindowView : UserControl, ITabView
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }


        public VisualizationWindowView(int index)
        {
            InitializeComponent();
            Icon = "../Images/icon-eye.png";
            Title = "VisualizationWindowTitle";
            // The index given by the caller is kept for the tab host.
            Index = index;
        }

        /// <summary>
        /// The side list shows the saved visualizations or the playlists.
        /// </summary>
        private void ListKind_Checked(object sender, RoutedEventArgs e)
        {
            // Returns until both panels exist.
            if (VisualizationsPanel == null || PlaylistsPanel == null)
                return;
            // Each panel follows its own button, so both hidden or both shown is possible if both
            // buttons share a state.
            VisualizationsPanel.Visibility = VisualizationButton.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            PlaylistsPanel.Visibility = TourButton.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            // The playlists list shows those made or edited since the tab opened.
            if (TourButton.IsChecked == true)
                (DataContext as VisualizationWindowViewModel)?.RefreshPlaylists();
        }

        /// <summary>
        /// Back and Next open the visualization before or after the selected one.
        /// </summary>
        private void FavoriteStep_Click(object sender, RoutedEventArgs e)
        {
            // Back subtracts one and any other sender adds one; at index 0 Back gives -1 and
            // returns, and with no selection (-1) Next goes to 0.
            var index = FavoritesListView.SelectedIndex + (sender == FavoriteBackButton ? -1 : 1);
            if (index < 0 || index >= FavoritesListView.Items.Count)
                return;
            // Setting SelectedIndex raises the selection change that updates the Back and Next
            // buttons before the visualization opens.
            FavoritesListView.SelectedIndex = index;
            (DataContext as VisualizationWindowViewModel)?.VisualizationCommand.Execute(FavoritesListView.SelectedItem);
        }

        private void ConfigListView_Loaded(object sender, RoutedEventArgs e)
        {
            // Returns when DataContext is not the view model or the list already has a selection;
            // otherwise it shows the saved types and subscribes to later changes.
            if (!(DataContext is VisualizationWindowViewModel viewModel) || configListView.SelectedItems.Count > 0)
                return;
            ShowSelectedLiveEventsTypes(viewModel);
            // A visualization opened brings the types it was saved with.
            viewModel.PropertyChanged += (o, args) => { if (args.PropertyName == nameof(viewModel.SelectedLiveEventsTypes)) ShowSelectedLiveEventsTypes(viewModel); };
        }

        private void ShowSelectedLiveEventsTypes(VisualizationWindowViewModel viewModel)
        {
            // The handler is detached while the selection is rewritten, so each Add does not push
            // a partial list back into the view model and reapply filters.
            configListView.SelectionChanged -= ConfigListView_SelectionChanged;
            configListView.SelectedItems.Clear();
            viewModel.SelectedLiveEventsTypes.ForEach(type => configListView.SelectedItems.Add(type));
            configListView.SelectionChanged += ConfigListView_SelectionChanged;
        }

        /// <summary>
        /// The live event types chosen in the list are those the tab receives.
        /// </summary>
        private void ConfigListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(DataContext is VisualizationWindowViewModel viewModel))
                return;
            // The whole selection replaces the list before SetLiveEventsFilters is called.
            viewModel.SelectedLiveEventsTypes = configListView.SelectedItems.Cast<LiveEventsType>().ToList();
            viewModel.SetLiveEventsFilters();
        }

        /// <summary>
        /// The instant playback goes to the point of its interval the slider is let go at.
        /// </summary>
        private void InstantPlaybackSeek_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // For an interval of 10:00:00 to 10:10:00 (600 s) and a slider at 25 of 100, the seek
            // goes 150 s in, to 10:02:30.
            if (sender is Slider slider && slider.DataContext is CameraDisplayViewModel display)
                display.SeekBarCommand.Execute(display.TimelineStartDate.AddSeconds((display.TimelineEndDate - display.TimelineStartDate).TotalSeconds * slider.Value / slider.Maximum));
        }

        /// <summary>
        /// Selection and drop handling for camera cells live in CameraGridCells; these handlers
        /// only pass the view model and sender along.
        /// </summary>
        private void Cell_PreviewMouseDown(object sender, MouseButtonEventArgs e) => CameraGridCells.Select(DataContext, sender);

        private void Cell_Drop(object sender, DragEventArgs e) => CameraGridCells.Drop(DataContext, sender, e);

        private void DeviceTreeView_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing the device tree while it is under 500 units tall unchecks both favorites
            // toggles.
            if (DeviceTreeView.ActualHeight < 500)
            {
                FavoritesToggle.IsChecked = false;
                ExitFavoritesToggle.IsChecked = false;

            }
        }


        private void FavoritesListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With three items, index 0 enables only Next, index 2 only Back, and index 1 both; no
            // selection (-1) also enables both, and one item or none disables both.
            if (FavoritesListView.Items.Count > 1)
            {
                if (FavoritesListView.SelectedIndex == 0)
                {
                    FavoriteBackButton.IsEnabled = false;
                    FavoriteNextButton.IsEnabled = true;

                }
                else if (FavoritesListView.SelectedIndex == FavoritesListView.Items.Count - 1)
                {
                    FavoriteBackButton.IsEnabled = true;
                    FavoriteNextButton.IsEnabled = false;
                }
                else
                {
                    FavoriteBackButton.IsEnabled = true;
                    FavoriteNextButton.IsEnabled = true;

                }
            }
            else
            {
                FavoriteBackButton.IsEnabled = false;
                FavoriteNextButton.IsEnabled = false;
            }
        }
    }
}
