/*
 * Declares the modal for downloading one camera's recordings. It holds the source playback camera,
 * the timeline type and range, an export start and end with an offset, start and end times, the
 * timeline items, the searched stream type and a download command.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Utils;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel
{
    public interface IDownloadRecordFileViewModel : IModalViewModel
    {
        bool IsExternal { get; set; }

        bool HasExternalItems { get; set; }

        bool HasLocalItems { get; set; }
        
        ICameraPlaybackViewModel SelectedCameraGridItem { get; set; }

        TimelineType SelectedTimelineType { get; set; }

        DateTime TimelineStartDate { get; set; }

        DateTime TimelineEndDate { get; set; }
        
        TimeSpan ExportDateOffset { get; set; }

        /// <summary>
        /// Held as long, unlike the DateTime range above, so the implementation decides the unit
        /// and the epoch.
        /// </summary>
        long ExportStartDate { get; set; }

        long ExportEndDate { get; set; }

        DateTime StartTime { get; set; }

        DateTime EndTime { get; set; }

        ObservableCollection<ITimelineDataItem> TimeLineDataItems { get; }

        string ChannelName { get; set; }
        bool IsSmartSearch { get; set; }

        string TitleKey { get; }

        ICommand DownloadCommand { get; }
        StreamType SearchedStreamType { get; set; }
    }
}
