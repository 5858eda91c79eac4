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
        public void OpenSelectedMedia(Video video, string incomingEvent = "")
        {
            throw new NotSupportedException(nameof(OpenSelectedMedia));
        }

        public void AddPlaybackTab(object viewModel, List<Channel> channels = null)
        {
            throw new NotSupportedException(nameof(AddPlaybackTab));
        }

        public Task ShowVideoMessageModal(string title, string message, Video video, Action<bool> messageModalCallback = null, bool isMessageBold = false, string message1 = null, string message2 = null)
        {
            throw new NotSupportedException(nameof(ShowVideoMessageModal));
        }

        public void ShowPlaybackWizardModal(List<Channel> selectedChannels, PlaybackSearchParameters playbackSearchParameters, Action<bool, Core.ViewModel.IPlaybackWizardModalViewModel> modalCallback)
        {
            throw new NotSupportedException(nameof(ShowPlaybackWizardModal));
        }

        public void ShowPlaybackTutorialModal(Action<Core.ViewModel.IPlaybackTutorialViewModel> modalCallback)
        {
            throw new NotSupportedException(nameof(ShowPlaybackTutorialModal));
        }

        public void ShowDownloadRecordFileModal(Core.ViewModel.ICameraPlaybackViewModel selectedCameraGridItem, long exportStartDate, long exportEndDate, Action<Core.ViewModel.IDownloadRecordFileViewModel> downloadCallBack = null, bool isSmartSearch = false, StreamType streamType = StreamType.Sub)
        {
            throw new NotSupportedException(nameof(ShowDownloadRecordFileModal));
        }

        public void ShowSmartDownloadRecordFileModal(Core.ViewModel.ICameraSmartSearchViewModel selectedCameraGridItem, long exportStartDate, long exportEndDate, Action<Core.ViewModel.IDownloadRecordFileViewModel> downloadCallBack, bool isSmartSearch = false, StreamType selectedStreamType = StreamType.Sub)
        {
            throw new NotSupportedException(nameof(ShowSmartDownloadRecordFileModal));
        }

        public void ShowSmartSearchWindow(Channel channel, List<RecordFile> recordFile, PlaybackSearchParameters playbackSearchParameters, ObservableCollection<ITimelineDataItem> timelineDataItems, Core.ViewModel.IPlaybackViewModel playbackViewModel)
        {
            throw new NotSupportedException(nameof(ShowSmartSearchWindow));
        }
    }
}
