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

namespace ValvoTec.View
{
    public partial class ViewManager
    {
        public void RefreshGrid()
        {
            throw new NotSupportedException(nameof(RefreshGrid));
        }

        public void ChangeTabNamePlano(string nameVisualization, Core.ViewModel.Visualization.IVisualizationWindowViewModel playingViewModel)
        {
            throw new NotSupportedException(nameof(ChangeTabNamePlano));
        }

        public void ChangeTabName(string nameVisualization)
        {
            throw new NotSupportedException(nameof(ChangeTabName));
        }

        public void ChangeVisualizationContextMenu(LayoutComposition layout)
        {
            throw new NotSupportedException(nameof(ChangeVisualizationContextMenu));
        }

        public Core.ViewModel.Visualization.IVisualizationWindowViewModel GetVisualizationModel()
        {
            throw new NotSupportedException(nameof(GetVisualizationModel));
        }

        public void AddVisualizationTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            throw new NotSupportedException(nameof(AddVisualizationTab));
        }

        public void ChangeVisualizationPlaylist(object viewModel, LayoutPlaylist playlist)
        {
            throw new NotSupportedException(nameof(ChangeVisualizationPlaylist));
        }

        public void AddLayoutPlaylistTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            throw new NotSupportedException(nameof(AddLayoutPlaylistTab));
        }

        public void AddLayoutPlaylistTab(Core.ViewModel.Visualization.IVisualizationWindowViewModel visualizationViewModel, LayoutPlaylist selectedPLaylist)
        {
            throw new NotSupportedException(nameof(AddLayoutPlaylistTab));
        }

        public void ShowLayoutCompositionModal(LayoutComposition composition, bool privateComposition = false, Action<bool> newLayoutCallback = null)
        {
            throw new NotSupportedException(nameof(ShowLayoutCompositionModal));
        }

        public List<CameraGridItem> GetAllAvailableCameraGrids()
        {
            throw new NotSupportedException(nameof(GetAllAvailableCameraGrids));
        }

        public void ShowVisualAjustmentModal(Channel channel, IntPtr handle)
        {
            throw new NotSupportedException(nameof(ShowVisualAjustmentModal));
        }

        public void ShowLayoutModal(Action<bool, Layout> layoutCallback = null)
        {
            throw new NotSupportedException(nameof(ShowLayoutModal));
        }

        public void ShowPtzPlanListModal(Channel channel, ObservableCollection<PtzTour> ptzTourList, PtzTour selectedPtzTour, ObservableCollection<PtzPreset> ptzPresetList, Action<bool, PtzTour> okCallback)
        {
            throw new NotSupportedException(nameof(ShowPtzPlanListModal));
        }

        public void ShowPhotoModal(Photo snapshot, bool isShowingPhotoDetails = false)
        {
            throw new NotSupportedException(nameof(ShowPhotoModal));
        }

        public void ShowChannelModal(Channel channel)
        {
            throw new NotSupportedException(nameof(ShowChannelModal));
        }

        public void ShowChannelModals()
        {
            throw new NotSupportedException(nameof(ShowChannelModals));
        }

        public void HideChannelModals()
        {
            throw new NotSupportedException(nameof(HideChannelModals));
        }

        public void ShowSelectChannelModal(Action<List<Channel>> selectChannelCallBack = null, Func<List<Channel>, bool> validChannelFunction = null)
        {
            throw new NotSupportedException(nameof(ShowSelectChannelModal));
        }

        public void PrintPhoto(Photo photo)
        {
            throw new NotSupportedException(nameof(PrintPhoto));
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
            throw new NotSupportedException(nameof(ShowEditFavoriteOutput));
        }

        public void RestoreFullscreen(int screenIndex, List<List<CameraGridSetup>> gridSetups)
        {
            throw new NotSupportedException(nameof(RestoreFullscreen));
        }
    }
}
