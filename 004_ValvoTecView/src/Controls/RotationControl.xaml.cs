/*
 * Rotates the inner Spinner element to match the Angle property, which the user sets by dragging
 * an ellipse around the control's centre. Mouse down captures the mouse and starts a drag, and
 * each move turns the pointer position into an angle. Mouse up releases capture and raises
 * AngleChanged. Every Angle change, whether from dragging or from a binding, goes through
 * OnAngleChanged to Rotate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ValvoTec.View.Controls
{
    public partial class RotationControl : UserControl
    {
        public static readonly DependencyProperty ItemProperty = DependencyProperty.Register("Item", typeof(object), typeof(RotationControl), new PropertyMetadata((PropertyChangedCallback)null));
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(RotationControl), new PropertyMetadata(OnAngleChanged));
        public static readonly DependencyProperty IsShowingThumbProperty = DependencyProperty.Register("IsShowingThumb", typeof(bool), typeof(RotationControl), new PropertyMetadata(false));

        public object Item
        {
            get { return GetValue(ItemProperty); }
            set { SetValue(ItemProperty, value); }
        }

        public double Angle
        {
            get { return (double)GetValue(AngleProperty); }
            set { SetValue(AngleProperty, value); }
        }

        public bool IsShowingThumb
        {
            get { return (bool)GetValue(IsShowingThumbProperty); }
            set { SetValue(IsShowingThumbProperty, value); }
        }


        /// <summary>
        /// Raised only when a drag ends, not on every Angle change, so listeners get one
        /// notification per gesture while Angle updates continuously during it.
        /// </summary>
        public event EventHandler AngleChanged;

        public RotationControl()
        {
            InitializeComponent();
        }

        private static void OnAngleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RotationControl item = sender as RotationControl;

            if (item != null)
                item.Rotate(item.Angle);
        }

        /// <summary>
        /// True between mouse down and mouse up on the ellipse; move events are ignored otherwise.
        /// </summary>
        private bool _dragging = false;

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(sender as UIElement);

            e.Handled = true;

            _dragging = true;
        }

        private void Ellipse_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragging)
            {
                var position = Mouse.GetPosition(this);

                // Measures the vector from the pointer to the control centre. A pointer straight
                // left of centre gives 0 degrees, straight right gives 180, and directly above
                // centre gives 90, because screen Y grows downward.
                double d = System.Math.Atan2(this.ActualHeight / 2.0 - position.Y, this.ActualWidth / 2.0 - position.X);

                Angle = d * (180.0 / System.Math.PI);

                e.Handled = true;
            }
        }

        private void Ellipse_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);

            e.Handled = true;

            _dragging = false;

            if (AngleChanged != null)
                AngleChanged(this, new EventArgs());
        }

        private void Rotate(double angle)
        {
            RotateTransform rotation = new RotateTransform(angle);
            // A layout transform, unlike a render transform, makes layout account for the rotated
            // bounds.
            Spinner.LayoutTransform = rotation;
        }
    }
}
