/*
 * Declares a layout selector with an open flag, a get-only default layout list beside a settable
 * custom collection, the camera display parent it works with, and commands to choose a layout or
 * open the layout modal.
 */
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model.Layouts;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface ILayoutSelectorViewModel : IViewModelBase
    {
        bool IsOpen { get; set; }
        ICameraDisplayParent CameraDisplayParent { get; set; }
        List<Layout> DefaultLayout { get; }
        ObservableCollection<Layout> CustomLayout { get; set; }
        ICommand LayoutCommand { get; }
        ICommand OpenLayoutModal { get; }
    }
}
