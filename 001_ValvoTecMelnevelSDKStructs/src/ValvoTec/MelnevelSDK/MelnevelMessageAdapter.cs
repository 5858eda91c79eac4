/*
 * Maintains per-channel alarm state for devices reached through the native DVR SDK and passes the
 * results on as .NET events. StartListenMessages records which device a login handle belongs to
 * and then opens that login's alarm channel; StopListenMessages closes it. The SDK message
 * callback is registered globally through SetDVRMessCallback. Alarm state is cached per login and
 * per alarm type as one byte per channel. A channel's IsAlarmTriggered flag is set at once on
 * activation, and on deactivation it is recomputed from that cache.
 */
using Autofac;
using MoreLinq;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Helpers;
using ValvoTec.Core.Utils;
using ValvoTec.MelnevelSDK.Wrapper;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.LicensePlate;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static ValvoTec.MelnevelSDK.Wrapper.NetSDKClass;

namespace ValvoTec.MelnevelSDK
{
  public class MelnevelMessageAdapter : IMessageAdapter
  {
    /// <summary>
    /// Logger for the class.
    /// </summary>
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    public event EventHandler<AlarmEventArgs> AlarmEvent;
    public event EventHandler<LPREventArgs> LPRAlarmEvent;
    public event EventHandler<FaceDetectionEventArgs> FaceDetectionEvent;
    public event EventHandler<RemoteDeviceEventArgs> RemoteDevicesChanged;
    public event EventHandler<FaceRecognitionEventArgs> FaceRecognitionEvent;
    public event EventHandler<AlarmEventArgs> SMDEvent;
    public event EventHandler<LiveEventArgs> LiveEvent;

    /// <summary>
    /// Keyed by the native login handle converted to Int64; entries are written in
    /// StartListenMessages.
    /// </summary>
    private Dictionary<long, Device> _loginToDeviceMap;
    /// <summary>
    /// Per login and per alarm type, an array holding one byte per channel, where 1 means active
    /// and 0 inactive. The array is sized to the device's channel count when that type is first
    /// seen.
    /// </summary>
    private Dictionary<long, Dictionary<AlarmType, byte[]>> _deviceStateMap;
    private Dictionary<int, AlarmType> _commandToAlarmType;
    private Dictionary<int, AlarmType> _ivsCommandToAlarmType;
    private Dictionary<IntPtr, Tuple<Device, int>> _analyzerToDeviceMap;
    private ReaderWriterLockSlim _analyzerToDeviceMapAccess;
    /// <summary>
    /// Held in a field so the delegate handed to native code stays reachable and is not
    /// garbage-collected while the SDK can still call it.
    /// </summary>
    private NetSDKClass.fMessCallBack messageCallback;

    public MelnevelMessageAdapter()
    {
      _loginToDeviceMap = new Dictionary<long, Device>();
      _deviceStateMap = new Dictionary<long, Dictionary<AlarmType, byte[]>>();
      _analyzerToDeviceMap = new Dictionary<IntPtr, Tuple<Device, int>>();
      _analyzerToDeviceMapAccess = new ReaderWriterLockSlim();
      messageCallback = new fMessCallBack(DvrMessage);
    }

    public void SetDVRMessCallback()
    {
      try
      {
        // A single registration covers every login; the user value passed is 0.
        NetSDKClass.H264_DVR_SetDVRMessCallBack(messageCallback, 0);
      }
      catch (Exception exc)
      {
        Logger.HandleExceptionFullStack(exc);
      }
    }

    public Task StartListenMessages(IntPtr loginId, Model.Devices.Device device)
    {
      return Task.Factory.StartNew(() =>
      {
        var _loginId = loginId.ToInt64();
        // The device mapping is stored before the alarm channel is opened, so lookups by login id
        // can resolve the device.
        lock (_loginToDeviceMap)
        {
          _loginToDeviceMap[_loginId] = device;
        }
        NetSDKClass.H264_DVR_SetupAlarmChan(_loginId);
      });
    }

    public Task StartListenIVS(IntPtr loginId, Model.Devices.Device device,
      IvsTrigger trigger, CancellationToken? cancellationToken = null)
    {
      return Task.Factory.StartNew(() =>
      {
      });
    }

    public void StopListenMessages(IntPtr loginId)
    {
      NetSDKClass.H264_DVR_CloseAlarmChan(loginId.ToInt64());
    }

    public void StopListenIVS(IntPtr loginId, Model.Devices.Device device, IvsTrigger trigger)
    {
    }

