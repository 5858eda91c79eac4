/*
 * Opens the modals and tabs for a device's or a channel's settings. Each method resolves a view
 * model, puts the device, channel or lists on it, and passes the view and view model to ShowModal
 * with a callback. ShowDeviceSettings is the shared path for modals that report only an ok flag.
 * Callbacks that need data wrap the ok flag and read the view model's property after the modal
 * ends, so the caller gets the values as the modal left them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ValvoTec.Core.Enums;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.ViewModel.Visualization;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.View.DeviceSettings;
using ValvoTec.View.Visualization;
using ValvoTec.ViewModel.DeviceSettings;

namespace ValvoTec.View
{
    public partial class ViewManager
    {
        /// <summary>
        /// A device settings modal for a device or a channel: the view model reads the device when
        /// the modal opens.
        /// </summary>
        private void ShowDeviceSettings<T>(Window view, Action<T> set, Action<bool> okCallback) where T : IModalViewModel
        {
            // The setter runs after the view model is resolved and before ShowModal, so the device
            // or channel is in place by the time the modal opens.
            var viewModel = Resolve<T>();
            set(viewModel);
            ShowModal(view, viewModel, okCallback);
        }

        public void ShowRecordingTimePlanModal(DayOfWeekAndHoliday dayOfWeek, List<TimePeriod> timePeriods, Action<IRecordingTimePlanViewModel> timePlanCallBack = null, bool IsAlarmEnabled = false)
        {
            var viewModel = Resolve<IRecordingTimePlanViewModel>();
            viewModel.DayOfWeek = dayOfWeek;
            viewModel.TimePeriods = timePeriods;
            viewModel.IsTypeSelectorVisible = IsAlarmEnabled;
            // The callback gets the view model only when ok is true, and null on cancel.
            // IsAlarmEnabled only decides whether the type selector shows.
            ShowModal(new RecordingTimePlanView(), viewModel, ok => timePlanCallBack?.Invoke(ok ? viewModel : null));
        }

        public void ShowRecordingSettings(Channel selectedChannel, Action<bool> okCallback = null)
        {
            ShowDeviceSettings<IRecordingSettingsViewModel>(new RecordingSettingsView(), v => v.Channel = selectedChannel, okCallback);
        }

        public void AddDeviceSettingsTab(IHomeViewModel homeViewModel)
        {
            // A new tab is added only when SelectTab reports that no tab of this view model type
            // is open, so repeated calls don't stack settings tabs.
            if (!SelectTab(typeof(IDeviceSettingsViewModel)))
                AddTab(new DeviceSettingsView(), Resolve<IDeviceSettingsViewModel>());
        }

        /// <summary>
        /// A settings tab opened on the device (and channel) of a camera display.
        /// </summary>
        public void AddDeviceSettingsTab(ICameraDisplayParent displayParentViewModel, Device device, Channel channel = null)
        {
            // Unlike the other overload, this one does not look for an open tab: every call adds a
            // tab with the device and channel already selected.
            var viewModel = Resolve<IDeviceSettingsViewModel>();
            viewModel.SetSelected(device, channel);
            AddTab(new DeviceSettingsView(), viewModel);
        }

        public void ShowPtzControlModalView(Channel channel, Action<bool> okCallback = null)
        {
            ShowDeviceSettings<IPtzControlConfigViewModel>(new PtzControlConfigModalView(), v => v.Channel = channel, okCallback);
        }

        public void ShowAlarmSettingsModalView(Device device, Action<bool> okCallback = null)
        {
            // The modal lists the device's alarm inputs and outputs: they are read from it first.
            Resolve<Core.Service.IDeviceService>().UpdateAlarmOut(device);
            // Device is set through BaseDeviceSettings, not through the interface; the cast throws
            // InvalidCastException if the resolved view model doesn't derive from it.
            ShowDeviceSettings<IAlarmSettingsViewModel>(new AlarmSettingsView(), v => ((ViewModel.DeviceSettings.BaseDeviceSettings)v).Device = device, okCallback);
        }

        public void ShowAbnormalityModalView(Device device, Action<bool> okCallback = null)
        {
            var viewModel = Resolve<AbnormalityViewModel>();
            viewModel.Device = device;
            ShowModal(new AbnormalityModalView(), viewModel, okCallback);
        }

        public void ShowAccountSettingsModal(Device device, Action<bool> okCallback = null)
        {
            var viewModel = Resolve<DeviceAccountSettingsViewModel>();
            viewModel.Device = device;
            ShowModal(new DeviceAccountSettingsView(), viewModel, okCallback);
        }

        public void ShowAlarmSettingsPtzModalView(Device device, List<PtzItem> ptzControls, Action<bool, List<PtzItem>> okCallback)
        {
            var viewModel = Resolve<AlarmSettingsPtzViewModel>();
            viewModel.Device = device;
            viewModel.PtzControls = ptzControls;
            // PtzControls is read from the view model after the modal closes, on cancel too, so
            // the caller must check ok before keeping the list.
            ShowModal(new AlarmSettingsPtzView(), viewModel, ok => okCallback?.Invoke(ok, viewModel.PtzControls));
        }

        public void ShowAlarmPeriodScheduleView(List<Schedule> periodList, Action<bool, List<Schedule>> okCallback)
        {
            var viewModel = Resolve<AlarmPeriodViewModel>();
            viewModel.PeriodList = periodList;
            // As with the PTZ modal, the callback gets PeriodList on both ok and cancel.
            ShowModal(new AlarmPeriod(), viewModel, ok => okCallback?.Invoke(ok, viewModel.PeriodList));
        }

        /// <summary>
        /// The image modal reads the device in FirstLoad, once its window is shown.
        /// </summary>
        public void ShowImageSettingView(Channel channel, Action<bool> okCallback = null)
        {
            var view = new ImageSettingView();
            // The Loaded handler is attached inside the setter, before ShowModal, so it is in
            // place when the window first loads. FirstLoad therefore runs once the view is shown,
            // not when the view model is resolved.
            ShowDeviceSettings<IImageSettingViewModel>(view, v =>
            {
                v.Channel = channel;
                // This is the same cast as in the alarm modal: the view model must derive from
                // BaseDeviceSettings, or the handler throws when the window loads.
                view.Loaded += (s, e) => ((ViewModel.DeviceSettings.BaseDeviceSettings)v).FirstLoad();
            }, okCallback);
        }

        public void ShowNetworkDeviceSettings(Device device, Action<bool> okCallback = null)
        {
            ShowDeviceSettings<INetworkModalViewModel>(new NetworkModalView(), v => v.Device = device, okCallback);
        }

        public void ShowNewIpFilter(IpAddressRange ipAddressRange, Action<bool, IpAddressRange> newIpFilterCallBack = null)
        {
            var viewModel = Resolve<INewIpFilterModalViewModel>();
            // NewIp is a new IpAddressRange built from the one given, not the given object itself.
            // The callback returns NewIp, not the argument.
            viewModel.NewIp = new IpAddressRange(ipAddressRange);
            ShowModal(new NewIpFilterModalView(), viewModel, ok => newIpFilterCallBack?.Invoke(ok, viewModel.NewIp));
        }

        public void ShowDeviceSettingsUserWindow(AccountSettings accountSettings, UserInfo userInfo, Action<bool, UserInfo> userCallback = null)
        {
            var viewModel = Resolve<IDeviceSettingsUserViewModel>();
            viewModel.AccountSettings = accountSettings;
            viewModel.UserInfo = userInfo;
            // The callback gets UserInfo as the view model holds it after close, whether ok or
            // not; the group window below does the same with GroupInfo.
            ShowModal(new DeviceSettingsUserView(), viewModel, ok => userCallback?.Invoke(ok, viewModel.UserInfo));
        }

        public void ShowDeviceSettingsUserGroupWindow(AccountSettings accountSettings, GroupInfo groupInfo, Action<bool, GroupInfo> userCallback = null)
        {
            var viewModel = Resolve<IDeviceSettingsUserGroupViewModel>();
            viewModel.AccountSettings = accountSettings;
            viewModel.GroupInfo = groupInfo;
            ShowModal(new DeviceSettingsUserGroupView(), viewModel, ok => userCallback?.Invoke(ok, viewModel.GroupInfo));
        }

        public void ShowDiskDeviceSettings(Device device, Action<bool> okCallback = null)
        {
            ShowDeviceSettings<IDiskModalViewModel>(new DiskModalView(), v => v.Device = device, okCallback);
        }

        public void ShowEncoderDeviceSettings(Channel channel, Action<bool> okCallback = null)
        {
            ShowDeviceSettings<IEncoderModalViewModel>(new EncoderModalView(), v => v.Channel = channel, okCallback);
        }

        public void ShowRemoteDeviceSettings(Device device, Action<bool> okCallback = null)
        {
            ShowDeviceSettings<IRemoteDeviceModalViewModel>(new RemoteDeviceModalView(), v => v.Device = device, okCallback);
        }

        public void ShowNewRemoteDeviceModal(RemoteDevice remoteDevice, bool isDeviceNew = true, Action<bool, RemoteDevice> newRemoteDeviceCallBack = null)
        {
            var viewModel = Resolve<INewRemoteDeviceModalViewModel>();
            viewModel.NewDevice = remoteDevice;
            // isDeviceNew defaults to true; pass false when the modal edits an existing remote
            // device.
            viewModel.IsDeviceNew = isDeviceNew;
            // NewDevice is the object passed in, and it is handed back on both ok and cancel.
            ShowModal(new NewRemoteDeviceModalView(), viewModel, ok => newRemoteDeviceCallBack?.Invoke(ok, viewModel.NewDevice));
        }

        public void ShowMaintenanceDeviceSettings(Device device, Action<bool> okCallback = null)
        {
            ShowDeviceSettings<IMaintenanceModalViewModel>(new MaintenanceModalView(), v => v.Device = device, okCallback);
        }

        public void ShowIvsDeviceSettings(Channel channel, Action<bool> okCallback = null)
        {
            ShowDeviceSettings<IIvsConfigViewModel>(new IvsConfigView(), v => v.Channel = channel, okCallback);
        }

        public void ShowMotionDetectionZoneModal(Channel channel, List<MotionRegion> motionRegion, int rows, int columns, Action<bool, List<MotionRegion>> callBack = null)
        {
            var viewModel = Resolve<IVideoDetectionZoneViewModel>();
            viewModel.Channel = channel;
            // The grid size is set before the regions; the callback returns MotionRegion as the
            // view model holds it after close.
            viewModel.Rows = rows;
            viewModel.Columns = columns;
            viewModel.MotionRegion = motionRegion;
            ShowModal(new VideoDetectionZone(), viewModel, ok => callBack?.Invoke(ok, viewModel.MotionRegion));
        }

        public void ShowAlarmOutputList(Device device)
        {
            var viewModel = Resolve<IAlarmOutputListViewModel>();
            viewModel.Device = device;
            // This modal takes no callback, so nothing is told how it closed.
            ShowModal(new AlarmOutputListView(), viewModel);
        }
    }
}
