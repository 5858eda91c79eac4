/*
 * Reads and writes camera settings through a native device SDK, keyed by the login handle that
 * deviceSDKIdMap holds for each device Id. The SMTP test and the RTSP port query pass marshaled
 * structs to native calls, with unmanaged buffers freed in finally blocks. Multicast, remote
 * device and encode settings go through JSON config-manager calls. Each setter first reads the
 * device's current table, builds a partial JObject from the caller's settings, passes both to
 * DeepCopyMissingParams and writes the merged result back. Some methods connect the device
 * read-only first when it has no login handle.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Utils;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using AudioCompressionType = ValvoTec.Model.DeviceSettings.Enums.AudioCompressionType;
using EncoderStreamType = ValvoTec.Model.DeviceSettings.Enums.EncoderStreamType;
using VideoCompressionType = ValvoTec.Model.DeviceSettings.Enums.VideoCompressionType;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        #region SMTP
        /// <summary>
        /// Asks the device to send a test mail and returns the SDK's bool result, with a 10000 ms
        /// timeout. It returns false when the device has no login handle or when any step throws.
        /// </summary>
        public bool SMTPEmailTest(Model.Devices.Device device)
        {
            if (deviceSDKIdMap.TryGetValue(device.Id, out var loginId))
            {
                // Each struct's dwSize field carries its own marshaled size, so it is set before
                // the struct is copied into unmanaged memory.
                int inSize = Marshal.SizeOf(typeof(NET_IN_TEST_MAIL));
                NET_IN_TEST_MAIL stuInput = new NET_IN_TEST_MAIL
                {
                    dwSize = (uint)inSize
                };
                int outSize = Marshal.SizeOf(typeof(NET_OUT_TEST_MAIL));
                NET_OUT_TEST_MAIL stuOutput = new NET_OUT_TEST_MAIL
                {
                    dwSize = (uint)outSize
                };

                // Both pointers start at IntPtr.Zero so the finally block can free them even if
                // the first allocation throws. FreeHGlobal does nothing for IntPtr.Zero.
                IntPtr stuInputPtr = IntPtr.Zero, stuOutputPtr = IntPtr.Zero;
                try
                {
                    stuInputPtr = Marshal.AllocHGlobal(inSize);
                    stuOutputPtr = Marshal.AllocHGlobal(outSize);
                    // The managed input and output structs are copied into the unmanaged buffers
                    // that the native call receives.
                    Marshal.StructureToPtr(stuInput, stuInputPtr, true);
                    Marshal.StructureToPtr(stuOutput, stuOutputPtr, true);



                    // The return inside try still runs the finally block, so both buffers are
                    // released only after the native call has returned.
                    return NetSDKClass.CLIENT_ControlDeviceEx(loginId, NetSDKCS.EM_CtrlType.SMTP_TEST_MAIL_EX, stuInputPtr, stuOutputPtr, 10000);
                } catch (Exception ex)
                {
                    // After logging, control leaves the try and reaches the shared return false
                    // below.
                    logger.Error(ex, "Error testing email for device {0}:{1}", device.Id, device.AddressPortOrSerialNumber);
                } finally { 
                    Marshal.FreeHGlobal(stuInputPtr);
                    Marshal.FreeHGlobal(stuOutputPtr);
                }
            }
            return false;
        }
        #endregion

        #region Multicast
        /// <summary>
        /// Reads the "Multicast" config and takes only the first element of params.table.DHII.
        /// IsValid is true only when params exists and is non-empty. A missing nested key throws
        /// inside the try, and the catch marks the result invalid.
        /// </summary>
        public NetworkSettings GetMulticastSettings(Model.Devices.Device device)
        {
            NetworkSettings multicastSettings = new NetworkSettings();
            try
            {
                JObject jobj = ConfigManagerGetConfig(device, "Multicast");
                /*
    "params": {
        "table": {
            "DHII": [
                {
                    "Enable": false,
                    "MulticastAddr": "0.0.0.0",
                    "Port": 0
                }
            ]
        }
    },
                */
                if (jobj != null && jobj["params"] != null && jobj["params"].Count() != 0)
                {
                    multicastSettings.IsValid = true;

                    multicastSettings.IsMulticastEnabled = jobj["params"]["table"]["DHII"][0]["Enable"].Value<bool>();
                    multicastSettings.MulticastAddress = new IpAddressRange(jobj["params"]["table"]["DHII"][0]["MulticastAddr"].Value<string>());
                    multicastSettings.MulticastPort = jobj["params"]["table"]["DHII"][0]["Port"].Value<int>();
                }
                else
                {
                    multicastSettings.IsValid = false;
                }
            }
            catch (Exception ex)
            {
                // The handler gets whatever fields were already filled. IsValid is then forced to
                // false, so callers see failure however far parsing got.
                logger.HandleDeviceSettingsException(ex, device, multicastSettings);
                multicastSettings.IsValid = false;
            }
            return multicastSettings;
        }

        /// <summary>
        /// Writes multicast settings as a single DHII entry. The current config is read first, and
        /// the method returns false without writing when that read gives no valid, non-empty
        /// params.
        /// </summary>
        public bool SetMulticastSettings(Model.Devices.Device device, NetworkSettings settings)
        {
            try
            {
                JObject jobj = ConfigManagerGetConfig(device, "Multicast");

                if (!IsValidResult(jobj) || jobj["params"].Count() == 0)
                {
                    return false;
                }
                JObject vPart = new JObject();
                JArray array = new JArray();
                JObject json2 = new JObject();
                json2.Add("Enable", settings.IsMulticastEnabled);
                // A null MulticastAddress throws here, and the catch turns that into a false
                // return.
                json2.Add("MulticastAddr", settings.MulticastAddress.IpString);
                json2.Add("Port", settings.MulticastPort);

                array.Add(json2);
                vPart.Add("DHII", array);
                // The device's current table and the new part go to DeepCopyMissingParams. Its
                // return value is the object that gets written.
                vPart = DeepCopyMissingParams(jobj["params"]["table"], vPart);
                return ConfigManagerSetConfig(device, "Multicast", vPart);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                return false;
            }
        }
        #endregion Multicast

        #region RTSP
        /// <summary>
        /// Runs the blocking port lookup on a task from Task.Factory.StartNew, so the caller can
        /// await the int.
        /// </summary>
        public Task<int> GetRTSPPort(Model.Devices.Device device)
        {
            return Task.Factory.StartNew(() => GetRTSPPortSync(device));
        }

        /// <summary>
        /// Returns the RTSP port from the device's RTSP config struct. It returns 554 when the
        /// device is null, has no login handle, the native call fails, an exception is thrown, or
        /// the reported port is 0.
        /// </summary>
        private int GetRTSPPortSync(Model.Devices.Device device)
        {
            const uint rtspConfigCommand = 76;

            // The buffer is sized to exactly one DHDEV_RTSP_CFG. The ret argument receives a
            // length that is not read afterwards.
            int nBufLen = Marshal.SizeOf(typeof(DHDEV_RTSP_CFG));
            IntPtr intPtr = Marshal.AllocHGlobal(nBufLen);
            DHDEV_RTSP_CFG stuRtspCfg = new DHDEV_RTSP_CFG();
            uint ret = 0;

            if (device != null)
            {
                try
                {
                    if (deviceSDKIdMap.TryGetValue(device.Id, out var loginId))
                    {
                        if (intPtr != IntPtr.Zero)
                        {
                            // The struct is copied out only when the call reports success.
                            // Otherwise stuRtspCfg keeps its zeroed defaults, and its wPort of 0
                            // leads to the fallback below.
                            if (NetSDKClass.CLIENT_GetDevConfig(loginId, rtspConfigCommand, -1, intPtr, (uint)nBufLen, ref ret, 5000))
                            {
                                stuRtspCfg = Marshal.PtrToStructure<DHDEV_RTSP_CFG>(intPtr);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Handle any exceptions
                    logger.Error(ex, "GetDevConfig error obtaining RTSP port for device {0}:{1}", device.Id, device.Name);
                }
                finally
                {
                    Marshal.FreeHGlobal(intPtr);
                }
            }

            // A device that reports port 8554 returns 8554. A device that reports 0, or a failed
            // read, falls through to 554.
            if(stuRtspCfg.wPort > 0)
            {
                return stuRtspCfg.wPort;
            }

            return 554; // Default RTSP port
        }

        /// <summary>
        /// Queries the device's RTSP URL list state into a buffer sized for one
        /// NET_DEV_RTSPURL_LIST. If the device has no login handle yet, it connects first.
        /// </summary>
        public IEnumerable<string> GetRtspUrlList(Model.Devices.Device device)
        {
            const int rtspUrlListState = 83;

            var loginId = IntPtr.Zero;

            IntPtr intPtr = IntPtr.Zero;
            int deserializeNumber = 0;

            int m_nAlarmOutPointItem = Marshal.SizeOf(typeof(NET_DEV_RTSPURL_LIST));

            try
            {
                // The read-only connect blocks the calling thread through Task.WaitAll. If it
                // fails to add a login handle, the TryGetValue below is false and no query is
                // made.
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                {
                    // Device is not connected. Connect.
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, readOnly: true));
                }
                if (deviceSDKIdMap.TryGetValue(device.Id, out loginId))
                {
                    intPtr = Marshal.AllocHGlobal(m_nAlarmOutPointItem);
                    // The call has a 1000 ms timeout. On failure, HandleDeviceError provides the
                    // message and error code that are logged, and execution continues.
                    if (!NetSDKClass.CLIENT_QueryDevState(loginId, rtspUrlListState, intPtr, m_nAlarmOutPointItem, ref deserializeNumber, 1000))
                    {
                        var dex = HandleDeviceError(device);
                        logger.Error("QueryDevStateHD returned false for device {0}. Message: {1}. Error code: {2}.", device, dex.Message, dex.ErrorCode);
                    }

                    NET_DEV_RTSPURL_LIST stuRTSPUrlList = (NET_DEV_RTSPURL_LIST)Marshal.PtrToStructure(intPtr, typeof(NET_DEV_RTSPURL_LIST));
                }
            }
            catch (Exception ex)
            {
                var dex = HandleDeviceError(null);
                // The device is found by a reverse lookup of loginId in the map. If no login was
                // obtained, FirstOrDefault yields the default pair.
                logger.Error(ex, "CLIENT_QueryDevState error loading RTSP list for device {0}. Message: {1}. Error code: {2}. Command: {3}.", deviceSDKIdMap.FirstOrDefault(d => d.Value == loginId), dex.Message, dex.ErrorCode, rtspUrlListState);
            }finally
            {
                // intPtr is still IntPtr.Zero when no login handle was found, and freeing it is
                // then a no-op.
                Marshal.FreeHGlobal(intPtr);
            }

            return new List<string>();
        }
        #endregion RTSP

        #region RemoteDevices
        /// <summary>
        /// IsEnabled comes from whether the encoder config reports any channels. IsValid is set
        /// only when there are channels and the "RemoteDevice" config has a valid table. DeviceList
        /// is built from that table together with the matrix camera list.
        /// </summary>
        public RemoteDeviceSettings GetRemoteDeviceSettings(Model.Devices.Device device)
        {
            RemoteDeviceSettings result = new RemoteDeviceSettings();

            try
            {
                bool bHasRemoteChannels = GetDeviceEncoderConfig(device).nChannels > 0;

                if (bHasRemoteChannels)
                {
                    result.IsEnabled = true;

                    //remote device list
                    JObject resultJObject = ConfigManagerGetConfig(device, "RemoteDevice", 0);

                    if (IsValidResultAndTable(resultJObject))
                    {
                        result.IsValid = true;
                        // MatrixGetCameras allocates and sizes the matrix output itself.
                        DH_OUT_MATRIX_GET_CAMERAS cameraOut;

                        // The camera list and the raw params.table token are both passed to
                        // RemoteDeviceInfoToList, which produces DeviceList.
                        List<DH_MATRIX_CAMERA_INFO> cameras = MatrixGetCameras(device, out cameraOut);
                        result.DeviceList = RemoteDeviceInfoToList(resultJObject["params"]["table"], cameras);

                    }
                    else
                    {
                        result.IsValid = false;

                    }
                }
                else
                {
                    // With no channels, the remote device config is not read at all.
                    result.IsEnabled = false;
                }

            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, result);
                result.IsValid = false;

            }
            return result;
        }

        /// <summary>
        /// Connects the device read-only if needed, then stops and restarts message listening on
        /// its login handle through _messageAdapter. Nothing is returned, and failures are only
        /// logged.
        /// </summary>
        public void GetRemoteDevices(Model.Devices.Device device)
        {
            try
            {
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                {
                    // Device is not connected. Connect.
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, readOnly: true));
                }
                if (deviceSDKIdMap.TryGetValue(device.Id, out var loginId))
                {
                    // The stop comes before the start, so a call on a login that is already
                    // listening restarts its listener.
                    _messageAdapter.StopListenMessages(loginId);
                    _messageAdapter.StartListenMessages(loginId, device);
                }
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device);
            }
        }

        #region Remote Devices
        /// <summary>
        /// Writes the remote device list. The current table is serialized to a string and handed
        /// with the new list to RemoteDevicesToJObject, whose output is written. The method returns
        /// false when the current config has no valid table.
        /// </summary>
        public bool SetRemoteDeviceSettings(Model.Devices.Device device, RemoteDeviceSettings settings)
        {
            try
            {
                bool result = false;
                JObject jobj = ConfigManagerGetConfig(device, "RemoteDevice");
                if (IsValidResultAndTable(jobj))
                {
                    JObject remoteDeviceJObject = RemoteDevicesToJObject(settings.DeviceList, jobj["params"]["table"].ToString());
                    result = ConfigManagerSetConfig(device, "RemoteDevice", remoteDeviceJObject);
                }
                return result;
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, device, settings);
                return false;
            }
        }
        #endregion
        #endregion RemoteDevices

        #region Encode
        /// <summary>
        /// Builds encoder settings from the "Encode" and "VideoWaterMark" configs and the channel's
        /// video standard. It reads three MainFormat entries, the first ExtraFormat entry and the
        /// watermark, then adds capabilities. Any missing field or bad value throws, and the catch
        /// marks the whole result invalid.
        /// </summary>
        public EncoderDeviceSettings GetAudioVideoSettings(Channel channel)
        {
            EncoderDeviceSettings result = new EncoderDeviceSettings();
            try
            {
                JObject resultJObject = ConfigManagerGetConfig(channel, "Encode");
                JObject jVideoWaterMarkResult = ConfigManagerGetConfig(channel, "VideoWaterMark");

                var videoStandard = GetVideoStandard(channel);

                // MainFormat and ExtraFormat must both be arrays. The watermark result is only
                // checked for null here, and its contents are examined further down.
                if (!IsValidResultAndParams(resultJObject) || !resultJObject["params"]["table"].HasValues ||
                    resultJObject["params"]["table"]["MainFormat"] == null || resultJObject["params"]["table"]["MainFormat"].Type != JTokenType.Array
                    || resultJObject["params"]["table"]["ExtraFormat"] == null || resultJObject["params"]["table"]["ExtraFormat"].Type != JTokenType.Array
                    || jVideoWaterMarkResult == null)
                {
                    result.IsValid = false;
                    return result;
                }
                result.IsValid = true;

                JToken mainFormatToken = resultJObject["params"]["table"]["MainFormat"];
                JToken extraFormatToken = resultJObject["params"]["table"]["ExtraFormat"][0];

                result.MainStreamAVProperties = new List<AudioVideoEncoderProperties>();
                // The array position sets the stream type, for example i = 2 gives
                // (EncoderStreamType)2. A MainFormat array with fewer than three entries throws on
                // the index and ends in the catch.
                for (int i = 0; i < 3; i++) // Iterate over (regular/motion detect/alarm)
                {
                    JToken providedEncodeProperties = mainFormatToken[i];
                    AudioVideoEncoderProperties property = new AudioVideoEncoderProperties();
                    property.MainStreamType = (EncoderStreamType)i;
                    //Audio
                    if (providedEncodeProperties["Audio"] != null)
                    {
                        // An unrecognized compression string is logged, and AudioCompressionType
                        // keeps its default value.
                        AudioCompressionType? compressionType = DeviceSettingsMapper.GetAudioCompressionByString(providedEncodeProperties["Audio"]["Compression"].Value<string>());
                        if (compressionType != null)
                        {
                            property.AudioCompressionType = (AudioCompressionType)compressionType;

                        }
                        else
                        {
                            logger.Error("Error decoding compression {0} at {1}/{2}", providedEncodeProperties["Audio"]["Compression"].Value<string>(),
                                channel.Device.AddressPortOrSerialNumber, channel.Id);
                        }
                    }

                    ////Video
                    property.BitRate = providedEncodeProperties["Video"]["BitRate"].Value<int>();
                    // Enum.Parse matches the enum name case-sensitively and throws on an unknown
                    // name. That aborts the whole read into the catch rather than skipping this
                    // one field.
                    property.BitRateControl = (BitRateControlType)Enum.Parse(typeof(BitRateControlType), providedEncodeProperties["Video"]["BitRateControl"].Value<string>());
                    // The quality integer is cast straight to QualityType without a range check.
                    property.BitRateQuality = (QualityType)providedEncodeProperties["Video"]["Quality"].Value<int>();
                    property.FPS = providedEncodeProperties["Video"]["FPS"].Value<int>();

                    //General

                    property.IsAudioEnabled = providedEncodeProperties["AudioEnable"].Value<bool>();
                    property.IsVideoEnabled = providedEncodeProperties["VideoEnable"].Value<bool>();

                    //Video Compression Type
                    VideoCompressionType? codec = GetCompressionFromToken(providedEncodeProperties["Video"]);
                    if (codec != null)
                    {
                        property.VideoCompressionType = (VideoCompressionType)codec;

                    }
                    else
                    {
                        logger.Error("Error decoding compression {0} at {1}/{2}", providedEncodeProperties["Video"].ToString(Formatting.None),
                            channel.Device.AddressPortOrSerialNumber, channel.Id);

                    }

                    var imageSizeResultWidth = providedEncodeProperties["Video"]["Width"].Value<int>();
                    var imageSizeResultHeight = providedEncodeProperties["Video"]["Height"].Value<int>();

                    // A known channel video standard takes precedence. Otherwise the standard is
                    // inferred from width and height, and the resolution type is looked up with
                    // that inferred standard.
                    if (!string.IsNullOrEmpty(videoStandard))
                    {
                        property.VideoStandard = videoStandard;
                        property.ResolutionType = ImageSizeType.GetByResolution(imageSizeResultWidth, imageSizeResultHeight, videoStandard);
                    }
                    else
                    {
                        var resolutionAvailableVideoStandard = ImageSizeType.GetVideoStandardByResolution(imageSizeResultWidth, imageSizeResultHeight);

                        property.VideoStandard = resolutionAvailableVideoStandard;
                        property.ResolutionType = ImageSizeType.GetByResolution(imageSizeResultWidth, imageSizeResultHeight, resolutionAvailableVideoStandard);
                    }

                    result.MainStreamAVProperties.Add(property);
                }

                // A missing or null watermark table gives a disabled watermark with an empty
                // string.
                if (!IsValidResultAndParams(jVideoWaterMarkResult) || jVideoWaterMarkResult["params"]["table"] == null || jVideoWaterMarkResult["params"]["table"].Type == JTokenType.Null)
                {
                    result.IsWatermarkEnabled = false;
                    result.WatermarkValue = "";
                }
                else
                {
                    // Enable and String are checked separately, so a table holding only Enable
                    // still yields an empty WatermarkValue.
                    if (jVideoWaterMarkResult["params"]["table"]["Enable"] != null && jVideoWaterMarkResult["params"]["table"]["Enable"].Type != JTokenType.Null)
                    {
                        result.IsWatermarkEnabled = jVideoWaterMarkResult["params"]["table"]["Enable"].Value<bool>();
                    }
                    else
                    {
                        result.IsWatermarkEnabled = false;
                    }

                    if (jVideoWaterMarkResult["params"]["table"]["String"] != null && jVideoWaterMarkResult["params"]["table"]["String"].Type != JTokenType.Null)
                    {
                        result.WatermarkValue = jVideoWaterMarkResult["params"]["table"]["String"].Value<string>();
                    }
                    else
                    {
                        result.WatermarkValue = "";
                    }
                }



                // The extra stream is parsed with the same rules as each main entry, but only
                // ExtraFormat[0] is read, and its type is fixed to ExtraStream_0.
                AudioVideoEncoderProperties extraStreamProperty = new AudioVideoEncoderProperties();
                extraStreamProperty.MainStreamType = EncoderStreamType.ExtraStream_0;
                //Audio
                if (extraFormatToken["Audio"] != null)
                {
                    AudioCompressionType? compressionType = DeviceSettingsMapper.GetAudioCompressionByString(extraFormatToken["Audio"]["Compression"].Value<string>());
                    if (compressionType != null)
                    {
                        extraStreamProperty.AudioCompressionType = (AudioCompressionType)compressionType;

                    }
                    else
                    {
                        logger.Error("Error decoding compression {0} at {1}/{2}", extraFormatToken["Audio"]["Compression"].Value<string>(),
                           channel.Device.AddressPortOrSerialNumber, channel.Id);

                    }
                }

                ////Video
                extraStreamProperty.BitRate = extraFormatToken["Video"]["BitRate"].Value<int>();
                extraStreamProperty.BitRateControl = (BitRateControlType)Enum.Parse(typeof(BitRateControlType), extraFormatToken["Video"]["BitRateControl"].Value<string>());
                extraStreamProperty.BitRateQuality = (QualityType)extraFormatToken["Video"]["Quality"].Value<int>();
                extraStreamProperty.FPS = extraFormatToken["Video"]["FPS"].Value<int>();

                //General

                extraStreamProperty.IsAudioEnabled = extraFormatToken["AudioEnable"].Value<bool>();
                extraStreamProperty.IsVideoEnabled = extraFormatToken["VideoEnable"].Value<bool>();

                //Video Compression Type
                VideoCompressionType? extraStreamCodec = GetCompressionFromToken(extraFormatToken["Video"]);
                if (extraStreamCodec != null)
                {
                    extraStreamProperty.VideoCompressionType = (VideoCompressionType)extraStreamCodec;

                }
                else
                {
                    logger.Error("Error decoding compression {0} at {1}/{2}", extraFormatToken["Video"].ToString(Formatting.None),
                        channel.Device.AddressPortOrSerialNumber, channel.Id);
                }

                var extraStreamWidth = extraFormatToken["Video"]["Width"].Value<int>();
                var extraStreamHeight = extraFormatToken["Video"]["Height"].Value<int>();

                if (!string.IsNullOrEmpty(videoStandard))
                {
                    extraStreamProperty.VideoStandard = videoStandard;
                    extraStreamProperty.ResolutionType = ImageSizeType.GetByResolution(extraStreamWidth, extraStreamHeight, videoStandard);
                }
                else
                {
                    var resolutionAvailableVideoStandard = ImageSizeType.GetVideoStandardByResolution(extraStreamWidth, extraStreamHeight);

                    extraStreamProperty.VideoStandard = resolutionAvailableVideoStandard;
                    extraStreamProperty.ResolutionType = ImageSizeType.GetByResolution(extraStreamWidth, extraStreamHeight, resolutionAvailableVideoStandard);
                }

                result.ExtraStreamAVProperties = extraStreamProperty;

                // Capabilities are added only after every stream is parsed. An exception thrown
                // here also ends in the catch and sets IsValid to false.
                FillEncoderWithCaps(channel, result, true);



            }
            catch (Exception ex)
            {
                // The partially filled result is logged, and then IsValid is forced to false.
                logger.HandleDeviceSettingsException(ex, channel, result);
                result.IsValid = false;
            }

            return result;
        }

        /// <summary>
        /// Checks that the device returns an encode table, then returns settings built from the
        /// caller's settings with the three main entries renumbered and capabilities filled. It is
        /// invalid when the table is missing or any step throws.
        /// </summary>
        public EncoderDeviceSettings GetAudioVideoCaps(Channel channel, EncoderDeviceSettings settings)
        {
            EncoderDeviceSettings result = new EncoderDeviceSettings();
            try
            {
                JObject resultJObject = ConfigManagerGetConfig(channel, "Encode");

                if (!IsValidResultAndTable(resultJObject))
                {
                    result.IsValid = false;
                    return result;
                }

                JObject vPart = new JObject();

                JArray extraArray = new JArray();
                extraArray.Add(ConstructAudioVideoJObject(settings.ExtraStreamAVProperties));
                vPart["ExtraFormat"] = extraArray;

                JArray mainArray = new JArray();
                settings.MainStreamAVProperties.ForEach(p => mainArray.Add(ConstructAudioVideoJObject(p)));

                vPart["MainFormat"] = mainArray;


                vPart = DeepCopyMissingParams(resultJObject["params"]["table"], vPart);

                // result is rebuilt from settings through the EncoderDeviceSettings constructor
                // and then marked valid.
                result = new EncoderDeviceSettings(settings);
                result.IsValid = true;

                // Positions 0 to 2 get stream types 0 to 2. Fewer than three main entries throws
                // here, and the catch reports the result as invalid.
                for (int i = 0; i < 3; i++)
                {
                    result.MainStreamAVProperties[i].MainStreamType = (EncoderStreamType)i;
                }

                FillEncoderWithCaps(channel, result, true);
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, channel, result);
                result.IsValid = false;
            }

            return result;
        }

        /// <summary>
        /// Writes the watermark, then the encode formats. It returns true only when both writes
        /// succeed. It returns false without writing anything when the current Encode table is
        /// missing.
        /// </summary>
        public bool SetAudioVideoSettings(Channel channel, EncoderDeviceSettings settings)
        {
            try
            {
                JObject jobj = ConfigManagerGetConfig(channel, "Encode");
                if (!IsValidResultAndParams(jobj) || jobj["params"]["table"] == null || jobj["params"]["table"].Type == JTokenType.Null)
                {
                    return false;
                }

                JObject jobjVideoWaterMark = new JObject();
                jobjVideoWaterMark["Enable"] = settings.IsWatermarkEnabled;
                jobjVideoWaterMark["String"] = settings.WatermarkValue;
                // The watermark is written before the encode table, so it stays saved even if the
                // encode write below fails.
                var watermarkSaved = ConfigManagerSetConfig(channel, "VideoWaterMark", jobjVideoWaterMark);

                JObject vPart = new JObject();

                JObject extraJObject = ConstructAudioVideoJObject(settings.ExtraStreamAVProperties);
                // ExtraFormat always holds exactly one entry. MainFormat gets one entry per main
                // stream property, in list order.
                vPart["ExtraFormat"] = new JArray(extraJObject);

                JArray mainJArray = new JArray();
                foreach (var s in settings.MainStreamAVProperties)
                {
                    JObject mainFormat = ConstructAudioVideoJObject(s);
                    mainJArray.Add(mainFormat);
                }
                vPart["MainFormat"] = mainJArray;
                vPart = DeepCopyMissingParams(jobj["params"]["table"], vPart);

                var settingsResult = ConfigManagerSetConfig(channel, "Encode", vPart);
                if (!settingsResult)
                {
                    // If the config-manager write fails, the merged table replaces params.table in
                    // the full response object. That object is then sent with the channel number
                    // through SetDeviceConfigData.
                    jobj["params"]["table"] = vPart;
                    settingsResult = SetDeviceConfigData(channel.Device, "Encode", jobj, channel.Number);
                }

                // Both results are already computed, so this is true only when the watermark write
                // and the encode write both succeeded.
                return watermarkSaved & settingsResult;
            }
            catch (Exception ex)
            {
                logger.HandleDeviceSettingsException(ex, channel, settings);
                return false;
            }
        }
        #endregion Encode
    }
}
