using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValvoTec.Model;

namespace ValvoTec.View.DeviceSettings
{
    /// <summary>
    /// One day of a schedule: a row of cells (the DiaryDateTime items of its view model's CustomDateTimes). A press
    /// on a cell starts a stroke that sets PeriodType on the cells it crosses, or clears it when the pressed cell
    /// had it; InitialPoint and EndPoint are the cells where the stroke began and where it is now.
    /// </summary>
    public partial class DiaryControl : UserControl
    {
        public static readonly DependencyProperty PeriodTypeProperty = DependencyProperty.Register(nameof(PeriodType), typeof(PeriodType), typeof(DiaryControl),
            new PropertyMetadata(PeriodType.Normal));

        private bool _isPressed;

        public DiaryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The kind of period this row's strokes set.
        /// </summary>
        public PeriodType PeriodType
        {
            get => (PeriodType)GetValue(PeriodTypeProperty);
            set => SetValue(PeriodTypeProperty, value);
        }

        public int InitialPoint { get; private set; }

        public int EndPoint { get; private set; }

        /// <summary>
        /// True while the stroke sets the period, false while it clears it.
        /// </summary>
        public bool IsAdding { get; private set; }

        public void timeline_MouseDown(object sender, MouseButtonEventArgs e)
        {
            int cell = CellUnderMouse();
            if (cell < 0)
            {
                return;
            }
            _isPressed = true;
            InitialPoint = cell;
            EndPoint = cell;
            IsAdding = !((DiaryDateTime)timeline.Items[cell]).GetValue(PeriodType);
            PaintStroke();
        }

        public void timeline_MouseMove(object sender, MouseEventArgs e)
        {
            int cell = CellUnderMouse();
            if (_isPressed && cell >= 0)
            {
                EndPoint = cell;
                PaintStroke();
            }
        }

        public void timeline_MouseUp(object sender, MouseButtonEventArgs e)
        {
            _isPressed = false;
        }

        /// <summary>
        /// The cell under the mouse, the first or last one when it is beyond an end, -1 when there are none.
        /// </summary>
        private int CellUnderMouse()
        {
            int count = timeline.Items.Count;
            if (count == 0 || ActualWidth <= 0)
            {
                return -1;
            }
            int cell = (int)Math.Floor(Mouse.GetPosition(this).X / (ActualWidth / count));
            return Math.Max(0, Math.Min(count - 1, cell));
        }

        /// <summary>
        /// Only cells that change are written, so each keeps in WasChecked its value from before the stroke.
        /// </summary>
        private void PaintStroke()
        {
            for (int i = Math.Min(InitialPoint, EndPoint); i <= Math.Max(InitialPoint, EndPoint); i++)
            {
                var cell = (DiaryDateTime)timeline.Items[i];
                if (cell.GetValue(PeriodType) != IsAdding)
                {
                    cell.SetValue(PeriodType, IsAdding);
                }
            }
        }
    }
}
