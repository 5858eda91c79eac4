/*
 * Modal view model contract for PTZ tour lists. It exposes the tours, the selected tour and its
 * name, its items, the available presets, the selected channel and a PtzOperation. Commands add or
 * delete presets and confirm with OK.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvoTec.Model;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.ViewModel
{
    public interface IPtzPlanListViewModel : IModalViewModel
    {
        ObservableCollection<PtzTour> PtzTourList { get; set; }
        PtzTour SelectedPtzTour { get; set; }
        string PtzTourName { get; set; }
        ObservableCollection<PtzTourItem> PtzTourItemList { get; set; }
        ObservableCollection<PtzPreset> PtzPresets { get; set; }
        Channel SelectedChannel { get; set; }
        PtzOperation PtzOperation { get; set; }
        bool IsEditing { get; set; }

        ICommand OkCommand { get; }
        ICommand AddPresetCommand { get; }
        ICommand DeletePresetCommand { get; }
    }
}
