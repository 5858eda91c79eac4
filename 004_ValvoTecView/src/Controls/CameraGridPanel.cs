using System.Windows;
using System.Windows.Controls;

namespace ValvoTec.View.Controls
{
    /// <summary>
    /// The live view's grid: as many equal rows and columns as the layout has; its items take their
    /// cells from Grid.Row/Column and their spans.
    /// </summary>
    public class CameraGridPanel : Grid
    {
        public static readonly DependencyProperty RowsProperty = DependencyProperty.Register("Rows", typeof(int), typeof(CameraGridPanel),
            new PropertyMetadata(1, (d, e) => ((CameraGridPanel)d).Build()));

        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof(int), typeof(CameraGridPanel),
            new PropertyMetadata(1, (d, e) => ((CameraGridPanel)d).Build()));

        public int Rows
        {
            get => (int)GetValue(RowsProperty);
            set => SetValue(RowsProperty, value);
        }

        public int Columns
        {
            get => (int)GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        private void Build()
        {
            RowDefinitions.Clear();
            ColumnDefinitions.Clear();
            for (int row = 0; row < Rows; row++)
                RowDefinitions.Add(new RowDefinition());
            for (int column = 0; column < Columns; column++)
                ColumnDefinitions.Add(new ColumnDefinition());
        }
    }
}
