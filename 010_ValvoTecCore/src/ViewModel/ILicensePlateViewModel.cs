/*
 * Declares the contract for the license plate tab, combining ITabViewModel with
 * ICameraDisplayParent so it can host a camera display. It holds two LPREvent collections, a full
 * list and a filtered one, plus a date range, a search string and highlighted dates.
 * SelectedDevice and SelectedChannel are read-only here, unlike in ILicensePlateFeaturesViewModel.
 */
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using ValvoTec.Core.ViewModel.Visualization;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace ValvoTec.Core.ViewModel
{
    #region Interfaces

    public interface ILicensePlateViewModel : ITabViewModel, ICameraDisplayParent
    {
        IDeviceTreeViewModel<Channel> DeviceTreeViewModel { get; }
        ICameraBaseViewModel CameraDisplay { get; set; }
        RangeObservableCollection<LPREvent> LPREventList { get; set; }
        RangeObservableCollection<LPREvent> FilteredLPREventList { get; set; }
        LPREvent SelectedLPREvent { get; set; }
        Device SelectedDevice { get; }
        Channel SelectedChannel { get; }
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }
        string Search { get; set; }
        string PlateEditText { get; set; }
        List<DateTime> HighlightedDates { get; set; }
        /// <summary>
        /// Read-only, and declared apart from the settable SelectedLPREvent.
        /// </summary>
        int SelectedLPREventIndex { get; }
        bool HasSecondaryVisualization { get; set; }

        void OnLPRLogsCleaned();

        ICommand ToggleKeepLog { get; }
        ICommand SearchCommand { get; }
        ICommand EditPlateCommand { get; }
        ICommand ReloadImageCommand { get; }
        ICommand ActivateAlarmCommand { get; }
        ICommand DeactivateAlarmCommand { get; }
        ICommand SelectedLPREventChangedCommand { get; }
    }
    #endregion
}
