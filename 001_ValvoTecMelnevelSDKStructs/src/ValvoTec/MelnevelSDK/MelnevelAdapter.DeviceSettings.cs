/*
 * Maps each group of device and channel settings to one SDK config. Each config is read with
 * GetDevConfig into a boxed struct and written back with SetDevConfig through TryGetConfig and
 * SetConfig. Both helpers take the SDK login id from deviceSDKIdMap and fail when the device has
 * none. Most setters read the current config first, change only the fields they own and write the
 * whole struct back, so untouched fields keep the device's values. Local recording ties a Video to
 * a live stream handle in _videoToRealMap from start to stop. Helpers at the end convert between
 * the SDK's char arrays, char and bit masks, packed IPv4 addresses, the 8192 grid and the model's
 * types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Utils;
using ValvoTec.MelnevelSDK.Structs;
using ValvoTec.MelnevelSDK.Wrapper;
using ValvoTec.MelnonexSDK;
using ValvoTec.Model;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using ProtocolType = ValvoTec.Model.DeviceSettings.Enums.ProtocolType;

namespace ValvoTec.MelnevelSDK
{
    /// <summary>
    /// Recording on the PC, records and time on the device, alarm outputs, and the device and
    /// channel settings, each through one config of GetDevConfig/SetDevConfig.
    /// </summary>
    public partial class MelnevelAdapter
    {
        public void SetAdjustedVolume(IntPtr handle, int volume)
        {
            SetVolume(handle, volume);
        }

        public Task<bool> DateSpanHasRecords(Channel channel, DateTime startDate, DateTime endDate, CancellationToken cancellationToken, StreamType streamType)
        {
            // The search is queued on _cameraTaskQueue under its own task type rather than run at
            // once, and the returned task completes with HasRecords's answer.
            return _cameraTaskQueue.AppendTask(() => HasRecords(channel, startDate, endDate, streamType, cancellationToken), CameraTaskType.DateSpanHasRecords);
        }

        /// <summary>
        /// The day is searched from its midnight to the next.
        /// </summary>
        public Task<bool> DateHasRecords(Channel channel, DateTime date, CancellationToken cancellationToken, StreamType streamType)
        {
            return _cameraTaskQueue.AppendTask(() => HasRecords(channel, date.Date, date.Date.AddDays(1), streamType, cancellationToken), CameraTaskType.DateHasRecords);
        }

        /// <summary>
        /// Asks the device for one record of any kind in the span; only whether there is one matters.
        /// </summary>
        private bool HasRecords(Channel channel, DateTime startDate, DateTime endDate, StreamType streamType, CancellationToken cancellationToken)
        {
            // Cancellation is checked before the SDK search and again after it, since
            // H264_DVR_FindFile takes no token. A cancel during the search shows only once the
            // search returns.
            cancellationToken.ThrowIfCancellationRequested();
            // A device with no SDK login id reads as having no records instead of failing.
            if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out long loginId))
            {
                return false;
            }
            // SDK_RECORD_ALL asks for records of every kind. StreamType 1 picks the sub stream and
            // 0 the main one.
            H264_DVR_FINDINFO findinfo = new H264_DVR_FINDINFO
            {
                nChannelN0 = channel.Number,
                nFileType = SDK_File_Type.SDK_RECORD_ALL,
                startTime = DateTimeToDVRTime(startDate),
                endTime = DateTimeToDVRTime(endDate),
                szFileName = new char[32],
                StreamType = streamType == StreamType.Sub ? 1 : 0
            };
            // The buffer holds a single H264_DVR_FILE_DATA, matching the limit of 1 passed to the
            // search. It is unmanaged memory, freed in finally even when cancellation throws.
            IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(H264_DVR_FILE_DATA)));
            try
            {
                int count = 0;
                // The call's own return value is not used. count alone decides, and it stays 0
                // when nothing is found or the search fails. 5000 is the wait handed to the SDK.
                NetSDKClass.H264_DVR_FindFile(loginId, ref findinfo, buffer, 1, ref count, 5000);
                cancellationToken.ThrowIfCancellationRequested();
                return count > 0;
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Rebuilds the device's alarm output list with the states the device reports.
        /// </summary>
        public void UpdateAlarmOut(Device device)
        {
            // When the config cannot be read, the device keeps its current alarm output list.
            if (!TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_ALARM_OUT, -1, out SDK_AlarmOutConfigAll config))
            {
                return;
            }
            // The count is the smaller of the device's AlarmOutputs (0 when null) and the config's
            // slots. With 4 outputs and 8 slots, outputs 0..3 are built, and a nonzero
            // nAlarmOutStatus marks one as on.
            device.ListAlarmOutputs = Enumerable.Range(0, Math.Min(device.AlarmOutputs ?? 0, config.vAlarmOutConfigAll.Length))
                .Select(i => new AlarmChannel(device, i, false, false, -1, false) { State = config.vAlarmOutConfigAll[i].nAlarmOutStatus != 0 })
                .ToList();
        }

        /// <summary>
        /// Switches one alarm output by hand (type 1) on or off; the channel's State follows on
        /// success.
        /// </summary>
        public bool SetAlarmOut(AlarmChannel alarmChannel, bool isTrigger)
        {
            // The whole output config is read so the other outputs are written back with the
            // values the device reported. A number outside its slots is refused before any write.
            if (!TryGetConfig(alarmChannel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_ALARM_OUT, -1, out SDK_AlarmOutConfigAll config)
                || alarmChannel.Number < 0 || alarmChannel.Number >= config.vAlarmOutConfigAll.Length)
            {
                return false;
            }
            // The chosen slot is replaced by a new struct with only the type and status set.
            config.vAlarmOutConfigAll[alarmChannel.Number] = new SDK_AlarmOutConfig { nAlarmOutType = 1, nAlarmOutStatus = isTrigger ? 1 : 0 };
            if (!SetConfig(alarmChannel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_ALARM_OUT, -1, config))
            {
                // The error is built from the device and logged, not thrown, so callers see only
                // false.
                var ex = HandleDeviceError(alarmChannel.Device);
                logger.Error("SetAlarmOut failed for device {0}, output {1}. Message: {2}. Error code: {3}.", alarmChannel.Device.Name, alarmChannel.Number, ex.Message, ex.ErrorCode);
                return false;
            }
            // State changes only after the device has accepted the write.
            alarmChannel.State = isTrigger;
            return true;
        }

        public Task StartAlarmRecording(Video video, StreamType streamType)
        {
            // The stream type is stored on the video first because StartChannelRecording reads it
            // from there.
            video.StreamType = streamType;
            return StartChannelRecording(video);
        }

        public async Task StopAlarmRecording(Video video)
        {
            await StopChannelRecording(video);
        }

        /// <summary>
        /// Opens a stream of the video's channel without a window and saves its bytes to VideoSrc
        /// until StopChannelRecording.
        /// </summary>
        public Task StartChannelRecording(Video video)
        {
            return Task.Run(() =>
            {
                var channel = video.Channel;
                // A device that is not logged in fails with its connection status as the message.
                if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out long loginId))
                {
                    throw new DeviceException(channel.Device.ConnectionStatus.ToString());
                }
                // nStream comes from the video's stream type through ToRealType.
                H264_DVR_CLIENTINFO clientInfo = new H264_DVR_CLIENTINFO { nChannel = channel.Number, nStream = (int)ToRealType(video.StreamType) };
                long realHandle = NetSDKClass.H264_DVR_RealPlay(loginId, ref clientInfo);
                // A handle of 0 means the live stream did not open, and the SDK error is turned
                // into an exception.
                if (realHandle == 0)
                {
                    throw HandleDeviceError(channel.Device);
                }
                // When local recording fails to start, the live stream is closed again before
                // throwing, so no stream stays open without a map entry.
                if (!NetSDKClass.H264_DVR_StartLocalRecord(realHandle, video.VideoSrc, 0))
                {
                    var ex = HandleDeviceError(channel.Device);
                    NetSDKClass.H264_DVR_StopRealPlay(realHandle, IntPtr.Zero);
                    throw ex;
                }
                // StopChannelRecording and TakeSnapshotRecording find the stream through this
                // entry, keyed by the video. The start time comes from the device clock, not the
                // PC.
                _videoToRealMap[video] = new IntPtr(realHandle);
                video.StartDateTime = GetDeviceTime(channel.Device);
                video.IsRecording = true;
            });
        }

        public Task<bool> StopChannelRecording(Video video)
        {
            return Task.Run(() =>
            {
                // TryRemove makes a second stop, or a stop without a start, return false without
                // calling the SDK.
                if (!_videoToRealMap.TryRemove(video, out IntPtr realHandle))
                {
                    return false;
                }
                // The live stream is closed even when stopping the local record fails. The result
                // reports only the record stop, and the video is marked finished either way.
                bool stopped = NetSDKClass.H264_DVR_StopLocalRecord(realHandle.ToInt64());
                NetSDKClass.H264_DVR_StopRealPlay(realHandle.ToInt64(), IntPtr.Zero);
                video.IsRecording = false;
                video.IsDownloadComplete = true;
                video.EndDateTime = GetDeviceTime(video.Channel.Device);
                return stopped;
            });
        }

        /// <summary>
        /// Saves the current picture of a recording's stream to PhotoSrc.
        /// </summary>
        public bool TakeSnapshotRecording(Video video)
        {
            // Returns false when the video has no recording stream open.
            return _videoToRealMap.TryGetValue(video, out IntPtr realHandle)
                && NetSDKClass.H264_DVR_CatchPic(realHandle.ToInt64(), video.PhotoSrc);
        }

        /// <summary>
        /// Drift of up to 15 minutes either way counts as correct; a time that cannot be read too.
        /// </summary>
        public bool CheckDeviceTime(Device device, bool shouldFix)
        {
            // GetDeviceTime returns default only for a null device. An unreadable clock comes back
            // as the estimated device time and is judged like a read one.
            DateTime deviceTime = GetDeviceTime(device);
            if (deviceTime == default(DateTime))
            {
                return true;
            }
            // Drift counts in either direction: a device 16 minutes ahead or behind is wrong,
            // while 15 minutes is still correct.
            bool isTimeCorrect = Math.Abs((deviceTime - DateTime.Now).TotalMinutes) <= 15;
            if (shouldFix && !isTimeCorrect)
            {
                SynchronizeDeviceTime(device);
            }
            return isTimeCorrect;
        }

        /// <summary>
        /// The device clock; when it cannot be read, the local time less the last known difference
        /// (default for no device).
        /// </summary>
        public DateTime GetDeviceTime(Device device)
        {
            if (device == null)
            {
                return default(DateTime);
            }
            try
            {
                // Years before 1753 are treated like an unreadable clock and fall through to the
                // estimate below.
                if (TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYS_TIME, -1, out SDK_SYSTEM_TIME time) && time.year >= 1753)
                {
                    DateTime dateTime = SystemTimeToDateTime(time);
                    // Each successful read refreshes the stored offset. A PC at 10:00 and a device
                    // at 09:58 store 2 minutes.
                    device.DifferenceBetweenMachineAndDevice = DateTime.Now.Subtract(dateTime);
                    return dateTime;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "GetDeviceTime error for device {0}:{1}", device.Id, device.Name);
            }
            // Falls back to the PC time less the stored offset. With 2 minutes stored, a PC at
            // 11:00 gives 10:58.
            return DateTime.Now.Subtract(device.DifferenceBetweenMachineAndDevice);
        }

        public void SynchronizeDeviceTime(Device device)
        {
            try
            {
                // The PC time is taken once, so the value sent to the device and the value logged
                // are the same.
                DateTime osTime = DateTime.Now;
                if (!SetDeviceTime(device, osTime))
                {
                    logger.Warn("Could not synchronize time for device {0}", device.Name);
                }
                else
                {
                    LogEventFactory.LogEventInfo(EventType.TimeSynchronization, osTime.ToString("yyyy/MM/dd HH:mm:ss"), device.Name, "");
                }
            }
            catch (Exception ex)
            {
                // Exceptions go to the settings handler instead of escaping, so one device's
                // failure does not end the loop in the overload below.
                logger.HandleDeviceSettingsException(ex, device);
            }
        }

        public void SynchronizeDeviceTime()
        {
            // The loop runs over a copy of the connected devices taken when it starts.
            foreach (Device device in _connectedDevices.Values.ToList())
            {
                SynchronizeDeviceTime(device);
            }
        }

        private bool SetDeviceTime(Device device, DateTime dateTime)
        {
            // Returns false for a device without an SDK login id. The time is converted before
            // that check.
            SDK_SYSTEM_TIME time = DateTimeToSystemTime(dateTime);
            return deviceSDKIdMap.TryGetValue(device.Id, out long loginId) && NetSDKClass.H264_DVR_SetSystemDateTime(loginId, ref time);
        }

        /// <summary>
        /// Logs in again with the given account; the device keeps its place in the maps when it
        /// succeeds.
        /// </summary>
        public Task<Device> SyncDevice(Device device, string userName, string password, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNew(() =>
            {
                // Disconnect and reconnect run in that order on one task. The token can stop the
                // task before it starts and is also passed on to the connect.
                DisconnectDevice(device, true);
                return ConnectDeviceSync(device, userName, password, cancellationToken, false, true);
            }, cancellationToken);
        }

        public bool IsNetworkError()
        {
            // Only the SDK's last error is checked, so the answer concerns whichever SDK call
            // failed most recently.
            return NetSDKClass.H264_DVR_GetLastError() == (long)SDK_RET_CODE.H264_DVR_SDK_NET_ERROR;
        }

        /// <summary>
        /// IPv4 address, mask, gateway and MAC of the network config, DNS servers of the DNS config,
        /// and DHCP of the first adapter; the SDK has no IPv6 settings, which read as empty.
        /// </summary>
        public NetworkSettings GetNetworkSettings(Device device)
        {
            var settings = new NetworkSettings();
            try
            {
                // Using & rather than && makes all three reads run, which also leaves net, dns and
                // dhcp definitely assigned for the code below. Any single failure marks the whole
                // result invalid.
                settings.IsValid = TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSNET, -1, out SDK_CONFIG_NET_COMMON net)
                    & TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_DNS, -1, out SDK_NetDNSConfig dns)
                    & TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_DHCP, -1, out SDK_NetDHCPConfigAll dhcp);
                if (!settings.IsValid)
                {
                    return settings;
                }
                // The interface name and the DHCP mode come from the first adapter entry only.
                settings.DefaultInterface = FixString(dhcp.vNetDHCPConfig[0].ifName);
                settings.IpMode = dhcp.vNetDHCPConfig[0].bEnable ? IpModeType.Dhcp : IpModeType.Static;
                settings.IpDevice = ToIpRange(net.HostIP);
                settings.IpMask = ToIpRange(net.Submask);
                settings.IpGateway = ToIpRange(net.Gateway);
                settings.PrimaryDns = ToIpRange(dns.PrimaryDNS);
                settings.SecondaryDns = ToIpRange(dns.SecondaryDNS);
                // LinkLocalAddress carries the MAC string here.
                settings.LinkLocalAddress = FixString(net.sMac);
                settings.IpDeviceV6 = new IpAddressRange();
                settings.LinkLocalAddressV6 = string.Empty;
                settings.IpGatewayV6 = new IpAddressRange();
                settings.PrimaryDnsV6 = new IpAddressRange();
                settings.SecondaryDnsV6 = new IpAddressRange();
                settings.IpVersion = AddressFamily.InterNetwork;
            }
            catch (Exception ex)
            {
                // Any exception gives an invalid result instead of throwing, and fields already
                // filled stay set.
                logger.HandleDeviceSettingsException(ex, device, settings);
                settings.IsValid = false;
            }
            return settings;
        }

        public bool SetNetworkSettings(Device device, NetworkSettings settings)
        {
            try
            {
                // Only IPv4 settings are accepted. The DNS config is not read because it is
                // written whole from the settings.
                if (settings.IpVersion != AddressFamily.InterNetwork
                    || !TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSNET, -1, out SDK_CONFIG_NET_COMMON net)
                    || !TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_DHCP, -1, out SDK_NetDHCPConfigAll dhcp))
                {
                    return false;
                }
                // Addresses that don't parse as IPv4 are written as 0.0.0.0.
                net.HostIP = ToIpAddress(settings.IpDevice);
                net.Submask = ToIpAddress(settings.IpMask);
                net.Gateway = ToIpAddress(settings.IpGateway);
                dhcp.vNetDHCPConfig[0].bEnable = settings.IpMode == IpModeType.Dhcp;
                var dns = new SDK_NetDNSConfig { PrimaryDNS = ToIpAddress(settings.PrimaryDns), SecondaryDNS = ToIpAddress(settings.SecondaryDns) };
                // Writes DNS, then DHCP, then the network config, stopping at the first failure.
                // Configs written before a failure stay applied on the device.
                return SetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_DNS, -1, dns)
                    && SetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_DHCP, -1, dhcp)
                    && SetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSNET, -1, net);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                return false;
            }
        }

        public NetworkSettings GetDvripSettings(Device device)
        {
            var settings = new NetworkSettings();
            settings.IsValid = TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSNET, -1, out SDK_CONFIG_NET_COMMON net);
            if (settings.IsValid)
            {
                settings.ConnectionMaxNumber = net.MaxConn;
                settings.ConnectionTcpPort = net.TCPPort;
                settings.ConnectionUdpPort = net.UDPPort;
                settings.ConnectionHttpPort = net.HttpPort;
            }
            return settings;
        }

        public bool SetDvripSettings(Device device, NetworkSettings settings)
        {
            if (!TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSNET, -1, out SDK_CONFIG_NET_COMMON net))
            {
                return false;
            }
            // The read config is written back with only these four fields changed, so the address
            // settings stay as they are.
            net.MaxConn = settings.ConnectionMaxNumber;
            net.TCPPort = settings.ConnectionTcpPort;
            net.UDPPort = settings.ConnectionUdpPort;
            net.HttpPort = settings.ConnectionHttpPort;
            return SetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSNET, -1, net);
        }

        /// <summary>
        /// One entry per DDNS provider slot of the device; the server name is the provider type.
        /// </summary>
        public NetworkSettings GetDdnsSettings(Device device)
        {
            var settings = new NetworkSettings();
            settings.IsValid = TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_DDNS, -1, out SDK_NetDDNSConfigALL config);
            if (settings.IsValid)
            {
                // A server name that is not a DdnsServerType name reads as Customize. The host
                // name fills both DdnsDomainName and DdnsCallazoDomain, and DDNSKey fills
                // DdnsCallazoEmail.
                settings.DdnsSettingsList = config.ddnsConfig.Select(ddns => new DdnsSettings
                {
                    IsDdnsActive = ddns.Enable,
                    DdnsServerType = Enum.TryParse(FixString(ddns.Server.ServerName), out DdnsServerType type) ? type : DdnsServerType.Customize,
                    DdnsIp = ToIpRange(ddns.Server.ip),
                    DdnsPort = ddns.Server.Port,
                    DdnsDomainName = new IpAddressRange(FixString(ddns.HostName)),
                    DdnsUser = FixString(ddns.Server.UserName),
                    DdnsPassword = FixString(ddns.Server.Password),
                    DdnsCallazoDomain = FixString(ddns.HostName),
                    DdnsCallazoEmail = FixString(ddns.DDNSKey)
                }).ToList();
            }
            return settings;
        }

        public bool SetDdnsSettings(Device device, NetworkSettings settings)
        {
            if (!TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_DDNS, -1, out SDK_NetDDNSConfigALL config))
            {
                return false;
            }
            // Only slots with a matching list entry are changed. With 3 slots and 2 entries, slot
            // 2 keeps the device's values.
            for (int i = 0; i < Math.Min(config.ddnsConfig.Length, settings.DdnsSettingsList?.Count ?? 0); i++)
            {
                DdnsSettings ddns = settings.DdnsSettingsList[i];
                config.ddnsConfig[i].Enable = ddns.IsDdnsActive;
                // Callazo entries take the host name from DdnsCallazoDomain, and every other type
                // takes it from DdnsDomainName.
                config.ddnsConfig[i].HostName = NormalizeStringToCharArray(ddns.DdnsServerType == DdnsServerType.Callazo ? ddns.DdnsCallazoDomain : ddns.DdnsDomainName?.IpValue, 64);
                config.ddnsConfig[i].DDNSKey = NormalizeStringToCharArray(ddns.DdnsCallazoEmail, 64);
                // The server type's name is stored as the server name, which is what
                // GetDdnsSettings parses back.
                config.ddnsConfig[i].Server = ToServer(ddns.DdnsServerType.ToString(), ddns.DdnsIp, ddns.DdnsPort, ddns.DdnsUser, ddns.DdnsPassword, false);
            }
            return SetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_DDNS, -1, config);
        }

        /// <summary>
        /// The device keeps both lists; IsAllowedIp tells which one it enforces, kept in the
        /// first trust entry's spare field.
        /// </summary>
        public NetworkSettings GetAccessFilterSettings(Device device)
        {
            var settings = new NetworkSettings();
            settings.IsValid = TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_IPFILTER, -1, out SDK_NetIPFilterConfig config);
            if (settings.IsValid)
            {
                settings.IsIpFilterActive = config.Enable;
                // IsAllowedIp reads the spare field of trust entry 0. Entries whose l is 0 are
                // left out of both lists.
                settings.IsAllowedIp = config.TrustList[0].s[0] != 0;
                settings.AllowedIpAddresses = config.TrustList.Where(ip => ip.l != 0).Select(ToIpRange).ToList();
                settings.BlockedIpAddresses = config.BannedList.Where(ip => ip.l != 0).Select(ToIpRange).ToList();
            }
            return settings;
        }

        public bool SetAccessFilterSettings(Device device, NetworkSettings settings)
        {
            // The config is built fresh rather than read, so both lists are replaced whole. Each
            // list is padded or cut to 64 entries, and addresses that don't parse become 0, which
            // GetAccessFilterSettings skips.
            var config = new SDK_NetIPFilterConfig
            {
                Enable = settings.IsIpFilterActive,
                TrustList = ToIpList(settings.AllowedIpAddresses, 64),
                BannedList = ToIpList(settings.BlockedIpAddresses, 64)
            };
            // The flag is set after ToIpList has built the list, so it lands in the first trust
            // entry whether or not an address is there.
            config.TrustList[0].s[0] = (ushort)(settings.IsAllowedIp ? 1 : 0);
            return SetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_IPFILTER, -1, config);
        }

        /// <summary>
        /// The server's name is the SMTP address, its Anonymity the anonymous login; recipients are
        /// separated by semicolons.
        /// </summary>
        public NetworkSettings GetEmailSettings(Device device)
        {
            var settings = new NetworkSettings();
            settings.IsValid = TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_EMAIL, -1, out SDK_NetEmailConfig config);
            if (settings.IsValid)
            {
                settings.IsSmtpEnabled = config.Enable;
                // The SMTP address is kept as a name rather than an IP, so host names pass
                // through.
                settings.SmtpAddress = new IpAddressRange(FixString(config.Server.ServerName));
                settings.SmtpPort = config.Server.Port;
                settings.IsSmtpAnonymous = config.Server.Anonymity;
                settings.SmtpUser = FixString(config.Server.UserName);
                settings.SmtpPass = FixString(config.Server.Password);
                settings.SmtpSender = FixString(config.SendAddr);
                settings.CryptographyMethod = config.bUseSSL ? CryptographyMethodType.Ssl : CryptographyMethodType.None;
                settings.Subject = FixString(config.Title);
                // Empty pieces are dropped, so "a;;b;" reads as two recipients.
                settings.SmtpRecipients = FixString(config.Recievers).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            return settings;
        }

        public bool SetEmailSettings(Device device, NetworkSettings settings)
        {
            if (!TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_EMAIL, -1, out SDK_NetEmailConfig config))
            {
                return false;
            }
            config.Enable = settings.IsSmtpEnabled;
            // The SMTP address goes in the server name, and the ip is written as 0.0.0.0.
            config.Server = ToServer(settings.SmtpAddress?.IpValue, null, settings.SmtpPort, settings.SmtpUser, settings.SmtpPass, settings.IsSmtpAnonymous);
            config.bUseSSL = settings.CryptographyMethod != CryptographyMethodType.None;
            config.SendAddr = NormalizeStringToCharArray(settings.SmtpSender, 64);
            config.Title = NormalizeStringToCharArray(settings.Subject, 64);
            // Recipients are joined with semicolons into a 320-char field. A null list is joined
            // as an empty string.
            config.Recievers = NormalizeStringToCharArray(string.Join(";", settings.SmtpRecipients ?? new List<string>()), 320);
            return SetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_EMAIL, -1, config);
        }

        public NetworkSettings GetMulticastSettings(Device device)
        {
            var settings = new NetworkSettings();
            settings.IsValid = TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_MULTICAST, -1, out SDK_NetMultiCastConfig config);
            if (settings.IsValid)
            {
                settings.IsMulticastEnabled = config.Enable;
                settings.MulticastAddress = ToIpRange(config.Server.ip);
                settings.MulticastPort = config.Server.Port;
            }
            return settings;
        }

        public bool SetMulticastSettings(Device device, NetworkSettings settings)
        {
            // The config is built fresh rather than read. The server gets only the address and
            // port, with no name or login and Anonymity true.
            var config = new SDK_NetMultiCastConfig { Enable = settings.IsMulticastEnabled, Server = ToServer(null, settings.MulticastAddress, settings.MulticastPort, null, null, true) };
            return SetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_MULTICAST, -1, config);
        }

        /// <summary>
        /// The port of the device's own RTSP server, 0 when it cannot be read.
        /// </summary>
        public Task<int> GetRTSPPort(Device device)
        {
            // Runs on a background task, where 0 stands for a port that could not be read.
            return Task.Factory.StartNew(() => TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_RTSP, -1, out SDK_NetRTSPConfig config) ? config.Server.Port : 0);
        }

        /// <summary>
        /// One main-stream URL per channel of the device's RTSP server; none when it is off.
        /// </summary>
        public IEnumerable<string> GetRtspUrlList(Device device)
        {
            // An unreadable config and a disabled RTSP server both give an empty list.
            if (!TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_RTSP, -1, out SDK_NetRTSPConfig config) || !config.bServer)
            {
                return new List<string>();
            }
            // Channel numbers here start at 0 and the URL's start at 1, so channel 0 on port 554
            // becomes channel=1. The device's user name and password are put in the URL path.
            return (device.Channels ?? new List<Channel>()).Select(channel => $"rtsp://{device.Address}:{config.Server.Port}/user={device.UserName}&password={device.Password}&channel={channel.Number + 1}&stream=0.sdp").ToList();
        }

        public PTZControlSettings GetPtzControlSettings(Channel channel)
        {
            var settings = new PTZControlSettings();
            settings.IsValid = TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_PTZ, channel.Number, out SDK_STR_PTZCONFIG config);
            if (settings.IsValid)
            {
                // The protocol is stored by name, and a name that is not a ProtocolType reads as
                // NONE. The serial settings are cast straight from the SDK's numbers.
                settings.Protocol = Enum.TryParse(FixString(config.sProtocolName), out ProtocolType protocol) ? protocol : ProtocolType.NONE;
                settings.Address = config.ideviceNo;
                settings.TransmissionRate = (TransmissionRateType)config.dstComm.iBaudRate;
                settings.AddressBit = (AddressBitType)config.dstComm.iDataBits;
                settings.Parity = (ParityType)config.dstComm.iParity;
                settings.StopBit = (StopbitType)config.dstComm.iStopBits;
            }
            return settings;
        }

        public bool SetPtzControlSettings(Channel channel, PTZControlSettings settings)
        {
            // The config is built fresh, so PTZ fields not set here are written with their default
            // values.
            var config = new SDK_STR_PTZCONFIG
            {
                sProtocolName = NormalizeStringToCharArray(settings.Protocol.ToString(), 32),
                ideviceNo = settings.Address,
                dstComm = new SDK_COMMATTRI { iBaudRate = (int)settings.TransmissionRate, iDataBits = (int)settings.AddressBit, iParity = (int)settings.Parity, iStopBits = (int)settings.StopBit }
            };
            // The channel number selects the PTZ config, which is per channel unlike the
            // device-wide network configs read with -1.
            return SetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_PTZ, channel.Number, config);
        }

        public VisualEffect GetImageSettings(Channel channel)
        {
            var visualEffect = new VisualEffect(0, 0, 0, 0);
            visualEffect.IsValid = TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_VIDEOCOLOR, channel.Number, out SDK_VIDEOCOLOR config);
            if (visualEffect.IsValid)
            {
                visualEffect.Brightness = config.dstColor.nBrightness;
                visualEffect.Contrast = config.dstColor.nContrast;
                visualEffect.Saturation = config.dstColor.nSaturation;
                visualEffect.Hue = config.dstColor.nHue;
            }
            return visualEffect;
        }

        public bool SetImageSettings(Channel channel, VisualEffect settings)
        {
            if (!TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_VIDEOCOLOR, channel.Number, out SDK_VIDEOCOLOR config))
            {
                return false;
            }
            // iEnable is set to 1 on every write.
            config.iEnable = 1;
            config.dstColor.nBrightness = settings.Brightness;
            config.dstColor.nContrast = settings.Contrast;
            config.dstColor.nSaturation = settings.Saturation;
            config.dstColor.nHue = settings.Hue;
            return SetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_VIDEOCOLOR, channel.Number, config);
        }

        public IvsSettings GetVideoLossSettings(Channel channel)
        {
            var settings = new IvsSettings();
            settings.IsValid = TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_VIDEOLOSS, channel.Number, out SDK_VIDEOLOSSCONFIG config);
            if (settings.IsValid)
            {
                // e holds the event actions shared by all detection configs, and its char masks
                // become channel lists through MaskToList.
                SDK_EventHandler e = config.hEvent;
                settings.IsVideoLossDetectionEnabled = config.bEnable;
                settings.IsVideoLossChannelRecordingEnabled = e.bRecordEn;
                settings.VideoLossRecordingChannelList = MaskToList(e.dwRecord);
                settings.VideoLossRecordingDelay = e.iRecordLatch;
                settings.IsVideoLossAlarmEnabled = e.bAlarmOutEn;
                settings.VideoLossAlarmList = MaskToList(e.dwAlarmOut);
                settings.VideoLossAlarmDelay = e.iAOLatch;
                settings.IsVideoLossPtzEnabled = e.bPtzEn;
                settings.VideoLossPtzControls = ToPtzItems(e.PtzLink);
                settings.IsVideoLossTourEnabled = e.bTourEn;
                settings.VideoLossTourList = MaskToList(e.dwTour);
                settings.IsVideoLossSnapshotEnabled = e.bSnapEn;
                settings.VideoLossSnapshotList = MaskToList(e.dwSnapShot);
                settings.IsVideoLossShowMessageEnabled = e.bShowInfo;
                settings.IsVideoLossSendEmailEnabled = e.bMail;
                settings.IsVideoLossAlarmUploadEnabled = e.bMessage;
                settings.IsVideoLossBuzzerEnabled = e.bBeep;
            }
            return settings;
        }

        public bool SetVideoLossSettings(Channel channel, IvsSettings settings)
        {
            if (!TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_VIDEOLOSS, channel.Number, out SDK_VIDEOLOSSCONFIG config))
            {
                return false;
            }
            config.bEnable = settings.IsVideoLossDetectionEnabled;
            // The read hEvent is passed in, so event fields that ToEventHandler does not set keep
            // the device's values.
            config.hEvent = ToEventHandler(config.hEvent, settings.IsVideoLossChannelRecordingEnabled, settings.VideoLossRecordingChannelList, settings.VideoLossRecordingDelay,
                settings.IsVideoLossAlarmEnabled, settings.VideoLossAlarmList, settings.VideoLossAlarmDelay, settings.IsVideoLossPtzEnabled, settings.VideoLossPtzControls,
                settings.IsVideoLossTourEnabled, settings.VideoLossTourList, settings.IsVideoLossSnapshotEnabled, settings.VideoLossSnapshotList,
                settings.IsVideoLossShowMessageEnabled, settings.IsVideoLossSendEmailEnabled, settings.IsVideoLossAlarmUploadEnabled, settings.IsVideoLossBuzzerEnabled);
            return SetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_VIDEOLOSS, channel.Number, config);
        }

        public IvsSettings GetCameraMaskingSettings(Channel channel)
        {
            var settings = new IvsSettings();
            settings.IsValid = TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_BLINDDETECT, channel.Number, out SDK_BLINDDETECTCONFIG config);
            if (settings.IsValid)
            {
                SDK_EventHandler e = config.hEvent;
                settings.IsCameraMaskingDetectionEnabled = config.bEnable;
                settings.CameraMaskingSensitivity = config.iLevel;
                settings.IsCameraMaskingChannelRecordingEnabled = e.bRecordEn;
                settings.CameraMaskingRecordingChannelList = MaskToList(e.dwRecord);
                settings.CameraMaskingRecordingDelay = e.iRecordLatch;
                settings.IsCameraMaskingAlarmEnabled = e.bAlarmOutEn;
                settings.CameraMaskingAlarmList = MaskToList(e.dwAlarmOut);
                settings.CameraMaskingAlarmDelay = e.iAOLatch;
                settings.IsCameraMaskingPtzEnabled = e.bPtzEn;
                settings.CameraMaskingPtzControls = ToPtzItems(e.PtzLink);
                settings.IsCameraMaskingTourEnabled = e.bTourEn;
                settings.CameraMaskingTourList = MaskToList(e.dwTour);
                settings.IsCameraMaskingSnapshotEnabled = e.bSnapEn;
                settings.CameraMaskingSnapshotList = MaskToList(e.dwSnapShot);
                settings.IsCameraMaskingShowMessageEnabled = e.bShowInfo;
                settings.IsCameraMaskingSendEmailEnabled = e.bMail;
                settings.IsCameraMaskingAlarmUploadEnabled = e.bMessage;
                settings.IsCameraMaskingBuzzerEnabled = e.bBeep;
            }
            return settings;
        }

        public bool SetCameraMaskingSettings(Channel channel, IvsSettings settings)
        {
            if (!TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_BLINDDETECT, channel.Number, out SDK_BLINDDETECTCONFIG config))
            {
                return false;
            }
            config.bEnable = settings.IsCameraMaskingDetectionEnabled;
            config.iLevel = settings.CameraMaskingSensitivity;
            // The read hEvent goes through ToEventHandler here too, so only the listed actions
            // change.
            config.hEvent = ToEventHandler(config.hEvent, settings.IsCameraMaskingChannelRecordingEnabled, settings.CameraMaskingRecordingChannelList, settings.CameraMaskingRecordingDelay,
                settings.IsCameraMaskingAlarmEnabled, settings.CameraMaskingAlarmList, settings.CameraMaskingAlarmDelay, settings.IsCameraMaskingPtzEnabled, settings.CameraMaskingPtzControls,
                settings.IsCameraMaskingTourEnabled, settings.CameraMaskingTourList, settings.IsCameraMaskingSnapshotEnabled, settings.CameraMaskingSnapshotList,
                settings.IsCameraMaskingShowMessageEnabled, settings.IsCameraMaskingSendEmailEnabled, settings.IsCameraMaskingAlarmUploadEnabled, settings.IsCameraMaskingBuzzerEnabled);
            return SetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_BLINDDETECT, channel.Number, config);
        }

        /// <summary>
        /// The region is 32 rows of up to 32 cells, one bit a cell in mRegion's row.
        /// </summary>
        public IvsSettings GetMotionDetectionSettings(Channel channel)
        {
            var settings = new IvsSettings();
            settings.IsValid = TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_MOTION, channel.Number, out SDK_MOTIONCONFIG config);
            if (settings.IsValid)
            {
                SDK_EventHandler e = config.hEvent;
                settings.IsMotionDetectionEnabled = config.bEnable;
                settings.MotionDetectionSensitivity = config.iLevel;
                settings.MotionRegionRows = config.mRegion.Length;
                settings.MotionRegionColumns = 32;
                // Each uint row becomes a 32-bit BitArray with bit 0 as the row's lowest bit on a
                // little-endian machine. A row of 5 shows cells 0 and 2.
                settings.MotionRegion = new List<MotionRegion> { new MotionRegion { Region = config.mRegion.Select(row => new BitArray(BitConverter.GetBytes(row))).ToArray() } };
                settings.IsMotionDetectionChannelRecordingEnabled = e.bRecordEn;
                settings.MotionDetectionRecordingChannelList = MaskToList(e.dwRecord);
                settings.MotionDetectionRecordingDelay = e.iRecordLatch;
                settings.IsMotionDetectionAlarmEnabled = e.bAlarmOutEn;
                settings.MotionDetectionAlarmList = MaskToList(e.dwAlarmOut);
                settings.MotionDetectionAlarmDelay = e.iAOLatch;
                settings.IsMotionDetectionPtzEnabled = e.bPtzEn;
                settings.MotionDetectionPtzControls = ToPtzItems(e.PtzLink);
                settings.IsMotionDetectionTourEnabled = e.bTourEn;
                settings.MotionDetectionTourList = MaskToList(e.dwTour);
                settings.IsMotionDetectionSnapshotEnabled = e.bSnapEn;
                settings.MotionDetectionSnapshotList = MaskToList(e.dwSnapShot);
                settings.IsMotionDetectionShowMessageEnabled = e.bShowInfo;
                settings.IsMotionDetectionSendEmailEnabled = e.bMail;
                settings.IsMotionDetectionAlarmUploadEnabled = e.bMessage;
                settings.IsMotionDetectionBuzzerEnabled = e.bBeep;
            }
            return settings;
        }

        public bool SetMotionDetectionSettings(Channel channel, IvsSettings settings)
        {
            if (!TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_MOTION, channel.Number, out SDK_MOTIONCONFIG config))
            {
                return false;
            }
            config.bEnable = settings.IsMotionDetectionEnabled;
            config.iLevel = settings.MotionDetectionSensitivity;
            // A missing region, or missing rows, clear the rows they would have filled.
            BitArray[] region = settings.MotionRegion?.FirstOrDefault()?.Region ?? new BitArray[0];
            for (int row = 0; row < config.mRegion.Length; row++)
            {
                BitArray cells = region.ElementAtOrDefault(row) ?? new BitArray(0);
                // Cells past the 32nd are ignored, and cells 0 and 2 give 1 + 4 = 5. The sum is a
                // long, so cell 31 adds 2147483648 before the cast to uint.
                config.mRegion[row] = (uint)Enumerable.Range(0, Math.Min(32, cells.Length)).Where(bit => cells[bit]).Sum(bit => 1L << bit);
            }
            config.hEvent = ToEventHandler(config.hEvent, settings.IsMotionDetectionChannelRecordingEnabled, settings.MotionDetectionRecordingChannelList, settings.MotionDetectionRecordingDelay,
                settings.IsMotionDetectionAlarmEnabled, settings.MotionDetectionAlarmList, settings.MotionDetectionAlarmDelay, settings.IsMotionDetectionPtzEnabled, settings.MotionDetectionPtzControls,
                settings.IsMotionDetectionTourEnabled, settings.MotionDetectionTourList, settings.IsMotionDetectionSnapshotEnabled, settings.MotionDetectionSnapshotList,
                settings.IsMotionDetectionShowMessageEnabled, settings.IsMotionDetectionSendEmailEnabled, settings.IsMotionDetectionAlarmUploadEnabled, settings.IsMotionDetectionBuzzerEnabled);
            return SetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_MOTION, channel.Number, config);
        }

        public IvsSettings GetSmartFacialSettings(Channel channel)
        {
            var settings = new IvsSettings();
            settings.IsValid = TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_FACE_DETECT, channel.Number, out SDK_FaceDetect config);
            if (settings.IsValid)
            {
                SDK_EventHandler e = config.hEvent;
                settings.IsFacialDetectionEnabled = config.bEnable;
                settings.IsFacialChannelEnabled = e.bRecordEn;
                settings.FacialChannelList = MaskToList(e.dwRecord);
                settings.FacialChannelDelay = e.iRecordLatch;
                settings.IsFacialAlarmEnabled = e.bAlarmOutEn;
                settings.FacialAlarmList = MaskToList(e.dwAlarmOut);
                settings.FacialAlarmDelay = e.iAOLatch;
                settings.IsFacialPtzEnabled = e.bPtzEn;
                settings.FacialPtzList = ToPtzItems(e.PtzLink);
                settings.IsFacialTourEnabled = e.bTourEn;
                settings.FacialTourList = MaskToList(e.dwTour);
                settings.IsFacialPhotoEnabled = e.bSnapEn;
                settings.FacialPhotoList = MaskToList(e.dwSnapShot);
                settings.IsFacialShowMessageEnabled = e.bShowInfo;
                settings.IsFacialSendEmailEnabled = e.bMail;
                settings.IsFacialAlarmUploadEnabled = e.bMessage;
                settings.IsFacialBuzzerEnabled = e.bBeep;
                settings.IsFacialSmsEnabled = e.bShortMsg;
            }
            return settings;
        }

        public bool SetSmartFacialSettings(Channel channel, IvsSettings settings)
        {
            if (!TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_FACE_DETECT, channel.Number, out SDK_FaceDetect config))
            {
                return false;
            }
            config.bEnable = settings.IsFacialDetectionEnabled;
            config.hEvent = ToEventHandler(config.hEvent, settings.IsFacialChannelEnabled, settings.FacialChannelList, settings.FacialChannelDelay,
                settings.IsFacialAlarmEnabled, settings.FacialAlarmList, settings.FacialAlarmDelay, settings.IsFacialPtzEnabled, settings.FacialPtzList,
                settings.IsFacialTourEnabled, settings.FacialTourList, settings.IsFacialPhotoEnabled, settings.FacialPhotoList,
                settings.IsFacialShowMessageEnabled, settings.IsFacialSendEmailEnabled, settings.IsFacialAlarmUploadEnabled, settings.IsFacialBuzzerEnabled);
            // ToEventHandler keeps bShortMsg as read, so the SMS switch is applied to its result
            // afterwards.
            config.hEvent.bShortMsg = settings.IsFacialSmsEnabled;
            return SetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_FACE_DETECT, channel.Number, config);
        }

        /// <summary>
        /// Asks the device for one picture of the channel and hands it to callBack; quality, size,
        /// mode and interval are the device's own snapshot settings.
        /// </summary>
        public bool SnapPicture(Device device, Channel channel, QualityType quality, uint imageSize, int mode, uint interval, Action<Bitmap> callBack)
        {
            // The buffer is 2 MiB, and only the first length bytes reported by the SDK go into the
            // Bitmap.
            byte[] buffer = new byte[2 * 1024 * 1024];
            if (!deviceSDKIdMap.TryGetValue(device.Id, out long loginId) || !NetSDKClass.H264_DVR_CatchPicInBuffer(loginId, channel.Number, buffer, buffer.Length, out int length))
            {
                return false;
            }
            // The callback receives the Bitmap. With no callback the picture is dropped, but the
            // call still reports true.
            callBack?.Invoke(new Bitmap(new MemoryStream(buffer, 0, length)));
            return true;
        }

        public AlarmItem GetAlarmSettings(Device device, int alarmChannel)
        {
            var item = new AlarmItem { ChannelNumber = alarmChannel };
            // The alarm input number is passed as the config's channel argument to select that
            // input.
            item.IsValid = TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_ALARM_IN, alarmChannel, out SDK_ALARM_INPUTCONFIG config);
            if (item.IsValid)
            {
                SDK_EventHandler e = config.hEvent;
                item.IsEnabled = config.bEnable;
                // The sensor type is cast straight to AlarmOutputType, and the input's name comes
                // from pAlarmInfo.
                item.AlarmType = (AlarmOutputType)config.iSensorType;
                item.EventDuration = e.iEventLatch;
                item.IsChannelRecordingEnabled = e.bRecordEn;
                item.ChannelRecordingList = MaskToList(e.dwRecord);
                item.ChannelRecordingDelay = e.iRecordLatch;
                item.IsAlarmOutputEnabled = e.bAlarmOutEn;
                item.AlarmOutputList = MaskToList(e.dwAlarmOut);
                item.AlarmOutputDelay = e.iAOLatch;
                item.IsPtzLinkEnabled = e.bPtzEn;
                item.PtzControls = ToPtzItems(e.PtzLink);
                item.IsTourEnabled = e.bTourEn;
                item.TourList = MaskToList(e.dwTour);
                item.IsSnapshotEnabled = e.bSnapEn;
                item.SnapshotList = MaskToList(e.dwSnapShot);
                item.IsShowMessageEnabled = e.bShowInfo;
                item.IsSendEmailEnabled = e.bMail;
                item.IsAlarmUploadEnabled = e.bMessage;
                item.IsBuzzerEnabled = e.bBeep;
                item.Name = FixString(e.pAlarmInfo);
            }
            return item;
        }

        /// <summary>
        /// The three main formats are the regular, motion and alarm streams; the first extra format
        /// is the extra stream.
        /// </summary>
        public EncoderDeviceSettings GetAudioVideoSettings(Channel channel)
        {
            var result = new EncoderDeviceSettings();
            result.IsValid = TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSENCODE, channel.Number, out SDK_EncodeConfigAll config);
            if (result.IsValid)
            {
                // Only the first entry of vEncodeConfigAll is used, for the channel named in the
                // request.
                SDK_CONFIG_ENCODE encode = config.vEncodeConfigAll[0];
                // The index is cast straight to EncoderStreamType, so its values 0, 1 and 2 name
                // the three main formats in that order.
                result.MainStreamAVProperties = Enumerable.Range(0, 3).Select(i => ToAudioVideo(encode.dstMainFmt[i], (EncoderStreamType)i, channel)).ToList();
                result.ExtraStreamAVProperties = ToAudioVideo(encode.dstExtraFmt[0], EncoderStreamType.ExtraStream_0, channel);
            }
            return result;
        }

        /// <summary>
        /// The given settings with the compressions and sizes the channel's encode ability allows,
        /// each size at up to 30 frames a second.
        /// </summary>
        public EncoderDeviceSettings GetAudioVideoCaps(Channel channel, EncoderDeviceSettings settings)
        {
            var result = new EncoderDeviceSettings(settings);
            // The abilities come from a device-wide config read with -1, so the channel picks an
            // entry of its per-channel arrays.
            result.IsValid = TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CFG_DIGITAL_ENCODE, -1, out SDK_DigitDevInfo info);
            if (result.IsValid)
            {
                CONFIG_EncodeAbility ability = info.ability;
                // The channel index is clamped to the arrays' range, so channel 5 with 4 entries
                // uses entry 3.
                int n = Math.Max(0, Math.Min(channel.Number, ability.CompressionMask.Length - 1));
                // A compression is offered when the bit numbered by its enum value is set, so a
                // mask of binary 101 offers the values 0 and 2.
                var compressions = Enum.GetValues(typeof(VideoCompressionType)).Cast<VideoCompressionType>().Where(c => (ability.CompressionMask[n] >> (int)c & 1) != 0).ToList();
                foreach (var properties in result.MainStreamAVProperties.Concat(new[] { result.ExtraStreamAVProperties }).Where(p => p != null))
                {
                    // The extra stream uses the extra image sizes, and every other stream uses the
                    // main ones.
                    uint sizes = properties.MainStreamType == EncoderStreamType.ExtraStream_0 ? ability.ExImageSizePerChannel[n] : ability.ImageSizePerChannel[n];
                    properties.SupportedVideoCompressionType = compressions;
                    // Each set bit of the 32 names an image size by its number. Numbers that
                    // ImageSizeType does not know are skipped.
                    properties.SupportedResolutionAndFps = Enumerable.Range(0, 32).Where(bit => (sizes >> bit & 1) != 0).Select(ImageSizeType.GetByNumber)
                        .Where(s => s != null).Select(s => Tuple.Create(s, 30)).ToList();
                }
            }
            return result;
        }

        public bool SetAudioVideoSettings(Channel channel, EncoderDeviceSettings settings)
        {
            if (!TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSENCODE, channel.Number, out SDK_EncodeConfigAll config))
            {
                return false;
            }
            SDK_CONFIG_ENCODE encode = config.vEncodeConfigAll[0];
            // At most the three main formats are written, and formats without a list entry stay as
            // read.
            for (int i = 0; i < Math.Min(3, settings.MainStreamAVProperties?.Count ?? 0); i++)
            {
                encode.dstMainFmt[i] = ToMediaFormat(encode.dstMainFmt[i], settings.MainStreamAVProperties[i]);
            }
            if (settings.ExtraStreamAVProperties != null)
            {
                // The extra stream format stays as read when the settings have none.
                encode.dstExtraFmt[0] = ToMediaFormat(encode.dstExtraFmt[0], settings.ExtraStreamAVProperties);
            }
            return SetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSENCODE, channel.Number, config);
        }

        /// <summary>
        /// The snapshot formats of the encode config, regular, motion and alarm; nFPS is the
        /// interval in seconds between pictures.
        /// </summary>
        public EncoderDeviceSettings GetPhotoSettings(Channel channel)
        {
            var result = new EncoderDeviceSettings();
            result.IsValid = TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSENCODE, channel.Number, out SDK_EncodeConfigAll config);
            if (result.IsValid)
            {
                // Index i is cast to EncoderStreamType as for the video streams, and snapshots are
                // always reported as switchable.
                result.PhotoProperties = Enumerable.Range(0, 3).Select(i => config.vEncodeConfigAll[0].dstSnapFmt[i]).Select((format, i) => new PhotoEncoderProperties
                {
                    PhotoType = (EncoderStreamType)i,
                    PhotoSize = ImageSizeType.GetByNumber(format.vfFormat.iResolution),
                    PhotoQuality = (QualityType)format.vfFormat.iQuality,
                    PhotoInterval = format.vfFormat.nFPS,
                    HasSnapEnable = true,
                    SnapEnable = format.bVideoEnable
                }).ToList();
            }
            return result;
        }

        public bool SetPhotoSettings(Channel channel, EncoderDeviceSettings encoderDeviceSettings)
        {
            if (!TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSENCODE, channel.Number, out SDK_EncodeConfigAll config))
            {
                return false;
            }
            // Photo types of 3 or more have no snapshot slot and are skipped. Each remaining type
            // overwrites its own slot.
            foreach (PhotoEncoderProperties photo in (encoderDeviceSettings.PhotoProperties ?? new List<PhotoEncoderProperties>()).Where(p => (int)p.PhotoType < 3))
            {
                // The format is read out of its slot, edited, and stored back into the same slot.
                SDK_MEDIA_FORMAT format = config.vEncodeConfigAll[0].dstSnapFmt[(int)photo.PhotoType];
                format.vfFormat.iResolution = ImageSizeNumber(photo.PhotoSize);
                format.vfFormat.iQuality = (int)photo.PhotoQuality;
                format.vfFormat.nFPS = (int)photo.PhotoInterval;
                format.bVideoEnable = photo.SnapEnable;
                config.vEncodeConfigAll[0].dstSnapFmt[(int)photo.PhotoType] = format;
            }
            return SetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSENCODE, channel.Number, config);
        }

        /// <summary>
        /// Channel name and which titles and covers the channel shows; covers show in the local
        /// view (preview) and to the network (encode).
        /// </summary>
        public EncoderDeviceSettings GetOverlapSettings(Channel channel)
        {
            var settings = new EncoderDeviceSettings();
            settings.IsValid = TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_VIDEOWIDGET, channel.Number, out SDK_CONFIG_VIDEOWIDGET widget);
            if (settings.IsValid)
            {
                // The channel name comes from the local Channel object, not from the widget
                // config.
                settings.ChannelName = channel.Name;
                settings.VisibleMaskings = widget.iCoverNum;
                // Only the first cover's flags are read, and they stand for all covers.
                settings.IsLocalVisualizationEnabled = widget.dstCovers[0].bPreviewBlend;
                settings.IsNetworkMonitorEnabled = widget.dstCovers[0].bEncodeBlend;
                settings.IsChannelNameEnabled = widget.ChannelTitle.bEncodeBlend;
                settings.IsClockEnabled = widget.TimeTitle.bEncodeBlend;
                settings.OverlaySettings = ToOverlay(widget, channel);
            }
            return settings;
        }

        public DeviceSettingsResult SetOverlapSettings(Channel channel, EncoderDeviceSettings settings)
        {
            if (!TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_VIDEOWIDGET, channel.Number, out SDK_CONFIG_VIDEOWIDGET widget))
            {
                return DeviceSettingsResult.Error;
            }
            widget.iCoverNum = settings.VisibleMaskings;
            // Covers below VisibleMaskings follow the two switches, and the rest are turned off.
            // With 2 visible and both switches on, covers 0 and 1 show in preview and encode, and
            // every other cover shows in neither.
            for (int i = 0; i < widget.dstCovers.Length; i++)
            {
                widget.dstCovers[i].bPreviewBlend = settings.IsLocalVisualizationEnabled && i < settings.VisibleMaskings;
                widget.dstCovers[i].bEncodeBlend = settings.IsNetworkMonitorEnabled && i < settings.VisibleMaskings;
            }
            // One flag drives both preview and encode for each title.
            widget.ChannelTitle.bEncodeBlend = widget.ChannelTitle.bPreviewBlend = settings.IsChannelNameEnabled;
            widget.TimeTitle.bEncodeBlend = widget.TimeTitle.bPreviewBlend = settings.IsClockEnabled;
            OverlaySettings overlay = settings.OverlaySettings;
            // Positions are converted only when the main stream size is known, which keeps
            // ToGridRect from dividing by 0. Otherwise the read positions are written back.
            if (overlay != null && channel.MainWidth > 0 && channel.MainHeight > 0)
            {
                widget.TimeTitle.rcRelativePos = ToGridRect(overlay.TimePositionX, overlay.TimePositionY, overlay.TimeWidth, overlay.TimeHeight, channel);
                widget.ChannelTitle.rcRelativePos = ToGridRect(overlay.NamePositionX, overlay.NamePositionY, overlay.NameWidth, overlay.NameHeight, channel);
                // Covers past the given positions keep their read rectangles. The Y, width and
                // height lists are indexed up to the X list's count.
                for (int i = 0; i < Math.Min(widget.dstCovers.Length, overlay.MaskingPositionX?.Count ?? 0); i++)
                {
                    widget.dstCovers[i].rcRelativePos = ToGridRect(overlay.MaskingPositionX[i], overlay.MaskingPositionY[i], overlay.MaskingWidth[i], overlay.MaskingHeight[i], channel);
                }
            }
            if (!SetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_VIDEOWIDGET, channel.Number, widget))
            {
                return DeviceSettingsResult.OverlaySettingsFail;
            }
            // The channel is renamed only when a new, different name is given. A failed rename
            // reports Error even though the overlay was already saved.
            return string.IsNullOrEmpty(settings.ChannelName) || settings.ChannelName == channel.Name || SetupChannelName(channel, settings.ChannelName)
                ? DeviceSettingsResult.Success : DeviceSettingsResult.Error;
        }

        public OverlaySettings GetOverlaySettings(Channel channel)
        {
            var overlay = new OverlaySettings();
            overlay.IsValid = TryGetConfig(channel.Device, SDK_CONFIG_TYPE.E_SDK_CONFIG_VIDEOWIDGET, channel.Number, out SDK_CONFIG_VIDEOWIDGET widget);
            // When the read fails, the empty OverlaySettings is returned with IsValid false.
            return overlay.IsValid ? ToOverlay(widget, channel) : overlay;
        }

        /// <summary>
        /// The remote devices are the digital channels' decoder connections, one a channel.
        /// </summary>
        public RemoteDeviceSettings GetRemoteDeviceSettings(Device device)
        {
            var result = new RemoteDeviceSettings { DeviceList = new List<RemoteDevice>() };
            // A device without a channel list is invalid and has no entries.
            result.IsValid = device.Channels != null;
            foreach (Channel channel in device.Channels ?? new List<Channel>())
            {
                // The first channel whose config cannot be read ends the loop and marks the result
                // invalid, keeping the entries gathered so far.
                if (!TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_DIGITAL_CHANNEL, channel.Number, out SDK_NetDigitChnConfig config))
                {
                    result.IsValid = false;
                    break;
                }
                // IsEnabled is true when any channel has its decoder connections on.
                result.IsEnabled |= config.Enable;
                // Only the first nNetDeorde decoder slots are in use, and each becomes a
                // RemoteDevice tagged with its local channel.
                result.DeviceList.AddRange(config.NetDecorderConf.Take(config.nNetDeorde).Select(d => new RemoteDevice
                {
                    Name = FixString(d.ConfName),
                    Address = FixString(d.Address),
                    Port = d.Port,
                    Protocol = (RemoteDeviceProtocolType)d.Protocol,
                    Username = FixString(d.UserName),
                    Password = FixString(d.PassWord),
                    RemoteChannel = d.Channel,
                    LocalChannel = channel.Number,
                    Enabled = d.Enable
                }));
            }
            return result;
        }

        /// <summary>
        /// Connects the device if it is not, and listens to its messages afresh, so the alarms of
        /// the devices behind it come in again.
        /// </summary>
        public void GetRemoteDevices(Device device)
        {
            try
            {
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                {
                    // Blocks until the connect finishes. A failed connect throws out of WaitAll
                    // into the handler below.
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None));
                }
                if (deviceSDKIdMap.TryGetValue(device.Id, out long loginId))
                {
                    // Listening is stopped and started again for the same login, with the device
                    // passed to the new subscription.
                    _messageAdapter.StopListenMessages(new IntPtr(loginId));
                    _messageAdapter.StartListenMessages(new IntPtr(loginId), device);
                }
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device);
            }
        }

        public bool SetRemoteDeviceSettings(Device device, RemoteDeviceSettings settings)
        {
            bool result = true;
            foreach (Channel channel in device.Channels ?? new List<Channel>())
            {
                if (!TryGetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_DIGITAL_CHANNEL, channel.Number, out SDK_NetDigitChnConfig config))
                {
                    // A read failure returns false at once, and channels handled before it have
                    // already been written.
                    return false;
                }
                // Entries are matched to the channel by LocalChannel and cut to the number of
                // decoder slots.
                var remotes = (settings.DeviceList ?? new List<RemoteDevice>()).Where(d => d.LocalChannel == channel.Number).Take(config.NetDecorderConf.Length).ToList();
                // The channel is enabled only when the settings are enabled and the channel has at
                // least one remote device.
                config.Enable = settings.IsEnabled && remotes.Any();
                config.nNetDeorde = remotes.Count;
                // Slots past the count keep their read contents, but nNetDeorde leaves them out.
                for (int i = 0; i < remotes.Count; i++)
                {
                    RemoteDevice d = remotes[i];
                    SDK_NetDecorderConfigV3 decoder = config.NetDecorderConf[i];
                    decoder.Enable = d.Enabled;
                    decoder.ConfName = NormalizeStringToCharArray(d.Name, 64);
                    decoder.Address = NormalizeStringToCharArray(d.Address, 128);
                    decoder.Port = d.Port;
                    decoder.Protocol = (int)d.Protocol;
                    decoder.UserName = NormalizeStringToCharArray(d.Username, 64);
                    decoder.PassWord = NormalizeStringToCharArray(d.Password, 64);
                    decoder.Channel = d.RemoteChannel;
                    config.NetDecorderConf[i] = decoder;
                }
                // A failed write is remembered, but the remaining channels are still written.
                result &= SetConfig(device, SDK_CONFIG_TYPE.E_SDK_CONFIG_DIGITAL_CHANNEL, channel.Number, config);
            }
            return result;
        }

        /// <summary>
        /// The bitrate range from frame rate and pixel count, 7 to 40 times the rate scaled
        /// against 101376 (CIF at one frame).
        /// </summary>
        public BitRateOptions CalculateBitRateByFps(int fps, int pixelCount)
        {
            // For 1920 x 1080 at 25 frames the rate is 511.36. The cast truncates it to 511 before
            // the multiplication, so the range is 3577 to 20440.
            var targetRate = (float)pixelCount * fps / 101376f;
            return GenerateBitRateOptions((int)targetRate * 7, (int)targetRate * 40, false);
        }

        private BitRateOptions GenerateBitRateOptions(int min, int max, bool addExtremes)
        {
            var options = new BitRateOptions { Minimum = min, Maximum = max };
            // Builds eight evenly spaced values from min, then max, then 0. Min 7 and max 40 give
            // a step of 4 and the options 7, 11, 15, 19, 23, 27, 31, 35, 40, 0.
            int step = Math.Max(1, (max - min) / 8);
            // Values that reach max are dropped so max appears once, and Distinct removes repeats
            // when the step collapses.
            options.Options = Enumerable.Range(0, 8).Select(i => min + i * step).Where(i => i < max).Concat(new[] { max }).Distinct().ToList();
            options.Options.Add(0);
            return options;
        }

        /// <summary>
        /// In this class, configs that cover the whole device are read with channel -1, and
        /// per-channel ones with the channel's number.
        /// </summary>
        private bool TryGetConfig<T>(Device device, SDK_CONFIG_TYPE type, int channel, out T config) where T : struct
        {
            // The value is boxed as a new T so GetDevConfig can replace it through ref. When the
            // device has no login id, the SDK is not called and the default T comes back with
            // false.
            object buffer = new T();
            bool ok = deviceSDKIdMap.TryGetValue(device.Id, out long loginId) && NetSDKClass.GetDevConfig(loginId, type, channel, ref buffer);
            // The cast back happens even after a failed read, so config always holds a T.
            config = (T)buffer;
            return ok;
        }

        private bool SetConfig(Device device, SDK_CONFIG_TYPE type, int channel, object config)
        {
            // Returns false without calling the SDK when the device is not logged in.
            return deviceSDKIdMap.TryGetValue(device.Id, out long loginId) && NetSDKClass.SetDevConfig(loginId, type, channel, config);
        }

        /// <summary>
        /// Addresses travel in the l of CONFIG_IPAddress, the first byte lowest.
        /// </summary>
        private static IpAddressRange ToIpRange(CONFIG_IPAddress ip) => new IpAddressRange(new IPAddress(ip.l).ToString());

        private static CONFIG_IPAddress ToIpAddress(IpAddressRange range)
        {
            byte[] bytes = IPAddress.TryParse(range?.IpValue ?? "", out IPAddress address) && address.AddressFamily == AddressFamily.InterNetwork ? address.GetAddressBytes() : new byte[4];
            return new CONFIG_IPAddress { c = new char[4], s = new ushort[2], l = BitConverter.ToUInt32(bytes, 0) };
        }

        private static CONFIG_IPAddress[] ToIpList(List<IpAddressRange> ranges, int size)
        {
            // The result always has exactly size entries. Missing ones are 0, and entries past
            // size are dropped.
            return Enumerable.Range(0, size).Select(i => ToIpAddress(ranges?.ElementAtOrDefault(i))).ToArray();
        }

        private SDK_RemoteServerConfig ToServer(string name, IpAddressRange ip, int port, string user, string password, bool anonymity)
        {
            // Shared by DDNS, email and multicast. The strings become 64-char arrays through
            // NormalizeStringToCharArray, and a null ip is written as 0.0.0.0.
            return new SDK_RemoteServerConfig
            {
                ServerName = NormalizeStringToCharArray(name, 64),
                ip = ToIpAddress(ip),
                Port = port,
                UserName = NormalizeStringToCharArray(user, 64),
                Password = NormalizeStringToCharArray(password, 64),
                Anonymity = anonymity
            };
        }

        /// <summary>
        /// A channel mask has a char per channel, not 0 when the channel is in.
        /// </summary>
        private static List<int> MaskToList(char[] mask) => Enumerable.Range(0, mask?.Length ?? 0).Where(i => mask[i] != '\0').ToList();

        private static char[] ListToMask(List<int> list, int size)
        {
            // One char per slot, 1 for a listed index. The list [0, 3] with size 128 sets slots 0
            // and 3, and indexes outside 0..size-1 are dropped.
            var mask = new char[size];
            (list ?? new List<int>()).Where(i => i >= 0 && i < size).ToList().ForEach(i => mask[i] = (char)1);
            return mask;
        }

        private static List<PtzItem> ToPtzItems(SDK_PtzLinkConfig[] links)
        {
            // The array index is the channel, and an iType of 0 marks a slot with no action.
            return Enumerable.Range(0, links?.Length ?? 0).Where(i => links[i].iType != 0)
                .Select(i => new PtzItem { Action = (PtzType)links[i].iType, Value = links[i].iValue, ChannelNumber = i }).ToList();
        }

        private static SDK_EventHandler ToEventHandler(SDK_EventHandler e, bool record, List<int> recordList, int recordDelay, bool alarm, List<int> alarmList, int alarmDelay,
            bool ptz, List<PtzItem> ptzList, bool tour, List<int> tourList, bool snap, List<int> snapList, bool showInfo, bool mail, bool upload, bool buzzer)
        {
            e.bRecordEn = record;
            // All four masks are rebuilt at 128 slots from the lists, so channels not listed are
            // cleared.
            e.dwRecord = ListToMask(recordList, 128);
            e.iRecordLatch = recordDelay;
            e.bAlarmOutEn = alarm;
            e.dwAlarmOut = ListToMask(alarmList, 128);
            e.iAOLatch = alarmDelay;
            e.bPtzEn = ptz;
            // A fresh 64-slot array clears PTZ actions not in the list, and items outside 0..63
            // are dropped.
            e.PtzLink = new SDK_PtzLinkConfig[64];
            (ptzList ?? new List<PtzItem>()).Where(p => p.ChannelNumber >= 0 && p.ChannelNumber < 64).ToList()
                .ForEach(p => e.PtzLink[p.ChannelNumber] = new SDK_PtzLinkConfig { iType = (int)p.Action, iValue = p.Value });
            e.bTourEn = tour;
            e.dwTour = ListToMask(tourList, 128);
            e.bSnapEn = snap;
            e.dwSnapShot = ListToMask(snapList, 128);
            e.bShowInfo = showInfo;
            e.bMail = mail;
            e.bMessage = upload;
            e.bBeep = buzzer;
            // Fields not set above, such as iEventLatch, pAlarmInfo and bShortMsg, keep the values
            // of the e passed in.
            return e;
        }

        private static AudioVideoEncoderProperties ToAudioVideo(SDK_MEDIA_FORMAT format, EncoderStreamType type, Channel channel)
        {
            // Enum fields are cast straight from the SDK's numbers, and the resolution is looked
            // up by number through ImageSizeType.GetByNumber.
            return new AudioVideoEncoderProperties
            {
                MainStreamType = type,
                Channel = channel,
                IsVideoEnabled = format.bVideoEnable,
                VideoCompressionType = (VideoCompressionType)format.vfFormat.iCompression,
                ResolutionType = ImageSizeType.GetByNumber(format.vfFormat.iResolution),
                BitRateControl = (BitRateControlType)format.vfFormat.iBitRateControl,
                BitRateQuality = (QualityType)format.vfFormat.iQuality,
                FPS = format.vfFormat.nFPS,
                BitRate = format.vfFormat.nBitRate,
                IsAudioEnabled = format.bAudioEnable
            };
        }

        private static SDK_MEDIA_FORMAT ToMediaFormat(SDK_MEDIA_FORMAT format, AudioVideoEncoderProperties properties)
        {
            // Starts from the read format, so its fields not set here keep the device's values.
            format.bVideoEnable = properties.IsVideoEnabled;
            format.bAudioEnable = properties.IsAudioEnabled;
            format.vfFormat.iCompression = (int)properties.VideoCompressionType;
            format.vfFormat.iResolution = ImageSizeNumber(properties.ResolutionType);
            format.vfFormat.iBitRateControl = (int)properties.BitRateControl;
            format.vfFormat.iQuality = (int)properties.BitRateQuality;
            format.vfFormat.nFPS = properties.FPS;
            format.vfFormat.nBitRate = properties.BitRate;
            return format;
        }

        private static int ImageSizeNumber(ImageSizeType size)
        {
            // Reverse lookup over the known numbers. A size that matches none gives 0, the same as
            // the size numbered 0.
            return Enumerable.Range(0, ImageSizeType.ResolutionNumberMapCount).FirstOrDefault(n => ImageSizeType.GetByNumber(n) == size);
        }

        /// <summary>
        /// Title and cover rects from the 8192 grid to main-stream pixels.
        /// </summary>
        private static OverlaySettings ToOverlay(SDK_CONFIG_VIDEOWIDGET widget, Channel channel)
        {
            // Scale factors from the 8192 grid: a 1920-wide stream gives 0.234375, so a left of
            // 4096 becomes 960.
            double x = channel.MainWidth / 8192.0, y = channel.MainHeight / 8192.0;
            sdkRect time = widget.TimeTitle.rcRelativePos, name = widget.ChannelTitle.rcRelativePos;
            // Only the first iCoverNum covers are reported.
            var covers = widget.dstCovers.Take(widget.iCoverNum).Select(c => c.rcRelativePos).ToList();
            return new OverlaySettings
            {
                IsValid = true,
                TimePositionX = Math.Round(time.left * x),
                TimePositionY = Math.Round(time.top * y),
                TimeWidth = Math.Round((time.right - time.left) * x),
                TimeHeight = Math.Round((time.bottom - time.top) * y),
                NamePositionX = Math.Round(name.left * x),
                NamePositionY = Math.Round(name.top * y),
                NameWidth = Math.Round((name.right - name.left) * x),
                NameHeight = Math.Round((name.bottom - name.top) * y),
                MaskingPositionX = covers.Select(c => Math.Round(c.left * x)).ToList(),
                MaskingPositionY = covers.Select(c => Math.Round(c.top * y)).ToList(),
                MaskingWidth = covers.Select(c => Math.Round((c.right - c.left) * x)).ToList(),
                MaskingHeight = covers.Select(c => Math.Round((c.bottom - c.top) * y)).ToList()
            };
        }

        private static sdkRect ToGridRect(double left, double top, double width, double height, Channel channel)
        {
            double x = 8192.0 / channel.MainWidth, y = 8192.0 / channel.MainHeight;
            // The inverse of ToOverlay, truncated to int: 960 on a 1920-wide stream gives 4096.
            // The right and bottom edges come from position plus size.
            return new sdkRect { left = (int)(left * x), top = (int)(top * y), right = (int)((left + width) * x), bottom = (int)((top + height) * y) };
        }
    }
}
