/*
 * Small helper objects that hold state for the adapter's lambdas, predicates and continuations.
 * Each one exposes fields that the caller must assign before its methods run. The encoder and
 * resolution contexts fill an encoder-properties object's supported lists and skip entries already
 * present. The remote-device context copies a configured remote device into a matrix camera
 * struct. The register contexts sync a device that registered itself and then disconnect it, and
 * the struct-format context builds a text dump of SDK structs through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.Model;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;

namespace ValvoTec.MelnonexSDK
{ 
    public partial class MelnonexAdapter : ICameraSDK
    {
        private sealed partial class EncoderPropertiesContext
        {
            /// <summary>
            /// Maps the device's number to a compression type only when the capability flag is set,
            /// then adds it once, so repeated reports leave no duplicates.
            /// </summary>
            internal void AddVideoCompression(bool supported, int number)
            {
                if (supported)
                {
                    VideoCompressionType compression = DeviceSettingsMapper.GetVideoCompressionByNumber(number);
                    if (!encoderProperties.SupportedVideoCompressionType.Contains(compression)) { encoderProperties.SupportedVideoCompressionType.Add(compression); }
                }
            }
            /// <summary>
            /// Accepts profiles from 1 up to maxH264 inclusive; with maxH264 = 3, profile 0 and
            /// profile 4 are rejected and profile 3 is accepted.
            /// </summary>
            internal bool IsSupportedProfile(byte profile) { return profile > 0 && !(profile > maxH264); }
            internal void AddVideoProfile(byte profile)
            {
                // The byte is cast straight to H264ProfileRank, so callers should check it with
                // IsSupportedProfile first.
                VideoCompressionType compression = DeviceSettingsMapper.GetVideoByProfile((H264ProfileRank)profile);
                if (!encoderProperties.SupportedVideoCompressionType.Contains(compression)) { encoderProperties.SupportedVideoCompressionType.Add(compression); }
            }
            internal void AddAudioCompression(int audio)
            {
                // The code must be positive and defined in both the SDK talk-coding enum and
                // AudioCompressionType, so the cast below always yields a named member.
                if (audio > 0 &&
                    Enum.IsDefined(typeof(DH_TALK_CODING_TYPE), audio) &&
                    Enum.IsDefined(typeof(AudioCompressionType), audio))
                {
                    AudioCompressionType compression = (AudioCompressionType)audio;
                    if (!encoderProperties.SupportedAudioCompressionType.Contains(compression)) { encoderProperties.SupportedAudioCompressionType.Add(compression); }
                }
            }
        }
        private sealed class ResolutionContext
        {
            /// <summary>
            /// fps is paired with every resolution added, and encoderContext supplies both the
            /// video standard and the target list; both must be set before AddResolution.
            /// </summary>
            public int fps; public MelnonexAdapter.EncoderPropertiesContext encoderContext;
            public ResolutionContext()
            {
            }
            /// <summary>
            /// Looks up the size type for the width, height and video standard. It stores a (size,
            /// fps) pair only when the first size entry has a positive width and height, so unknown
            /// or zero sizes are dropped.
            /// </summary>
            internal void AddResolution(NetSDKCS.NET_RESOLUTION_INFO info)
            {
                ImageSizeType imageSizeType = ImageSizeType.GetByResolution(info.snWidth, info.snHight, encoderContext.encoderProperties.VideoStandard);
                if (imageSizeType.First().Value.Item1 > 0 && imageSizeType.First().Value.Item2 > 0)
                {
                    Tuple<ImageSizeType, int> supportedResintem = new Tuple<ImageSizeType, int>(imageSizeType, fps);
                    // Tuple compares its components, so the same size and fps pair already in the
                    // list is not added again.
                    if (!encoderContext.encoderProperties.SupportedResolutionAndFps.Contains(supportedResintem)) { encoderContext.encoderProperties.SupportedResolutionAndFps.Add(supportedResintem); }
                }
            }
        }
        private sealed class RemoteDeviceContext
        {
            /// <summary>
            /// remoteDevices may be null, in which case nothing is applied; adapter supplies the
            /// string-to-char-array padding.
            /// </summary>
            public List<RemoteDevice> remoteDevices; public MelnonexAdapter adapter; public RemoteDeviceContext()
            {
            }
            /// <summary>
            /// Finds the first remote device whose LocalChannel equals the struct's nUniqueChannel
            /// and copies its name, channel, address, protocol, credentials, type and enabled flag
            /// into the struct. It returns the struct, so the caller must use the return value.
            /// With no match or no list, the input comes back unchanged.
            /// </summary>
            internal DH_MATRIX_CAMERA_INFO ApplyRemoteDevice(DH_MATRIX_CAMERA_INFO newInfo)
            {
                if (remoteDevices != null)
                {
                    RemoteDevice remoteDevice =
                        remoteDevices.FirstOrDefault(d =>
                            d.LocalChannel == newInfo.nUniqueChannel);
                    if (remoteDevice != null)
                    {
                        // Strings are padded with NUL characters to the fixed lengths the struct
                        // fields expect.
                        newInfo.szName = adapter.NormalizeStringToCharArray(remoteDevice.Name, 128, '\0');
                        newInfo.nChannelID = remoteDevice.RemoteChannel;
                        newInfo.nUniqueChannel = remoteDevice.LocalChannel;
                        newInfo.stuRemoteDevice.szIp = adapter.NormalizeStringToCharArray(remoteDevice.Address, AudioBit, '\0');
                        newInfo.stuRemoteDevice.emProtocol = (DH_DEVICE_PROTOCOL)remoteDevice.Protocol;
                        // The user name and password fill both the short and the extended fields.
                        newInfo.stuRemoteDevice.szUser = adapter.NormalizeStringToCharArray(remoteDevice.Username, 8, '\0');
                        newInfo.stuRemoteDevice.szPwd = adapter.NormalizeStringToCharArray(remoteDevice.Password, 8, '\0');
                        newInfo.stuRemoteDevice.szUserEx = adapter.NormalizeStringToCharArray(remoteDevice.Username, 32, '\0');
                        newInfo.stuRemoteDevice.szPwdEx = adapter.NormalizeStringToCharArray(remoteDevice.Password, 32, '\0');
                        newInfo.stuRemoteDevice.szDevType = adapter.NormalizeStringToCharArray(remoteDevice.Type, 32, '\0');
                        newInfo.stuRemoteDevice.bEnable = remoteDevice.Enabled ? 1 : 0;
                        // The default protocol value sends the port to nHttpPort; any other
                        // protocol sends it to nPort.
                        if (remoteDevice.Protocol == default(RemoteDeviceProtocolType)) { newInfo.stuRemoteDevice.nHttpPort = remoteDevice.Port; }
                        else { newInfo.stuRemoteDevice.nPort = remoteDevice.Port; }
                    }
                }
                return newInfo;
            }
        }
        private sealed class MatrixCameraContext
        {
            public DH_MATRIX_CAMERA_INFO newInfo; public MatrixCameraContext()
            {
            }
            /// <summary>
            /// Same channel test as ApplyRemoteDevice, but against the stored struct, so it can
            /// serve as a LINQ predicate.
            /// </summary>
            internal bool MatchesChannel(RemoteDevice d) { return d.LocalChannel == newInfo.nUniqueChannel; }
        }
        private sealed class RegisterContext
        {
            public string id; public MelnonexAdapter adapter; public string ip; public ushort wPort; public Action<Task<Device>> syncContinuation;
            public RegisterContext()
            {
            }
            /// <summary>
            /// Matches only attempts under this context's register id that are still validating.
            /// </summary>
            internal bool IsValidatingAttempt(UnauthorizedRegisterAttempt x) { return x.RegisterId.Equals(id) && x.IsValidating; }
            /// <summary>
            /// Runs after the sync task ends: it clears the adapter's isSync flag, and if the sync
            /// returned a connected device it disconnects that device.
            /// </summary>
            internal void OnDeviceSynced(Task<Device> device)
            {
                adapter.isSync = false;
                if (device != null && device.Result != null && device.Result.ConnectionStatus == DeviceConnectionStatus.Connected)
                { adapter.DisconnectDevice(device.Result, false, false); }
            }
        }
        private sealed class StructFormatContext
        {
            public object item;
            public string finalString;
            public string separator;
            public MelnonexAdapter adapter;
            public int indentLevel;
            public Func<NetSDKCS.NET_STREAM_CFG_CAPS, int, string> capsFormatter;
            public StructFormatContext()
            {
            }
            /// <summary>
            /// Appends the separator, the field name and a colon, then formats the value by its
            /// runtime type name: stream caps arrays recurse, resolution arrays become indexed size
            /// lists, int and byte arrays are space-joined, and anything else uses its string form.
            /// </summary>
            internal void AppendField(System.Reflection.FieldInfo @field)
            {
                Type fieldType = @field.GetValue(item).GetType();
                finalString = finalString + separator + @field.Name + ": ";
                string fieldTypeName = fieldType.Name;
                switch (fieldTypeName)
                {
                    case "NET_STREAM_CFG_CAPS[]":
                        NetSDKCS.NET_STREAM_CFG_CAPS[] nsInfos = @field.GetValue(item) as NetSDKCS.NET_STREAM_CFG_CAPS[];
                        // The caps formatter is created once and cached for later fields.
                        if (capsFormatter == null) { capsFormatter = FormatStreamCaps; }
                        // Each caps element goes on its own line, indented four spaces after the
                        // separator.
                        finalString = finalString + separator + "    " + string.Join(separator + "    ", nsInfos.Select(capsFormatter).ToArray());
                        break;
                    case "NET_RESOLUTION_INFO[]":
                        NetSDKCS.NET_RESOLUTION_INFO[] rsInfos = @field.GetValue(item) as NetSDKCS.NET_RESOLUTION_INFO[];
                        // Gives text such as "(0,1920x1080),(1,1280x720)" with each element's
                        // index in front.
                        finalString += string.Join(",", rsInfos.Select((info, i) => string.Format("({0},{1}x{2})", i, info.snWidth, info.snHight)).ToArray());
                        break;
                    case "Int32[]":
                        int[] i32s = @field.GetValue(item) as int[];
                        // An int array {1, 2, 3} becomes "1 2 3"; byte arrays below are joined the
                        // same way.
                        finalString += string.Join(" ", i32s);
                        break;
                    case "Byte[]":
                        byte[] bytes = @field.GetValue(item) as byte[];
                        finalString += string.Join(" ", bytes);
                        break;
                    default:
                        finalString += @field.GetValue(item) + "";
                        break;
                }
            }
            internal string FormatStreamCaps(NetSDKCS.NET_STREAM_CFG_CAPS info, int i)
            {
                // Recurses into the adapter's struct dump one indent level deeper, so nested caps
                // are indented under their parent.
                return i + ": " + adapter.StructToStringMarshal(info, indentLevel + 1);
            }
        }
        private sealed class LprChannelContext
        {
            public LPRChannel lprChannel; public LprChannelContext()
            {
            }
            /// <summary>
            /// Predicate over the event map that keeps only events whose ChannelId matches this
            /// channel.
            /// </summary>
            internal bool IsChannelEvent(KeyValuePair<IntPtr, LPREvent> q) { return q.Value.ChannelId == lprChannel.Id; }
        }
        private sealed class RegisterSyncContext
        {
            public string userName; public string password; public MelnonexAdapter.RegisterContext registerContext; public RegisterSyncContext()
            {
            }
            /// <summary>
            /// Builds a Device from the registration's IP, id and port, with registration enabled
            /// and the given credentials, and syncs it. The IP fills both MainIPAddress and
            /// RegisterIP, and the id fills both Name and RegisterID.
            /// </summary>
            internal async Task SyncRegisteredDevice()
            {
                Task<Device> syncTask = registerContext.adapter.SyncDevice(new Device
                {
                    MainIPAddress = registerContext.ip,
                    Name = registerContext.id,
                    RegisterIP = registerContext.ip,
                    RegisterID = registerContext.id,
                    RegisterPort = registerContext.wPort,
                    IsRegisterEnabled = true,
                    UserName = userName,
                    Password = password
                }, userName, password);
                // The continuation is created once and stored on the register context, so later
                // syncs reuse the same delegate.
                Action<Task<Device>> continuation = registerContext.syncContinuation;
                if (continuation == null)
                {
                    continuation = (registerContext.syncContinuation = new Action<Task<Device>>(registerContext.OnDeviceSynced));
                }
                // ContinueWith runs whether the sync succeeded or failed, and awaiting it means
                // isSync is reset before this task completes.
                await syncTask.ContinueWith(continuation);
            }
        }
    }
}
