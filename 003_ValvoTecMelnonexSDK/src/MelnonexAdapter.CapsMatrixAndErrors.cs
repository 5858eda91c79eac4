/*
 * Translates the camera SDK's native encode-capability, camera-matrix and error data into the
 * adapter's model, and wraps the unmanaged calls that fetch this data. GetEncodeCaps pulls a
 * channel's encode configuration and its capability struct. FillWithCaps then turns one stream
 * entry of that struct into the supported-value lists of an AudioVideoEncoderProperties.
 * MatrixGetCameras reads the device's camera list into unmanaged buffers preallocated by
 * NewMatrixOut; MatrixSetCameras reuses that result, rebuilds the camera array through
 * FillMatrixOut and writes it back. Methods that talk to a device connect it first when
 * deviceSDKIdMap has no login for it, and on failure ask HandleDeviceError for the SDK's last
 * error, which can also mark the device offline. The remaining helpers pad strings for fixed-size
 * char fields, decode snapshot buffers, dump structs as text, and search for and download face
 * detection photos.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MoreLinq;
using Newtonsoft.Json;
using NLog;
using NLog.Fluent;
using NetSDKCS;
using ValvoTec.Core;
using ValvoTec.Core.Events;
using ValvoTec.Core.Exceptions;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.AccessControl;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.IVS.FaceDetection;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Rebuilds every Supported* list on encoderProperties from one stream entry of encodeCaps.
        /// With isMain set it uses the main caps entry at index; otherwise it takes the first extra
        /// entry and ignores index. If the chosen caps array is empty, the method returns right
        /// after the lists are reset, so they stay empty and the current values are not added
        /// either.
        /// </summary>
        private void FillWithCaps(Channel channel, AudioVideoEncoderProperties encoderProperties, NET_OUT_ENCODE_CFG_CAPS encodeCaps, bool isMain, int index = 0)
        {
            // Fresh lists replace any earlier ones, so calling this twice on the same properties
            // does not accumulate entries.
            encoderProperties.SupportedVideoCompressionType = new List<VideoCompressionType>();
            encoderProperties.SupportedResolutionAndFps = new List<Tuple<ImageSizeType, int>>();
            encoderProperties.SupportedBitRate = new List<int>();
            encoderProperties.SupportedAudioCompressionType = new List<AudioCompressionType>();

            // Highest numeric value in H264ProfileRank; reported rank bytes above it are dropped
            // by the filter further down.
            int maxH264 = (int)Enum.GetValues(typeof(H264ProfileRank)).Cast<H264ProfileRank>().Max();
            NET_STREAM_CFG_CAPS stream;
            if (isMain)
            {
                if (encodeCaps.stuMainFormatCaps.Length > 0)
                {
                    // index must be within stuMainFormatCaps; an out-of-range value throws here
                    // instead of falling back to another entry.
                    stream = encodeCaps.stuMainFormatCaps[index];
                }
                else return;
            }
            else
            {
                if (encodeCaps.stuExtraFormatCaps.Length > 0)
                {
                    stream = encodeCaps.stuExtraFormatCaps.First();
                }
                else return;
            }

            if (stream.dwEncodeModeMask > 0)
            {
                // UIntToBoolArray expands the mask into VideoCompressionNumberMapCount flags. Each
                // true flag adds the VideoCompressionNumberMap entry at the same position, since
                // the ForEach overload passes the element's index as map.
                UIntToBoolArray(stream.dwEncodeModeMask, DeviceSettingsMapper.VideoCompressionNumberMapCount)
                    .ForEach((mapExists, map) =>
                    {
                        if (mapExists)
                        {
                            encoderProperties.SupportedVideoCompressionType.Add(
                                DeviceSettingsMapper.VideoCompressionNumberMap[map]);
                        }
                    });
            }

            if (stream.nResolutionTypeNum > 0 && stream.nFPSMax > 0)
            {
                // Every resolution with a positive width and height is listed, each paired with
                // the stream's single nFPSMax, so all listed resolutions share one fps value.
                // Entries are filtered only by size, not by nResolutionTypeNum.
                stream.stuResolutionTypes.Where(
                        info => info.snWidth > 0 && info.snHeight > 0)
                    .ForEach(info =>
                    {
                        encoderProperties.SupportedResolutionAndFps.Add(
                            new Tuple<ImageSizeType, int>(
                                ImageSizeType.GetByResolution(info.snWidth, info.snHeight, string.Empty),
                                stream.nFPSMax));
                    });
            }

            // When profile ranks are reported, the generic H264 entry added from the mask is
            // removed. One entry per reported rank is then appended, so the same type can appear
            // more than once.
            if (stream.nH264ProfileRankNum > 0)
            {
                if (encoderProperties.SupportedVideoCompressionType.Contains(VideoCompressionType.H_264))
                {
                    encoderProperties.SupportedVideoCompressionType.Remove(VideoCompressionType.H_264);
                }

                // Example: reported ranks main and high add the main and high types; any other
                // value up to maxH264 falls through the switch and keeps the baseline default.
                stream.bH264ProfileRank.Where(rank => rank <= maxH264).ForEach(rank =>
                {
                    var compressionType = DeviceSettingsMapper.VideoCompressionBaseline;

                    switch (rank)
                    {
                        case (byte)H264ProfileRank.PROFILE_MAIN:
                            compressionType = DeviceSettingsMapper.VideoCompressionMain;
                            break;
                        case (byte)H264ProfileRank.PROFILE_HIGH:
                            compressionType = DeviceSettingsMapper.VideoCompressionHigh;
                            break;
                    }

                    encoderProperties.SupportedVideoCompressionType.Add(compressionType);
                });
            }

            if (stream.nAudioCompressionTypeNum > 0)
            {
                // Every element of nAudioCompressionTypes is mapped, not only the first
                // nAudioCompressionTypeNum. A value of 1 becomes ADPCM and any other value becomes
                // AAC.
                stream.nAudioCompressionTypes.ForEach(compression =>
                {
                    encoderProperties.SupportedAudioCompressionType.Add(
                        compression == 1
                            ? DeviceSettingsMapper.AudioCompressionAdpcm
                            : DeviceSettingsMapper.AudioCompressionAac);
                });
            }

            if (stream.nMinBitRateOptions > 0 && stream.nMaxBitRateOptions > 0)
            {
                // The bit-rate list comes from GenerateBitRateOptions and replaces the empty list
                // only when both bounds are positive; otherwise it stays empty apart from nothing
                // else being added.
                encoderProperties.SupportedBitRate = GenerateBitRateOptions(
                    stream.nMinBitRateOptions,
                    stream.nMaxBitRateOptions,
                    true).Options;
            }

            // The currently configured values are appended when the device did not report them, so
            // the active setting can still be shown and selected from these lists.
            if (!encoderProperties.SupportedVideoCompressionType.Contains(encoderProperties.VideoCompressionType))
            {
                encoderProperties.SupportedVideoCompressionType.Add(encoderProperties.VideoCompressionType);
            }

            // A null ResolutionType skips this step. Otherwise the match is by Name, and a missing
            // resolution is added with a fixed 30 fps because no device-reported rate belongs to
            // it.
            if (encoderProperties.ResolutionType != null &&
                !encoderProperties.SupportedResolutionAndFps.Select(r => r.Item1.Name)
                    .Contains(encoderProperties.ResolutionType.Name))
            {
                encoderProperties.SupportedResolutionAndFps.Add(
                    new Tuple<ImageSizeType, int>(encoderProperties.ResolutionType, 30));
            }

            if (!encoderProperties.SupportedAudioCompressionType.Contains(encoderProperties.AudioCompressionType))
            {
                encoderProperties.SupportedAudioCompressionType.Add(encoderProperties.AudioCompressionType);
            }

            // Distinct keeps the first occurrence of each bit rate in order. The compression list
            // is not deduplicated, so profile entries can repeat.
            encoderProperties.SupportedBitRate = encoderProperties.SupportedBitRate.Distinct().ToList();
        }
        /// <summary>
        /// Queries the encode capability of one channel in three native steps. First it fetches the
        /// channel's "Encode" configuration as text, then it parses that into NET_CFG_ENCODE_INFO
        /// and packs it back, and finally it passes the packed text to CLIENT_GetDevCaps, which
        /// fills NET_OUT_ENCODE_CFG_CAPS. Returns true only when that last call succeeds; otherwise
        /// compositeOut is the empty template from NewEncodeCaps. Exceptions are logged and
        /// swallowed, and the unmanaged blocks are released in finally.
        /// </summary>
        private bool GetEncodeCaps(Channel channel, out NET_OUT_ENCODE_CFG_CAPS compositeOut)
        {
            var device = channel.Device;
            var success = false;
            var inSize = Marshal.SizeOf<NET_IN_ENCODE_CFG_CAPS>();
            var outSize = Marshal.SizeOf<NET_OUT_ENCODE_CFG_CAPS>();
            var jSize = Marshal.SizeOf<NET_CFG_ENCODE_INFO>();
            // 1024 << 9 is 524,288 bytes (512 KB), the size of each configuration text buffer.
            var bufferSize = 1024 << 9;

            var encodeCapsIn = Marshal.AllocHGlobal(inSize);
            var encodeCapsOut = Marshal.AllocHGlobal(outSize);
            var encodeCapsJson = Marshal.AllocHGlobal(jSize);
            var jConfig = IntPtr.Zero;
            // compositeOut starts as the pre-sized template so the out value is set on every
            // return path; the same template is marshalled into encodeCapsOut before the
            // capability call.
            compositeOut = NewEncodeCaps();
            try
            {
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                {
                    // Need to connect first, then call GetEncodeCaps.
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password,
                        CancellationToken.None, true));
                }

                // The login id is looked up again because the connect attempt may not have
                // produced one; without an id nothing is queried and the method returns false.
                if (deviceSDKIdMap.TryGetValue(device.Id, out var deviceSDKId))
                {
                    jConfig = Marshal.AllocHGlobal(bufferSize);

                    // Fills jConfig with up to bufferSize bytes of the channel's "Encode"
                    // configuration, using a 5000 timeout value.
                    var succeed = NetSDKClass.CLIENT_GetNewDevConfig(
                        deviceSDKId,
                        "Encode",
                        channel.Number,
                        jConfig,
                        (uint)bufferSize,
                        out var error,
                        5000
                    );

                    if (succeed)
                    {
                        // Scratch block for the parse call's extra output, released immediately
                        // after parsing.
                        var pBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(error));

                        NetSDKClass.CLIENT_ParseData(
                            "Encode",
                            jConfig,
                            encodeCapsJson,
                            (uint)jSize,
                            pBuffer);

                        Marshal.FreeHGlobal(pBuffer);
                        // The fetched text buffer is released and a new one allocated to receive
                        // the packed text; jConfig tracks the latest allocation so the finally
                        // block releases the current one.
                        Marshal.FreeHGlobal(jConfig);

                        jConfig = Marshal.AllocHGlobal(bufferSize);

                        NetSDKClass.CLIENT_PacketData(
                            "Encode",
                            encodeCapsJson,
                            (uint)jSize,
                            jConfig,
                            (uint)bufferSize);

                        // The capability query receives the repacked text through pchEncodeJson,
                        // not the buffer first fetched from the device.
                        var encodeCaps = new NET_IN_ENCODE_CFG_CAPS
                        {
                            dwSize = (uint)inSize,
                            nChannelId = channel.Number,
                            pchEncodeJson = jConfig
                        };

                        // fDeleteOld is false because both blocks are fresh, uninitialised
                        // allocations with nothing to release.
                        Marshal.StructureToPtr(encodeCaps, encodeCapsIn, false);
                        Marshal.StructureToPtr(compositeOut, encodeCapsOut, false);

                        success = NetSDKClass.CLIENT_GetDevCaps(
                            deviceSDKId,
                            0x02,
                            encodeCapsIn,
                            encodeCapsOut,
                            5000);

                        // The output block is read back only on success; on failure compositeOut
                        // keeps the template.
                        if (success)
                        {
                            compositeOut = (NET_OUT_ENCODE_CFG_CAPS)Marshal.PtrToStructure(
                                encodeCapsOut, typeof(NET_OUT_ENCODE_CFG_CAPS));
                        }
                    }                   
                }
            }
            catch (Exception ex)
            {
                // The SDK's last error code and message are logged alongside the caught exception.
                var deviceException = HandleDeviceError(device);
                logger.Error(
                    ex,
                    "There was an error saving device settings for device {0}. Message: {1}. Error code: {2}.",
                    device, deviceException.Message, deviceException.ErrorCode);
            }
            finally
            {
                Marshal.FreeHGlobal(encodeCapsIn);
                Marshal.FreeHGlobal(encodeCapsOut);
                Marshal.FreeHGlobal(encodeCapsJson);
                // FreeHGlobal does nothing for IntPtr.Zero, so this call has no effect when no
                // login id was found and jConfig was never allocated.
                Marshal.FreeHGlobal(jConfig);
            }

            return success;
        }
        /// <summary>
        /// Builds the output template with fixed array sizes: three main and three extra stream
        /// entries and two snapshot entries, each from NewNetStreamArray. FillWithCaps later reads
        /// from the main and extra arrays once the SDK has filled them.
        /// </summary>
        private NET_OUT_ENCODE_CFG_CAPS NewEncodeCaps()
        {
            return new NET_OUT_ENCODE_CFG_CAPS
            {
                dwSize = (uint)Marshal.SizeOf<NET_OUT_ENCODE_CFG_CAPS>(),
                stuMainFormatCaps = NewNetStreamArray(3),
                stuExtraFormatCaps = NewNetStreamArray(3),
                stuSnapFormatCaps = NewNetStreamArray(2)
            };
        }
        /// <summary>
        /// Asks the device for its event manager capabilities, first with channel -1 and, if that
        /// fails, again with channel 0, logging each failure with the SDK's last error. The struct
        /// is boxed into an object because QueryNewSystemInfo takes it by ref as object. If the
        /// device has no login id or both queries fail, the default-constructed struct is returned.
        /// </summary>
        private CFG_CAP_EVENTMANAGER_INFO GetEventCaps(Device device)
        {
            object pEventManager = new CFG_CAP_EVENTMANAGER_INFO();

            if (deviceSDKIdMap.TryGetValue(device.Id, out var deviceSDKId))
            {
                if (!NETClient.QueryNewSystemInfo(
                    deviceSDKId,
                    -1,
                    "eventManager.getCaps",
                    ref pEventManager,
                    typeof(CFG_CAP_EVENTMANAGER_INFO),
                    1000))
                {
                    var ex = HandleDeviceError(device);
                    logger.Error(
                        ex,
                        "Error while checking for fisheye status. Device {0} - {1}",
                        device.AddressPortOrSerialNumber, device.Name);

                    if (!NETClient.QueryNewSystemInfo(
                        deviceSDKId,
                        0,
                        "eventManager.getCaps",
                        ref pEventManager,
                        typeof(CFG_CAP_EVENTMANAGER_INFO),
                        1000))
                    {
                        ex = HandleDeviceError(device);
                        logger.Error(
                            ex,
                            "Error while checking for fisheye status. Device {0} - {1}",
                            device.AddressPortOrSerialNumber, device.Name);
                    }
                }
            }

            return (CFG_CAP_EVENTMANAGER_INFO)pEventManager;
        }
        /// <summary>
        /// Reads the device's camera matrix. numCameras, taken from VideoInputs or 0 when that is
        /// unset, sizes the preallocated camera array handed to the SDK through matrixOut. On
        /// success matrixOut is replaced with the block the SDK wrote back, and the returned list
        /// holds camera entries copied from pstuCameras. On any failure the returned list is empty.
        /// </summary>
        private List<DH_MATRIX_CAMERA_INFO> MatrixGetCameras(Device device, 
            out DH_OUT_MATRIX_GET_CAMERAS matrixOut)
        {
            var matrixIn = NewMatrixIn();
            var pIn = Marshal.AllocHGlobal(
                Marshal.SizeOf<DH_IN_MATRIX_GET_CAMERAS>());
            var numCameras = device.VideoInputs ?? 0;
            matrixOut = NewMatrixOut(numCameras);
            var pOut = Marshal.AllocHGlobal(
                Marshal.SizeOf<DH_OUT_MATRIX_GET_CAMERAS>());
            var matrix = new List<DH_MATRIX_CAMERA_INFO>();
            try
            {
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                {
                    // Need to connect first, then call MatrixGetCameras.
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password,
                        CancellationToken.None, true));
                }
                
                if (deviceSDKIdMap.TryGetValue(device.Id, out var deviceSDKId))
                {
                    // Both structs are marshalled into their unmanaged blocks; the out block
                    // carries the pstuCameras pointer prepared by NewMatrixOut.
                    Marshal.StructureToPtr(matrixIn, pIn, true);
                    Marshal.StructureToPtr(matrixOut, pOut, true);
                    if (!NetSDKClass.CLIENT_MatrixGetCameras(
                        deviceSDKId, pIn, pOut, 3000))
                    {
                        var ex = HandleDeviceError(device);
                        logger.Error(ex,
                            "There was an error in MatrixGetCameras for device {0}. Message: {1}. Error code: {2}.",
                            device, ex.Message, ex.ErrorCode);
                    }
                    else
                    {
                        // Reading the out block back picks up the counts the SDK set, including
                        // nRetCameraCount.
                        matrixOut = Marshal.PtrToStructure<DH_OUT_MATRIX_GET_CAMERAS>(pOut);

                        int arrayLength;
                        // arrayLength ends up as the smallest of the channel count,
                        // nRetCameraCount and nMaxCameraCount. Examples: 4 channels, 8 returned,
                        // 16 max gives 4; 10 channels, 5 returned, 8 max gives 5; 10 channels, 9
                        // returned, 8 max gives 8.
                        if (device.Channels.Count < matrixOut.nRetCameraCount &&
                            device.Channels.Count < matrixOut.nMaxCameraCount)
                        {
                            arrayLength = device.Channels.Count;
                        }
                        else if (matrixOut.nRetCameraCount < matrixOut.nMaxCameraCount)
                        {
                            arrayLength = matrixOut.nRetCameraCount;
                        }
                        else
                        {
                            arrayLength = matrixOut.nMaxCameraCount;
                        }

                        // Copies arrayLength entries from the unmanaged array at pstuCameras into
                        // the managed list.
                        matrix = PtrToArray<DH_MATRIX_CAMERA_INFO>(matrixOut.pstuCameras, arrayLength);
                    }
                }
                
            }
            catch (Exception ex)
            {
                var deviceException = HandleDeviceError(device);
                logger.Error(ex,
                    "There was an error in MatrixGetCameras from {0}. Message: {1}. Error code: {2}.",
                    device, deviceException.Message, deviceException.ErrorCode);
            }
            finally
            {
                Marshal.FreeHGlobal(pIn);
                Marshal.FreeHGlobal(pOut);
            }

            return matrix;
        }
        /// <summary>
        /// This method adds remote devices. The FQDN and Port of the remote device could be used also.
        /// </summary>
        private bool MatrixSetCameras(Device device,
            List<RemoteDevice> listCameras)
        {
            // Writes the camera matrix back. It reads the current matrix, rebuilds its camera
            // array through FillMatrixOut and sends the result with CLIENT_MatrixSetCameras.
            // Returns the SDK's result, or false when the device has no login id or an exception
            // is caught.
            var pIn = Marshal.AllocHGlobal(
                Marshal.SizeOf<DH_IN_MATRIX_GET_CAMERAS>());
            // numCameras is only passed on to FillMatrixOut here.
            var numCameras = device.VideoInputs ?? 0;
            var pOut = Marshal.AllocHGlobal(
                Marshal.SizeOf<DH_OUT_MATRIX_GET_CAMERAS>());
            var success = false;
            try
            {
                if (!deviceSDKIdMap.ContainsKey(device.Id))
                {
                    // Need to connect first, then call MatrixSetCameras.
                    Task.WaitAll(ConnectDevice(device, device.UserName, device.Password,
                        CancellationToken.None, true));
                }

                if (deviceSDKIdMap.TryGetValue(device.Id, out var deviceSDKId))
                {
                    var matrixGetIn = NewMatrixIn();
                    DH_OUT_MATRIX_GET_CAMERAS matrixOutGet;
                    // This call sets matrixOutGet, including its pstuCameras pointer, to what the
                    // device returned.
                    var matrix = MatrixGetCameras(device, out matrixOutGet);
                    // FillMatrixOut swaps pstuCameras for a newly built array and releases the
                    // previous one when it differs, so the old pointer must not be used after this
                    // line.
                    matrixOutGet = FillMatrixOut(listCameras, matrixOutGet, matrix, numCameras);
                    
                    Marshal.StructureToPtr(matrixGetIn, pIn, true);
                    Marshal.StructureToPtr(matrixOutGet, pOut, true);
                    success = NetSDKClass.CLIENT_MatrixSetCameras(
                        deviceSDKId,
                        pIn,
                        pOut,
                        3000);

                    if (!success)
                    {
                        // if the result is false, log the error.
                        var ex = HandleDeviceError(device);
                        logger.Error(
                            "CLIENT_MatrixSetCameras failed for device {0}:{1}. Message: {2}. Error code: {3}.",
                            device.Id, device.Name, ex.Message,
                            ex.ErrorCode);
                    }
                }
            }
            catch (Exception ex)
            {
                var deviceException = HandleDeviceError(device);
                logger.Error(ex,
                    "There was an error setting remote devices from {0}. Message: {1}. Error code: {2}.",
                    device, deviceException.Message, deviceException.ErrorCode);
            }
            finally
            {
                Marshal.FreeHGlobal(pIn);
                Marshal.FreeHGlobal(pOut);
            }

            return success;
        }
        /// <summary>
        /// Builds one camera entry per element of matrix, so three entries in give three entries
        /// out. Each entry keeps nUniqueChannel, the channel type and the stream type, while its
        /// name and ID fields are cleared, its channel is set to 0 and it is flagged as remote. The
        /// entries go into a new unmanaged array whose pointer replaces matrixOut.pstuCameras, and
        /// the count fields stay as the device reported them. If anything throws, the error is
        /// logged and matrixOut is returned without the pointer swap.
        /// </summary>
        private DH_OUT_MATRIX_GET_CAMERAS FillMatrixOut(
            List<RemoteDevice> remoteDevices, 
            DH_OUT_MATRIX_GET_CAMERAS matrixOut,
            List<DH_MATRIX_CAMERA_INFO> matrix, int numCameras) 
        {
            /* This code can cause undefined behaviour, use try / catch */
            try
            {
            var pstuVideoInputsArray =
                new List<DH_VIDEO_INPUTS>(Enumerable.Range(0, numCameras).ToList()
                    .Select(y => new DH_VIDEO_INPUTS
                    {
                        dwSize = (uint)Marshal.SizeOf<DH_VIDEO_INPUTS>(),
                        szChnName = new char[64],
                        bEnable = 1,
                        szControlID = new char[128],
                        szMainStreamUrl = new char[260],
                        szExtraStreamUrl = new char[260],
                        nOptionalMainUrlCount = 0,
                        szOptionalMainUrls = new char[2080],
                        nOptionalExtraUrlCount = 0,
                        szOptionalExtraUrls = new char[2080],
                    }));

            var pstuCamerasArray = new List<DH_MATRIX_CAMERA_INFO>(matrix.Select(x =>
                new DH_MATRIX_CAMERA_INFO
                {
                    dwSize = (uint)Marshal.SizeOf<DH_MATRIX_CAMERA_INFO>(),
                    szName = new char [128],
                    szDevID = new char[128],
                    szControlID = new char[128],
                    nChannelID = 0,
                    nUniqueChannel = x.nUniqueChannel,
                    bRemoteDevice = 1,
                    emChannelType = x.emChannelType,
                    emStreamType = x.emStreamType
                }));

            var pstuCamerasArrayPtr = ObjectArrayToPtr(pstuCamerasArray, Marshal.SizeOf<DH_MATRIX_CAMERA_INFO>());

                // Only free the memory if it actually changes.
                if (matrixOut.pstuCameras != IntPtr.Zero && matrixOut.pstuCameras != pstuCamerasArrayPtr)
                {
                    /* It may be that the ptr was already free.
                     * This can cause undefined behavior in older .NET versions.
                     * Try / catch might not work because this is C/C++
                    */
                    Marshal.FreeHGlobal(matrixOut.pstuCameras);
                }

                matrixOut.pstuCameras = pstuCamerasArrayPtr;
            }catch (Exception ex)
            {
                logger.Error(ex);
            }

            return matrixOut;
        }
        /// <summary>
        /// Input struct with only dwSize filled in, shared by the matrix get and set calls.
        /// </summary>
        private DH_IN_MATRIX_GET_CAMERAS NewMatrixIn()
        {
            return new DH_IN_MATRIX_GET_CAMERAS
            {
                dwSize = (uint)Marshal.SizeOf<DH_IN_MATRIX_GET_CAMERAS>()
            };
        }
        /// <summary>
        /// Preallocates the output struct for CLIENT_MatrixGetCameras. It holds numCameras camera
        /// entries in one unmanaged array, nMaxCameraCount set to that capacity and nRetCameraCount
        /// starting at 0. Each camera gets channel and unique-channel numbers equal to its
        /// position, so numCameras 3 gives 0, 1 and 2, plus a remote-device block with empty
        /// fixed-size char fields.
        /// </summary>
        private DH_OUT_MATRIX_GET_CAMERAS NewMatrixOut(int numCameras)
        {
            var pstuVideoInputsArray =
                new List<DH_VIDEO_INPUTS>(Enumerable.Range(0, numCameras).ToList()
                    .Select(y => new DH_VIDEO_INPUTS
                    {
                        dwSize = (uint)Marshal.SizeOf<DH_VIDEO_INPUTS>(),
                        szChnName = new char[64],
                        bEnable = 1,
                        szControlID = new char[128],
                        szMainStreamUrl = new char[260],
                        szExtraStreamUrl = new char[260],
                        nOptionalMainUrlCount = 0,
                        szOptionalMainUrls = new char[2080],
                        nOptionalExtraUrlCount = 0,
                        szOptionalExtraUrls = new char[2080],
                    }));

            var pstuCamerasArray = new List<DH_MATRIX_CAMERA_INFO>(Enumerable.Range(0, numCameras).ToList()
                .Select(x =>
                {
                    // ObjectArrayToPtr runs inside the selector, once per camera, so each camera's
                    // pstuVideoInputs comes from a separate call over the same numCameras
                    // video-input entries.
                    var pstuVideoInputs = ObjectArrayToPtr(pstuVideoInputsArray, Marshal.SizeOf<DH_VIDEO_INPUTS>());

                    return new DH_MATRIX_CAMERA_INFO
                    {
                        dwSize = (uint)Marshal.SizeOf<DH_MATRIX_CAMERA_INFO>(),
                        szName = new char [128],
                        szDevID = new char[128],
                        szControlID = new char[128],
                        nChannelID = x,
                        nUniqueChannel = x,
                        bRemoteDevice = 1,
                        stuRemoteDevice = new DH_REMOTE_DEVICE
                        {
                            dwSize = (uint)Marshal.SizeOf<DH_REMOTE_DEVICE>(),
                            bEnable = 1,
                            szIp = new char[16],
                            szUser = new char[8],
                            szPwd = new char[8],
                            nPort = 0,
                            nDefinition = 0,
                            emProtocol = DH_DEVICE_PROTOCOL.DH_PROTOCOL_PRIVATE,
                            szDevName = new char[64],
                            nVideoInputChannels = 0,
                            nAudioInputChannels = 0,
                            szDevClass = new char[32],
                            szDevType = new char[32],
                            nHttpPort = 0,
                            nMaxVideoInputCount = 0,
                            nRetVideoInputCount = 0,
                            pstuVideoInputs = pstuVideoInputs,
                            szMachineAddress = new char[256],
                            szSerialNo = new char[48],
                            nRtspPort = 0,
                            szUserEx = new char[32],
                            szPwdEx = new char[32],
                        },
                        emChannelType = NET_LOGIC_CHN_TYPE.LOGIC_CHN_UNKNOWN,
                        emStreamType = NET_STREAM_TYPE.NET_EM_STREAM_ERR
                    };
                }));

            // With numCameras 0 both lists are empty and nMaxCameraCount is 0.
            var pstuCamerasArrayPtr = ObjectArrayToPtr(pstuCamerasArray, Marshal.SizeOf<DH_MATRIX_CAMERA_INFO>());

            return new DH_OUT_MATRIX_GET_CAMERAS
            {
                dwSize = (uint)Marshal.SizeOf<DH_OUT_MATRIX_GET_CAMERAS>(),
                pstuCameras = pstuCamerasArrayPtr,
                nMaxCameraCount = numCameras,
                nRetCameraCount = 0
            };
        }
        /// <summary>
        /// Produces exactly maxLength chars for a fixed-size native char field: longer strings are
        /// cut and shorter ones padded with pad. Example: "cam1" with maxLength 8 becomes "cam1"
        /// followed by four '\0'. The ASCII round trip turns each non-ASCII character into '?'.
        /// value must not be null, since its Length is read first.
        /// </summary>
        private char[] NormalizeStringToCharArray(string value, int maxLength, char pad = '\0')
        {
            if (value.Length > maxLength)
            {
                value = value.Substring(0, maxLength);
            }

            return Encoding.ASCII.GetChars(Encoding.ASCII.GetBytes(value.PadRight(maxLength, pad)));
        }
        /// <summary>
        /// Turns a snapshot buffer delivered by the SDK into a Bitmap and passes it to callBack
        /// synchronously, before this method returns. Because the bytes are copied into a managed
        /// array first, the Bitmap does not depend on pBuf afterwards.
        /// </summary>
        private void SnapRevCallback(IntPtr pBuf, uint revLen, Action<Bitmap> callBack)
        {
            // Exactly the revLen bytes the SDK reports for this snapshot are copied from pBuf.
            int nBufferLen = (int)revLen;
            var bufferByteArray = new byte[nBufferLen];
            Marshal.Copy(pBuf, bufferByteArray, 0, nBufferLen);

            var converter = new ImageConverter();

            // ImageConverter decodes the bytes as an encoded image such as JPEG.
            var tempImg = (Bitmap)converter.ConvertFrom(bufferByteArray);

            callBack.Invoke(tempImg);
        }
        /// <summary>
        /// Builds a DeviceException from the play SDK's last error. Port 0 uses
        /// PLAY_GetLastErrorEx, and any other value queries PLAY_GetLastError for that port. The
        /// exception is returned, not thrown.
        /// </summary>
        private DeviceException HandlePlayError(int playPort = 0)
        {
            uint errorCode;
            if (playPort == 0)
            {
                errorCode = PlaySDKClass.PLAY_GetLastErrorEx();
            }
            else
            {
                errorCode = PlaySDKClass.PLAY_GetLastError(playPort);
            }

            return new DeviceException(PlaySDKErrorClass.GetErrorMessage(errorCode), (int)errorCode);
        }
        /// <summary>
        /// Wraps the network SDK's last error in a DeviceException without throwing it. For one
        /// specific error code, and only when a device is given, it also marks the device Offline
        /// and clears every channel's alarm flag. Callers that log through here therefore also
        /// update connection state.
        /// </summary>
        private DeviceException HandleDeviceError(Device device = null)
        {
            var errorCode = NetSDKClass.CLIENT_GetLastError();
            var message = NetSDKErrorClass.GetLastError(errorCode);
            // unchecked is needed because the hex constant exceeds int.MaxValue; the cast keeps
            // its bit pattern as a negative int for comparison with the SDK's signed code.
            if (device != null && errorCode == unchecked((int)0x80000154))
            {
                device.ConnectionStatus = DeviceConnectionStatus.Offline;
                // Null or empty channel lists are left alone.
                if (device.Channels != null && device.Channels.Count > 0)
                {
                    device.Channels.ForEach(channel =>
                    {
                        channel.IsAlarmTriggered = false;
                    });
                }
            }
            return new DeviceException(message, errorCode);
        }

        /// <summary>
        /// Logs a failed media call with the method name, device name, channel number and error
        /// code, then the SDK message on a second line. Nothing is thrown, so each caller decides
        /// whether to continue or return.
        /// </summary>
        private void HandleGetMediaError(Channel channel, string methodName)
        {
            var ex = HandleDeviceError(channel.Device);
            logger.Error(
                "{0} failed: {1} - {2}  Error code: {3}",
                methodName,
                channel.Device.Name, channel.Number, ex.ErrorCode);
            logger.Error(ex.Message);
        }
        /// <summary>
        /// Used for debugging or logging purpose
        /// </summary>
        private string StructToStringMarshal(object item, int indentLevel = 0)
        {
            // Renders each public field of item by reflection as "name: value" text, one per line,
            // and dumps nested structs and struct arrays recursively at deeper indents.
            // indentLevel adds four spaces per level; level 2, for example, gives a separator of a
            // newline plus eight spaces.
            string finalString = "";
            var indentString = new string(' ', indentLevel * 4);
            const string newLineString = "\n";
            var separator = newLineString + indentString;

            item.GetType().GetFields().ForEach(field =>
            {
                if (newLineString.Contains(indentString))
                {
                    finalString += indentString;
                }
                var value = field.GetValue(item);

                // Struct fields take this branch and are dumped by recursion. Primitives,
                // pointers and enums go to the branches further down.
                if (field.FieldType.IsValueType && !field.FieldType.IsPrimitive && !field.FieldType.IsEnum)
                {
                    // Struct
                    finalString += $"{field.Name}: {{{separator}{StructToStringMarshal(value, indentLevel + 1)}}}{separator}";
                }
                else
                {
                    if (field.FieldType == typeof(IntPtr))
                    {
                        // Pointer
                        finalString += $"{field.Name}: <<POINTER>>{((IntPtr)value).ToInt64() / 1024} KB{separator}";
                    }
                    else if (field.FieldType == typeof(char[]))
                    {
                        // Char Array or String
                        finalString +=
                            $"{field.Name}: \"{new string((char[])value).Trim('\0')}\"{separator}";
                    }
                    else if (field.FieldType == typeof(byte[]))
                    {
                        // Byte Array
                        finalString += $"{field.Name}:{separator}";

                        // Only nonzero bytes are printed, one per line, each followed by a comma
                        // except the last. Example: {0, 5, 0, 7} prints "5, " and "7" on two
                        // lines.
                        var valid = ((byte[])value).Where(v => v != 0);
                        finalString += string.Join(newLineString, valid
                            .Select((v, i) => new { Data = v, Index = i })
                            .Select(c => new { c.Data, c.Index, Count = c.Index + 1 })
                            .Select(g => g.Count != (valid.Count()) 
                                ? indentString + g.Data + ", " 
                                : indentString + g.Data));
                        // At level 0 the separator is just a newline and is appended as is; at
                        // deeper levels the trailing spaces are cut off, leaving a bare newline.
                        if (separator != newLineString)
                        {
                            finalString += separator.Substring(0,
                                separator.Length - indentLevel * 4);
                        }
                        else
                        {
                            finalString += separator;
                        }
                        
                    }
                    else if (field.FieldType == typeof(int[]))
                    {
                        // Int Array
                        finalString += $"{field.Name}:{separator}";

                        // Same layout as the byte array branch: zero ints are skipped and the rest
                        // are printed one per line with commas between them.
                        var valid = ((int[])value).Where(v => v != 0);
                        finalString += string.Join(newLineString, valid
                            .Select((v, i) => new { Data = v, Index = i })
                            .Select(c => new { c.Data, c.Index, Count = c.Index + 1 })
                            .Select(g => g.Count != (valid.Count())
                                ? indentString + g.Data + ", "
                                : indentString + g.Data));
                        if (separator != newLineString)
                        {
                            finalString += separator.Substring(0,
                                separator.Length - indentLevel * 4);
                        }
                        else
                        {
                            finalString += separator;
                        }

                    }
                    else if (field.FieldType.IsArray &&
                             field.GetValue(item) is Array arr &&
                             arr.GetValue(0) is var element &&
                             element.GetType().IsValueType && !element.GetType().IsClass)
                    {
                        // Class or Struct Array
                        finalString += $"{field.Name}: [{separator}";
                        // Other value-type arrays are recognised by their first element. Enum
                        // elements are printed quoted, one per line at the next indent level, with
                        // commas between them, and the list is closed with "]".
                        if (element.GetType().IsEnum)
                        {
                            finalString += string.Join(newLineString, arr
                                .Cast<object>()
                                .Select((prop, i) => new {Prop = prop, Index = i})
                                .Select(c => new {c.Prop, c.Index, Count = c.Index + 1})
                                .Select(g => g.Count != arr.Length
                                    ? new string(' ', (indentLevel + 1) * 4) + $"\"{g.Prop}\"" + ","
                                    : new string(' ', (indentLevel + 1) * 4) + $"\"{g.Prop}\""));

                            if (separator != newLineString)
                            {
                                finalString += separator.Substring(0,
                                    separator.Length - indentLevel * 4) + $"]{separator}";
                            }
                            else
                            {
                                finalString += "]" + separator;
                            }
                        }
                        else
                        {
                            // Struct elements are each wrapped in braces and dumped recursively
                            // two levels deeper, so their fields sit inside the bracketed list.
                            var currentSeparator = newLineString + new string(' ', (indentLevel + 1) * 4);
                            finalString += string.Join(currentSeparator, arr
                                .Cast<object>()
                                .Select((prop, i) => new { Prop = prop, Index = i })
                                .Select(c => new { c.Prop, c.Index, Count = c.Index + 1 })
                                .Select(g => g.Count != arr.Length
                                    ? "{" + currentSeparator + StructToStringMarshal(g.Prop, indentLevel + 2) + "}" + ","
                                    : "{" + currentSeparator + StructToStringMarshal(g.Prop, indentLevel + 2) + "}"));
                            if (separator != newLineString)
                            {
                                finalString += separator.Substring(0,
                                    separator.Length - indentLevel * 4) + $"]{separator}";
                            }
                            else
                            {
                                finalString += "]" + separator;
                            }
                        }
                    }
                    else
                    {
                        // Primitive like int, float, etc
                        finalString += $"{field.Name}: {value}{separator}";
                    }
                }
            });

            // The text ends with the separator written after the last field.
            return finalString;
        }

        #region Copied from CameraSDK

        /// <summary>
        /// Raised when a device finishes downloading a Face Detection File.
        /// </summary>
        public event EventHandler<EntityChangedEventArgs<FaceDetectionEvent>> FaceDetectionDownloadCompleted;

        /// <summary>
        /// Gets the face detection photo.
        /// </summary>
        /// <param name="faceEvent">The event.</param>
        /// <returns></returns>
        public string GetFaceDetectionPhoto(FaceDetectionEvent faceEvent)
        {
            // A channel whose device has no login id is not searched, and the method returns null.
            if (deviceSDKIdMap.TryGetValue(faceEvent.Channel.DeviceId, out var lLoginID))
            {
                var retHandle = IntPtr.Zero;
                // GetFaceTotalFiles reports how many matching files exist and sets retHandle to
                // the open search handle; a zero handle means no search was opened, and null is
                // returned.
                var fileCount = GetFaceTotalFiles(lLoginID, faceEvent, ref retHandle);
                if (retHandle != IntPtr.Zero)
                {
                    // FileIndex stays 1, so each pass requests one file and lowers fileCount by
                    // one; a count of 3 gives three passes.
                    int FileIndex = 1;

                    // downloaded is overwritten by each download attempt, so the outcome depends
                    // on the latest file that was found, not on all of them.
                    var downloaded = false;

                    while (fileCount > 0)
                    {
                        MEDIAFILE_FACE_DETECTION_INFO stuFindOutItem = new MEDIAFILE_FACE_DETECTION_INFO
                        {
                            dwSize = (ushort)Marshal.SizeOf(typeof(MEDIAFILE_FACE_DETECTION_INFO))
                        };

                        bool bRet = NetSDKClass.FindNextFile<MEDIAFILE_FACE_DETECTION_INFO>(
                            retHandle,
                            FileIndex,
                            ref stuFindOutItem,
                            IntPtr.Zero,
                            3000);

                        if (!bRet)
                        {
                            // A failed lookup is logged and the loop still moves on to the next
                            // pass.
                            HandleGetMediaError(faceEvent.Channel, "CLIENT_FindNextFileEx");
                        }
                        else
                        {
                            downloaded = DownloadFaceDetectionPhoto(lLoginID, stuFindOutItem, faceEvent);
                        }

                        fileCount -= FileIndex;
                    }

                    // close file finding.
                    bool ret = NetSDKClass.CLIENT_FindCloseEx(retHandle);
                    // A failed close returns null even when a photo was downloaded.
                    if (false == ret)
                    {
                        HandleGetMediaError(faceEvent.Channel, "CLIENT_FindCloseEx");
                        return null;
                    }

                    if (!downloaded)
                    {
                        return null;
                    }

                    // The path returned is faceEvent.ImagePath; this method does not set it
                    // itself.
                    return faceEvent.ImagePath;
                }
            }
            return null;
        }
        #endregion
    }
}
