/*
 * Lets the user drag a rectangle over a grid of cells and hands the covered cell range to a
 * RegionSelectorViewModel. MouseDown anchors selectionBox and captures the mouse, MouseMove
 * resizes the box kept inside mainGrid, and MouseUp hides it and turns its corners into row and
 * column indexes. The cell size comes from the UniformGrid stored by container_Loaded, divided by
 * the view model's Columns and Rows, so that handler must have run before a selection ends.
 */
using System;
using ValvoTec.ViewModel.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ValvoTec.View.Controls
{
    /// <summary>
    /// RegionSelector.xaml 的交互逻辑
    /// </summary>
    public partial class RegionSelector : UserControl
    {


        /// <summary>
        /// Set by container_Loaded; its actual size is the pixel area that MouseUp divides into
        /// cells.
        /// </summary>
        UniformGrid _itemsPanel;
        /// <summary>
        /// True between press and release; MouseMove and MouseUp do nothing outside that span.
        /// </summary>
        private bool mouseDown = false;

        private Point mouseDownPos;
        public RegionSelector()
        {
            InitializeComponent();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            mouseDown = true;
            mouseDownPos = e.GetPosition(mainGrid);
            // Capture keeps MouseMove and MouseUp arriving when the pointer leaves the grid, which
            // is why MouseMove handles positions outside it.
            mainGrid.CaptureMouse();

            Canvas.SetLeft(selectionBox, mouseDownPos.X);
            Canvas.SetTop(selectionBox, mouseDownPos.Y);
            selectionBox.Width = 0;
            // A click with no movement leaves a zero-size box, so MouseUp computes the same cell
            // for start and end.
            selectionBox.Height = 0;

            selectionBox.Visibility = Visibility.Visible;
        }

        private void Grid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (mouseDown)
            {
                mouseDown = false;
                mainGrid.ReleaseMouseCapture();

                selectionBox.Visibility = Visibility.Collapsed;
                Point mouseUp = e.GetPosition(mainGrid);


                // A hard cast: DataContext must be a RegionSelectorViewModel or the release
                // throws.
                var motionRegion = (RegionSelectorViewModel)DataContext;

                // Without a region the drag is dropped after the box is already hidden.
                if (motionRegion.MotionRegion == null)
                    return;

                //Column与Row的宽高比例

                var columnRatio = _itemsPanel.ActualWidth / motionRegion.Columns;
                // Pixels per cell: a 440-wide panel with 22 columns gives 20, so a press at X = 65
                // maps to 65 / 20 = 3.25, truncated to column 3.
                var rowRatio = _itemsPanel.ActualHeight / motionRegion.Rows;


                //计算起始点横纵坐标
                var startX = Truncate(mouseDownPos.X / columnRatio);
                var startY = Truncate(mouseDownPos.Y / rowRatio);

                //选择框左上角的横坐标与纵坐标
                var canvasStartX = Truncate(Canvas.GetLeft(selectionBox) / columnRatio);
                // Equal to the press cell when dragging right or down; when dragging left or up
                // the box's top-left follows the pointer, so these differ from startX and startY.
                var canvasStartY = Truncate(Canvas.GetTop(selectionBox) / rowRatio);


                //选择框右下角的横坐标与纵坐标
                var canvasEndX = Truncate((Canvas.GetLeft(selectionBox) + selectionBox.Width) / columnRatio);
                // Uses the box's far edge, e.g. left 60 and width 100 at 20 px per cell gives 160
                // / 20 = column 8.
                var canvasEndY = Truncate((Canvas.GetTop(selectionBox) + selectionBox.Height) / rowRatio);


                // The view model toggles the boxed screen cells, mapped to its own (mirrored) columns.
                motionRegion.SelectScreenCells(startY, startX, canvasStartY, canvasStartX, canvasEndY, canvasEndX);


            }
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (mouseDown)
            {
                var mousePos = e.GetPosition(mainGrid);

                #region 计算selectionBox左上角坐标与宽高

                // Dragging right keeps the left edge at the press point; dragging left moves it to
                // the pointer and measures the width back to the press point.
                if (mouseDownPos.X < mousePos.X)
                {
                    Canvas.SetLeft(selectionBox, mouseDownPos.X);

                    if (mousePos.X >= mainGrid.ActualWidth)
                        selectionBox.Width = mainGrid.ActualWidth - 0.0100 - mouseDownPos.X;
                    else
                        selectionBox.Width = mousePos.X - mouseDownPos.X;

                }
                else
                {
                    // A pointer past the left edge pins the box to 0, covering everything from the
                    // edge to the press point.
                    if (mousePos.X <= 0)
                    {
                        Canvas.SetLeft(selectionBox, 0);
                        selectionBox.Width = mouseDownPos.X;
                    }
                    else
                    {
                        Canvas.SetLeft(selectionBox, mousePos.X);
                        selectionBox.Width = mouseDownPos.X - mousePos.X;
                    }

                }


                // The vertical extent follows the same rules as the horizontal one, using
                // ActualHeight and Y.
                if (mouseDownPos.Y < mousePos.Y)
                {
                    Canvas.SetTop(selectionBox, mouseDownPos.Y);


                    if (mousePos.Y >= mainGrid.ActualHeight)
                        selectionBox.Height = mainGrid.ActualHeight - 0.0100 - mouseDownPos.Y;
                    else
                        selectionBox.Height = mousePos.Y - mouseDownPos.Y;
                }
                else
                {
                    if (mousePos.Y <= 0)
                    {
                        Canvas.SetTop(selectionBox, 0);
                        selectionBox.Height = mouseDownPos.Y;
                    }
                    else
                    {
                        Canvas.SetTop(selectionBox, mousePos.Y);
                        selectionBox.Height = mouseDownPos.Y - mousePos.Y;
                    }

                }

                #endregion
            }
        }

        private void container_Loaded(object sender, RoutedEventArgs e)
        {
            // Width and Height are NaN when not set explicitly, which leaves the panel auto-sized;
            // otherwise it takes this control's explicit size.
            _itemsPanel = sender as UniformGrid;
            //让背景铺满Grid面板
            _itemsPanel.Width = this.Width;
            _itemsPanel.Height = this.Height;
        }

        private int Truncate(double x)
        {
            // Math.Truncate rounds toward zero, so 3.9 gives 3 and -0.5 gives 0, and
            // Convert.ToInt32 then receives a whole number.
            return Convert.ToInt32(Math.Truncate(x));
        }
    }
}
