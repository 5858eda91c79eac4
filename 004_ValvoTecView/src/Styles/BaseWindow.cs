/*
 * A WPF window base class that opens centred on screen and lets the template borders named
 * PART_DRAGBORDER and PART_TITLEBAR move the window. A double click on those borders toggles
 * maximize, and dragging a maximized window past a threshold restores it under the pointer. Mouse
 * handlers share the drag flags and the press point. IsDialog records whether the window was
 * opened through this class's ShowDialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace ValvoTec.View.Styles
{
    /// <summary>
    /// Referencias:
    /// http://www.informit.com/articles/article.aspx?p=1535221&seqNum=8
    /// http://www.wpftutorial.net/customwindow.html
    /// https://www.codeproject.com/Articles/816944/Drag-and-Drop-Multiple-Tabs-Multiple-Windows
    /// </summary>
    public class BaseWindow : Window
    {
        /// <summary>
        /// Distance the pointer must move from the press point, on either axis, before a maximized
        /// window is restored for dragging.
        /// </summary>
        const double DragThresh = 30;
        /// <summary>
        /// _isDragging is set by a left press on a drag border and cleared by a move without it;
        /// _isMouseRightDown is set by a right press and cleared by the next left release, and
        /// blocks the restore path meanwhile.
        /// </summary>
        bool _isDragging, _isMouseRightDown;
        /// <summary>
        /// Pointer position at the last left press on a drag border, taken relative to the window's
        /// root.
        /// </summary>
        Point startPoint;

        public bool IsDialog { get; set; }

        public BaseWindow()
        {
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.MouseRightButtonDown += new MouseButtonEventHandler(BaseWindow_MouseRightButtonDown);
            this.MouseLeftButtonUp += new MouseButtonEventHandler(BaseWindow_MouseLeftButtonUp);
        }

        private void BaseWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isMouseRightDown)
                _isMouseRightDown = false;
        }

        private void BaseWindow_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right press cancels any drag in progress, so the following moves take the reset
            // branch until a new left press.
            _isDragging = false;
            _isMouseRightDown = true;
        }

        /// <summary>
        /// Template parts exist only once the template is applied, so the border handlers are
        /// attached here.
        /// </summary>
        public override void OnApplyTemplate()
        {
            AttachDraggableBorderEvents("PART_DRAGBORDER");
            AttachDraggableBorderEvents("PART_TITLEBAR");
            base.OnApplyTemplate();
        }

        void AttachDraggableBorderEvents(string partName)
        {
            // A part that is missing or is not a Border gives null and is skipped.
            var titlebar = this.GetTemplateChild(partName) as Border;
            if (titlebar != null)
            {
                titlebar.MouseLeftButtonDown += new MouseButtonEventHandler(Border_Click);
                titlebar.MouseMove += new MouseEventHandler(Border_MouseMove);
            }
        }

        public virtual void Border_Click(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(null);
            // A double click toggles only between Normal and Maximized and leaves Minimized alone;
            // with NoResize a double click falls through and drags instead.
            if (e.ClickCount >= 2 && ResizeMode != ResizeMode.NoResize)
            {
                switch (WindowState)
                {
                    case WindowState.Normal:
                        WindowState = WindowState.Maximized;
                        break;
                    case WindowState.Maximized:
                        WindowState = WindowState.Normal;
                        break;
                }
            }
            else
            {
                this.DragMove();
                // Set after DragMove so that later moves with the left button held can still
                // restore a maximized window.
                _isDragging = true;
            }
        }

        public void Border_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && _isDragging)
            {
                // Moving 40 units right of the press point gives diff.X = -40, whose absolute
                // value passes the threshold of 30.
                Vector diff = startPoint - e.GetPosition(null);
                {
                    if (WindowState == WindowState.Maximized && (Math.Abs(diff.X) > DragThresh || Math.Abs(diff.Y) > DragThresh))
                    {
                        if (!_isMouseRightDown)
                        {
                            var mousePosWindow = e.GetPosition(this);
                            // Pointer at X 480 in a 1920-wide window gives 0.25, so Left is placed
                            // to keep the pointer a quarter of the way across and Top keeps its
                            // distance from the top edge.
                            var percentHorizontal = mousePosWindow.X / this.ActualWidth;
                            // Screen position is taken before restoring, since the window's
                            // coordinates change with its state.
                            var mousePosScreen = this.PointToScreen(mousePosWindow);
                            WindowState = WindowState.Normal;
                            Left = mousePosScreen.X - percentHorizontal * this.ActualWidth;
                            Top = mousePosScreen.Y - mousePosWindow.Y;
                            DragMove();
                            _isDragging = true;
                        }
                    }
                }
            }
            else
            {
                _isDragging = false;
            }
        }

        /// <summary>
        /// Because this hides Window.ShowDialog with new, IsDialog is set only when the call goes
        /// through a BaseWindow-typed reference; the same holds for Show below.
        /// </summary>
        public new bool? ShowDialog()
        {
            IsDialog = true;
            return base.ShowDialog();
        }

        public new void Show()
        {
            IsDialog = false;
            base.Show();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Cleared on close so the flag does not stay true after the dialog ends.
            IsDialog = false;
            base.OnClosed(e);
        }
    }
}
