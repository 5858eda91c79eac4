/*
 * Runs the visualization side of the main windows: it finds the tabs whose content view model is a
 * visualization, picks the one to act on, and opens the modals and windows tied to channels,
 * layouts, playlists, PTZ tours and photos. Tab lookups go through VisualizationTabs over the
 * shared _mainWindows list, so each call sees the tabs open at that moment. Work that touches
 * views goes through Invoke so it runs on the UI thread. Each modal method resolves its view
 * model, fills it and hands it to ShowModal with a new view. Channel windows opened here stay in
 * _channelModals until they close.
 */
using Newtonsoft.Json.Linq;
using NLog.Targets;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.Wrappers;
using ValvoTec.Core.Wrappers.Playback;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Broadcast;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.LicensePlate;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.View.Controls;
using ValvoTec.View.Layouts;
using ValvoTec.View.Visualization;
using ValvoTec.ViewModel.Layouts;
using ValvoTec.ViewModel.Visualization;
using System.Linq;
using System.Windows.Media.Imaging;

namespace ValvoTec.View
{
    public partial class ViewManager
    {
        /// <summary>
        /// Windows opened by ShowChannelModal. Each one is added before it is shown and removed by
        /// its own Closed handler, so ShowChannelModals and HideChannelModals only reach windows
        /// that are still open.
        /// </summary>
        private readonly List<Window> _channelModals = new List<Window>();

        /// <summary>
        /// Lazy and re-evaluated on every enumeration. It walks the tabs of every main window in
        /// order and keeps those whose view model implements IVisualizationWindowViewModel.
        /// </summary>
        private IEnumerable<TabContentWrapper> VisualizationTabs()
            => _mainWindows.SelectMany(w => w.Value.TabItems).Where(t => t.ContentViewModel is IVisualizationWindowViewModel);

        public void RefreshGrid()
        {
            // Only the concrete VisualizationWindowViewModel has RefreshGrid; any other
            // implementation, or no visualization at all, makes this a no-op.
            Invoke(() => (GetVisualizationModel() as VisualizationWindowViewModel)?.RefreshGrid());
        }

        public void ChangeTabNamePlano(string nameVisualization, IVisualizationWindowViewModel playingViewModel)
        {
            Invoke(() =>
            {
                // The tab is matched by view model reference, so a view model that is no longer in
                // any tab leaves every title unchanged.
                var tab = VisualizationTabs().FirstOrDefault(t => t.ContentViewModel == playingViewModel);
                if (tab != null)
                    tab.Title = nameVisualization;
            });
        }

        public void ChangeTabName(string nameVisualization)
        {
            ChangeTabNamePlano(nameVisualization, GetVisualizationModel());
        }

        /// <summary>
        /// A visualization saved or renamed: the displays' "SetupVisualization" menus list it.
        /// </summary>
        public void ChangeVisualizationContextMenu(LayoutComposition layout)
        {
            foreach (var display in VisualizationTabs().Select(t => t.ContentViewModel).OfType<VisualizationWindowViewModel>().SelectMany(v => v.Displays))
            {
                // Removing entries with the layout's name before CreateMenuItems keeps a saved
                // layout from being listed twice in the same display's menu.
                display.MenuItemsList.RemoveAll(item => item.DefaultHeader == layout.Name);
                display.CreateMenuItems(layout);
            }
        }

        /// <summary>
        /// The visualization tab shown, else the first one open.
        /// </summary>
        public IVisualizationWindowViewModel GetVisualizationModel()
        {
            // Only the first registered main window's selection is considered.
            var main = _mainWindows.Select(w => w.Value).FirstOrDefault();
            // The range check covers a SelectedIndex of -1 or one past a tab that was just
            // removed. In either case the result falls through to the search below.
            var selected = main != null && main.SelectedIndex >= 0 && main.SelectedIndex < main.TabItems.Count ? main.TabItems[main.SelectedIndex].ContentViewModel : null;
            // If the shown tab is not a visualization, the first visualization tab of any window
            // is used. The result is null when none is open.
            return selected as IVisualizationWindowViewModel ?? VisualizationTabs().Select(t => t.ContentViewModel).OfType<IVisualizationWindowViewModel>().FirstOrDefault();
        }

