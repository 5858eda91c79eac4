/*
 * Tab page that lists layout playlists and adds a new one named from a text box. It sets its own
 * tab icon path and title key, and maps ITabView's DataContext onto the control's.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;
using ValvoTec.Core;

namespace ValvoTec.View.Layouts
{
    /// <summary>
    /// Interação lógica para LayoutPlaylistView.xaml
    /// </summary>
    public partial class LayoutPlaylistView : UserControl, ITabView
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }

        public LayoutPlaylistView()
        {
            InitializeComponent();
            Icon = "../Images/icon-plans.png";
            Title = "VideosGridSequenceWindowTitle";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The text box is found by name from the clicked button's visual parent, and its text
            // is passed to AddLayoutButton's command.
            var grid = (VisualTreeHelper.GetParent((sender as Button)) as FrameworkElement);
            TextBox text = grid.FindName("newPlaylist") as TextBox;
            AddLayoutButton.Command.Execute(text.Text);
            // Cleared after the command runs so the next name starts empty.
            text.Text = "";
        }
      
        object ITabView.DataContext
        {
            get => DataContext;
            set => DataContext = value;
        }
    }
}
