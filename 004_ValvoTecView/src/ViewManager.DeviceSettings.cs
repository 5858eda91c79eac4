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
        public void ShowRecordingTimePlanModal(DayOfWeekAndHoliday dayOfWeek, List<TimePeriod> timePeriods, Action<Core.ViewModel.IRecordingTimePlanViewModel> timePlanCallBack = null, bool IsAlarmEnabled = false)
        {
            throw new NotSupportedException(nameof(ShowRecordingTimePlanModal));
        }

        public void ShowRecordingSettings(Channel selectedChannel, Action<bool> okCallback = null)
        {
            throw new NotSupportedException(nameof(ShowRecordingSettings));
        }

        public void AddDeviceSettingsTab(Core.ViewModel.IHomeViewModel homeViewModel)
        {
            throw new NotSupportedException(nameof(AddDeviceSettingsTab));
        }

        public void AddDeviceSettingsTab(Core.ViewModel.Visualization.ICameraDisplayParent displayParentViewModel, Device device, Channel channel = null)
        {
            throw new NotSupportedException(nameof(AddDeviceSettingsTab));
        }

        public void ShowPtzControlModalView(Channel channel, Action<bool> okCallback = null)
        {
            throw new NotSupportedException(nameof(ShowPtzControlModalView));
        }

        public void ShowAlarmSettingsModalView(Device device, Action<bool> okCallback = null)
        {
            throw new NotSupportedException(nameof(ShowAlarmSettingsModalView));
        }

        public void ShowAbnormalityModalView(Device device, Action<bool> okCallback = null)
        {
            throw new NotSupportedException(nameof(ShowAbnormalityModalView));
        }

        public void ShowAccountSettingsModal(Device device, Action<bool> okCallback = null)
        {
            throw new NotSupportedException(nameof(ShowAccountSettingsModal));
        }

        public void ShowAlarmSettingsPtzModalView(Device device, List<PtzItem> ptzControls, Action<bool, List<PtzItem>> okCallback)
        {
            throw new NotSupportedException(nameof(ShowAlarmSettingsPtzModalView));
        }

        public void ShowAlarmPeriodScheduleView(List<Schedule> periodList, Action<bool, List<Schedule>> okCallback)
        {
            throw new NotSupportedException(nameof(ShowAlarmPeriodScheduleView));
        }

        public void ShowImageSettingView(Channel channel, Action<bool> okCallback = null)
        {
            throw new NotSupportedException(nameof(ShowImageSettingView));
        }

        public void ShowNetworkDeviceSettings(Device device, Action<bool> okCallback = null)
        {
            throw new NotSupportedException(nameof(ShowNetworkDeviceSettings));
        }

        public void ShowNewIpFilter(IpAddressRange ipAddressRange, Action<bool, IpAddressRange> newIpFilterCallBack = null)
        {
            throw new NotSupportedException(nameof(ShowNewIpFilter));
        }

        public void ShowDeviceSettingsUserWindow(AccountSettings accountSettings, UserInfo userInfo, Action<bool, UserInfo> userCallback = null)
        {
            throw new NotSupportedException(nameof(ShowDeviceSettingsUserWindow));
        }

        public void ShowDeviceSettingsUserGroupWindow(AccountSettings accountSettings, GroupInfo groupInfo, Action<bool, GroupInfo> userCallback = null)
        {
            throw new NotSupportedException(nameof(ShowDeviceSettingsUserGroupWindow));
        }

        public void ShowDiskDeviceSettings(Device device, Action<bool> okCallback = null)
        {
            throw new NotSupportedException(nameof(ShowDiskDeviceSettings));
        }

        public void ShowEncoderDeviceSettings(Channel channel, Action<bool> okCallback = null)
        {
            throw new NotSupportedException(nameof(ShowEncoderDeviceSettings));
        }

        public void ShowRemoteDeviceSettings(Device device, Action<bool> okCallback = null)
        {
            throw new NotSupportedException(nameof(ShowRemoteDeviceSettings));
        }

        public void ShowNewRemoteDeviceModal(RemoteDevice remoteDevice, bool isDeviceNew = true, Action<bool, RemoteDevice> newRemoteDeviceCallBack = null)
        {
            throw new NotSupportedException(nameof(ShowNewRemoteDeviceModal));
        }

        public void ShowMaintenanceDeviceSettings(Device device, Action<bool> okCallback = null)
        {
            throw new NotSupportedException(nameof(ShowMaintenanceDeviceSettings));
        }

        public void ShowIvsDeviceSettings(Channel channel, Action<bool> okCallback = null)
        {
            throw new NotSupportedException(nameof(ShowIvsDeviceSettings));
        }

        public void ShowMotionDetectionZoneModal(Channel channel, List<MotionRegion> motionRegion, int rows, int columns, Action<bool, List<MotionRegion>> callBack = null)
        {
            throw new NotSupportedException(nameof(ShowMotionDetectionZoneModal));
        }

        public void ShowAlarmOutputList(Device device)
        {
            throw new NotSupportedException(nameof(ShowAlarmOutputList));
        }
    }
}
