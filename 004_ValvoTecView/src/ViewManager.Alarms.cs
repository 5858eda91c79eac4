using Newtonsoft.Json.Linq;
using NLog.Targets;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Core.Wrappers;
using ValvoTec.Core.Wrappers.Playback;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Broadcast;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.LicensePlate;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ValvoTec.Core;
using ValvoTec.Core.ViewModel;

namespace ValvoTec.View
{
    public partial class ViewManager
    {
        public void AddMapTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            throw new NotSupportedException(nameof(AddMapTab));
        }

        public void ShowNewMapModal(Map map, Action<bool> newMapCallback = null)
        {
            throw new NotSupportedException(nameof(ShowNewMapModal));
        }

        public void ShowOpenImageDialog(Action<bool, string> pathCallback)
        {
            throw new NotSupportedException(nameof(ShowOpenImageDialog));
        }

        public void OpenMap(Map map, bool isEdit = false)
        {
            throw new NotSupportedException(nameof(OpenMap));
        }

        public void ShowMapList()
        {
            throw new NotSupportedException(nameof(ShowMapList));
        }

        public void AddAlarmConfigurationTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            throw new NotSupportedException(nameof(AddAlarmConfigurationTab));
        }

        public void ShowNewAlarmModal(Action<Core.ViewModel.INewAlarmModalViewModel> newAlarmCallBack = null, Alarm selectedAlarm = null)
        {
            throw new NotSupportedException(nameof(ShowNewAlarmModal));
        }

        public void ShowNewActionModal(Action<Core.ViewModel.INewActionModalViewModel> newActionCallBack = null, Core.ViewModel.INewAlarmModalViewModel parent = null)
        {
            throw new NotSupportedException(nameof(ShowNewActionModal));
        }

        public void AddAlarmTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            throw new NotSupportedException(nameof(AddAlarmTab));
        }

        public void ShowAlarmFilterModal(Action<bool, Core.ViewModel.IAlarmFilterModalViewModel> alarmFilterCallBack = null)
        {
            throw new NotSupportedException(nameof(ShowAlarmFilterModal));
        }

        public void ShowTimePlanSetupModal(DayOfWeek dayOfWeek, List<TimePeriod> timePeriods, Action<Core.ViewModel.ITimePlanSetupModalViewModel> timePlanCallBack = null, bool IsAlarmEnabled = false)
        {
            throw new NotSupportedException(nameof(ShowTimePlanSetupModal));
        }

        public void PrintLPREvent(LPREvent lprEvent)
        {
            throw new NotSupportedException(nameof(PrintLPREvent));
        }

        public void OnCleanLPROldLogs()
        {
            throw new NotSupportedException(nameof(OnCleanLPROldLogs));
        }

        public void OnCleanFaceRecognitionOldLogs()
        {
            throw new NotSupportedException(nameof(OnCleanFaceRecognitionOldLogs));
        }

        public void AddLicensePlateTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            throw new NotSupportedException(nameof(AddLicensePlateTab));
        }

        public void ShowLicensePlateFeaturesModal()
        {
            throw new NotSupportedException(nameof(ShowLicensePlateFeaturesModal));
        }

        public void ShowLicensePlateAccessList(bool isWhitelist, Action<bool, LPRAccessList> accessListCallback)
        {
            throw new NotSupportedException(nameof(ShowLicensePlateAccessList));
        }

        public void ShowLicensePlateEditAccessList(LPRAccessList accessList, Action<bool, LPRAccessList> editListCallback)
        {
            throw new NotSupportedException(nameof(ShowLicensePlateEditAccessList));
        }

        public void ShowAlarmSelector(List<AlarmChannel> selectedAlarms, Action<bool, List<AlarmChannel>> alarmSelectorCallback)
        {
            throw new NotSupportedException(nameof(ShowAlarmSelector));
        }

        public void AddFaceDetectionTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            throw new NotSupportedException(nameof(AddFaceDetectionTab));
        }

        public void AddFaceRecognitionTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            throw new NotSupportedException(nameof(AddFaceRecognitionTab));
        }
    }
}
