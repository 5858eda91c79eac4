/*
 * A window whose DataGrid chooses between two edit modes: a double-click on the column displayed
 * first turns on preset editing, one on the column displayed second turns on time editing. Getting
 * focus on a cell starts editing its row. Both modes are plain flags that raise PropertyChanged so
 * bindings can follow them; this file only ever sets them to true.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValvoTec.View.Styles;

namespace ValvoTec.View.Controls
{
    /// <summary>
    /// PtzPlanListView.xaml 的交互逻辑
    /// </summary>
    public partial class PtzPlanListView : BaseWindow, INotifyPropertyChanged
    {
        #region Fields

        private bool _isInEditPresetMode;
        private bool _isInEditTimeMode;

        #endregion Fields

        #region Constructors

        public PtzPlanListView()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value does not change.
        /// </summary>
        public bool IsInEditPresetMode
        {
            get => _isInEditPresetMode;
            set
            {
                _isInEditPresetMode = value;
                OnPropertyChanged(nameof(IsInEditPresetMode));
            }
        }

        public bool IsInEditTimeMode
        {
            get => _isInEditTimeMode;
            set
            {
                _isInEditTimeMode = value;
                OnPropertyChanged(nameof(IsInEditTimeMode));
            }
        }

        #endregion Properties

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged

        /// <summary>
        /// DisplayIndex is the column's visual position, so if columns are reordered the mode
        /// follows the position, not the column. A double-click with no current column, or on any
        /// column after the second, changes neither mode.
        /// </summary>
        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            //判断双击是预置位还是时间
            if (dataGrid != null && dataGrid.CurrentColumn != null && dataGrid.CurrentColumn.DisplayIndex == 0)
            {
                IsInEditPresetMode = true;
              
            }
            else if (dataGrid != null && dataGrid.CurrentColumn != null && dataGrid.CurrentColumn.DisplayIndex == 1)
            {
                IsInEditTimeMode = true;
            }
        }

        /// <summary>
        /// The exact type test means a subclass of DataGridCell as focus source does not start an
        /// edit.
        /// </summary>
        private void DataGrid_GotFocus(object sender, RoutedEventArgs e)
        {
            //Lookup for the source to be DataGridCell
            if (e.OriginalSource.GetType() == typeof(DataGridCell))
            {
                //Starts the Edit on the row;
                ((DataGrid)sender).BeginEdit(e);
            }
        }
    }
}
