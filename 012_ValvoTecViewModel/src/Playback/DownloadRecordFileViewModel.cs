namespace ValvoTec.ViewModel.Playback
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Windows.Input;
    using System.Windows.Threading;
    using ValvoTec.Core;
    using ValvoTec.Core.Enums;
    using ValvoTec.Core.Service;
    using ValvoTec.Core.ViewModel;
    using ValvoTec.Model;
    using ValvoTec.Model.Devices;
    using ValvoTec.ViewModel.Commands;

    /// <summary>
    /// Download record file dialog view model
    /// </summary>
    public class DownloadRecordFileViewModel : ModalViewModelBase, IDownloadRecordFileViewModel
    {
        private DateTime _startDate;
        private DateTime _endDate;
        private TimelineType _selectedTimelineType;
        private DateTime _startTime;
        private DateTime _endTime;
        private ICameraPlaybackViewModel _selectedCameraGridItem;
        private ObservableCollection<ITimelineDataItem> _externalRecordFiles;
        private ObservableCollection<ITimelineDataItem> _localRecordFiles;
        private TimeSpan _exportDateOffset;
        private string _channelName;
        private Channel _channel;
        private StreamType _mainStreamType;
        private StreamType _streamType;
        private IDeviceService _deviceService;
        private List<RecordFileType> _videoRecordFileTypes;
        private bool _hasExternalItems;
        private bool _hasLocalItems;
        private bool _isLoading;
        private bool _isSmartSearch;

        /// <summary>
        /// Is external version
        /// </summary>
        public bool IsExternal
        {
            // Only two timeline sources exist in this dialog, so clearing the flag always selects
            // device playback rather than leaving the previous source in place.
            get => SelectedTimelineType == TimelineType.ExternalServerService;
            set
            {
                if (value)
                {
                    SelectedTimelineType = TimelineType.ExternalServerService;
                    return;
                }

                SelectedTimelineType = TimelineType.DevicePlayBack;
            }
        }

        /// <summary>
        /// Searched stream input from camera. 
        /// </summary>
        public StreamType SearchedStreamType
        {
            get => _streamType;
            set
            {
                _streamType = value;
                OnPropertyChanged(nameof(SearchedStreamType));
            }
        }

        /// <summary>
        /// Is main version
        /// </summary>
        public bool IsMain
        {
            get => _mainStreamType == StreamType.Main;
            set
            {
                if (value)
                {
                    _mainStreamType = StreamType.Main;
                }
                else
                {
                    _mainStreamType = StreamType.Sub;
                }

                OnPropertyChanged(nameof(IsMain));
                // Switching stream reloads both lists for the same channel and window, but keeps
                // the stream chosen here instead of the camera's own stream type, which only the
                // SelectedCameraGridItem setter copies.
                this.TimelineStartDate = SelectedCameraGridItem.TimelineStartDate;
                // One second is taken off the camera timeline end before searching, so the queried
                // window ends just inside that end.
                this.TimelineEndDate = SelectedCameraGridItem.TimelineEndDate.AddSeconds(-1);
                this._channel = SelectedCameraGridItem.Channel;
                this.ChannelName = SelectedCameraGridItem.Channel.Name;
                // The token source is never cancelled or kept, so each reload runs to completion;
                // a slower earlier reload can still overwrite the lists after a newer one.
                CancellationTokenSource ctx = new CancellationTokenSource();

                IsLoading = true;

                // Both queries start together; IsLoading is cleared only by the external-server
                // continuation, so the spinner may stop while the device list is still loading.
                _viewManager.Invoke(() =>
                {
                    // A faulted or cancelled query leaves the external list empty and still clears
                    // the loading flag.
                    this._deviceService.GetRecordFileList(_channel, this.TimelineStartDate, this.TimelineEndDate, _videoRecordFileTypes, ctx.Token, TimelineType.ExternalServerService, _mainStreamType).ContinueWith(t =>
                    {
                        // The continuation runs on a pool thread; the collection bound to the view
                        // is changed only back through the view manager.
                        this._viewManager.Invoke(() =>
                        {
                            // Clearing before refilling replaces any earlier results instead of
                            // appending a second copy.
                            Refill(this._externalRecordFiles, t);

                            // In smart search the external side counts as having items even when
                            // the returned list is empty.
                            HasExternalItems = this._externalRecordFiles.Count != 0 || IsSmartSearch;
                            IsLoading = false;
                        });
                    });

                    this._deviceService.GetRecordFileList(_channel, this.TimelineStartDate, this.TimelineEndDate, _videoRecordFileTypes, ctx.Token, TimelineType.DevicePlayBack, _mainStreamType).ContinueWith(t =>
                    {
                        this._viewManager.Invoke(() =>
                        {
                            Refill(this._localRecordFiles, t);

                            // Unlike the external list, the local list is not forced to report
                            // items during smart search and leaves IsLoading alone.
                            HasLocalItems = this._localRecordFiles.Count != 0;
                        });
                    });
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Has External items
        /// </summary>
        public bool HasExternalItems
        {
            get => _hasExternalItems;
            set
            {
                _hasExternalItems = value;
                OnPropertyChanged(nameof(HasExternalItems));
            }
        }

        /// <summary>
        /// Has local playback items
        /// </summary>
        public bool HasLocalItems
        {
            get => _hasLocalItems;
            set
            {
                _hasLocalItems = value;
                OnPropertyChanged(nameof(HasLocalItems));
            }
        }

        /// <summary>
        /// Gets camera view model
        /// </summary>
        public ICameraPlaybackViewModel SelectedCameraGridItem
        {
            get => _selectedCameraGridItem;
            set
            {
                _selectedCameraGridItem = value;
                OnPropertyChanged(nameof(SelectedCameraGridItem));
                // Setting the camera item reads its members at once, so assigning null throws
                // here.
                this.TimelineStartDate = SelectedCameraGridItem.TimelineStartDate;
                this.TimelineEndDate = SelectedCameraGridItem.TimelineEndDate.AddSeconds(-1);
                this._channel = SelectedCameraGridItem.Channel;
                this.ChannelName = SelectedCameraGridItem.Channel.Name;
                // Setting a camera takes that camera's own stream type, whereas the IsMain setter
                // overrides it afterwards without changing the camera.
                this._mainStreamType = SelectedCameraGridItem.StreamType;
                CancellationTokenSource ctx = new CancellationTokenSource();
                IsLoading = true;
                _viewManager.Invoke(() =>
                {
                    // Same loading sequence as in IsMain: external server first, then device
                    // playback, both with the one token that is never cancelled.
                    this._deviceService.GetRecordFileList(_channel, this.TimelineStartDate, this.TimelineEndDate, _videoRecordFileTypes, ctx.Token, TimelineType.ExternalServerService, _mainStreamType).ContinueWith(t =>
                    {
                        this._viewManager.Invoke(() =>
                        {
                            Refill(this._externalRecordFiles, t);

                            // Smart search keeps the external side flagged as non-empty so the
                            // dialog still offers that source with no results.
                            HasExternalItems = this._externalRecordFiles.Count != 0 || IsSmartSearch;
                            IsLoading = false;
                        });
                    });

                    this._deviceService.GetRecordFileList(_channel, this.TimelineStartDate, this.TimelineEndDate, _videoRecordFileTypes, ctx.Token, TimelineType.DevicePlayBack, _mainStreamType).ContinueWith(t =>
                    {
                        this._viewManager.Invoke(() =>
                        {
                            Refill(this._localRecordFiles, t);

                            HasLocalItems = this._localRecordFiles.Count != 0;
                        });
                    });
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// the selected timeline type. In this contexr only from DevicePlayBack or ExternalServiceServerPlayBack are allowed.
        /// </summary>
        public TimelineType SelectedTimelineType
        {
            get => _selectedTimelineType;
            set
            {
                _selectedTimelineType = value;
                // TimeLineDataItems is computed from this value, so the view is told it changed
                // even though no backing field for it is set.
                OnPropertyChanged(nameof(TimeLineDataItems));
                OnPropertyChanged(nameof(IsExternal));
                // TitleKey depends only on IsSmartSearch, so it is raised here but not when
                // IsSmartSearch itself changes.
                OnPropertyChanged(nameof(TitleKey));
            }
        }

        /// <summary>
        /// Gets or sets the search start date.
        /// </summary>
        /// <value>The clip start date.</value>
        public DateTime TimelineStartDate
        {
            get => _startDate;
            set
            {
                _startDate = value;
                OnPropertyChanged(nameof(TimelineStartDate));
            }
        }

        /// <summary>
        /// Gets or sets the search end date.
        /// </summary>
        /// <value>The search end date.</value>
        public DateTime TimelineEndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                OnPropertyChanged(nameof(TimelineEndDate));
            }
        }

        /// <summary>
        /// Gets the export date offset to raise UI.
        /// Technically not needed since it's auto calculated.
        /// </summary>
        public TimeSpan ExportDateOffset
        {
            get => _exportDateOffset;
            set
            {
                _exportDateOffset = value;
                OnPropertyChanged(nameof(ExportDateOffset));
            }
        }

        /// <summary>
        /// Gets or sets the start time of the to be exported video.
        /// </summary>
        /// <value>The start time.</value>
        public long ExportStartDate
        {
            get => StartTime.Ticks;
            // Ticks are taken as a DateTime with an unspecified kind, so a value from a UTC or
            // local DateTime loses that kind on the way back.
            set => StartTime = new DateTime(value);
        }

        /// <summary>
        /// Gets or sets the export end date.
        /// </summary>
        /// <value>The end date.</value>
        public long ExportEndDate
        {
            get => EndTime.Ticks;
            set => EndTime = new DateTime(value);
        }

        /// <summary>
        /// Gets the start time.
        /// </summary>
        /// <value>The start time.</value>
        public DateTime StartTime
        {
            get => _startTime;
            set
            {
                _startTime = value;
                OnPropertyChanged(nameof(StartTime));
                OnPropertyChanged(nameof(ExportStartDate));
                // Keeps StartTime <= EndTime by pulling the end up, e.g. start 10:30 with end
                // 10:00 makes both 10:30 and the offset zero.
                if (_startTime > EndTime)
                {
                    // This nested set runs EndTime's setter, whose own check fails because the
                    // times are now equal, so the two setters never recurse into each other.
                    EndTime = _startTime;
                }

                // Recomputed after the clamp so the offset always matches the final pair of times.
                CalculateOffsetFromStartTimeAndEndTime();
            }
        }

        /// <summary>
        /// Gets the end time.
        /// </summary>
        /// <value>The end time.</value>
        public DateTime EndTime
        {
            get => _endTime;
            set
            {
                _endTime = value;
                OnPropertyChanged(nameof(EndTime));
                OnPropertyChanged(nameof(ExportEndDate));
                // The mirror rule: moving the end before the start pulls the start back to the
                // same instant.
                if (_endTime < StartTime)
                {
                    StartTime = _endTime;
                }

                CalculateOffsetFromStartTimeAndEndTime();
            }
        }

        /// <summary>
        /// Gets the time line data items.
        /// </summary>
        /// <value>The time line data items.</value>
        public ObservableCollection<ITimelineDataItem> TimeLineDataItems
        {
            get
            {
                // Every type other than the external server, including any unexpected value, falls
                // back to the device list.
                if (SelectedTimelineType == TimelineType.ExternalServerService)
                {
                    return _externalRecordFiles;
                }

                return _localRecordFiles;
            }
        }

        /// <summary>
        /// Gets the name of the channel.
        /// </summary>
        /// <value>The name of the channel.</value>
        public string ChannelName
        {
            get => _channelName;
            set
            {
                _channelName = value;
                OnPropertyChanged(nameof(ChannelName));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DownloadRecordFileViewModel"/> is loading.
        /// </summary>
        /// <value><c>true</c> if is loading; otherwise, <c>false</c>.</value>
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="DownloadRecordFileViewModel"/> is smart search.
        /// </summary>
        /// <value><c>true</c> if is smart search; otherwise, <c>false</c>.</value>
        public bool IsSmartSearch
        {
            get => _isSmartSearch;
            set
            {
                _isSmartSearch = value;
                OnPropertyChanged(nameof(IsSmartSearch));
            }
        }

        /// <summary>
        /// Gets the title key.
        /// </summary>
        /// <value>The title key.</value>
        public string TitleKey => IsSmartSearch ? "Scan_ModalTitle_SearchResults" : "Modal_Title_DownloadVideoClip";

        /// <summary>
        /// Gets the download command.
        /// </summary>
        /// <value>The download command.</value>
        public ICommand DownloadCommand => new DelegateCommand(OnDownload);

        /// <summary>
        /// Initializes a new instance of the <see cref="DownloadRecordFileViewModel" /> class.
        /// </summary>
        /// <param name="viewManager">The view manager.</param>
        /// <param name="deviceService">The device service.</param>
        public DownloadRecordFileViewModel(IViewManager viewManager, IDeviceService deviceService)
            : base(viewManager)
        {
            this._deviceService = deviceService;
            this._selectedTimelineType = TimelineType.DevicePlayBack;
            // Only these four record types are asked for in every query; other types never show in
            // either list.
            this._videoRecordFileTypes = new List<RecordFileType> { RecordFileType.Regular, RecordFileType.Alarm, RecordFileType.Manual, RecordFileType.Event };
            // Both flags start true so the view shows neither source as empty before the first
            // load ends.
            this.HasExternalItems = true;
            this.HasLocalItems = true;
            _localRecordFiles = new ObservableCollection<ITimelineDataItem>();
            _externalRecordFiles = new ObservableCollection<ITimelineDataItem>();
        }

        /// <summary>
        /// Method sets new time offset based on the dates
        /// </summary>
        /// <summary>
        /// Replaces the list's items with the search's record files; a faulted or cancelled search
        /// leaves the list empty.
        /// </summary>
        private static void Refill(ObservableCollection<ITimelineDataItem> recordFiles, System.Threading.Tasks.Task<List<RecordFile>> search)
        {
            recordFiles.Clear();
            if (!search.IsFaulted && !search.IsCanceled)
            {
                foreach (RecordFile rf in search.Result)
                {
                    recordFiles.Add(new TimelineDataType() { StartTime = rf.StartDate, EndTime = rf.EndDate, Name = rf.ChannelName, RecordFileType = rf.RecordFileType, Video = rf.Video });
                }
            }
        }

        private void CalculateOffsetFromStartTimeAndEndTime()
        {
            // The guard keeps the offset from going negative; when the times are out of order the
            // previous offset stays until the clamping setter makes them equal.
            if (EndTime >= StartTime)
            {
                ExportDateOffset = EndTime - StartTime;
            }
        }

        /// <summary>
        /// Download video clip pressed
        /// </summary>
        private void OnDownload(object obj)
        {
            // Exactly one hour passes without a prompt; anything longer, e.g. 10:00 to 11:00:01,
            // asks first. Smart search results never prompt.
            if (ExportDateOffset > TimeSpan.FromHours(1) && !IsSmartSearch)
            {
                _viewManager.ShowConfirmationModal("Modal_Message_DownloadTimeExceedsOneHour", "Modal_Error_OneHourTitle", ConfirmationHandler);
            }
            else
            {
                _viewManager.CloseModal(this, true);
            }
        }

        /// <summary>
        /// Closes the modal when the user confirms.
        /// </summary>
        /// <param name="choice">if set to <c>true</c> [choice].</param>
        private void ConfirmationHandler(bool choice)
        {
            // Declining leaves the dialog open with the same times so the range can be shortened.
            if (choice)
            {
                _viewManager.CloseModal(this, true);
            }
        }
    }

}