        public void AddVisualizationTab(IHomeViewModel homeViewModel)
        {
            // The view gets the number of visualization tabs already open, for example 0 for the
            // first one and 2 when two exist.
            AddTab(new VisualizationWindowView(VisualizationTabs().Count()), Resolve<VisualizationWindowViewModel>());
        }

        public void ChangeVisualizationPlaylist(object viewModel, LayoutPlaylist playlist)
        {
            // A view model that is not a visualization falls back to the shown or first
            // visualization tab.
            var visualization = viewModel as IVisualizationWindowViewModel ?? GetVisualizationModel();
            if (visualization == null)
            {
                // AddTab selects the new tab, so the GetVisualizationModel call that follows
                // returns the new visualization.
                AddVisualizationTab(null);
                visualization = GetVisualizationModel();
            }
            // Runs the playlist command on the UI thread. A visualization that is still null at
            // this point is skipped.
            Invoke(() => visualization?.PlaylistCommand.Execute(playlist));
        }

        public void AddLayoutPlaylistTab(IHomeViewModel homeViewModel)
        {
            // An open playlist tab is selected again instead of opening a second one.
            if (!SelectTab(typeof(ILayoutPlaylistViewModel)))
                AddTab(new LayoutPlaylistView(), Resolve<ILayoutPlaylistViewModel>());
        }

        public void AddLayoutPlaylistTab(IVisualizationWindowViewModel visualizationViewModel, LayoutPlaylist selectedPLaylist)
        {
            var viewModel = Resolve<LayoutPlaylistViewModel>();
            viewModel.VisualizationViewModel = visualizationViewModel;
            // The playlist is matched by Id against the view model's own list, so the selected
            // item is one of that list's instances. A null or unknown playlist keeps the view
            // model's default selection.
            viewModel.SelectedLayoutPlaylist = viewModel.LayoutLists.FirstOrDefault(p => p.Id == selectedPLaylist?.Id) ?? viewModel.SelectedLayoutPlaylist;
            AddTab(new LayoutPlaylistView(), viewModel);
        }

        public void ShowLayoutCompositionModal(LayoutComposition composition, bool privateComposition = false, Action<bool> newLayoutCallback = null)
        {
            var viewModel = Resolve<LayoutCompositionViewModel>();
            viewModel.PrivateComposition = privateComposition;
            viewModel.LayoutComposition = composition;
            ShowModal(new LayoutCompositionView(), viewModel, saved =>
            {
                // The display menus are rebuilt only for saved compositions that do not belong to
                // a playlist. The caller's callback runs afterwards in every case.
                if (saved && viewModel.LayoutComposition.LayoutPlaylist == null)
                    ChangeVisualizationContextMenu(viewModel.LayoutComposition);
                newLayoutCallback?.Invoke(saved);
            });
        }

        /// <summary>
        /// The grid cells of every open visualization.
        /// </summary>
        public List<CameraGridItem> GetAllAvailableCameraGrids()
        {
            return VisualizationTabs().Select(t => t.ContentViewModel).OfType<IVisualizationWindowViewModel>().SelectMany(v => v.CameraGridItems).ToList();
        }

        public void ShowVisualAjustmentModal(Channel channel, IntPtr handle)
        {
            var viewModel = Resolve<IVisualAdjustmentViewModel>();
            viewModel.Channel = channel;
            viewModel.Handle = handle;
            // wait is false, so the modal is shown modeless and the method returns at once.
            ShowModal(new VisualAdjustmentModalView(), viewModel, wait: false);
        }

        public void ShowLayoutModal(Action<bool, Layout> layoutCallback = null)
        {
            var viewModel = Resolve<ILayoutModalViewModel>();
            // The callback receives the view model's Layout whether or not the modal was saved.
            ShowModal(new LayoutModalView(), viewModel, saved => layoutCallback?.Invoke(saved, viewModel.Layout));
        }

