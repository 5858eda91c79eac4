/*
 * Shows a visualization view model in a borderless maximized window placed at stored bounds. The
 * window can leave fullscreen in two ways: the user presses Escape, or the view model's
 * IsFullscreen becomes false. Both paths clear the setup's flag, ask ViewManager to restore using
 * the stored index and grid setup, and then close the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ValvoTec.Model;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.View.Styles;
using System.ComponentModel;

namespace ValvoTec.View.GridFullscreen
{
    /// <summary>
    /// Interaction logic for GridFullscreenView.xaml
    /// </summary>
    public partial class GridFullscreenView : Window
    {

        private int _visualizationIndex;
        private int _LicensePlate;
        private int _i;
        private readonly WindowSetup _windowSetup;
        private readonly IVisualizationWindowViewModel _viewModel;
        private readonly List<List<CameraGridSetup>> _gridSetup;
        public GridFullscreenView(WindowSetup windowSetup, int i, IVisualizationWindowViewModel model, List<List<CameraGridSetup>> gridSetup)
        {
            InitializeComponent();

            _windowSetup = windowSetup;
            _i = i;
            _gridSetup = gridSetup;

            _viewModel = model;

            SourceInitialized += GridFullscreen_SourceInitialized;
            DataContext = _viewModel;
            PreviewKeyDown += new KeyEventHandler(HandleEsc);

            ((INotifyPropertyChanged)DataContext).PropertyChanged += (sender, args) =>
            {
                if (!args.PropertyName.Equals("IsFullscreen"))
                {
                    return;
                }

                if (!_viewModel.IsFullscreen)
                {
                    var instance = ViewManager.Instance;

                    _windowSetup.isFullscreen = false;
                    // Follows the same order as the Escape path: clear the flag, restore, then
                    // close.
                    instance.RestoreFullscreen(_i, _gridSetup);

                    this.Close();
                }
            };
        }

        void GridFullscreen_SourceInitialized(object sender, EventArgs e)
        {
            // The bounds are applied before maximizing so that the window maximizes onto the
            // monitor that contains those bounds.
            Left = _windowSetup.Left;
            Top = _windowSetup.Top;
            Width = _windowSetup.Width;
            Height = _windowSetup.Height;
            this.WindowState = System.Windows.WindowState.Maximized;
            this.WindowStyle = System.Windows.WindowStyle.None;
        }

        /// <summary>
        /// Escape follows the same restore-and-close sequence as the view model turning
        /// IsFullscreen off; other keys pass through untouched.
        /// </summary>
        private void HandleEsc(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                var instance = ViewManager.Instance;

                _windowSetup.isFullscreen = false;

                instance.RestoreFullscreen(_i, _gridSetup);
                this.Close();
            }
        }
    }
}
