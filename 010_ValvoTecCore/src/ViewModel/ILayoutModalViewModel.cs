/*
 * Declares the layout management modal: the current layout, its editor view model, the layout
 * list, the layout service exposed as a property, and add, delete and save commands.
 */
using ValvoTec.Core.Service;
using ValvoTec.Model.Layouts;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface ILayoutModalViewModel : IModalViewModel
    {
        Layout Layout { get; set; }
        ILayoutEditorViewModel LayoutEditorViewModel { get; set; }
        ObservableCollection<Layout> LayoutList { get; set; }
        ILayoutService _layoutService { get; set; }
        ICommand AddLayoutCommand { get; }
        ICommand DeleteLayoutCommand { get; }
        ICommand SaveCommand { get; }
    }
}