        public void ShowPtzPlanListModal(Channel channel, ObservableCollection<PtzTour> ptzTourList, PtzTour selectedPtzTour, ObservableCollection<PtzPreset> ptzPresetList, Action<bool, PtzTour> okCallback)
        {
            var viewModel = Resolve<IPtzPlanListViewModel>();
            viewModel.SelectedChannel = channel;
            viewModel.PtzTourList = ptzTourList;
            viewModel.PtzPresets = ptzPresetList;
            viewModel.SelectedPtzTour = selectedPtzTour;
            // The callback receives the tour selected when the modal closed, which may differ from
            // the one passed in.
            ShowModal(new PtzPlanListView(), viewModel, saved => okCallback?.Invoke(saved, viewModel.SelectedPtzTour));
        }

        public void ShowPhotoModal(Photo snapshot, bool isShowingPhotoDetails = false)
        {
            var viewModel = Resolve<ISnapshotViewModel>();
            viewModel.Photo = snapshot;
            viewModel.IsShowingPhotoDetails = isShowingPhotoDetails;
            ShowModal(new SnapshotView(), viewModel, wait: false);
        }

        /// <summary>
        /// A window of its own with the channel's live stream.
        /// </summary>
        public void ShowChannelModal(Channel channel)
        {
            Invoke(() =>
            {
                var display = new CameraDisplayViewModel(this, Resolve<IDeviceService>(), null, Resolve<ISystemSettingsService>(), Resolve<IDeviceSettingsService>(), Resolve<ILayoutService>());
                var window = new CameraModalView { DataContext = display, Title = channel.Name };
                // The handler is attached before Show, so closing the window always removes it
                // from the list and releases the display.
                window.Closed += (s, e) => { _channelModals.Remove(window); display.OnClosed(); };
                _channelModals.Add(window);
                window.Show();
                display.Activate();
                // The returned task is not awaited: the method returns while the stream is still
                // starting.
                _ = display.ShowChannel(channel);
            });
        }

        public void ShowChannelModals()
        {
            Invoke(() => _channelModals.ForEach(w => w.Show()));
        }

        public void HideChannelModals()
        {
            Invoke(() => _channelModals.ForEach(w => w.Hide()));
        }

        public void ShowSelectChannelModal(Action<List<Channel>> selectChannelCallBack = null, Func<List<Channel>, bool> validChannelFunction = null)
        {
            var viewModel = Resolve<SelectChannelModalViewModel>();
            viewModel.ValidChannelFunction = validChannelFunction;
            // The callback runs only on a positive result, with the channels selected in the
            // modal.
            ShowModal(new SelectChannelModalView(), viewModel, selected => { if (selected) selectChannelCallBack?.Invoke(viewModel.SelectedChannels); });
        }

        public void PrintPhoto(Photo photo)
        {
            Invoke(() =>
            {
                var dialog = new PrintDialog();
                if (dialog.ShowDialog() != true)
                    return;
                // The Image is not in any visual tree. Measure and Arrange with the printable area
                // give it a layout; without them it has no size when printed.
                var image = new Image { Source = new BitmapImage(new Uri(photo.ImageSrc)) };
                var size = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
                image.Measure(size);
                image.Arrange(new Rect(size));
                dialog.PrintVisual(image, photo.Name);
            });
        }

        public void FreezeReconnectionTimer()
        {
            throw new NotSupportedException(nameof(FreezeReconnectionTimer));
        }

        public void UnfreezeReconnectionTimer()
        {
            throw new NotSupportedException(nameof(UnfreezeReconnectionTimer));
        }

        public bool ShowEditFavoriteOutput()
        {
            // Waits for the modal and returns its result.
            return ShowModal(new EditFavoriteOutputView(), Resolve<IEditFavoriteOutputViewModel>());
        }

        /// <summary>
        /// A visualization's full-screen window closed: its grid goes back to its tab.
        /// </summary>
        public void RestoreFullscreen(int screenIndex, List<List<CameraGridSetup>> gridSetups)
        {
            Invoke(() =>
            {
                var visualization = GetVisualizationModel() as VisualizationWindowViewModel;
                if (visualization == null)
                    return;
                // The flag is cleared before ExitFullscreen, and the grid is refreshed last so it
                // lays out again inside its tab.
                visualization.IsGridFullScreen = false;
                visualization.ExitFullscreen();
                visualization.RefreshGrid();
            });
        }
    }
}
