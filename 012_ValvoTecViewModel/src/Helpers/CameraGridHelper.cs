using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Layouts;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;

namespace ValvoTec.ViewModel.Helpers
{
    class CameraGridHelper
    {
        /// <summary>
        /// Method to put each camera display item to an appropriate cell of the grid
        /// with respect to ordered empty cells (regarding their sizes in the grid)
        /// and returning the filled ones
        /// </summary>
        /// <param name="layout"></param>
        /// <param name="cameraGridList"></param>
        /// <returns></returns>
        public static List<CameraGridItem> SetItemsToFitLayout(Layout layout, ObservableCollection<CameraGridItem> cameraGridList)
        {
            // Items are placed in ascending Index order, and sorting into a new list leaves the
            // order of the caller's collection untouched.
            var camGridList = cameraGridList.OrderBy(i => i.Index).ToList();
            var occupiedGrids = new List<CameraGridItem>();
            int index = 0;
            // Iterating on horizontal direction
            for(int r=0; r<layout.RowSize; r++)
            {
                // Iterating on vertical direction
                for(int c=0; c<layout.ColumnSize; c++)
                {
                    // break if we run out of camDisplay
                    if (index >= camGridList.Count)
                        break;

                    // skipping the merged cells
                    if (r != 0 && !layout.RowSeparator[r-1][c])
                        continue;

                    // determine row and column span
                    int rowSpan = 1, colNumber = 1;
                    // The column merge loop below advances c itself, so the starting column is
                    // saved first; the outer c++ then resumes after the merged span.
                    var colInitialIndex = c;

                    // find all cells in the same column that are merged to the current one
                    for (int rowIndex = r; rowIndex < layout.RowSize - 1 && !layout.RowSeparator[rowIndex][c]; rowIndex++, rowSpan++) { }

                    // find all cells in the same row that are merged to the current one
                    for (; c < layout.ColumnSize - 1 && !layout.ColumnSeparator[r][c]; c++, colNumber++) { }

                    // setting camGridItem properties
                    camGridList[index].Column = colInitialIndex;
                    camGridList[index].Row = r;
                    camGridList[index].ColumnSpan = colNumber;
                    camGridList[index].RowSpan = rowSpan;
                    camGridList[index].Content.Activate();
                    occupiedGrids.Add(camGridList[index]);
                    index++;
                }
            }
            //Hide remains
            for(;index < camGridList.Count;index++)
            {
                // Leftover items all get the same position and a span of 1, and are deactivated so
                // they are left out of the returned list.
                camGridList[index].Column = 9;
                camGridList[index].Row = 9;
                camGridList[index].ColumnSpan = 1;
                camGridList[index].RowSpan = 1;
                camGridList[index].Content.Deactivate();
            }
            // Holds only the placed items; when there are more cells than items, the extra cells
            // stay empty.
            return occupiedGrids;
        }

        public static void ExpandCameraDisplay(ICameraBaseViewModel display, ObservableCollection<CameraGridItem> cameraGridList)
        {
            // Only items whose Content equals the display are expanded; if none match, every item
            // is moved away.
            foreach (var camGridItem in cameraGridList)
                if (display.Equals(camGridItem.Content))
                {
                    camGridItem.Column = 0;
                    camGridItem.Row = 0;
                    // The span is fixed at 8 whatever the layout's RowSize or ColumnSize.
                    camGridItem.ColumnSpan = 8;
                    camGridItem.RowSpan = 8;
                }
                else
                {
                    camGridItem.Column = 9;
                    camGridItem.Row = 9;
                    camGridItem.ColumnSpan = 1;
                    camGridItem.RowSpan = 1;
                }    
        }
    }
}
