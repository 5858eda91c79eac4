/*
 * Lists the alarm outputs of all devices and lets the user mark which ones are favorites. Load
 * reads every output from the device service and seeds AlarmChannelsSelected with those already
 * flagged; the view edits that list. Saving writes the flag back to every output and closes the
 * modal as accepted.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Visualization
{
    /// <summary>
    /// The alarm outputs the live view keeps at hand: up to eight of all devices' outputs, chosen by
    /// their check box (the view keeps the count).
    /// </summary>
    public class EditFavoriteOutputViewModel : ModalViewModelBase, IEditFavoriteOutputViewModel
    {
        private readonly IDeviceService _deviceService;

        public EditFavoriteOutputViewModel(IViewManager viewManager, IDeviceService deviceService) : base(viewManager)
        {
            _deviceService = deviceService;
            Load();
        }

        public int SelectedCheckBoxCount { get; set; }
        public ObservableCollection<AlarmChannel> AlarmChannels { get; set; }
        public List<AlarmChannel> AlarmChannelsSelected { get; set; }

        public ICommand SaveFavoriteOutputsCommand => new DelegateCommand(o =>
        {
            foreach (var channel in AlarmChannels)
            {
                // Outputs are matched by Id, not by reference, so the selection still counts when
                // it holds other instances of the same output; every output is written, changed or
                // not.
                channel.IsFavoriteItem = AlarmChannelsSelected.Any(s => s.Id == channel.Id);
                _deviceService.CreateOrUpdate(channel);
            }
            _viewManager.CloseModal(this, true);
        });

        public ICommand CancelCommand => new DelegateCommand(o => _viewManager.CloseModal(this, false, true));

        public ICommand RefrashCommand => new DelegateCommand(o => Load());

        public override void Load()
        {
            AlarmChannels = new ObservableCollection<AlarmChannel>(_deviceService.GetAllAlarmChannelOutputs());
            // The selection list is a separate copy, so unchecking in the view never changes an
            // output's flag before saving.
            AlarmChannelsSelected = AlarmChannels.Where(c => c.IsFavoriteItem).ToList();
            SelectedCheckBoxCount = AlarmChannelsSelected.Count;
            // A null name raises change for every property, so the view rebinds to the replaced
            // collections and the count.
            OnPropertyChanged(null);
        }
    }
}
