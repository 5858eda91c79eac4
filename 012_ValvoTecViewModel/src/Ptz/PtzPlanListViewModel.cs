using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Ptz
{
    /// <summary>
    /// The PTZ tours of a channel: a tour's presets in order, saved and sent to the device.
    /// </summary>
    public class PtzPlanListViewModel : ModalViewModelBase, IPtzPlanListViewModel
    {
        private readonly IDeviceService _deviceService;
        private PtzTour _selectedPtzTour;

        public PtzPlanListViewModel(IViewManager viewManager, IDeviceService deviceService) : base(viewManager)
        {
            _deviceService = deviceService;
        }

        public ObservableCollection<PtzTour> PtzTourList { get; set; } = new ObservableCollection<PtzTour>();
        public PtzTour SelectedPtzTour
        {
            get => _selectedPtzTour;
            set
            {
                _selectedPtzTour = value;
                PtzTourName = value?.Name;
                PtzTourItemList = new ObservableCollection<PtzTourItem>(value?.PresetList?.OrderBy(i => i.Index) ?? Enumerable.Empty<PtzTourItem>());
                OnPropertyChanged(null);
            }
        }
        public string PtzTourName { get; set; }
        public ObservableCollection<PtzTourItem> PtzTourItemList { get; set; } = new ObservableCollection<PtzTourItem>();
        public ObservableCollection<PtzPreset> PtzPresets { get; set; } = new ObservableCollection<PtzPreset>();
        public Channel SelectedChannel { get; set; }
        public PtzOperation PtzOperation { get; set; }
        public bool IsEditing { get; set; }

        /// <summary>
        /// Adds a step to the preset given, else to the first one: its row's preset column changes it.
        /// </summary>
        public ICommand AddPresetCommand => new DelegateCommand(o =>
        {
            if ((o as PtzPreset ?? PtzPresets.FirstOrDefault()) is PtzPreset preset)
                PtzTourItemList.Add(new PtzTourItem { Preset = preset, Index = PtzTourItemList.Count, Time = 10 });
        });

        public ICommand DeletePresetCommand => new DelegateCommand(o => { if (o is PtzTourItem item) PtzTourItemList.Remove(item); });

        /// <summary>
        /// Saves the tour (a new one when none is chosen), its steps taken out deleted, and gives the device its
        /// presets in place of those it had, off the window thread as the PTZ panel does: a device not logged in
        /// logs in first, and its news come back to the window thread.
        /// </summary>
        public ICommand OkCommand => new DelegateCommand(async o =>
        {
            var tour = SelectedPtzTour ?? new PtzTour { Number = PtzTourList.Select(t => t.Number).DefaultIfEmpty(0).Max() + 1, ChannelId = SelectedChannel.Id };
            var stored = tour.PresetList.ToList();
            tour.Name = PtzTourName;
            tour.PresetList = PtzTourItemList.Select((item, index) => { item.Index = index; item.PtzTour = tour; return item; }).ToList();
            if (!_deviceService.CreateOrUpdate(tour))
            {
                _viewManager.ShowErrorModal("ErrorTitle", "PtzTourSaveError");
                return;
            }
            _deviceService.DeleteTourIems(stored.Except(tour.PresetList).Select(i => i.Id).ToList());
            if (!PtzTourList.Contains(tour))
                PtzTourList.Add(tour);
            SelectedPtzTour = tour;
            _viewManager.CloseModal(this, true);
            await Task.Run(() =>
            {
                // The adapters take no REMOVE_TOUR: the steps the device had are taken out one by one.
                foreach (var item in stored)
                    _deviceService.ExecutePtzOperation(SelectedChannel, new PtzOperation(PtzCommand.RemovePresetFromTour) { PtzTourNumber = (ushort)tour.Number, PtzPresetNumber = (ushort)item.Preset.Number });
                foreach (var item in tour.PresetList)
                    _deviceService.ExecutePtzOperation(SelectedChannel, PtzOperation = new PtzOperation(PtzCommand.AddPresetToTour) { PtzTourNumber = (ushort)tour.Number, PtzPresetNumber = (ushort)item.Preset.Number });
            });
        });
    }
}
