/*
 * Lists the photos and recordings from the device service, and the plate events that have a
 * picture from the LPR service, all filtered by SearchKey. Search rebuilds all three lists and is
 * run after every change. Delete works on the item passed to its command or, when none is passed,
 * on the items ticked in the list; export always takes the ticked items. Editing saves a photo or
 * recording through the device service, and the folder opened or exported to comes from the view
 * manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.LocalMedia
{
    /// <summary>
    /// Local media tab: the photos, recordings and plate events kept on this computer, searched
    /// by name, sorted, opened, printed, exported to a folder and deleted.
    /// </summary>
    public class LocalMediaViewModel : TabViewModel, ILocalMediaViewModel
    {
        private readonly IDeviceService _deviceService;
        private readonly ILPRService _lprService;
        private readonly ISystemSettingsService _settingsService;
        private ObservableCollection<Photo> _photos;
        private ObservableCollection<Video> _videos;
        private ObservableCollection<LPREvent> _lprEvents;
        private int _numberOfColumns = 4;
        private bool _isExporting;
        private bool _isEditing;
        private LocalMediaSelector _checkedItem;

        public LocalMediaViewModel(IViewManager viewManager, IDeviceService deviceService, ILPRService lprService, ISystemSettingsService settingsService)
            : base(viewManager)
        {
            _deviceService = deviceService;
            _lprService = lprService;
            _settingsService = settingsService;
            // Every SortType value is offered; Search treats SortByName as sorting by name and any
            // other value as newest first.
            SortTypes = Enum.GetValues(typeof(SortType)).Cast<SortType>().ToList();
            // Loading in the constructor sets the collections before any command reads them.
            Search();
        }

        public ObservableCollection<Photo> Photos { get => _photos; set { _photos = value; OnPropertyChanged(); } }
        public ObservableCollection<Video> Videos { get => _videos; set { _videos = value; OnPropertyChanged(); } }
        public ObservableCollection<LPREvent> LPREvents { get => _lprEvents; set { _lprEvents = value; OnPropertyChanged(); } }
        public List<SortType> SortTypes { get; set; }
        public SortType SelectedSortType { get; set; }
        public string SearchKey { get; set; }
        public bool VideoTabSelected { get; set; }
        /// <summary>
        /// VideoTabSelected follows the tab and is true only for the recordings tab.
        /// </summary>
        public LocalMediaSelector CheckedItem { get => _checkedItem; set { _checkedItem = value; VideoTabSelected = value == LocalMediaSelector.Videos; OnPropertyChanged(); } }
        public int NumberOfColumns { get => _numberOfColumns; set { _numberOfColumns = value; OnPropertyChanged(); } }
        public bool IsExporting { get => _isExporting; set { _isExporting = value; OnPropertyChanged(); } }
        public bool IsEditing { get => _isEditing; set { _isEditing = value; OnPropertyChanged(); } }

        public ICommand SearchCommand => new DelegateCommand(o => Search());
        public ICommand EditCommand => new DelegateCommand(o => Edit(o));
        /// <summary>
        /// Cancelling reloads the lists from the services, replacing what the list showed while
        /// editing.
        /// </summary>
        public ICommand CancelEditCommand => new DelegateCommand(o => { IsEditing = false; Search(); });
        public ICommand DeletePhotoCommand => new DelegateCommand(o => Delete(Chosen(o, Photos, p => p.IsSelected), p => _deviceService.DeletePhoto(p)));
        public ICommand DeleteVideoCommand => new DelegateCommand(o => Delete(Chosen(o, Videos, v => v.IsSelected), v => _deviceService.DeleteVideo(v)));
        public ICommand StartDataExportCommand => new DelegateCommand(o => IsExporting = true);
        /// <summary>
        /// The export runs when export mode ends, using the items ticked while it was on.
        /// </summary>
        public ICommand StopDataExportCommand => new DelegateCommand(o => { Export(); IsExporting = false; });
        public ICommand OpenFileCommand => new DelegateCommand(o => OpenFile(o));
        public ICommand PrintCommand => new DelegateCommand(o => Print(o));
        // The local recording service's recordings (not local media) and an alarm's (stopped when the alarm ends) are their own to stop.
        public ICommand StopRecordingCommand => new DelegateCommand(o => { if (o is Video video && video.IsLocalMedia && video.Type != VideoType.Alarm) _deviceService.StopManualRecording(video); Search(); });
        public ICommand CancelRecordingCommand => new DelegateCommand(o => { if (o is Video video) _deviceService.StopAndDeleteRecording(video); Search(); });
        public ICommand StopPlaybackDownloadCommand => new DelegateCommand(async o => { if (o is Video video) await _deviceService.StopPlaybackDownload(video); Search(); });
        /// <summary>
        /// The parameter is a width in pixels, giving one column per 250: 1100 gives 4 columns, and
        /// 200 gives 0, which is raised to 1.
        /// </summary>
        public ICommand ChangeScreenWidthCommand => new DelegateCommand(o => NumberOfColumns = Math.Max(1, (int)(Convert.ToDouble(o) / 250)));
        public ICommand OpenFolderCommand => new DelegateCommand(o =>
        {
            var settings = _settingsService.GetCurrentSettings();
            // The plates' pictures are kept in the photo folder's LPR folder.
            _viewManager.OpenFolderDirectory(CheckedItem == LocalMediaSelector.Videos ? settings.RecordingDirectory
                : CheckedItem == LocalMediaSelector.Plates ? Path.Combine(settings.PhotoDirectory, "LPR") : settings.PhotoDirectory);
        });

        public void UncheckAllVideos()
        {
            foreach (var video in Videos)
                video.IsSelected = false;
        }

        public void Search()
        {
            // An empty key matches every name; otherwise the key must appear anywhere in the name,
            // ignoring case, and a null name matches only an empty key.
            bool Match(string name) => string.IsNullOrEmpty(SearchKey) || (name ?? "").IndexOf(SearchKey, StringComparison.OrdinalIgnoreCase) >= 0;
            var byName = SelectedSortType == SortType.SortByName;
            var photos = _deviceService.GetAllPhotos().Where(p => Match(p.Name));
            var videos = _deviceService.GetAllVideos().Where(v => Match(v.Name));
            // By name sorts A to Z; otherwise photos go by CreatedAt and recordings by
            // StartDateTime, newest first. Plate events keep the service's order.
            Photos = new ObservableCollection<Photo>(byName ? photos.OrderBy(p => p.Name) : photos.OrderByDescending(p => p.CreatedAt));
            Videos = new ObservableCollection<Video>(byName ? videos.OrderBy(v => v.Name) : videos.OrderByDescending(v => v.StartDateTime));
            LPREvents = new ObservableCollection<LPREvent>(_lprService.GetLPREventsWithPhoto().Where(e => Match(e.Plate)));
        }

        /// <summary>
        /// The item given, else the ones ticked in the list.
        /// </summary>
        private static List<T> Chosen<T>(object parameter, IEnumerable<T> items, Func<T, bool> isSelected) where T : class
        {
            // A Photo passed from a row deletes just that photo; a null parameter deletes every
            // ticked one.
            return parameter is T item ? new List<T> { item } : items.Where(isSelected).ToList();
        }

        private void Delete<T>(List<T> items, Func<T, bool> delete)
        {
            // When nothing is chosen, no confirmation is asked.
            if (items.Count == 0)
                return;
            _viewManager.ShowConfirmationModal("MODAL_REMOVE_TITLE", "MODAL_SETTINGS_REMOVE_LABEL", confirmed =>
            {
                if (!confirmed)
                    return;
                // Each item is deleted in turn, and the lists are reloaded once at the end.
                items.ForEach(i => delete(i));
                Search();
            });
        }

        /// <summary>
        /// Saves the name and observations edited in the list.
        /// </summary>
        private void Edit(object item)
        {
            if (item is Photo photo)
                _deviceService.CreateOrUpdate(photo);
            else if (item is Video video)
                _deviceService.CreateOrUpdate(video);
            // Edit mode ends even for an item that is neither a photo nor a recording.
            IsEditing = false;
        }

        private void OpenFile(object item)
        {
            if (item is Photo photo)
                _viewManager.ShowFile(photo.ImageSrc);
            else if (item is Video video)
                _viewManager.OpenVideo(video.VideoSrc);
            else if (item is LPREvent lprEvent)
                _viewManager.ShowFile(_deviceService.GetLPRPhotos(lprEvent));
        }

        private void Print(object item)
        {
            if (item is Photo photo)
                _viewManager.PrintPhoto(photo);
            else if (item is LPREvent lprEvent)
                _viewManager.PrintLPREvent(lprEvent);
        }

        /// <summary>
        /// Copies the ticked photos and recordings into the folder the user chooses.
        /// </summary>
        private void Export()
        {
            // Plate events are never exported, and paths whose file is missing are dropped before
            // a folder is asked for.
            var files = Photos.Where(p => p.IsSelected).Select(p => p.ImageSrc)
                .Concat(Videos.Where(v => v.IsSelected).Select(v => v.VideoSrc))
                .Where(File.Exists).ToList();
            if (files.Count == 0)
                return;
            var folder = _viewManager.ShowOpenFolderDialog();
            // An empty or null folder, as on cancel, exports nothing.
            if (string.IsNullOrEmpty(folder))
                return;
            foreach (var file in files)
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
        }
    }
}
