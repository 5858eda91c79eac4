/*
 * Assigns grid positions to camera items, changing each item in place. ArrangeItems scans a
 * Layout's cells row by row and, in Index order, gives each region not split by separators to one
 * item as its row, column and spans, activating it and returning the placed items. Leftover items
 * go to row 9, column 9 and are deactivated. ExpandSelectedItem gives the selected camera an 8 by
 * 8 span at the origin and moves every other item to row 9, column 9.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValvoTec.Model.Layouts;
using ValvoTec.Core.Wrappers;
using ValvoTec.Core.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace CameraGridLayout
{
    internal class CameraGridArranger
    {
        public static List<CameraGridItem> ArrangeItems(Layout layout, ObservableCollection<CameraGridItem> items)
        {
            // The lowest Index fills the first region found, scanning left to right and top to
            // bottom.
            var orderedList = items.OrderBy(i => i.Index).ToList();
            var gridItems = new List<CameraGridItem>();

            var orderedListIndex = 0;
            for (var rowIndex = 0; rowIndex < layout.RowSize; rowIndex++)
            {
                for (var columnIndex = 0; columnIndex < layout.ColumnSize; columnIndex++)
                {

                    // This only ends the inner loop, so each later row breaks at once.
                    if (orderedListIndex >= orderedList.Count)
                    {
                        break;
                    }

                    // A region starts only in row 0 or below a set separator; other cells belong
                    // to a region above and are skipped.
                    if (rowIndex == 0 || layout.RowSeparator[rowIndex - 1][columnIndex])
                    {
                        var currentRowSpan = 1;
                        var currentColumnSpan = 1;
                        var initialIndex = columnIndex;

                        var aux_rowIndex = rowIndex;
                        // For example, RowSize 3 with RowSeparator[0][c] false and [1][c] true
                        // gives a span of 2.
                        while (aux_rowIndex < layout.RowSize - 1 && !layout.RowSeparator[aux_rowIndex][columnIndex])
                        {
                            currentRowSpan++;
                            aux_rowIndex++;
                        }

                        // Advancing columnIndex makes the for loop skip merged columns; with
                        // ColumnSize 3 and ColumnSeparator[r] = {false, true}, span is 2 and the
                        // next region starts at column 2.
                        while (columnIndex < layout.ColumnSize - 1 && !layout.ColumnSeparator[rowIndex][columnIndex])
                        {
                            currentColumnSpan++;
                            columnIndex++;
                        }

                        orderedList[orderedListIndex].Column = initialIndex;
                        orderedList[orderedListIndex].Row = rowIndex;
                        orderedList[orderedListIndex].ColumnSpan = currentColumnSpan;
                        orderedList[orderedListIndex].RowSpan = currentRowSpan;
                        orderedList[orderedListIndex].Content.Activate();
                        gridItems.Add(orderedList[orderedListIndex]);
                        orderedListIndex++;
                    }
                }
            }

            // These items are left out of the returned list.
            for (; orderedListIndex < orderedList.Count; orderedListIndex++)
            {
                orderedList[orderedListIndex].Column = 9;
                orderedList[orderedListIndex].Row = 9;
                orderedList[orderedListIndex].ColumnSpan = 1;
                orderedList[orderedListIndex].RowSpan = 1;
                orderedList[orderedListIndex].Content.Deactivate();
            }

            return gridItems;
        }

        public static void ExpandSelectedItem(ICameraBaseViewModel selected, ObservableCollection<CameraGridItem> items)
        {
            foreach (CameraGridItem item in items)
            {
                // Every item's position is overwritten, whether it matches or not.
                if (selected.Equals(item.Content))
                {
                    item.Column = 0;
                    item.Row = 0;
                    item.ColumnSpan = 8;
                    item.RowSpan = 8;
                }
                else
                {
                    item.Column = 9;
                    item.Row = 9;
                    item.ColumnSpan = 1;
                    item.RowSpan = 1;
                }
            }
        }
    }
}
