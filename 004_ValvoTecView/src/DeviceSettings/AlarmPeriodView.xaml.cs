/*
 * Handles mouse input on the DiaryControl timelines of the alarm-period window and passes each
 * press, and each later move during a drag, to the AlarmPeriodViewModel. The two flags share drag
 * state across the handlers: mouse down starts a drag, the first move after it only arms moving,
 * and mouse up ends the drag. When the view model reports an update, the interaction is closed at
 * once by calling both mouse-up handlers.
 */
using System;
using System.Windows;
using ValvoTec.View.Styles;
using ValvoTec.ViewModel.DeviceSettings;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    ///     Interaction logic for AlarmPeriodView.xaml
    /// </summary>
    public partial class AlarmPeriod : BaseWindow
    {
        private bool isMoving;
        private bool isDragging;
        public AlarmPeriod()
        {
            InitializeComponent();

        }
        private void DiaryControl_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A press resets isMoving, so the next move event only arms it and does not update the
            // view model.
            isDragging = true;
            isMoving = false;

            DiaryControl child = sender as DiaryControl;

            int clickedDiaryTime = GetClickedDiaryDateTime(child);

            // Tag must convert to an integer because it is passed as the control's index; the
            // control's InitialPoint and EndPoint are passed unchanged. A true result ends the
            // drag through both mouse-up handlers, so later moves skip the update.
            var doesUpdate = (this.DataContext as AlarmPeriodViewModel).UpdateDiaryControls(Convert.ToInt32(child.Tag), child.InitialPoint, child.EndPoint);
            if (doesUpdate)
            {
                child.timeline_MouseUp(sender, null);
                this.DiaryControl_MouseUp(sender, null);
            }
        }

        private int GetClickedDiaryDateTime(DiaryControl child)
        {
            Point p = System.Windows.Input.Mouse.GetPosition(child);

            // Timeline cells are taken as equal in width, for example 480 px over 24 items gives
            // 20 px each, and X = 105 then falls in cell 5.
            double cellWidth = child.ActualWidth / child.timeline.Items.Count;

            int clickedCellIndex = (int)Math.Floor(p.X / cellWidth);

            // Points left of or beyond the control are clamped to the first or last cell.
            if (clickedCellIndex < 0)
                clickedCellIndex = 0;
            else if (clickedCellIndex >= child.timeline.Items.Count)
                clickedCellIndex = child.timeline.Items.Count - 1;

            return clickedCellIndex;
        }

        private void DiaryControl_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // A move only updates once a previous move has set isMoving and the button press has
            // not yet been released.
            if (isMoving)
            {
                if (isDragging)
                {
                    DiaryControl child = sender as DiaryControl;

                    int clickedDiaryTime = this.GetClickedDiaryDateTime(child);

                    var doesUpdate = (this.DataContext as AlarmPeriodViewModel).UpdateDiaryControls(Convert.ToInt32(child.Tag), child.InitialPoint, child.EndPoint);
                    if (doesUpdate)
                    {
                        child.timeline_MouseUp(sender, null);
                        this.DiaryControl_MouseUp(sender, null);
                    }
                }
            }
            else
            {
                isMoving = true;
            }
        }

        private void DiaryControl_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            isDragging = false;
        }
    }
}
