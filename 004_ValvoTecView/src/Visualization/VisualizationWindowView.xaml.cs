using ValvoTec.Core;
using System.Windows;
using System.Windows.Controls;

namespace ValvoTec.View.Visualization
{
    /// <summary>
    /// Interaction logic for VisualizationWindowView.xaml
    /// </summary>
    public partial class VisualizationWindowView : UserControl, ITabView
    {
        public string Icon { get; set; }
        public string Title { get; set; }
        public int Index { get; set; }


        public VisualizationWindowView(int index)
        {
            InitializeComponent();
            Icon = "../Images/icon-eye.png";
            Title = "VisualizationWindowTitle";
            Index = index;
        }

        /// <summary>
        /// Wired to MouseDown on the tree's border despite its name. While the tree is under 500
        /// units tall, both favourites panels are closed.
        /// </summary>
        private void DeviceTreeView_GotFocus(object sender, RoutedEventArgs e)
        {
            if (DeviceTreeView.ActualHeight < 500)
            {
                FavoritesToggle.IsChecked = false;
                ExitFavoritesToggle.IsChecked = false;

            }
        }


        /// <summary>
        /// Back is off on the first item and Next on the last; with zero or one item both are off,
        /// and with no selection both are on.
        /// </summary>
        private void FavoritesListView_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (FavoritesListView.Items.Count > 1)
            {
                if (FavoritesListView.SelectedIndex == 0)
                {
                    FavoriteBackButton.IsEnabled = false;
                    FavoriteNextButton.IsEnabled = true;

                }
                else if (FavoritesListView.SelectedIndex == FavoritesListView.Items.Count - 1)
                {
                    FavoriteBackButton.IsEnabled = true;
                    FavoriteNextButton.IsEnabled = false;
                }
                else
                {
                    FavoriteBackButton.IsEnabled = true;
                    FavoriteNextButton.IsEnabled = true;

                }
            }
            else
            {
                FavoriteBackButton.IsEnabled = false;
                FavoriteNextButton.IsEnabled = false;
            }
        }
    }
}
