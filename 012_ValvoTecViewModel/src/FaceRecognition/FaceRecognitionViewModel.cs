/*
 * Lists the face recognition groups of the device behind the channel picked in the device tree. At
 * most one search runs at a time, guarded by IsSearching. The service call returns a task, and a
 * continuation handles its outcome through the view manager: it shows an error or replaces
 * FaceGroups, then clears IsSearching. Channel selection, the search command and
 * OnFaceRecognitionLogsCleaned all start this same search.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using ValvoTec.Model.FaceRecognition;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.FaceRecognition
{
    /// <summary>
    /// The face recognition tab: the face libraries of the device chosen in the tree, as the
    /// device answers; a device that has none to give shows why.
    /// </summary>
    public class FaceRecognitionViewModel : CameraParentTabViewModel, IFaceRecognitionViewModel
    {
        private readonly IFaceRecognitionService _faceRecognitionService;
        private Device _selectedDevice;
        private ObservableCollection<FaceRecognitionGroupInfo> _faceGroups = new ObservableCollection<FaceRecognitionGroupInfo>();
        private bool _isSearching;

        public FaceRecognitionViewModel(IViewManager viewManager, IFaceRecognitionService faceRecognitionService, IDeviceTreeViewModel<Channel> deviceTreeViewModel) : base(viewManager)
        {
            _faceRecognitionService = faceRecognitionService;
            DeviceTreeViewModel = deviceTreeViewModel;
            if (DeviceTreeViewModel != null)
            {
                DeviceTreeViewModel.DisplayParent = this;
                Children.Add(DeviceTreeViewModel);
                DeviceTreeViewModel.ChannelSelectedChanged += (s, e) => ShowChannel(DeviceTreeViewModel.SelectedChannels?.FirstOrDefault());
            }
        }

        public IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }

        public Device SelectedDevice { get => _selectedDevice; set { _selectedDevice = value; OnPropertyChanged(); } }

        public ObservableCollection<FaceRecognitionGroupInfo> FaceGroups { get => _faceGroups; set { _faceGroups = value; OnPropertyChanged(); } }

        public bool IsSearching { get => _isSearching; private set { _isSearching = value; OnPropertyChanged(); } }

        public ICommand SearchCommand => new DelegateCommand(o => Search());

        /// <summary>
        /// Runs the search through the view manager. If a search is already running, this one is
        /// skipped, not queued.
        /// </summary>
        public void OnFaceRecognitionLogsCleaned() => _viewManager.Invoke(Search);

        protected override void ShowChannel(Channel channel)
        {
            // A null channel clears the device. Search then returns at once, and the groups from
            // the last device stay listed.
            SelectedDevice = channel?.Device;
            Search();
        }

        /// <summary>
        /// A device whose SDK has no face library refuses with NotSupportedException.
        /// </summary>
        private void Search()
        {
            var device = SelectedDevice;
            // A call made while a search runs returns here, so repeated clicks start no
            // overlapping requests.
            if (device == null || IsSearching)
                return;
            IsSearching = true;
            Task<System.Collections.Generic.IEnumerable<FaceRecognitionGroupInfo>> search;
            try
            {
                search = _faceRecognitionService.RetrieveAllFaceRecognitionGroups(device, CancellationToken.None);
            }
            catch (Exception ex)
            {
                // A synchronous throw from the service becomes a faulted task. Both ways of
                // failing therefore reach the one continuation below, which also resets
                // IsSearching.
                search = Task.FromException<System.Collections.Generic.IEnumerable<FaceRecognitionGroupInfo>>(ex);
            }
            search.ContinueWith(t => _viewManager.Invoke(() =>
            {
                // GetBaseException unwraps the faulted task's AggregateException to the exception
                // actually thrown. A NotSupportedException gets its own message, and any other
                // failure or a null result gets the generic one. In both cases FaceGroups keeps
                // its previous contents.
                var error = t.Exception?.GetBaseException();
                if (error is NotSupportedException)
                    _viewManager.ShowErrorModal("Error", "FaceRecognitionNotSupported");
                else if (error != null || t.Result == null)
                    _viewManager.ShowErrorModal("Error", "FaceRecognitionSearchError");
                else
                    FaceGroups = new ObservableCollection<FaceRecognitionGroupInfo>(t.Result);
                // Cleared after every outcome, so the next search is allowed.
                IsSearching = false;
            }));
        }
    }
}
