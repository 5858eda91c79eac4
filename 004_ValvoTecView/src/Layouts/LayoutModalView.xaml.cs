/*
 * Shows the layout editor's row and column separators as a grid of toggle buttons and keeps
 * numeric input to digits within a length limit. Once the DataContext is a modal view model with
 * an editor, the grid is built and then rebuilt from scratch on any editor property change. Each
 * button sends a "Kind,row,column" string to the editor's hover and click commands and reads its
 * checked state back from the editor's separator collections.
 */
using System.Windows;
using System.Windows.Input;
using ValvoTec.View.Styles;
using ValvoTec.View.Helpers;
using Xceed.Wpf.Toolkit;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ValvoTec.ViewModel.Layouts;

namespace ValvoTec.View.Layouts
{
    /// <summary>
    /// Interação lógica para LayoutModalView.xaml
    /// </summary>
    public partial class LayoutModalView : BaseWindow
    {
        public LayoutModalView()
        {
            InitializeComponent();
            // Any editor property change replaces separatorsPanel's content with a newly built
            // grid.
            DataContextChanged += (s, e) =>
            {
                if ((DataContext as LayoutModalViewModel)?.LayoutEditorViewModel is LayoutEditorViewModel editor)
                {
                    editor.PropertyChanged += (o, a) => BuildSeparators(editor);
                    BuildSeparators(editor);
                }
            };
        }

        /// <summary>
        /// The layout's cells, each with a button that merges it with the cell to its right (→) or
        /// below (↓): the editor's MouseEnter/Leave highlight the separator, MouseDown flips it.
        /// </summary>
        private void BuildSeparators(LayoutEditorViewModel editor)
        {
            // One cell per layout position, so 2 rows by 3 columns gives 6 cells.
            var grid = new UniformGrid { Rows = editor.RowSize, Columns = editor.ColumnSize };
            for (int row = 0; row < editor.RowSize; row++)
            {
                for (int column = 0; column < editor.ColumnSize; column++)
                {
                    var cell = new StackPanel { Orientation = Orientation.Horizontal };
                    // The last column has no right neighbour and the last row none below, so a 2×3
                    // layout gets 4 → buttons and 3 ↓ buttons.
                    if (column < editor.ColumnSize - 1)
                        cell.Children.Add(SeparatorButton(editor, editor.ColumnSeparator, $"Column,{row},{column}", "→"));
                    if (row < editor.RowSize - 1)
                        cell.Children.Add(SeparatorButton(editor, editor.RowSeparator, $"Row,{row},{column}", "↓"));
                    grid.Children.Add(new Border { BorderThickness = new Thickness(1), BorderBrush = Brushes.Gray, Child = cell });
                }
            }
            separatorsPanel.Content = grid;
        }

        private static ToggleButton SeparatorButton(LayoutEditorViewModel editor, System.Collections.ObjectModel.ObservableCollection<System.Collections.ObjectModel.ObservableCollection<bool>> separators, string parameter, string text)
        {
            var parts = parameter.Split(',');
            // Row and column are read back from the parameter, so "Row,1,2" gives row 1, column 2.
            int row = int.Parse(parts[1]), column = int.Parse(parts[2]);
            // Checked is the inverse of the stored separator flag.
            var button = new ToggleButton { Content = text, IsChecked = !separators[row][column] };
            button.MouseEnter += (s, e) => editor.MouseEnterCommand.Execute(parameter);
            button.MouseLeave += (s, e) => editor.MouseLeaveCommand.Execute(parameter);
            button.Click += (s, e) =>
            {
                editor.MouseDownCommand.Execute(parameter);
                // The state is re-read after the command so it shows what the command left in the
                // collection rather than the toggle's own flip.
                button.IsChecked = !separators[row][column];
            };
            return button;
        }

        private void Integer_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            int CountCharacter = 0;
            if (sender is IntegerUpDown integerUpDown)
                CountCharacter = integerUpDown.Text.Length + e.Text.Length;
            // The count stays 0 for other senders, so then only the helper's check applies.
            e.Handled = !NumericHelper.IsTextAllowed(e.Text) || CountCharacter > 15;
        }
    }
}
