/*
 * Moves this control's content into a borderless, maximized window owned by the host window while
 * IsFullscreen is true, and moves it back when that window closes. The property callback routes
 * every change to ChangeFullscreen, which does nothing while the data context is a
 * VisualizationWindowViewModel reporting IsGridFullScreen. Any close, whether from IsFullscreen
 * turning false or from the user, goes through FullScreenWindowClosing, which returns the content,
 * clears the window field and asks the data context to exit full screen.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace ValvoTec.View.Controls
{
    public class FullscreenControl : UserControl
    {
        public static readonly DependencyProperty IsFullscreenProperty =
            DependencyProperty.Register("IsFullscreen", typeof(bool), typeof(FullscreenControl),
                                        new PropertyMetadata(OnIsFullscreenChanged));
        /// <summary>
        /// Non-null exactly while a full-screen window is open; ChangeFullscreen and
        /// FullScreenWindowClosing both use it as their guard.
        /// </summary>
        private Window _fullScreenWindow;
        /// <summary>
        /// Holds the control's content while it is displayed in the full-screen window.
        /// </summary>
        private object _content;
        public bool IsFullscreen
        {
            get { return (bool)GetValue(IsFullscreenProperty); }
            set { SetValue(IsFullscreenProperty, value); }
        }

        static void OnIsFullscreenChanged(DependencyObject sender,
                                      DependencyPropertyChangedEventArgs e)
        {
            (sender as FullscreenControl).ChangeFullscreen();
        }

        void ChangeFullscreen()
        {
            bool isDGridFullScreen = false;
            try
            {
                //全台各自主控需要的在区域和录像界面全屏
                isDGridFullScreen = (ViewModel.Visualization.VisualizationWindowViewModel)DataContext != null
                                && ((ViewModel.Visualization.VisualizationWindowViewModel)DataContext).IsGridFullScreen;
            }
            catch (System.InvalidCastException)
            {
                //FullscreenControl绑定WpfPlayer的DataContext不是VisualizationWindowViewModel
                //不处理
                isDGridFullScreen = false;
            }

            // While the grid view model is in its own full screen, a change of IsFullscreen
            // neither opens nor closes the window.
            if (!isDGridFullScreen)
            {
                if (IsFullscreen)
                {
                    // A repeated true while a window is already open is ignored, so there is never
                    // a second window.
                    if (_fullScreenWindow == null)
                    {
                        _fullScreenWindow = new Window();
                        _fullScreenWindow.Closing += FullScreenWindowClosing;
                        _content = Content;
                        // A WPF element can have only one logical parent, so the content must
                        // leave this control before the window takes it.
                        Content = null;
                        _fullScreenWindow.Owner = System.Windows.Window.GetWindow(this);
                        _fullScreenWindow.Content = _content;
                        // The grid's bindings read the tab's view model, as they did in the control.
                        _fullScreenWindow.DataContext = DataContext;
                        _fullScreenWindow.WindowStyle = WindowStyle.None;
                        _fullScreenWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        _fullScreenWindow.SourceInitialized += (s, a) => { _fullScreenWindow.WindowState = WindowState.Maximized; };
                        _fullScreenWindow.ResizeMode = ResizeMode.NoResize;
                        _fullScreenWindow.Show();

                        _fullScreenWindow.Activate();
                        Content = null;
                    }
                }
                else if (_fullScreenWindow != null)
                {
                    // Close raises Closing, so the content is returned by FullScreenWindowClosing
                    // rather than here.
                    _fullScreenWindow.Close();
                }
            }

        }

        /// <summary>
        /// Runs for any close, including one by the user. The content returns, the view model leaves
        /// full screen, and the next change of IsFullscreen to true creates a new window.
        /// </summary>
        private void FullScreenWindowClosing(object sender, CancelEventArgs e)
        {
            if (_fullScreenWindow != null)
            {
                // The content is detached from the window first, for the same single-parent rule,
                // before it is put back into this control.
                _fullScreenWindow.Content = null;
                Content = _content;
                _fullScreenWindow = null;
                (DataContext as Core.ViewModel.Visualization.ICameraDisplayParent)?.ExitFullscreen();
            }
        }
    }
}
