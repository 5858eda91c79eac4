/*
 * Modal window for a new map that fits its map image in a zoom box and bases the zoom slider on
 * the fitted scale. An image update sets newImage and fits the image within widened limits. The
 * next completed zoom animation then narrows the limits and sets the slider range, and later zooms
 * leave them alone.
 */
using ValvoTec.View.Styles;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace ValvoTec.View.Maps
{
    public partial class NewMapModalView : BaseWindow
    {
        /// <summary>
        /// Set by an image update and cleared after the slider has been rebased once.
        /// </summary>
        private bool newImage;

        #region ctor

        public NewMapModalView()
        {
            InitializeComponent();
        }

        #endregion ctor

        #region Event Implimentions

        private void ZoomBox_AnimationCompleted(object sender, RoutedEventArgs e)
        {
            if (newImage)
            {
                UpdateSlider();
                newImage = false;
            }
        }

        private void MapImage_Updated(object sender, RoutedEventArgs e)
        {
            newImage = true;
            UpdateZoomBox();
        }

        /// <summary>
        /// Opens the limits to 1% and 100x of the current scale so FitToBounds is not clamped; the
        /// slider is set only after the fit animation ends.
        /// </summary>
        private void UpdateZoomBox()
        {
            double currentScale = ZoomBox.Scale;
            ZoomBox.MinScale = currentScale * 0.01;
            ZoomBox.MaxScale = currentScale * 100;
            ZoomBox.FitToBounds();
        }

        /// <summary>
        /// Sets the lowest zoom to the fitted scale and allows up to 10x, with ticks at multiples
        /// of it; for example, 0.25 gives a slider from 0.25 to 2.5.
        /// </summary>
        private void UpdateSlider()
        {
            double newScale = ZoomBox.Scale;
            double newScaleMax = (newScale * 10);
            ZoomBox.MinScale = newScale;
            ZoomBox.MaxScale = newScaleMax;
            ZoomSlider.TickFrequency = newScale;
            ZoomSlider.TickPlacement = TickPlacement.BottomRight;
            ZoomSlider.IsSnapToTickEnabled = true;
            ZoomSlider.Minimum = newScale;
            ZoomSlider.Maximum = newScaleMax;
        }

        private void ZoomBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Relies on the viewfinder being a Border whose Grid child contains an element named
            // ViewFinderDisplay.
            var viewfinderDisplay = ZoomBox.ViewFinder as System.Windows.Controls.Border;
            var child = viewfinderDisplay.Child as System.Windows.Controls.Grid;
            var displayInvisible = child.FindName("ViewFinderDisplay") as Xceed.Wpf.Toolkit.Zoombox.ZoomboxViewFinderDisplay;

            displayInvisible.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(108, 101, 118));
        }

        #endregion Event Implimentions
    }
}
