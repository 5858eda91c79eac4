/*
 * Partial implementation of the camera SDK interface for one device family. Each working member
 * looks up the device's login id in deviceSDKIdMap by device id, reads a configuration block
 * through NetSDKClass.GetDevConfig, and maps the returned struct into a model object such as
 * AccountSettings, DeviceMaintenanceSettings or a web URL. Only GetDeviceAccountSettings opens a
 * connection when no login id is stored. The others need a prior login and fall back to zero, an
 * empty string or a default struct. Failures are logged, and settings objects come back with
 * IsValid false instead of throwing.
 */
using Autofac;
using MoreLinq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ValvoTec.Core;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Utils;
using ValvoTec.MelnevelSDK.Structs;
using ValvoTec.MelnevelSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Enums;
using ValvoTec.Model.Settings;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace ValvoTec.MelnevelSDK
{
  public partial class MelnevelAdapter : ValvoTec.Core.ICameraSDK
  {
    public bool SetAlarmSettings(Device device, AlarmItem alarmItem)
    {
      return false;
    }

    public bool SetAlarmName(Device device, AlarmItem alarmItem)
    {
      return false;
    }

    public AbnormalitySettings GetStorageNonexistentSettings(Device device)
    {
      return null;
    }

    public bool SetStorageNonexistentSettings(Device device, AbnormalitySettings settings)
    {
      return false;
    }

    public AbnormalitySettings GetStorageLowSpaceSettings(Device device)
    {
      return null;
    }

    public bool SetStorageLowSpaceSettings(Device device, AbnormalitySettings settings)
    {
      return false;
    }

    public AbnormalitySettings GetStorageFailureSettings(Device device)
    {
      return null;
    }

    public bool SetStorageFailureSettings(Device device, AbnormalitySettings settings)
    {
      return false;
    }

    public AbnormalitySettings GetNetAbortSettings(Device device)
    {
      return null;
    }

    public bool SetNetAbortSettings(Device device, AbnormalitySettings settings)
    {
      return false;
    }

    public AbnormalitySettings GetIpConflictSettings(Device device)
    {
      return null;
    }

    public bool SetIpConflictSettings(Device device, AbnormalitySettings settings)
    {
      return false;
    }

    public RecordingSettings GetRecordingPlanSettings(Channel channel)
    {
      return null;
    }

    public bool SetRecordingPlanSettings(Channel channel, RecordingSettings settings)
    {
      return false;
    }

    public RecordingSettings GetRecordingControlSettings(Channel channel)
    {
      return null;
    }

    public bool SetRecordingControlSettings(Channel channel, RecordingSettings settings)
    {
      return false;
    }

    public DiskManagementSettings GetLocalDiskSettings(Device device)
    {
      return null;
    }

    public DiskManagementSettings GetRemoteDiskSettings(Device device)
    {
      return null;
    }

    public bool SetRemoteDiskSettings(Device device, DiskManagementSettings settings)
    {
      return false;
    }

    public bool FormatDisk(Device device, int diskNumber)
    {
      return false;
    }

    public bool SetDiskReadWriteMode(Device device, int diskNumber)
    {
      return false;
    }

    public bool SetDiskReadOnlyMode(Device device, int diskNumber)
    {
      return false;
    }

    public AccountSettings GetDeviceAccountSettings(Device device)
    {
      AccountSettings accountSettings = new AccountSettings();
      try
      {
        accountSettings.CurrentDeviceUser = device.UserName;
        // Blocks the calling thread until ConnectDevice finishes. A successful login is expected
        // to put the login id into deviceSDKIdMap, which the TryGetValue below reads.
        if (!this.deviceSDKIdMap.ContainsKey(device.Id))
          Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));
        // If the id is still missing after the connect attempt, the else branch builds a device
        // error and logs it. The returned settings then carry only CurrentDeviceUser.
        long loginId;
        if (this.deviceSDKIdMap.TryGetValue(device.Id, out loginId))
        {
          USER_MANAGE_INFO account = new USER_MANAGE_INFO();
          // If the query itself returns false, none of the lists are filled and IsValid is not set
          // to true here.
          if (MelnevelAdapter.QueryUserInfoNew(loginId, ref account))
          {
            accountSettings.IsValid = true;
            ((IEnumerable<OPR_RIGHT>) account.rightList).ForEach<OPR_RIGHT>((Action<OPR_RIGHT, int>) ((right, i) =>
            {
              PermissionType permission = new PermissionType();
              permission.Id = i;
              if (permission.Id == 0)
                return;
              permission.Name = FixString(right.name);
              accountSettings.PermissionList.Add(permission);
            }));
            ((IEnumerable<USER_GROUP_INFO>) account.groupList).ForEach<USER_GROUP_INFO>((Action<USER_GROUP_INFO, int>) ((group, i) =>
            {
              GroupInfo groupInfo = new GroupInfo();
              groupInfo.Id = i;
              // The entry at index 0 is kept only when its name is "admin". Every later index is
              // kept whatever its name.
              if (groupInfo.Id == 0 && FixString(group.name) != "admin")
                return;
              groupInfo.Description = FixString(group.memo);
              groupInfo.GroupName = FixString(group.name);
              // Each char in group.rights is compared by its numeric value to a permission Id. For
              // example, rights holding chars with codes 1 and 4 select the permissions with Id 1
              // and 4, if those indexes were added above.
              groupInfo.PermissionList = accountSettings.PermissionList.Where<PermissionType>((Func<PermissionType, bool>) (p => ((IEnumerable<char>) group.rights).Any<char>((Func<char, bool>) (u => u == p.Id)))).ToList<PermissionType>();
              accountSettings.DeviceGroups.Add(groupInfo);
            }));
            ((IEnumerable<USER_INFO>) account.userList).ForEach<USER_INFO>((Action<USER_INFO, int>) ((user, i) =>
            {
              UserInfo userInfo = new UserInfo();
              userInfo.Id = i;
              // Same index-0 rule as for groups. Groups must already be filled because the user's
              // GroupInfo is looked up in DeviceGroups by name.
              if (userInfo.Id == 0 && FixString(user.name) != "admin")
                return;
              userInfo.Description = FixString(user.memo);
              userInfo.Username = FixString(user.name);
              userInfo.Password = FixString(user.passWord);
              // Stays null when no group kept above has a matching name, including a group skipped
              // by the index-0 rule.
              userInfo.GroupInfo = accountSettings.DeviceGroups.FirstOrDefault<GroupInfo>((Func<GroupInfo, bool>) (g => g.GroupName == FixString(user.Groupname)));
              // Same char-to-Id matching as for groups, applied to the user's own rights.
              userInfo.PermissionList = accountSettings.PermissionList.Where<PermissionType>((Func<PermissionType, bool>) (p => ((IEnumerable<char>) user.rights).Any<char>((Func<char, bool>) (u => u == p.Id)))).ToList<PermissionType>();
              userInfo.IsReusable = user.shareable;
              // Set to the time of this read, not a value reported by the device.
              userInfo.LastRevision = DateTime.Now;
              userInfo.HasAnonymousLogin = false;
              accountSettings.DeviceUsers.Add(userInfo);
            }));
          }
        }
        else
        {
          DeviceException deviceException = this.HandleDeviceError(device);
          MelnevelAdapter.logger.Error(deviceException, "There was an error retrieving user info from device {0}", new object[1]
          {
            device.Name
          });
        }
      }
      catch (Exception ex)
      {
        // Any exception, including one from the blocking connect, lands here, so callers always
        // get a settings object back.
        logger.HandleDeviceSettingsException<AccountSettings>(ex, device, accountSettings);
        accountSettings.IsValid = false;
      }
      return accountSettings;
    }

    public bool CreateNewUserGroup(Device device, GroupInfo groupInfo)
    {
      return false;
    }

    public bool EditUserGroup(Device device, GroupInfo oldGroupInfo, GroupInfo newGroupInfo)
    {
      return false;
    }

    public bool DeleteUserGroup(Device device, GroupInfo groupInfo)
    {
      return false;
    }

    public bool CreateNewUser(Device device, UserInfo userInfo)
    {
      return false;
    }

    public bool EditUser(Device device, UserInfo oldUserInfo, UserInfo newUserInfo)
    {
      return false;
    }

    public bool EditUserPassword(Device device, UserInfo oldUserInfo, UserInfo newUserInfo)
    {
      return false;
    }

    public bool DeleteUser(Device device, UserInfo userInfo)
    {
      return false;
    }

    public DeviceMaintenanceSettings GetLocalConfigurationSettings(Device device)
    {
      return null;
    }

    public bool SetLocalConfigurationSettings(Device device, DeviceMaintenanceSettings settings)
    {
      return false;
    }

    public DeviceMaintenanceSettings GetHourDateSettings(Device device)
    {
      return null;
    }

    public bool SetHourDateSettings(Device device, DeviceMaintenanceSettings settings)
    {
      return false;
    }

    public DeviceMaintenanceSettings GetRs232Settings(Device device)
    {
      return null;
    }

    public bool SetRs232Settings(Device device, DeviceMaintenanceSettings settings)
    {
      return false;
    }

    public DeviceMaintenanceSettings GetSelfMaintenanceSettings(Device device)
    {
      return null;
    }

    public bool SetSelfMaintenanceSettings(Device device, DeviceMaintenanceSettings settings)
    {
      return false;
    }

    public DeviceMaintenanceSettings GetVersionSettings(Device device)
    {
      DeviceMaintenanceSettings Settings = new DeviceMaintenanceSettings();
      try
      {
        // Both helpers query the same E_SDK_CONFIG_SYSINFO block. Each returns a default struct,
        // with null arrays and zero dates, when the query fails.
        H264_DVR_DEVICEINFO deviceVersion = this.GetDeviceVersion(device);
        H264_DVR_DEVICEINFO attribute = this.GetDeviceSystemAttribute(device);
        string DeviceType = this.GetDeviceType(device);
        // The serial from the attribute struct wins when present, then the one from the version
        // struct, and otherwise an empty string that later becomes "Unknown".
        string str = attribute.sSerialNumber == null ? (deviceVersion.sSerialNumber == null ? "" : FixString(deviceVersion.sSerialNumber).ToUpper()) : FixString(attribute.sSerialNumber).ToUpper();
        string DeviceBuildYear = "0";
        string DeviceBuildMonth = "0";
        string DeviceBuildDay = "0";
        // A non-zero year selects the attribute's build time, converted through
        // SystemTimeToDateTime and printed without zero padding. Only the fallback path also sets
        // device.CurrentVersion.
        if (attribute.tmBuildTime.year != 0)
        {
          DateTime dateTime = this.SystemTimeToDateTime(attribute.tmBuildTime);
          DeviceBuildYear = dateTime.Year.ToString();
          DeviceBuildMonth = dateTime.Month.ToString();
          DeviceBuildDay = dateTime.Day.ToString();
        }
        else
        {
          DeviceBuildYear = deviceVersion.tmBuildTime.year.ToString("D4");
          DeviceBuildMonth = deviceVersion.tmBuildTime.month.ToString("D2");
          DeviceBuildDay = deviceVersion.tmBuildTime.day.ToString("D2");
          // If both queries failed, year, month and day are all zero. The DateTime constructor
          // then throws, and the catch below returns the settings with IsValid false.
          device.CurrentVersion = new DateTime?(new DateTime(deviceVersion.tmBuildTime.year, deviceVersion.tmBuildTime.month, deviceVersion.tmBuildTime.day));
        }
        Settings.IsValid = true;
        Settings.DeviceType = DeviceType;
        string Version;
        if (deviceVersion.sSoftWareVersion != null)
        {
          // The firmware text is a NUL-padded fixed char array. Only the chars before the first
          // NUL are kept, so a buffer holding "V1.2" followed by NULs gives "V1.2".
          int length = Array.IndexOf<char>(deviceVersion.sSoftWareVersion, char.MinValue);
          Version = new string(((IEnumerable<char>) deviceVersion.sSoftWareVersion).Slice<char>(0, length).ToArray<char>());
        }
        else
          Version = (string) null;
        string softWareVersion = deviceVersion.sSoftWareVersion != null ? Version : "Unknown";
        // The result looks like "<version>, Build: Y - M - D", with zero-padded fields only on the
        // fallback path.
        Settings.DeviceSoftwareVersion = softWareVersion + ", Build: " + DeviceBuildYear + " - " + DeviceBuildMonth + " - " + DeviceBuildDay;
        Settings.DeviceSerialNumber = !string.IsNullOrWhiteSpace(str) ? str : "Unknown";
      }
      catch (Exception ex)
      {
        logger.HandleDeviceSettingsException<DeviceMaintenanceSettings>(ex, device, Settings);
        Settings.IsValid = false;
      }
      return Settings;
    }

    public FirmwareUpdateInfo CheckFirmwareLastUpdate(Device device) => new FirmwareUpdateInfo();

    public bool RebootDevice(Device device)
    {
      return false;
    }

    /// <summary>
    /// Uses only an existing login and does not connect. A missing login id, a failed query or an
    /// exception all give 0, which callers treat as "no port".
    /// </summary>
    public int GetWebSettings(Device device)
    {
      try
      {
        long loginId;
        if (this.deviceSDKIdMap.TryGetValue(device.Id, out loginId))
          return this.GetWebSettings(loginId);
      }
      catch (Exception ex)
      {
        LoggerExtension.HandleDeviceSettingsException(logger, ex, device);
      }
      return 0;
    }

    private int GetWebSettings(long loginId)
    {
      // GetDevConfig fills a boxed object passed by ref, so the struct is boxed here and unboxed
      // after a successful call.
      object lpOutBuffer = new SDK_CONFIG_NET_COMMON();
      if (!NetSDKClass.GetDevConfig(loginId, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSNET, -1, ref lpOutBuffer))
        return 0;
      // The port comes from the TCPPort field of the E_SDK_CONFIG_SYSNET network block.
      return ((SDK_CONFIG_NET_COMMON) lpOutBuffer).TCPPort;
    }

    public Task<string> GetAddressWebInterfaceDeviceByRegister(Device device,
      ConnectionType connectionType)
    {
      return Task.Run<string>((Func<string>) (() => ""));
    }

    public Task<string> GetAddressWebInterfaceDevice(Device device)
    {
      return Task.Factory.StartNew<string>((Func<string>) (() =>
      {
        // Direct connection types build the URL from the device address. All other types go
        // through a local P2P tunnel.
        if (device.CurrentConnectionType == ConnectionType.IP || device.CurrentConnectionType == ConnectionType.WanIP || device.CurrentConnectionType == ConnectionType.ServerIP)
        {
          string matchHost = "";
          // A non-zero port from the device overwrites device.HttpPort. Otherwise the cached
          // HttpPort is used. If both are 0, the URL ends up with ":0/".
          int webPort = this.GetWebSettings(device);
          if (webPort != 0)
            device.HttpPort = webPort;
          else if (device.HttpPort != 0)
            webPort = device.HttpPort;
          IPAddress result;
          if (IPAddress.TryParse(device.Address, out result) && result.AddressFamily == AddressFamily.InterNetworkV6)
            matchHost = webPort == 80 ? "http://[" + device.Address + "]/" : "http://[" + device.Address + "]:" + webPort.ToString() + "/";
          else
            matchHost = webPort == 80 ? "http://" + device.Address + "/" : "http://" + device.Address + ":" + webPort.ToString() + "/";
          return matchHost;
        }
        int tunnelPort = this.GetTunnelPort(device);
        if (tunnelPort == 0)
          return "";
        // The tunnel endpoint is on the loopback address. A non-80 port gives a URL without a
        // trailing slash, unlike the direct branch.
        return tunnelPort == 80 ? "http://127.0.0.1/" : "http://127.0.0.1:" + tunnelPort.ToString();
      }));
    }

    /// <summary>
    /// Returns 0 without touching the P2P layer when the device has no login id.
    /// </summary>
    private int GetTunnelPort(Device device)
    {
      int tunnelPort = 0;
      long loginId;
      if (this.deviceSDKIdMap.TryGetValue(device.Id, out loginId))
      {
        // All ports are cast to ushort, so values above 65535 wrap instead of failing.
        tunnelPort = this._p2pSDK.AddHttpPort(device.Id, device.SerialNumber, (ushort) device.HttpPort, (ushort) 0, (ushort) device.Port, (ushort) device.WebPort);
        // The mapping is removed only when the tunnel port and the device's Port and WebPort all
        // fail the connection test. The tunnel port number is still returned after that removal.
        if (tunnelPort > 0 && !this._p2pSDK.TestPortConnection((ushort) tunnelPort) && !this._p2pSDK.TestPortConnection((ushort) device.Port) && !this._p2pSDK.TestPortConnection((ushort) device.WebPort))
          this._p2pSDK.DeleteHttpPort();
      }
      return tunnelPort;
    }

    public bool StartFirmwareUpgradeFromFile(Device device, string filePath)
    {
      return false;
    }

    public bool CheckFirmwareUpgradeFromDevice(Device device)
    {
      return false;
    }

    public bool StartFirmwareUpgradeFromDevice(Device device)
    {
      return false;
    }

    public MotionDetectionInformation GetVideoDetectConfig(Channel channel)
    {
      return null;
    }

    private List<DiskInfo> QueryDiskInfo(Device device)
    {
      return null;
    }

    private bool ControlDisk(Device device, int ctrlType, int diskNumber) => false;

    /// <summary>
    /// account is overwritten only when GetDevConfig succeeds. On failure the caller's struct stays
    /// as it was and false is returned.
    /// </summary>
    private static bool QueryUserInfoNew(long lLoginID, ref USER_MANAGE_INFO account)
    {
      object lpOutBuffer = new USER_MANAGE_INFO();
      bool devConfig = NetSDKClass.GetDevConfig(lLoginID, SDK_CONFIG_TYPE.E_SDK_CONFIG_USER, -1, ref lpOutBuffer);
      if (devConfig)
        account = (USER_MANAGE_INFO) lpOutBuffer;
      return devConfig;
    }

    private void UpgradeCallback(
      IntPtr lLoginId,
      IntPtr lUpgradechannel,
      int nTotalSize,
      int nSendSize,
      long dwUser)
    {
    }

    private string GetVideoStandard(Channel channel)
    {
      return  null;
    }

    private bool SetDateTimeFormat(
      Channel channel,
      DateFormatOptions dateFormat,
      TimeFormatOptions timeFormat)
    {
      return false;
    }

    private JObject ConfigManagerGetConfig(Channel channel, string command)
    {
      return null;
    }

    private JObject ConfigManagerGetConfig(Device device, string command, int channelNumber = -1)
    {
      return new JObject();
    }

    private JObject GetDeviceConfigJson(IntPtr loginId, string command, int channelNumber = -1)
    {
      return null;
    }

    private bool ConfigManagerSetConfig(Channel channel, string name, JToken token) => false;

    private bool ConfigManagerSetConfig(
      Device device,
      string name,
      JToken token,
      int channelNumber = -1)
    {
      return false;
    }

    private bool SetDeviceConfigJson(
      IntPtr loginId,
      string command,
      JToken json,
      int channelNumber = -1)
    {
      return false;
    }

    private bool IsValidResult(JObject result)
    {
      try
      {
        // nameof(result) is the literal "result", so this reads the "result" property of the JSON.
        // A missing property or a value that cannot convert to bool throws and yields false.
        return result[nameof (result)].Value<bool>();
      }
      catch (Exception ex)
      {
        return false;
      }
    }

    private bool IsValidResultAndParams(JObject result) => false;

    private bool IsValidResultAndTable(JObject result) => false;

    private List<Schedule> ParseJsonToRecordingSchedule(JArray scheduleJson, DayOfWeek dayOfWeek)
    {
      return null;
    }

    private JArray ParseRecordingScheduleToJson(List<Schedule> schedules)
    {
      return null;
    }

    private Schedule ParseJsonToSchedule(JArray scheduleJson, DayOfWeek dayOfWeek)
    {
      return null;
    }

    private JArray ParseScheduleToJson(Schedule schedule) => null;

    private IpAddressRange ParseIpRangeJson(string json)
    {
      return null;
    }

    private List<List<Schedule>> JTokenToRemoteSchedule(JToken channelList)
    {
      return null;
    }

    private JArray RemoteScheduleToJArray(List<List<Schedule>> scheduleList)
    {
      return null;
    }

    private List<PtzItem> JTokenToPtzLinkList(JToken ptzItemList, Device device)
    {
      return null;
    }

    private JArray PtzLinkListToJArray(List<PtzItem> ptzItemList, bool hasNoneValues = false)
    {
      return null;
    }

    private BitArray IntToBitArray(long value)
    {
      return null;
    }

    private string HourString(DateTime date) => null;

    private JObject AddMissingParams(JToken origin, JToken destiny)
    {
      return null;
    }

    private bool[] UIntToBoolArray(int intValue, int padding) => null;

    private VideoCompressionType? GetCompressionFromToken(JToken videoToken)
    {
      return new VideoCompressionType?();
    }

    private JObject ConstructAudioVideoJObject(AudioVideoEncoderProperties properties)
    {
      return null;
    }

    private JObject ConstructPhotoJObject(PhotoEncoderProperties properties, string videoStandard)
    {
      return null;
    }

    private JObject RemoteDevicesToJObject(List<RemoteDevice> remoteDevices, string listString)
    {
      return null;
    }

    private List<RemoteDevice> JTokenToRemoteDevices(JToken remoteDevices)
    {
      return null;
    }

    private string JTokenToUTF8Encoding(JToken value)
    {
      return null;
    }

    private JObject AddDeepMissingParams(JToken origin, JToken destiny)
    {
      return null;
    }

    private JObject DeepCopyMissingParams(JToken origin, JToken destiny)
    {
      return null;
    }

    private JToken DeepCopyMissingParamsArray(JToken origin, JToken destiny)
    {
      return null;
    }

    private void FillEncoderWithCaps(
      Channel channel,
      EncoderDeviceSettings encoderSettings,
      bool isAudioVideo)
    {
    }

    private void FillWithCaps(Channel channel, PhotoEncoderProperties encoderProperties)
    {
    }

    /// <summary>
    /// The value cut or padded to exactly maxLength chars, as a fixed char array of a struct needs.
    /// </summary>
    private char[] NormalizeStringToCharArray(string value, int maxLength, char pad = '\0')
    {
      // Padding first and then cutting gives exactly maxLength chars in every case. With maxLength
      // 4, "ab" becomes a, b, NUL, NUL and "abcdef" becomes a, b, c, d. A null value becomes four
      // pad chars.
      return (value ?? "").PadRight(maxLength, pad).Substring(0, maxLength).ToCharArray();
    }

    /// <summary>
    /// Never throws and never returns null. Every failure gives a default struct, so callers must
    /// null-check its array fields, as GetVersionSettings does.
    /// </summary>
    private H264_DVR_DEVICEINFO GetDeviceVersion(Device device)
    {
      try
      {
        long loginId;
        if (this.deviceSDKIdMap.TryGetValue(device.Id, out loginId))
        {
          object lpOutBuffer = new H264_DVR_DEVICEINFO();
          if (NetSDKClass.GetDevConfig(loginId, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSINFO, -1, ref lpOutBuffer))
            return (H264_DVR_DEVICEINFO) lpOutBuffer;
        }
        // Reached when the login id is missing or GetDevConfig returns false. The error is built
        // and logged but not thrown.
        DeviceException deviceException = this.HandleDeviceError(device);
        MelnevelAdapter.logger.Error(deviceException, "GetDeviceVersion returned false for device {0}:{1}", new object[2]
        {
          device.Id,
          device.Name
        });
      }
      catch (Exception ex)
      {
        MelnevelAdapter.logger.Error(ex, "GetDeviceVersion error for device {0}:{1}", new object[2]
        {
          device.Id,
          device.Name
        });
      }
      return new H264_DVR_DEVICEINFO();
    }

    /// <summary>
    /// Same query and fallback as GetDeviceVersion, with an extra guard so that a null device
    /// returns the default struct without logging.
    /// </summary>
    private H264_DVR_DEVICEINFO GetDeviceSystemAttribute(Device device)
    {
      if (device != null)
      {
        try
        {
          long loginId;
          if (this.deviceSDKIdMap.TryGetValue(device.Id, out loginId))
          {
            object lpOutBuffer = new H264_DVR_DEVICEINFO();
            if (NetSDKClass.GetDevConfig(loginId, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSINFO, -1, ref lpOutBuffer))
              return (H264_DVR_DEVICEINFO) lpOutBuffer;
          }
          DeviceException deviceException = this.HandleDeviceError(device);
          MelnevelAdapter.logger.Error(deviceException, "GetDeviceSystemAttribute returned false for device {0}:{1}", new object[2]
          {
            device.Id,
            device.Name
          });
        }
        catch (Exception ex)
        {
          MelnevelAdapter.logger.Error(ex, "GetDeviceSystemAttribute error for device {0}:{1}", new object[2]
          {
            device.Id,
            device.Name
          });
        }
      }
      return new H264_DVR_DEVICEINFO();
    }

    private void SnapRevCallback(IntPtr pBuf, Action<Bitmap> callBack)
    {
    }
  }
}
