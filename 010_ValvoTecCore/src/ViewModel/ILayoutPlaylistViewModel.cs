/*
 * Declares a tab that manages layout playlists and their compositions: one selected playlist,
 * collections of playlists and compositions, commands to play, add and delete playlists, and
 * commands to add, edit, save and delete compositions.
 */
using ValvoTec.Model.Layouts;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    public interface ILayoutPlaylistViewModel : ITabViewModel
    {
        LayoutPlaylist SelectedLayoutPlaylist { get; set; }
        ObservableCollection<LayoutPlaylist> LayoutLists { get; set; }
        ObservableCollection<LayoutComposition> LayoutCompositions { get; set; }
        ICommand PlayLayoutPlaylist { get; }
        ICommand AddLayoutPlaylist { get; }
        ICommand DeleteLayoutPlaylist { get; }
        ICommand DeleteLayoutComposition { get; }
        ICommand EditLayoutComposition { get; }
        ICommand AddLayoutComposition { get; }
        ICommand SaveLayoutComposition { get; }
    }
}
