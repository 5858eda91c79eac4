/*
 * Opens the alarm, map, licence plate and face screens as tabs or modal dialogs, and passes log
 * cleanup on to the open tabs. Whole screens go through OpenTab, which keeps one tab per view
 * model type and selects an open one instead of adding another; maps skip it and add a tab each
 * time. Modal helpers resolve a view model, fill it from their arguments, show it with ShowModal,
 * and turn the modal's bool result into the caller's callback. OpenTabs gathers the view models of
 * tabs across every main window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using ValvoTec.View.Alarms;
using ValvoTec.View.FaceDetection;
using ValvoTec.View.FaceRecognition;
using ValvoTec.View.LicensePlate;
using ValvoTec.View.Maps;
using ValvoTec.ViewModel.Alarms;

namespace ValvoTec.View
{
    /// <summary>
    /// The alarm, map, licence plate and face screens.
    /// </summary>
    public partial class ViewManager
    {
        public void AddMapTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            // Keyed on IMapViewModel, so a second call selects the map list tab that is already
            // open.
            OpenTab<IMapViewModel>(() => new MapView());
        }

        public void ShowNewMapModal(Map map, Action<bool> newMapCallback = null)
        {
            var viewModel = Resolve<INewMapModalViewModel>();
            viewModel.Map = map;
            ShowModal(new NewMapModalView(), viewModel, newMapCallback);
        }

        public void ShowOpenImageDialog(Action<bool, string> pathCallback)
        {
            // The filter pairs a localized label with the extension patterns, in the
            // label|patterns form OpenFileDialog expects.
            var dialog = new OpenFileDialog { Filter = Localize("Images") + "|*.jpg;*.jpeg;*.png;*.bmp;*.gif" };
            // ShowDialog returns bool?, so comparing with true counts a null result as cancelled.
            var chosen = dialog.ShowDialog() == true;
            // The path is null whenever the dialog was cancelled.
            pathCallback?.Invoke(chosen, chosen ? dialog.FileName : null);
        }

        /// <summary>
        /// Each map opens in a tab of its own, in view mode unless it is opened to be edited.
        /// </summary>
        public void OpenMap(Map map, bool isEdit = false)
        {
            var viewModel = Resolve<IMapDisplayViewModel>();
            viewModel.Map = map;
            viewModel.IsViewChecked = !isEdit;
            // Added without OpenTab's check, so opening the same map twice gives two tabs.
            Invoke(() => AddTab(new MapDisplayView(), viewModel));
        }

        public void ShowMapList()
        {
            AddMapTab(null);
        }

        public void AddAlarmConfigurationTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            OpenTab<AlarmConfigurationViewModel>(() => new AlarmConfigurationView());
        }

        public void ShowNewAlarmModal(Action<Core.ViewModel.INewAlarmModalViewModel> newAlarmCallBack = null, Alarm selectedAlarm = null)
        {
            var viewModel = Resolve<INewAlarmModalViewModel>();
            // A null selectedAlarm leaves the view model's own SelectedAlarm as it was when
            // resolved.
            if (selectedAlarm != null)
            {
                viewModel.SelectedAlarm = selectedAlarm;
            }
            // The callback runs only when the modal reports saved; a cancelled modal calls
            // nothing.
            ShowModal(new NewAlarmModalView(), viewModel, saved => { if (saved) newAlarmCallBack?.Invoke(viewModel); });
        }

        public void ShowNewActionModal(Action<Core.ViewModel.INewActionModalViewModel> newActionCallBack = null, Core.ViewModel.INewAlarmModalViewModel parent = null)
        {
            var viewModel = Resolve<INewActionModalViewModel>();
            viewModel.Parent = parent;
            ShowModal(new NewActionModalView(), viewModel, saved => { if (saved) newActionCallBack?.Invoke(viewModel); });
        }

        public void AddAlarmTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            OpenTab<AlarmViewModel>(() => new AlarmView());
        }

        public void ShowAlarmFilterModal(Action<bool, Core.ViewModel.IAlarmFilterModalViewModel> alarmFilterCallBack = null)
        {
            var viewModel = Resolve<IAlarmFilterModalViewModel>();
            // Unlike the alarm and action modals, this callback also runs on cancel, with
            // confirmed false, so the caller has to check it.
            ShowModal(new AlarmFilterModalView(), viewModel, confirmed => alarmFilterCallBack?.Invoke(confirmed, viewModel));
        }

        public void ShowTimePlanSetupModal(DayOfWeek dayOfWeek, List<TimePeriod> timePeriods, Action<Core.ViewModel.ITimePlanSetupModalViewModel> timePlanCallBack = null, bool IsAlarmEnabled = false)
        {
            var viewModel = Resolve<ITimePlanSetupModalViewModel>();
            // IsAlarmEnabled only decides whether the type selector shows.
            viewModel.IsTypeSelectorVisible = IsAlarmEnabled;
            viewModel.DayOfWeek = dayOfWeek;
            viewModel.TimePeriods = timePeriods;
            ShowModal(new TimePlanSetupModalView(), viewModel, confirmed => { if (confirmed) timePlanCallBack?.Invoke(viewModel); });
        }

        /// <summary>
        /// Prints the plate's picture with the plate, its channel and its date.
        /// </summary>
        public void PrintLPREvent(LPREvent lprEvent)
        {
            Invoke(() =>
            {
                var dialog = new PrintDialog();
                // Because || checks the event first, a null event returns without ever showing the
                // dialog.
                if (lprEvent == null || dialog.ShowDialog() != true)
                {
                    return;
                }
                var page = new StackPanel { Margin = new Thickness(40) };
                // The picture is added only when the path names an existing file, so a missing
                // picture still prints the text line.
                if (!string.IsNullOrEmpty(lprEvent.PlateImage) && System.IO.File.Exists(lprEvent.PlateImage))
                {
                    // MaxWidth takes off 80, the 40 margin on each side, so the image fits the
                    // printable width.
                    page.Children.Add(new Image { Source = new BitmapImage(new Uri(lprEvent.PlateImage)), MaxWidth = dialog.PrintableAreaWidth - 80 });
                }
                // Channel?.Name leaves a blank for an event without a channel.
                page.Children.Add(new TextBlock { Text = $"{lprEvent.Plate}   {lprEvent.Channel?.Name}   {lprEvent.Date.ToString(DateHourFormat)}" });
                // A page that is not in a window gets no layout, so it is measured against the
                // printable area and arranged at its desired size before PrintVisual.
                page.Measure(new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight));
                page.Arrange(new Rect(page.DesiredSize));
                // The plate doubles as the print job's description.
                dialog.PrintVisual(page, lprEvent.Plate);
            });
        }

        /// <summary>
        /// Cleans the plate events as the settings keep them (by age or by count) and reloads the open
        /// plate tabs.
        /// </summary>
        public void OnCleanLPROldLogs()
        {
            var settings = Settings;
            var lprService = Resolve<ILPRService>();
            // Exactly one policy runs: the days option when it is chosen, otherwise the record
            // count.
            if (settings.IsStoreLPRLogDaysOption)
            {
                lprService.CleanOldEventLogsByDate((int)settings.SelectedStoreLPRLogDaysOption);
            }
            else
            {
                lprService.CleanOldEventLogsByRecords(settings.SelectedStoreLPRLogRecordsOption);
            }
            // Open plate tabs are told after the clean, so they reload from the trimmed log.
            foreach (var tab in OpenTabs<ILicensePlateViewModel>())
            {
                tab.OnLPRLogsCleaned();
            }
        }

        /// <summary>
        /// The face libraries live on the devices: the open face recognition tabs read them again.
        /// </summary>
        public void OnCleanFaceRecognitionOldLogs()
        {
            foreach (var tab in OpenTabs<IFaceRecognitionViewModel>())
            {
                tab.OnFaceRecognitionLogsCleaned();
            }
        }

        public void AddLicensePlateTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            OpenTab<ILicensePlateViewModel>(() => new LicensePlateView());
        }

        public void ShowLicensePlateFeaturesModal()
        {
            ShowModal(new LicensePlateFeaturesView(), Resolve<ILicensePlateFeaturesViewModel>());
        }

        /// <summary>
        /// The allowed (or blocked) list: the one kept, else a new one.
        /// </summary>
        public void ShowLicensePlateAccessList(bool isWhitelist, Action<bool, LPRAccessList> accessListCallback)
        {
            var type = isWhitelist ? AccessListType.Whitelist : AccessListType.Blacklist;
            // Only the first stored list of the type is used. If there is none, a new list named
            // after the localized type goes to the editor.
            var accessList = Resolve<ILPRService>().GetLPRAccessListsByType(type).FirstOrDefault() ?? new LPRAccessList { ListType = type, Name = Localize(type.ToString()) };
            ShowLicensePlateEditAccessList(accessList, accessListCallback);
        }

        public void ShowLicensePlateEditAccessList(LPRAccessList accessList, Action<bool, LPRAccessList> editListCallback)
        {
            var viewModel = Resolve<INewAccessListViewModel>();
            viewModel.AccessList = accessList;
            // The callback gets viewModel.AccessList as it stands when the modal closes, which may
            // not be the object passed in.
            ShowModal(new AccessListView(), viewModel, saved => editListCallback?.Invoke(saved, viewModel.AccessList));
        }

        public void ShowAlarmSelector(List<AlarmChannel> selectedAlarms, Action<bool, List<AlarmChannel>> alarmSelectorCallback)
        {
            var viewModel = Resolve<AlarmSelectorViewModel>();
            viewModel.SelectedAlarms = selectedAlarms;
            // Likewise, the callback receives the view model's SelectedAlarms after the modal
            // closes, whether it was confirmed or not.
            ShowModal(new AlarmSelectorView(), viewModel, chosen => alarmSelectorCallback?.Invoke(chosen, viewModel.SelectedAlarms));
        }

        public void AddFaceDetectionTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            OpenTab<IFaceDetectionViewModel>(() => new FaceDetectionView());
        }

        public void AddFaceRecognitionTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            OpenTab<IFaceRecognitionViewModel>(() => new FaceRecognitionView());
        }

        /// <summary>
        /// One tab of each of these screens: an open one is selected again.
        /// </summary>
        private void OpenTab<T>(Func<ITabView> view) where T : ITabViewModel
        {
            Invoke(() =>
            {
                // The view factory and Resolve<T> run only when SelectTab(typeof(T)) returns
                // false, so selecting an open tab builds no new view.
                if (!SelectTab(typeof(T)))
                {
                    AddTab(view(), Resolve<T>());
                }
            });
        }

        private IEnumerable<T> OpenTabs<T>()
        {
            // ToList fixes the result, so callers can let tabs close or reload while they loop
            // over it.
            return _mainWindows.SelectMany(w => w.Value.TabItems).Select(t => t.ContentViewModel).OfType<T>().ToList();
        }
    }
}