    public void StopListenIVS(Model.Devices.Device device, IvsTrigger trigger)
    {
    }

    private bool DvrMessage(long loginId, IntPtr pBuf, UInt64 dwBufLen, long dwUser, Int32 nType)
    {
      return false;
    }

    private void LogAlarm(long loginId, AlarmType alarmType, byte[] buffer)
    {
      if (_loginToDeviceMap.ContainsKey(loginId))
      {
        var device = _loginToDeviceMap[loginId];
      }
    }

    private void LogAlarm<T>(Device device, AlarmType alarmType, T buffer)
    {
      // Builds "name;alarmType;data". Byte arrays are joined as decimal text with no separator, so
      // {1,0,12} becomes "1012". An LPREvent uses its ToString, and any other type leaves data
      // empty.
      var line = "";
      line += device.Name;
      line += ";" + alarmType.ToString();
      var data = "";
      if (buffer is byte[])
      {
        (buffer as byte[]).ForEach(q => data += q.ToString());
      }
      else if (buffer is LPREvent)
      {
        data = buffer.ToString();
      }

      line += ";" + data;
      Logger.Trace(line);
    }

    private void UpdateChannelAlarmCache(Device device, AlarmType type, bool isActive, int channelNumber = 0)
    {
      // Reverse lookup using ==; when no device matches, the default key 0 comes back and the
      // update is skipped.
      var loginId = _loginToDeviceMap.FirstOrDefault(k => k.Value == device).Key;
      if (loginId != 0)
      {
        if (!_deviceStateMap.ContainsKey(loginId))
        {
          _deviceStateMap[loginId] = new Dictionary<AlarmType, byte[]>();
        }

        if (!_deviceStateMap[loginId].ContainsKey(type))
        {
          _deviceStateMap[loginId][type] = new byte[device.Channels.Count()];
        }
        // channelNumber is used as an array index, so it must lie in 0..Count-1. For example, with
        // 4 channels, activating channel 2 gives [0,0,1,0].
        _deviceStateMap[loginId][type][channelNumber] = (byte)(isActive ? 1 : 0);
        UpdateChannelAlarm(loginId, channelNumber, isActive);
      }
    }

    /// <summary>
    /// Passes isActive false for every channel, so each channel's flag is recomputed from the
    /// cache.
    /// </summary>
    private void UpdateAllChannelsAlarm(long loginId)
    {
      if (_loginToDeviceMap.ContainsKey(loginId))
      {
        foreach (var channel in _loginToDeviceMap[loginId].Channels)
        {
          UpdateChannelAlarm(loginId, channel.Number);
        }
      }
    }

    /// <summary>
    /// When isActive is false, the login must already have an entry in _deviceStateMap, because the
    /// indexer below throws if it is absent.
    /// </summary>
    private void UpdateChannelAlarm(long loginId, int channelNumber = 0, bool isActive = false)
    {
      if (_loginToDeviceMap.ContainsKey(loginId))
      {
        var channel = _loginToDeviceMap[loginId].Channels.FirstOrDefault(c => c.Number == channelNumber);
        if (channel == null) return;
        if (isActive)
        {
          channel.IsAlarmTriggered = true;
        }
        else
        {
          // Reset alarm when all off
          foreach (var q in _deviceStateMap[loginId])
          {
            // StorageFailure and VideoLoss never keep a channel triggered. For example, if Motion
            // is [0,1] and VideoLoss is [0,1], deactivating channel 1 keeps it triggered because
            // of Motion. With only VideoLoss set, the flag clears. The length check skips arrays
            // shorter than the channel index.
            if ((q.Key != AlarmType.StorageFailure && q.Key != AlarmType.VideoLoss) &&
                (channelNumber < q.Value.Length && q.Value[channelNumber] != 0))
            {
              channel.IsAlarmTriggered = true;
              return;
            }
          }
          _loginToDeviceMap[loginId].Channels.First(c => c.Number == channelNumber).IsAlarmTriggered = false;
        }
      }
    }

    private void SendAlarmEvent(AlarmEventArgs e)
    {
      // Raises the event only when there are subscribers.
      if (AlarmEvent != null) AlarmEvent(this, e);
    }

    private void SendLPRAlarmEvent(LPREventArgs e)
    {
      if (LPRAlarmEvent != null) LPRAlarmEvent(this, e);
    }

    protected virtual void OnRemoteDevicesChanged(Device device, List<RemoteDevice> remoteDevice)
    {
      RemoteDevicesChanged?.Invoke(this, new RemoteDeviceEventArgs(device, remoteDevice));
    }
  }
}
