/*
 * Shows one photo in a modal and saves its type and observations. Setting Photo copies its
 * observations and type into editable properties and loads the image file. Edits therefore stay
 * off the photo until Save copies them back and asks the device service to store it. A failed
 * store keeps the modal open and shows an error; Print hands the photo to the view manager.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Input;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;

namespace ValvoTec.ViewModel.Visualization
{
    /// <summary>
    /// A snapshot shown after it was taken (or from the media list with its details): its type and
    /// observations are saved with the photo, and it may be printed.
    /// </summary>
    public class SnapshotViewModel : ModalViewModelBase, ISnapshotViewModel
    {
        private readonly IDeviceService _deviceService;
        private Photo _photo;

        public SnapshotViewModel(IViewManager viewManager, IDeviceService deviceService) : base(viewManager)
        {
            _deviceService = deviceService;
        }

        public Photo Photo
        {
            get => _photo;
            set
            {
                _photo = value;
                Observations = value?.Observations;
                // With no photo, the type falls back to Regular.
                SelectedSnapshotType = value?.SnapshotType ?? SnapshotType.Regular;
                // The bytes are read into memory before decoding, so the image holds no open file;
                // a missing file leaves no image, and PhotoResolution is then null.
                SnapshotImage = value != null && File.Exists(value.ImageSrc) ? Image.FromStream(new MemoryStream(File.ReadAllBytes(value.ImageSrc))) : null;
                OnPropertyChanged(null);
            }
        }

        public Image SnapshotImage { get; set; }
        public List<SnapshotType> SnapshotTypes { get; set; } = Enum.GetValues(typeof(SnapshotType)).Cast<SnapshotType>().ToList();
        public bool IsShowingPhotoDetails { get; set; }
        public override string TitleKey => "SnapshotTitle";
        public string Observations { get; set; }
        public SnapshotType SelectedSnapshotType { get; set; }
        /// <summary>
        /// When the view manager has no format, the standard "d" short date and "T" long time
        /// patterns are used.
        /// </summary>
        public string CreatedDateConverted => Photo?.CreatedAt.ToString(_viewManager.DateFormat ?? "d");
        public string CreatedHourConverted => Photo?.CreatedAt.ToString(_viewManager.HourFormat ?? "T");
        public string PhotoResolution => SnapshotImage == null ? null : $"{SnapshotImage.Width}x{SnapshotImage.Height}";

        public ICommand SaveCommand => new DelegateCommand(o =>
        {
            // The edited values reach the photo only here, so closing without saving leaves the
            // photo as it was; Photo must be set before this runs.
            Photo.Observations = Observations;
            Photo.SnapshotType = SelectedSnapshotType;
            if (_deviceService.CreateOrUpdate(Photo))
                _viewManager.CloseModal(this, true);
            else
                _viewManager.ShowErrorModal("ErrorTitle", "SnapshotSaveError");
        });

        public ICommand PrintCommand => new DelegateCommand(o => _viewManager.PrintPhoto(Photo));
    }
}
