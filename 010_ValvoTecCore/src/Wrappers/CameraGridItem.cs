using ValvoTec.Core.ViewModel;
using ValvoTec.Model;

namespace ValvoTec.Core.Wrappers
{
    /// <summary>
    /// Represents info required to display controls in camera grid
    /// </summary>
    public class CameraGridItem : NotifyPropertyChanged
    {
        /// <summary>
        /// Column to display on
        /// </summary>
        private int _column;

        /// <summary>
        /// Row to display on
        /// </summary>
        private int _row;

        /// <summary>
        /// Number of columns to span
        /// </summary>
        private int _columnSpan;

        /// <summary>
        /// Number of rows to span
        /// </summary>
        private int _rowSpan;

        /// <summary>
        /// Index of the camera control
        /// </summary>
        private int _index;

        /// <summary>
        /// ViewModel of the camera view
        /// </summary>
        private ICameraBaseViewModel _content;

        /// <summary>
        /// The view model shown in this cell.
        /// </summary>
        public ICameraBaseViewModel Content
        {
            get => _content;
            set
            {
                _content = value;
                OnPropertyChanged("Content");
            }
        }

        public int Column
        {
            get => _column;
            set
            {
                _column = value;
                OnPropertyChanged("Column");
            }
        }

        public int Row
        {
            get => _row;
            set
            {
                _row = value;
                OnPropertyChanged("Row");
            }
        }

        /// <summary>
        /// A span of 1 fills a single cell.
        /// </summary>
        public int ColumnSpan
        {
            get => _columnSpan;
            set
            {
                _columnSpan = value;
                OnPropertyChanged("ColumnSpan");
            }
        }

        public int RowSpan
        {
            get => _rowSpan;
            set
            {
                _rowSpan = value;
                OnPropertyChanged("RowSpan");
            }
        }

        /// <summary>
        /// Position of this camera control among the grid's controls, separate from row and column.
        /// </summary>
        public int Index
        {
            get => _index;
            set
            {
                _index = value;
                OnPropertyChanged("Index");
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public CameraGridItem(ICameraBaseViewModel content, int column, int row, int columnSpan, int rowSpan, int index)
        {
            Content = content;
            Column = column;
            Row = row;
            ColumnSpan = columnSpan;
            RowSpan = rowSpan;
            Index = index;
        }
    }
}
