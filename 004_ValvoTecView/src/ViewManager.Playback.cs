/*
 * Opens the playback views: local videos in the system player, the playback tab, the search wizard
 * and tutorial, the download modal and the smart search window. It also drives the state of a
 * window found by its view model. Most methods resolve and configure the view model on the calling
 * thread, then build and show the view inside Invoke. The smart search download reuses the
 * playback download path by casting its camera.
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
using System.Linq;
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
        /// <summary>
        /// Opens a video of this computer in the system's player; a file no longer there is reported.
        /// </summary>
        public void OpenSelectedMedia(Video video, string incomingEvent = "")
        {
            // A null video and a missing file both lead to the same error modal.
            if (video != null && System.IO.File.Exists(video.VideoSrc))
                OpenVideo(video.VideoSrc);
            else
                ShowErrorModal("ErrorTitle", "Modal_Error_VideoNotFound");
        }

        /// <summary>
        /// The playback tab, on the channels given (else empty until the wizard chooses them).
        /// </summary>
        public void AddPlaybackTab(object viewModel, List<Channel> channels = null)
        {
            // The view model is resolved outside Invoke. SetChannels runs after AddTab and is
            // skipped for a null or empty list.
            var playback = Resolve<IPlaybackViewModel>();
            Invoke(() =>
            {
                AddTab(new View.Playback.PlaybackView(), playback);
                if (channels != null && channels.Count > 0)
                    playback.SetChannels(channels);
            });
        }

        /// <summary>
        /// Restores, minimizes, maximizes or closes the window that shows the view model (the smart
        /// search's); returns its state.
        /// </summary>
        public WindowState SetRegularWindowState(IRegularViewModelBase viewModel, RegularWindowStateType state)
        {
            // Normal is returned when Application.Current is null or no window has this view model
            // as its DataContext. The lambda writes result, which is read once Invoke returns.
            var result = WindowState.Normal;
            Invoke(() =>
            {
                var window = Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == viewModel);
                if (window == null) return;
                if (state == RegularWindowStateType.Close)
                    window.Close();
                else
                    window.WindowState = state == RegularWindowStateType.Minimize ? WindowState.Minimized : state == RegularWindowStateType.Maximize ? WindowState.Maximized : WindowState.Normal;
                // For Close, this is the state the closed window last had.
                result = window.WindowState;
            });
            return result;
        }

        public Task ShowVideoMessageModal(string title, string message, Video video, Action<bool> messageModalCallback = null, bool isMessageBold = false, string message1 = null, string message2 = null)
        {
            throw new NotSupportedException(nameof(ShowVideoMessageModal));
        }

        public void ShowPlaybackWizardModal(List<Channel> selectedChannels, PlaybackSearchParameters playbackSearchParameters, Action<bool, Core.ViewModel.IPlaybackWizardModalViewModel> modalCallback)
        {
            var wizard = Resolve<IPlaybackWizardModalViewModel>();
            // The device tree is set up only when the resolved wizard is the concrete
            // PlaybackWizardModalViewModel, and it is added to its Children. Other implementations
            // get no tree here.
            if (wizard is ViewModel.Playback.PlaybackWizardModalViewModel concrete)
            {
                concrete.DeviceTreeViewModel = Resolve<Core.ViewModel.Visualization.IDeviceTreeViewModel<Channel>>();
                concrete.Children.Add(concrete.DeviceTreeViewModel);
            }
            // A null set of search parameters becomes a new default set.
            wizard.PlaybackSearchParameters = playbackSearchParameters ?? new PlaybackSearchParameters();
            wizard.ChangeChannels(selectedChannels);
            // The callback gets the wizard whatever the result, so the caller checks the flag.
            Invoke(() => ShowModal(new View.Playback.PlaybackWizardModalView(), wizard, result => modalCallback?.Invoke(result, wizard)));
        }

        public void ShowPlaybackTutorialModal(Action<Core.ViewModel.IPlaybackTutorialViewModel> modalCallback)
        {
            var tutorial = Resolve<IPlaybackTutorialViewModel>();
            // The result is ignored: the callback always gets the tutorial view model.
            Invoke(() => ShowModal(new View.Playback.PlaybackTutorialModalView(), tutorial, result => modalCallback?.Invoke(tutorial)));
        }

        /// <summary>
        /// The download modal on the camera's recordings and the span; the callback gets it when its
        /// download is confirmed.
        /// </summary>
        public void ShowDownloadRecordFileModal(Core.ViewModel.ICameraPlaybackViewModel selectedCameraGridItem, long exportStartDate, long exportEndDate, Action<Core.ViewModel.IDownloadRecordFileViewModel> downloadCallBack = null, bool isSmartSearch = false, StreamType streamType = StreamType.Sub)
        {
            var download = Resolve<IDownloadRecordFileViewModel>();
            download.IsSmartSearch = isSmartSearch;
            download.SearchedStreamType = streamType;
            download.SelectedCameraGridItem = selectedCameraGridItem;
            download.ExportStartDate = exportStartDate;
            download.ExportEndDate = exportEndDate;
            // The callback runs only when the modal returns true.
            Invoke(() => ShowModal(new View.Playback.DownloadRecordFileModalView(), download, result => { if (result) downloadCallBack?.Invoke(download); }));
        }

        public void ShowSmartDownloadRecordFileModal(Core.ViewModel.ICameraSmartSearchViewModel selectedCameraGridItem, long exportStartDate, long exportEndDate, Action<Core.ViewModel.IDownloadRecordFileViewModel> downloadCallBack, bool isSmartSearch = false, StreamType selectedStreamType = StreamType.Sub)
        {
            // The smart search's camera is a playback camera too (CameraSmartSearchViewModel).
            ShowDownloadRecordFileModal(selectedCameraGridItem as Core.ViewModel.ICameraPlaybackViewModel, exportStartDate, exportEndDate, downloadCallBack, isSmartSearch, selectedStreamType);
        }

        /// <summary>
        /// The smart search window on the channel's recordings, with the region selector to draw the
        /// cells searched.
        /// </summary>
        public void ShowSmartSearchWindow(Channel channel, List<RecordFile> recordFile, PlaybackSearchParameters playbackSearchParameters, ObservableCollection<ITimelineDataItem> timelineDataItems, Core.ViewModel.IPlaybackViewModel playbackViewModel)
        {
            var smartSearch = Resolve<ISmartSearchRegularViewModel>();
            smartSearch.Parent = playbackViewModel;
            smartSearch.SmartSearchParameters = playbackSearchParameters ?? new PlaybackSearchParameters();
            smartSearch.RegionSelectorViewModel = Resolve<IRegionSelectorViewModel>();
            // The channel and its recordings are started on the calling thread, before the window
            // is built inside Invoke.
            smartSearch.StartChannel(channel, recordFile, timelineDataItems);
            Invoke(() =>
            {
                var view = new View.Playback.SmartSearchRegularView { DataContext = smartSearch };
                // The picture and the grid drawn on it are the camera's and the region selector's.
                view.cameraDisplayView.DataContext = smartSearch.CameraSmartSearch;
                view.photoRegionSelector.DataContext = smartSearch.RegionSelectorViewModel;
                // Closing the window by any means calls OnClosed on the smart search view model.
                view.Closed += (s, e) => smartSearch.OnClosed();
                // Show, not ShowDialog: the window is modeless and this call returns at once.
                view.Show();
            });
        }
    }
}
