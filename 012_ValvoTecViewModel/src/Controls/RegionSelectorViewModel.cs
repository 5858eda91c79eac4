/*
 * Keeps one grid of bits per motion region, with one BitArray per row, and lets the view read, set
 * and toggle cells of the region picked by SelectedRegion. Every cell access goes through Region,
 * which pads that region's rows up to Rows, so Rows and Columns should be set before cells are
 * used. Box selection mirrors columns, so view column c is grid column Columns-1-c. After each
 * change, RefreshComponent recounts marked regions, notifies bindings and raises OnGridSelection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ValvoTec.Core.Events;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.DeviceSettings;

namespace ValvoTec.ViewModel.Controls
{
    /// <summary>
    /// The grid of a motion region: Rows by Columns cells, each marked or not, of the region
    /// selected among MotionRegion.
    /// </summary>
    public class RegionSelectorViewModel : ViewModelBase, IRegionSelectorViewModel
    {
        // Kept as object so that loading the class does not need PresentationCore's brush type.
        private object _selectedColor;
        private int _selectedRegion;

        public SolidColorBrush MySelectedColor
        {
            get { return (SolidColorBrush)_selectedColor; }
            set { _selectedColor = value; OnPropertyChanged(); }
        }

        public int SelectedRegion
        {
            get { return _selectedRegion; }
            // Refreshing here makes bindings and listeners show the newly chosen region's cells.
            set { _selectedRegion = value; RefreshComponent(); }
        }

        public List<MotionRegion> MotionRegion { get; set; } = new List<MotionRegion>();
        public int Columns { get; set; }
        public int Rows { get; set; }
        public int CountSelectedRegions { get; set; }

        private BitArray[] Region
        {
            get
            {
                var region = MotionRegion.ElementAtOrDefault(SelectedRegion);
                if (region == null) return null;
                // A missing or short row array is rebuilt, keeping stored rows and adding new
                // BitArray(Columns) rows; with 2 stored rows and Rows=4, rows 0-1 are kept and
                // rows 2-3 start empty.
                if (region.Region == null || region.Region.Length < Rows)
                    region.Region = Enumerable.Range(0, Rows).Select(r => region.Region?.ElementAtOrDefault(r) ?? new BitArray(Columns)).ToArray();
                return region.Region;
            }
        }

        /// <summary>
        /// Row-major flattening: with Columns=8, index 19 is row 2, column 3.
        /// </summary>
        public List<bool> SelectedAreasList => Enumerable.Range(0, Rows * Columns).Select(i => GetPoint(i / Columns, i % Columns)).ToList();

        public event EventHandler<GridSelectionEventArgs> OnGridSelection;

        public bool GetPoint(int row, int column)
        {
            var region = Region;
            // No selected region, or a row or column past the grid, reads as unmarked instead of
            // throwing.
            return region != null && row < region.Length && column < region[row].Length && region[row][column];
        }

        public void SelectPoint(int row, int column, bool selected)
        {
            var region = Region;
            if (region != null && row < region.Length && column < region[row].Length)
                region[row][column] = selected;
        }

        /// <summary>
        /// Toggles the box of screen cells from (startRow, startColumn) to (endRow, endColumn), the
        /// region selector's mouse-up on the cells pressed and boxed.
        /// </summary>
        public void SelectScreenCells(int pressedRow, int pressedColumn, int startRow, int startColumn, int endRow, int endColumn)
        {
            // The pressed cell's state sets the whole box's new value: pressing a marked cell
            // clears the box, and pressing an unmarked one marks it.
            var isSelected = GetPoint(pressedRow, (Columns - 1) - pressedColumn);

            for (var i = startRow; i <= endRow; i++)
            {
                // With Columns=10, startColumn=2 and endColumn=4, j runs 7, 6, 5.
                for (var j = (Columns - 1) - startColumn; j >= ((Columns - 1) - endColumn); j--)
                {
                    SelectPoint(i, j, !isSelected);
                }
            }

            RefreshComponent();
        }

        public void RefreshComponent()
        {
            // Counts over every region, not just the selected one; a region counts once any row
            // has a set bit.
            CountSelectedRegions = MotionRegion.Count(r => r.Region != null && r.Region.Any(row => row.Cast<bool>().Any(b => b)));
            // An empty property name notifies every binding at once.
            OnPropertyChanged(string.Empty);
            OnGridSelection?.Invoke(this, new GridSelectionEventArgs { AnyGridSelected = SelectedAreasList.Any(b => b) });
        }

        public void ClearGridSelection()
        {
            // With no selected region nothing is cleared, but the refresh still runs.
            foreach (var row in Region ?? new BitArray[0]) row.SetAll(false);
            RefreshComponent();
        }
    }
}
