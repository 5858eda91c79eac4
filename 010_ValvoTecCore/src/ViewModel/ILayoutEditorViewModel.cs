/*
 * Declares a grid editor for one layout, holding four nested boolean collections for separators
 * and highlights by row and column, driven by mouse enter, leave and down commands, with row and
 * column sizes.
 */
using ValvoTec.Model.Layouts;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface ILayoutEditorViewModel : IViewModelBase
    {
        Layout Layout { get; set; }
        ObservableCollection<ObservableCollection<bool>> RowSeparator { get; set; }
        ObservableCollection<ObservableCollection<bool>> ColumnSeparator { get; set; }
        ObservableCollection<ObservableCollection<bool>> RowHighlight { get; set; }
        ObservableCollection<ObservableCollection<bool>> ColumnHighlight { get; set; }
        ICommand MouseEnterCommand { get; }
        ICommand MouseLeaveCommand { get; }
        ICommand MouseDownCommand { get; }
        int RowSize { get; set; }
        int ColumnSize { get; set; }
    }
}
