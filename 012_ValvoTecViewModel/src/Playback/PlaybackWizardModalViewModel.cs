using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers.Playback;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Playback
{
    /// <summary>
    /// The playback search wizard: the channels, the span (at most a day, as the view keeps it) and
    /// the types to search; the calendar marks the days the channels hold recordings.
    /// </summary>
    public class PlaybackWizardModalViewModel : ModalViewModelBase, IPlaybackWizardModalViewModel
    {
        private readonly IDeviceService _deviceService;
        private List<Channel> _selectedChannels = new List<Channel>();
        private List<DateTime> _highlightedDates = new List<DateTime>();

        public PlaybackWizardModalViewModel(IViewManager viewManager, IDeviceService deviceService) : base(viewManager)
        {
            _deviceService = deviceService;
            PlaybackSearchParameters = new PlaybackSearchParameters();
        }

        public override string TitleKey => "PlaybackWizard_Title";

        /// <summary>The device tree the view shows, when one is given; its checked channels are the ones searched.</summary>
        public IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; set; }

        public List<Channel> SelectedChannels => DeviceTreeViewModel?.SelectedChannels ?? _selectedChannels;

        public PlaybackSearchParameters PlaybackSearchParameters { get; set; }

        public bool IsClockType24 => _viewManager.IsClockType24;

        public List<DateTime> HighlightedDates
        {
            get => _highlightedDates;
            set { _highlightedDates = value; OnPropertyChanged(); }
        }

        public ICommand ConfirmCommand => new DelegateCommand(o => Confirm());

        public void ChangeChannels(List<Channel> selectedChannels)
        {
            _selectedChannels = selectedChannels ?? new List<Channel>();
            // The tree's boxes show the channels already chosen; what is checked then is searched.
            if (DeviceTreeViewModel != null)
                foreach (var channel in _selectedChannels.Where(c => c.Device != null))
                    DeviceTreeViewModel.SetChannelAsSelected(channel.Device, channel);
            OnPropertyChanged(nameof(SelectedChannels));
            LoadHighlightedDates();
        }

        /// <summary>Marks the days of the month around the start date on which a chosen channel has recordings.</summary>
        public void LoadHighlightedDates()
        {
            var start = new DateTime(PlaybackSearchParameters.StartDate.Year, PlaybackSearchParameters.StartDate.Month, 1);
            var dates = new ConcurrentBag<DateTime>();
            var searches = SelectedChannels.Select(channel => _deviceService.GetDateListWithRecords(channel, start, start.AddMonths(1).AddTicks(-1),
                new List<RecordFileType> { RecordFileType.All }, CancellationToken.None, dates)).ToArray();
            System.Threading.Tasks.Task.WhenAll(searches).ContinueWith(t => HighlightedDates = dates.Distinct().OrderBy(d => d).ToList());
        }

        /// <summary>Closes with the choice when a channel, a type and a span forward in time are chosen.</summary>
        private void Confirm()
        {
            var p = PlaybackSearchParameters;
            if (SelectedChannels.Count == 0)
                _viewManager.ShowWarningMessageModal("WARNING", "PlaybackWizard_NoChannelSelected");
            else if (p.EndDate <= p.StartDate)
                _viewManager.ShowWarningMessageModal("WARNING", "PlaybackWizard_InvalidPeriod");
            else if (!(p.IncludeRegular || p.IncludeAlarm || p.IncludeMotionDetection || p.IncludeIVS || p.IncludePOS) || !(p.IncludeDevice || p.IncludeThisPC))
                _viewManager.ShowWarningMessageModal("WARNING", "PlaybackWizard_NoTypeSelected");
            else
                _viewManager.CloseModal(this, true);
        }
    }
}
