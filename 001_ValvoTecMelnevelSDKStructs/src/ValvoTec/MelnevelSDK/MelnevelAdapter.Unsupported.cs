using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Events;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using DeviceSettings = ValvoTec.Model.DeviceSettings;

namespace ValvoTec.MelnevelSDK
{
    /// <summary>
    /// Members of ICameraSDK this adapter does not offer yet. Each throws NotSupportedException, as
    /// StartDrawFisheyeRegion does, until it is written against the SDK.
    /// </summary>
    public partial class MelnevelAdapter : ICameraSDK
    {
        public void SetAdjustedVolume(IntPtr handle, int volume) => throw new NotSupportedException();
        public Task<bool> DateSpanHasRecords(Channel channel, DateTime startDate, DateTime endDate, CancellationToken cancellationToken, StreamType streamType) => throw new NotSupportedException();
        public Task<bool> DateHasRecords(Channel channel, DateTime date, CancellationToken cancellationToken, StreamType streamType) => throw new NotSupportedException();
        public void UpdateAlarmOut(Device device) => throw new NotSupportedException();
        public bool SetAlarmOut(AlarmChannel alarmChannel, bool isTrigger) => throw new NotSupportedException();
        public Task StartAlarmRecording(Video video, StreamType streamType) => throw new NotSupportedException();
        public Task StopAlarmRecording(Video video) => throw new NotSupportedException();
        public Task StartChannelRecording(Video video) => throw new NotSupportedException();
        public Task<bool> StopChannelRecording(Video video) => throw new NotSupportedException();
        public bool TakeSnapshotRecording(Video video) => throw new NotSupportedException();
        public bool CheckDeviceTime(Device device, bool shouldFix) => throw new NotSupportedException();
        public DateTime GetDeviceTime(Device device) => throw new NotSupportedException();
        public void SynchronizeDeviceTime(Device device) => throw new NotSupportedException();
        public void SynchronizeDeviceTime() => throw new NotSupportedException();
        public DeviceSettings.NetworkSettings GetNetworkSettings(Device device) => throw new NotSupportedException();
        public bool SetNetworkSettings(Device device, DeviceSettings.NetworkSettings settings) => throw new NotSupportedException();
        public bool IsNetworkError() => throw new NotSupportedException();
        public DeviceSettings.NetworkSettings GetDvripSettings(Device device) => throw new NotSupportedException();
        public bool SetDvripSettings(Device device, DeviceSettings.NetworkSettings settings) => throw new NotSupportedException();
        public DeviceSettings.NetworkSettings GetDdnsSettings(Device device) => throw new NotSupportedException();
        public bool SetDdnsSettings(Device device, DeviceSettings.NetworkSettings settings) => throw new NotSupportedException();
        public DeviceSettings.NetworkSettings GetAccessFilterSettings(Device device) => throw new NotSupportedException();
        public bool SetAccessFilterSettings(Device device, DeviceSettings.NetworkSettings settings) => throw new NotSupportedException();
        public DeviceSettings.NetworkSettings GetEmailSettings(Device device) => throw new NotSupportedException();
        public bool SetEmailSettings(Device device, DeviceSettings.NetworkSettings settings) => throw new NotSupportedException();
        public bool SMTPEmailTest(Device device) => throw new NotSupportedException();
        public DeviceSettings.NetworkSettings GetMulticastSettings(Device device) => throw new NotSupportedException();
        public bool SetMulticastSettings(Device device, DeviceSettings.NetworkSettings settings) => throw new NotSupportedException();
        public Task<int> GetRTSPPort(Device device) => throw new NotSupportedException();
        public IEnumerable<string> GetRtspUrlList(Device device) => throw new NotSupportedException();
        public DeviceSettings.PTZControlSettings GetPtzControlSettings(Channel channel) => throw new NotSupportedException();
        public bool SetPtzControlSettings(Channel channel, DeviceSettings.PTZControlSettings settings) => throw new NotSupportedException();
        public VisualEffect GetImageSettings(Channel channel) => throw new NotSupportedException();
        public bool SetImageSettings(Channel channel, VisualEffect settings) => throw new NotSupportedException();
        public DeviceSettings.IvsSettings GetVideoLossSettings(Channel channel) => throw new NotSupportedException();
        public bool SetVideoLossSettings(Channel channel, DeviceSettings.IvsSettings settings) => throw new NotSupportedException();
        public DeviceSettings.IvsSettings GetCameraMaskingSettings(Channel channel) => throw new NotSupportedException();
        public bool SetCameraMaskingSettings(Channel channel, DeviceSettings.IvsSettings settings) => throw new NotSupportedException();
        public DeviceSettings.IvsSettings GetMotionDetectionSettings(Channel channel) => throw new NotSupportedException();
        public bool SetMotionDetectionSettings(Channel channel, DeviceSettings.IvsSettings settings) => throw new NotSupportedException();
        public DeviceSettings.IvsSettings GetSmartAudioSettings(Channel channel) => throw new NotSupportedException();
        public bool SetSmartAudioSettings(Channel channel, DeviceSettings.IvsSettings settings) => throw new NotSupportedException();
        public DeviceSettings.IvsSettings GetSmartFacialSettings(Channel channel) => throw new NotSupportedException();
        public bool SetSmartFacialSettings(Channel channel, DeviceSettings.IvsSettings settings) => throw new NotSupportedException();
        public bool SnapPicture(Device device, Channel channel, DeviceSettings.Enums.QualityType quality, uint imageSize, int mode, uint interval, Action<Bitmap> callBack) => throw new NotSupportedException();
        public DeviceSettings.AlarmItem GetAlarmSettings(Device device, int alarmChannel) => throw new NotSupportedException();
        public DeviceSettings.EncoderDeviceSettings GetAudioVideoSettings(Channel channel) => throw new NotSupportedException();
        public DeviceSettings.EncoderDeviceSettings GetAudioVideoCaps(Channel channel, DeviceSettings.EncoderDeviceSettings settings) => throw new NotSupportedException();
        public bool SetAudioVideoSettings(Channel channel, DeviceSettings.EncoderDeviceSettings settings) => throw new NotSupportedException();
        public DeviceSettings.EncoderDeviceSettings GetPhotoSettings(Channel channel) => throw new NotSupportedException();
        public bool SetPhotoSettings(Channel channel, DeviceSettings.EncoderDeviceSettings encoderDeviceSettings) => throw new NotSupportedException();
        public DeviceSettings.EncoderDeviceSettings GetOverlapSettings(Channel channel) => throw new NotSupportedException();
        public Core.Enums.DeviceSettingsResult SetOverlapSettings(Channel channel, DeviceSettings.EncoderDeviceSettings settings) => throw new NotSupportedException();
        public DeviceSettings.OverlaySettings GetOverlaySettings(Channel channel) => throw new NotSupportedException();
        public DeviceSettings.RemoteDeviceSettings GetRemoteDeviceSettings(Device device) => throw new NotSupportedException();
        public void GetRemoteDevices(Device device) => throw new NotSupportedException();
        public bool SetRemoteDeviceSettings(Device device, DeviceSettings.RemoteDeviceSettings settings) => throw new NotSupportedException();
        public DeviceSettings.BitRateOptions CalculateBitRateByFps(int fps, int pixelCount) => throw new NotSupportedException();
        public Task<Device> SyncDevice(Device device, string userName, string password, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<List<Model.LicensePlate.LPREvent>> GetLPREvents(Channel channel, DateTime startDate, CancellationToken cancellationToken, List<Model.LicensePlate.LPREvent> lprEventIgnoreList = null) => throw new NotSupportedException();
        public Task<List<Model.LicensePlate.LPREvent>> DownloadLPREvents(Channel channel, DateTime startDate, string basePath, List<Model.LicensePlate.LPREvent> lprEventListToDownload, CancellationToken cancellationToken) => throw new NotSupportedException();
        public event EventHandler<EntityChangedEventArgs<Model.IVS.FaceDetection.FaceDetectionEvent>> FaceDetectionDownloadCompleted;
        public string GetFaceDetectionPhoto(Model.IVS.FaceDetection.FaceDetectionEvent faceEvent) => throw new NotSupportedException();
        public Task<bool> CreateFaceRecognitionGroup(Model.FaceRecognition.FaceRecognitionGroupInfo faceRecognitionGroup, Device device, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<bool> UpdateFaceRecognitionGroup(Model.FaceRecognition.FaceRecognitionGroupInfo faceRecognitionGroup, Device device, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<bool> DeleteFaceRecognitionGroup(Model.FaceRecognition.FaceRecognitionGroupInfo faceRecognitionGroup, Device device, CancellationToken cancellationToken) => throw new NotSupportedException();
        public Task<IEnumerable<Model.FaceRecognition.FaceRecognitionGroupInfo>> SearchFaceRecognitionGroup(Device device, CancellationToken cancellationToken, string szGroupId = null) => throw new NotSupportedException();
        public Task<List<Model.FaceRecognition.FaceRecognitionCandidateInfo>> SearchFaceByPicture(Channel channel, DateTime startDate, DateTime endDate, int similarity, byte[] imgBuffer) => throw new NotSupportedException();
        public void UpdateAutoRegisterDeviceList(List<Device> deviceList) => throw new NotSupportedException();
        public bool StartListenRegisterServer() => throw new NotSupportedException();
        public bool StopListenRegisterServer() => throw new NotSupportedException();
        public AutoRegisterDeviceModel GetAutoRegisterDeviceConfig(long deviceId) => throw new NotSupportedException();
        public Core.Enums.AutoRegisterDeviceConfigStatus SetAutoRegisterDeviceConfig(long deviceId, AutoRegisterDeviceModel deviceInfo) => throw new NotSupportedException();
        public void DisconnectRegisterDevices() => throw new NotSupportedException();
        public void UpdateAutoRegisterDeviceList(Device device) => throw new NotSupportedException();
    }
}
