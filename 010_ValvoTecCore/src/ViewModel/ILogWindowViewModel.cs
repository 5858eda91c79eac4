/*
 * Declares the contract for the log window tab, which searches two separate sources. System logs
 * are narrowed by a date range, selected event types and an observation text. Device logs are
 * narrowed by their own date range, a selected device and their own observation text. Each source
 * has its own search command, and ExportCommand sits beside them.
 */
using ValvoTec.Core.Logs;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces

    public interface ILogWindowViewModel : ITabViewModel
	{
		ObservableCollection<ITabView> TabItems { get; set; }
		DateTime SystemStartDate { get; set; }
		DateTime SystemEndDate { get; set; }
		Dictionary<string, object> EventsTypeSelected { get; set; }
		string SystemObservation { get; set; }
		ObservableCollection<Log> Logs { get; set; }
		bool IsLoading { get; set; }

		DateTime DeviceStartDate { get; set; }
		DateTime DeviceEndDate { get; set; }
		Device SelectedDevice { get; set; }
		string DeviceObservation { get; set; }
		ObservableCollection<DeviceLogItem> DeviceLogs { get; set; }

		bool IsLoadingCombo { get; set; }
		bool IsClockType24 { get; }
		Dictionary<string, object> EventTypes { get; }
		List<DeviceLogDto> Devices { get; }
		bool IsDeviceSearchEnabled { get; }

		ICommand SearchSystemLogsCommand { get; }
		ICommand SearchDeviceLogsCommand { get; }
		ICommand ExportCommand { get; }
	}
	#endregion
}
