/*
 * Declares the contract for the local media tab, exposing photos, videos and LPR events as
 * observable collections that bindings can watch for changes. Sort types, a search key, a
 * LocalMediaSelector choice and a column count shape how items are listed. IsExporting and
 * VideoTabSelected are settable flags beside the command set.
 */
using ValvoTec.Core.Enums;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
	#region Interfaces

	public interface ILocalMediaViewModel : ITabViewModel
	{
		ObservableCollection<Photo> Photos { get; set; }
		ObservableCollection<Video> Videos { get; set; }
        ObservableCollection<LPREvent> LPREvents { get; set; }
        List<SortType> SortTypes { get; set; }
		SortType SelectedSortType { get; set; }
		string SearchKey { get; set; }
		LocalMediaSelector CheckedItem { get; set; }
		int NumberOfColumns { get; set; }

		bool IsExporting { get; set; }
		bool VideoTabSelected { get; set; }

		ICommand StopPlaybackDownloadCommand { get; }
		ICommand EditCommand { get; }
		ICommand CancelEditCommand { get; }
		ICommand DeletePhotoCommand { get; }
		ICommand DeleteVideoCommand { get; }
		ICommand SearchCommand { get; }
		ICommand StartDataExportCommand { get; }
		ICommand StopDataExportCommand { get; }
		ICommand OpenFileCommand { get; }
		ICommand StopRecordingCommand { get; }
		ICommand CancelRecordingCommand { get; }
		ICommand PrintCommand { get; }
		ICommand ChangeScreenWidthCommand { get; }
		ICommand OpenFolderCommand { get; }

		/// <summary>
		/// The only method member; every other action is reached through the ICommand properties.
		/// </summary>
		void UncheckAllVideos();
	}
	#endregion
}
