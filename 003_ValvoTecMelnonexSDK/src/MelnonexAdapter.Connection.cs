using NetSDKCS;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Logs;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Device = ValvoTec.Model.Devices.Device;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        public event EventHandler<DevicesChangedEventArgs> DeviceConnected;
        public event EventHandler<DevicesChangedEventArgs> DeviceStatusChanged;
        public Task<Device> ConnectDevice(Device device, string username, string password, CancellationToken cancellationToken, bool shouldSave = true) => throw new NotImplementedException();
        public Task<List<Device>> ConnectAllAsync(List<Device> deviceList, CancellationToken cancellationToken) => throw new NotImplementedException();
        public void SetAdjustedVolume(IntPtr handle, int volume) => throw new NotImplementedException();
        public bool SetupChannelName(Channel channel, string newChannelName) => throw new NotImplementedException();
        public void UpdateAlarmOut(Device device) => throw new NotImplementedException();
        public bool SetAlarmOut(AlarmChannel alarmChannel, bool isTrigger) => throw new NotImplementedException();
        public Task StartAlarmRecording(Video video, StreamType streamType) => throw new NotImplementedException();
        public Task StopAlarmRecording(Video video) => throw new NotImplementedException();
        public Task StartChannelRecording(Video video) => throw new NotImplementedException();
        public Task<bool> StopChannelRecording(Video video) => throw new NotImplementedException();
        public bool TakeSnapshotRecording(Video video) => throw new NotImplementedException();
        public List<DeviceLogItem> GetDeviceLogByDate(Device device, DateTime startDate, DateTime endDate, DeviceLogType deviceLogType) => throw new NotImplementedException();
        public bool GetFirmwareVerification() => throw new NotImplementedException();
        public Task UpdateAlarmInputAttributesAsync(Device device) => throw new NotImplementedException();
        public void UpdateAutoRegisterDeviceList(List<Device> deviceList) => throw new NotImplementedException();
        public void UpdateAutoRegisterDeviceList(Device device) => throw new NotImplementedException();
    }
}
