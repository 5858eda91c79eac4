/*
 * Shows a paged tutorial in a tab control. Each page's screenshot is loaded from a pack resource
 * whose file name carries the language tag of the default thread culture. The down and up buttons
 * step between pages.
 */
using System.Globalization;
using System.Windows;
using ValvoTec.Core.Utils;
using ValvoTec.View.Styles;

namespace ValvoTec.View.Playback
{
    public partial class PlaybackTutorialModalView : BaseWindow
    {
        public PlaybackTutorialModalView()
        {
            this.InitializeComponent();
            // The tag goes between the base name and the extension, giving names like
            // search-screen.{tag}.png.
            var language = LocalizationUtils.GetLanguageTagFromCultureName(CultureInfo.DefaultThreadCurrentCulture.Name);

            SearchScreenImage.Source = new System.Windows.Media.Imaging.BitmapImage(
                new System.Uri($"pack://application:,,,/ValvoTec;component/Images/PlaybackTutorial/search-screen.{language}.png")
            );

            TimelineScreenImage.Source = new System.Windows.Media.Imaging.BitmapImage(
                new System.Uri($"pack://application:,,,/ValvoTec;component/Images/PlaybackTutorial/timeline-screen.{language}.png")
            );

            BackupScreenImage.Source = new System.Windows.Media.Imaging.BitmapImage(
                new System.Uri($"pack://application:,,,/ValvoTec;component/Images/PlaybackTutorial/backup-screen.{language}.png")
            );
        }

        private void DownButton_Click(object sender, RoutedEventArgs e)
        {
            // Stops at the first page, index 0.
            if (tabControl.SelectedIndex > 0)
            {
                tabControl.SelectedIndex--;
            }
        }

        private void UpButton_Click(object sender, RoutedEventArgs e)
        {
            // Stops at index 2, the page that the third image fills.
            if (tabControl.SelectedIndex < 2)
            {
                tabControl.SelectedIndex++;
            }
        }
    }
}
