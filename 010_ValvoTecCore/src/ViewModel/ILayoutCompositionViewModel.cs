/*
 * Declares the editor for a layout composition: a duration, a private flag, the composition being
 * edited, a read-only collection of visualizations, and a layout selector and channel tree exposed
 * beside it, with visualization and save commands.
 */
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface ILayoutCompositionViewModel : ICameraDisplayParent, IViewModelBase, INotifyPropertyChanged, IModalViewModel
    {
        int Duration { get; set; }
        bool PrivateComposition { get; set; }
        LayoutComposition LayoutComposition { get; set; }
        ObservableCollection<LayoutComposition> Visualizations { get; }
        ILayoutSelectorViewModel LayoutSelectorViewModel { get; }
        IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }
        ICommand VisualizationCommand { get; }
        ICommand SaveCommand { get; }
    }
}
