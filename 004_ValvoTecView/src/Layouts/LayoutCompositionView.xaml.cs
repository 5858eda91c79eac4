/*
 * Code-behind for a layout-composition window: it hands cell mouse-down and drop events, with the
 * window's DataContext, to CameraGridCells, and puts the plan title caret after its text.
 */
using ValvoTec.View.Styles;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValvoTec.View.Visualization;

namespace ValvoTec.View.Layouts
{
    /// <summary>
    /// Interaction logic for LayoutCompositionView.xaml
    /// </summary>
    public partial class LayoutCompositionView : BaseWindow
    {
        public LayoutCompositionView()
        {
            InitializeComponent();
        }

        private void Cell_PreviewMouseDown(object sender, MouseButtonEventArgs e) => CameraGridCells.Select(DataContext, sender);

        private void Cell_Drop(object sender, DragEventArgs e) => CameraGridCells.Drop(DataContext, sender, e);

        private void planTitleTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            // With the caret after the last character, typing adds to the loaded title rather than
            // starting at its front.
            planTitleTextBox.CaretIndex = ((TextBox)sender).Text.Length;
        }
    }
}
