/*
 * Declares the contract for a map tab that shows one Map together with its channels and areas,
 * each held in a CheckItem wrapper inside an observable collection. Areas are themselves Map
 * objects. Channels come from a Channel device tree, and a settable System.Windows.Point sits
 * beside them. Commands cover devices, areas, the map itself, going back, selection and saving a
 * map channel.
 */
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces

    public interface IMapDisplayViewModel : ITabViewModel
	{
		Map Map { get; set; }
		ObservableCollection<CheckItem<MapChannel>> MapChannels { get; set; }
		ObservableCollection<CheckItem<Map>> Areas { get; set; }
		bool IsViewChecked { get; set; }

		IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }
		Point Point { get; set; }

		ICommand DeleteSelectedCommand { get; }
		ICommand AddDeviceCommand { get; }
		ICommand DeleteDeviceCommand { get; }
		ICommand ShowCameraCommand { get; }
		ICommand EditMapCommand { get; }
		ICommand DeleteMapCommand { get; }
		ICommand AddAreaCommand { get; }
		ICommand EditAreaCommand { get; }
		ICommand DeleteAreaCommand { get; }
		ICommand GoBackCommand { get; }
		ICommand OpenAreaCommand { get; }
		ICommand ClearSelectionCommand { get; }
		ICommand SaveMapChannelCommand { get; }
		ICommand UpdatePointCommand { get; }
		ICommand SelectMapChannelCommand { get; }
		ICommand SelectAreaCommand { get; }
	}
	#endregion
}
