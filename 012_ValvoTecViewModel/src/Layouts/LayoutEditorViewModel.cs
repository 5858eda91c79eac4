/*
 * Holds an editable copy of a layout's grid size and separator flags, plus hover highlights, for
 * the view to bind. Setting Layout copies its size and separators into observable
 * MaxSize-by-MaxSize grids. The mouse commands pass a cell address to Mark, which sets a highlight
 * or flips a separator. Apply writes the size and separators back, so Layout must be set first.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Layouts;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Layouts
{
    /// <summary>
    /// Edits a layout's grid: its size and the separators between cells, a cleared separator
    /// merging two cells into one view. The commands take "Row,r,c" or "Column,r,c".
    /// </summary>
    public class LayoutEditorViewModel : ViewModelBase, ILayoutEditorViewModel
    {
        private Layout _layout;
        private int _rowSize, _columnSize;

        public Layout Layout
        {
            get => _layout;
            set
            {
                _layout = value;
                // A null layout falls back to a 1x1 grid with no separators, because Grid(null)
                // fills every flag with false.
                _rowSize = value?.RowSize ?? 1;
                _columnSize = value?.ColumnSize ?? 1;
                RowSeparator = Grid(value?.RowSeparator);
                ColumnSeparator = Grid(value?.ColumnSeparator);
                // Highlights start cleared for each new layout.
                RowHighlight = Grid(null);
                ColumnHighlight = Grid(null);
                // A null name tells bindings that every property changed, so the view rereads all
                // four grids and both sizes.
                OnPropertyChanged(null);
            }
        }

        public ObservableCollection<ObservableCollection<bool>> RowSeparator { get; set; }
        public ObservableCollection<ObservableCollection<bool>> ColumnSeparator { get; set; }
        public ObservableCollection<ObservableCollection<bool>> RowHighlight { get; set; }
        public ObservableCollection<ObservableCollection<bool>> ColumnHighlight { get; set; }
        // The separators hold Layout.MaxSize rows and columns: a grid is no larger.
        public int RowSize { get => _rowSize; set => Set(ref _rowSize, Math.Min(value, Layout.MaxSize)); }
        public int ColumnSize { get => _columnSize; set => Set(ref _columnSize, Math.Min(value, Layout.MaxSize)); }

        /// <summary>
        /// Enter and leave set or clear the hover highlight; a press flips the separator itself.
        /// </summary>
        public ICommand MouseEnterCommand => new DelegateCommand(o => Mark(o, true, true));
        public ICommand MouseLeaveCommand => new DelegateCommand(o => Mark(o, true, false));
        public ICommand MouseDownCommand => new DelegateCommand(o => Mark(o, false, null));

        /// <summary>
        /// Writes the edited size and separators into the layout.
        /// </summary>
        public void Apply()
        {
            Layout.RowSize = RowSize;
            Layout.ColumnSize = ColumnSize;
            // Each row is copied into a new array, so later edits in the editor reach the layout
            // only when Apply runs again.
            Layout.RowSeparator = RowSeparator.Select(r => r.ToArray()).ToArray();
            Layout.ColumnSeparator = ColumnSeparator.Select(r => r.ToArray()).ToArray();
        }

        /// <summary>
        /// The grid is MaxSize square whatever the layout's size, so shrinking and regrowing the
        /// grid keeps separators beyond the current size.
        /// </summary>
        private static ObservableCollection<ObservableCollection<bool>> Grid(bool[][] values)
            => new ObservableCollection<ObservableCollection<bool>>(Enumerable.Range(0, Layout.MaxSize)
                .Select(r => new ObservableCollection<bool>(Enumerable.Range(0, Layout.MaxSize).Select(c => values?[r][c] ?? false))));

        /// <summary>
        /// Highlights a separator, or flips it (value null).
        /// </summary>
        private void Mark(object parameter, bool highlight, bool? value)
        {
            var parts = (parameter as string)?.Split(',');
            // Anything that is not a string of three comma parts with a numeric row and column is
            // ignored.
            if (parts?.Length != 3 || !int.TryParse(parts[1], out int row) || !int.TryParse(parts[2], out int column))
                return;
            // Any first part other than "Row" picks the column grids; for example, a press with
            // "Row,2,3" flips RowSeparator[2][3].
            var grid = parts[0] == "Row" ? (highlight ? RowHighlight : RowSeparator) : (highlight ? ColumnHighlight : ColumnSeparator);
            // Replacing the item raises the inner collection's change event, which redraws that
            // cell.
            grid[row][column] = value ?? !grid[row][column];
        }
    }
}
