/*
 * Runs live video display for camera channels: it reads channel resolutions from the device, opens
 * NetSDK real-time streams, decodes them through PlaySDK ports drawn into window handles, and
 * tears all of it down again. Several maps are shared and must be kept in step:
 * windowHandlePlayPortMap (window to port), channelRealHandleMap and channelRealHandleExtraMap
 * (channel to real handle per stream), realHandlePlayPortMap (real handle to the ports showing
 * it), and the delegate maps that keep native callbacks referenced. Starting a stream reuses or
 * opens a real handle, then gets, opens and plays a port, and records the mappings under
 * playMultiLock. Stopping finds the real handle that holds the window's port and calls
 * ClosePlayHandle, which frees the port and stops the real handle once no window or recording uses
 * it. The drawing methods store lines, rectangles and text per port, and the draw callback
 * registered at start reads them.
 */
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Utils;
using ValvoTec.MelnevelSDK.Structs;
using ValvoTec.MelnevelSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace ValvoTec.MelnevelSDK
{
    public partial class MelnevelAdapter : ICameraSDK
    {
        #region Private methods

        /// <summary>
        /// sets channel resolution to a camera that was registered using NetSDK only
        /// </summary>
        /// <param name="device"></param>
        private void SetChannelsResolution(Model.Devices.Device device)
        {
            // A device with no entry in deviceSDKIdMap has no SDK id to query, so its channels
            // keep their current resolution values.
            if (!deviceSDKIdMap.TryGetValue(device.Id, out long sdkDeviceId))
            {
                return;
            }

            // Reused for the main stream and then for the extra stream of each channel.
            int height;
            int width;
            // Set once any channel passes the bounds check below. If no channel passes, the
            // digital-encode fallback after the loop runs instead.
            bool hasValidChannelResolution = false;
            foreach (Model.Devices.Channel channel in device.Channels)
            {
                // If the device is analog device, use the analog device settings. Otherwise use regular configuration
                object objIn = new SDK_EncodeConfigAll();
                // GetDevConfig fills objIn by ref with the system encode config for this channel
                // number. When it fails, the channel is skipped and keeps its previous resolution.
                if (NetSDKClass.GetDevConfig(sdkDeviceId, SDK_CONFIG_TYPE.E_SDK_CONFIG_SYSENCODE, channel.Number, ref objIn))
                {
                    SDK_EncodeConfigAll recordConfig = (SDK_EncodeConfigAll)objIn;

                    // Main-stream values come from the first vEncodeConfigAll entry and its first
                    // dstMainFmt, then go through FixDownSampling, whose tuple gives the width
                    // first and the height second.
                    height = recordConfig.vEncodeConfigAll[0].dstMainFmt[0].vfFormat.iResolution;
                    width = recordConfig.vEncodeConfigAll[0].dstMainFmt[0].vfFormat.iResolution;
                    var fixedSample = FixDownSampling(width, height);
                    channel.MainWidth = fixedSample.Item1;
                    channel.MainHeight = fixedSample.Item2;

                    // The extra stream is read the same way from the first dstExtraFmt entry.
                    height = recordConfig.vEncodeConfigAll[0].dstExtraFmt[0].vfFormat.iResolution;
                    width = recordConfig.vEncodeConfigAll[0].dstExtraFmt[0].vfFormat.iResolution;
                    fixedSample = FixDownSampling(width, height);
                    channel.ExtraWidth = fixedSample.Item1;
                    channel.ExtraHeight = fixedSample.Item2;

                    // Fills in a missing main dimension. For main width 1920, main height 0 and
                    // extra 704x576, the main height becomes 576 * 1920 / 704 = 1570 by integer
                    // division.
                    if (channel.MainWidth > 0)
                    {
                        if (channel.MainHeight <= 0)
                        {
                            if (channel.ExtraWidth > 0 && channel.ExtraHeight > 0)
                            {
                                channel.MainHeight = channel.ExtraHeight * channel.MainWidth / channel.ExtraWidth;
                            }
                            else
                            {
                                // With no usable extra stream to take a ratio from, the main
                                // height is assumed equal to the width.
                                channel.MainHeight = channel.MainWidth;
                            }
                        }
                    }
                    else if (channel.ExtraWidth > 0 && channel.ExtraHeight > 0)
                    {
                        // Here the main width is missing but both extra dimensions are known. For
                        // extra 640x360 and main height 1080, the main width becomes 640 * 1080 /
                        // 360 = 1920.
                        if (channel.MainHeight > 0)
                        {
                            channel.MainWidth = channel.ExtraWidth * channel.MainHeight / channel.ExtraHeight;
                        }
                        else
                        {
                            // When neither main dimension is known, the complete extra resolution
                            // is copied.
                            channel.MainWidth = channel.ExtraWidth;
                            channel.MainHeight = channel.ExtraHeight;
                        }
                    }
                    else if (channel.MainHeight > 0)
                    {
                        // Only the main height is known, so the width is made equal to it.
                        channel.MainWidth = channel.MainHeight;
                    }
                    else
                    {
                        // Nothing usable was found. The zeros fail the bounds check below, so this
                        // channel does not count as valid.
                        channel.MainWidth = 0;
                        channel.MainHeight = 0;
                    }

                    //Estimate the other resolution depending of the existing resolution 
                    if (channel.MainHeight != 0 && channel.MainWidth != 0)
                    {
                        // Fills in missing extra dimensions from the main aspect ratio. For main
                        // 1920x1080 and extra width 640 with height 0, the extra height becomes
                        // 1080 * 640 / 1920 = 360.
                        if (channel.ExtraWidth > 0)
                        {
                            if (channel.ExtraHeight <= 0)
                            {
                                channel.ExtraHeight = channel.MainHeight * channel.ExtraWidth / channel.MainWidth;
                            }
                        }
                        else if (channel.ExtraHeight > 0)
                        {
                            // For main 1920x1080 and extra height 360, the extra width becomes
                            // 1920 * 360 / 1080 = 640.
                            channel.ExtraWidth = channel.MainWidth * channel.ExtraHeight / channel.MainHeight;
                        }
                        else
                        {
                            // With no extra dimension at all, the extra stream is assumed to match
                            // the main stream.
                            channel.ExtraWidth = channel.MainWidth;
                            channel.ExtraHeight = channel.MainHeight;
                        }
                    }

                    //If the resolution are out of a normal bounds. Then the channel data its reset
                    if (channel.MainWidth <= 0 || channel.MainWidth > 15360 || channel.MainHeight <= 0 || channel.MainHeight > 8640
                        || channel.ExtraWidth <= 0 || channel.ExtraWidth > 15360 || channel.ExtraHeight <= 0 || channel.ExtraHeight > 8640)
                    {
                        // A width must be in 1..15360 and a height in 1..8640. If any of the four
                        // values falls outside these ranges, all four are zeroed together, so a
                        // channel never keeps a half-valid resolution.
                        channel.MainWidth = 0;
                        channel.MainHeight = 0;
                        channel.ExtraWidth = 0;
                        channel.ExtraHeight = 0;
                    }
                    else
                    {
                        hasValidChannelResolution = true;
                    }
                }
            }

            // The fallback runs only when no channel produced a valid resolution. It overwrites
            // every channel whose combined-encode query succeeds.
            if (!hasValidChannelResolution) //If device its analog and doesn have HD channels
            {
                object objInDig = new SDK_DigitDevInfo();
                // Channel -1 asks for the device-wide digital encode information, which is read
                // once and shared by all channels in the loop.
                if (NetSDKClass.GetDevConfig(sdkDeviceId, SDK_CONFIG_TYPE.E_SDK_CFG_DIGITAL_ENCODE, -1, ref objInDig))
                {
                    SDK_DigitDevInfo digitChannelConfig = (SDK_DigitDevInfo)objInDig;

                    foreach (Model.Devices.Channel channel in device.Channels)
                    {
                        object objInDigCom = new SDK_CombEncodeModeAll();
                        if (NetSDKClass.GetDevConfig(sdkDeviceId, SDK_CONFIG_TYPE.E_SDK_CONFIG_COMBINEENCODEMODE, channel.Number, ref objInDigCom))
                        {
                            SDK_CombEncodeModeAll realDigitChannelConfig = (SDK_CombEncodeModeAll)objInDigCom;
                            // The size comes from the encode mode of the first vEncodeParam entry
                            // and the first ImageSizePerChannel entry, so every channel uses index
                            // 0 of the device-wide table. The result then goes through
                            // FixDownSampling.
                            var sample = GetImageSize(realDigitChannelConfig.vEncodeParam[0].iEncodeMode, (int)digitChannelConfig.ability.ImageSizePerChannel[0]);
                            var fixedSample = FixDownSampling(sample.Item1, sample.Item2);
                            channel.MainWidth = fixedSample.Item1;
                            channel.MainHeight = fixedSample.Item2;

                            // The extra stream uses the same encode mode together with the first
                            // ExImageSizePerChannel entry.
                            sample = GetImageSize(realDigitChannelConfig.vEncodeParam[0].iEncodeMode, (int)digitChannelConfig.ability.ExImageSizePerChannel[0]);
                            fixedSample = FixDownSampling(sample.Item1, sample.Item2);
                            channel.ExtraWidth = fixedSample.Item1;
                            channel.ExtraHeight = fixedSample.Item2;
                        }
                        else
                        {
                            // A failing channel is only logged. The loop continues and nothing is
                            // thrown back to the caller.
                            logger.Error(HandleDeviceError(null)); //Ignorable
                        }
                    }
                }
                else
                {
                    logger.Error(HandleDeviceError(null)); //Ignorable
                }
            }
        }

        /// <summary>
        /// Start binding device to Hanlde and typeStream (MainStream or ExtraStream)
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="handle"></param>
        /// <param name="streamType"></param>
        /// <exception cref="CameraLimitExceededException"></exception>
        /// <exception cref="DeviceException"></exception>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="Exception"></exception>
        private StreamType? StartVisualizationSync(Model.Devices.Channel channel, IntPtr handle, StreamType streamType, FisheyeParameters fisheyeParameters = null, Action videoStartedCallback = null, bool enforceStreamLimit = true)
        {
            try
            {
                logger.Error("Starting visualization. Channel: {0}, Handle {1}, StreamType {2}", channel.Number, handle, streamType);

                //When trying to open a window. Let's close the loaded one
                if (windowHandlePlayPortMap.ContainsKey(handle))
                {
                    // A window shows at most one port, so any stream already in it is stopped
                    // first. Passing a null channel skips the showing-flag updates and the error
                    // throw in StopVisualizationSync.
                    StopVisualizationSync(null, handle);
                }

                if (!deviceSDKIdMap.ContainsKey(channel.Device.Id))
                {
                    // Connects on demand with the device's stored credentials. The map is checked
                    // again below because the connect attempt may not register the device.
                    ConnectDeviceSync(channel.Device, channel.Device.UserName, channel.Device.Password, CancellationToken.None, true, false);
                }

                if (deviceSDKIdMap.ContainsKey(channel.Device.Id))
                {
                    var openStreams = GetOpenStreams();
                    if (enforceStreamLimit)
                    {
                        // The check is strictly greater than. With MaxConcurrentStreams 16, a
                        // count of 16 open streams still passes and 17 throws. These checks are
                        // skipped entirely when enforceStreamLimit is false.
                        if (openStreams > MaxConcurrentStreams)
                        {
                            throw new CameraLimitExceededException("LimitExceeded");
                        }
                        // The RAM check runs after the stream check and throws the same exception
                        // type, logging the current usage in MB.
                        var currentRAM = CpuRamUsageUtils.GetCurrentRAMUsage();
                        if (currentRAM > RAMLimit)
                        {
                            logger.Error("RAM Limit reached. Current RAM: {0} MB", currentRAM);
                            throw new CameraLimitExceededException("LimitExceeded");
                        }
                    }

                    // Both the client id and the extra id must exist even for a main stream. If
                    // either is missing, the method returns null without opening anything.
                    if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out var sdkClientId))
                    {
                        return null;
                    }

                    if (!deviceExtraIdMap.TryGetValue(channel.Device.Id, out var sdkDeviceExtraId))
                    {
                        return null;
                    }

                    // nStream carries the SDK value that ToRealType produces for the requested
                    // stream type.
                    H264_DVR_CLIENTINFO playStruct = new H264_DVR_CLIENTINFO
                    {
                        nChannel = channel.Number,
                        nStream = (int)ToRealType(streamType),
                        nComType = 0
                    };

                    // An existing real handle for this channel and stream type is reused, so
                    // several windows can share one device stream. A new handle is opened only
                    // when none is mapped. Main streams use sdkClientId and extra streams use
                    // sdkDeviceExtraId.
                    long realHandle;
                    if (streamType == StreamType.Main)
                    {
                        if (!channelRealHandleMap.TryGetValue(channel.Id, out realHandle))
                        {
                            realHandle = NetSDKClass.H264_DVR_RealPlay(sdkClientId, ref playStruct);
                            // Registers the new handle with an empty port list so that a later
                            // rollback can find and stop it.
                            TrackNewRealHandle(realHandle);
                        }
                    }
                    else if (!channelRealHandleExtraMap.TryGetValue(channel.Id, out realHandle))
                    {
                        realHandle = NetSDKClass.H264_DVR_RealPlay(sdkDeviceExtraId, ref playStruct);
                        TrackNewRealHandle(realHandle);
                    }


                    //RealHandle its invalid if 0. Then Rollback setup and we claim an error.
                    if (realHandle != 0)
                    {
                        // The data callback is set only once per real handle. The delegate is kept
                        // in realDataCallbackMap so the garbage collector does not reclaim it
                        // while native code still holds it.
                        if (!realDataCallbackMap.ContainsKey(realHandle))
                        {
                            NetSDKClass.fRealDataCallBack realDataCallbackEvent = new NetSDKClass.fRealDataCallBack(RealDataCallback);

                            if (!NetSDKClass.H264_DVR_SetRealDataCallBack(realHandle, realDataCallbackEvent, 0))
                            {
                                // A port of 0 makes the rollback undo only the real-handle side.
                                RollbackVisualization(realHandle, 0, handle);
                                throw HandleDeviceError(channel.Device);
                            }

                            realDataCallbackMap[realHandle] = realDataCallbackEvent;
                        }
                    }
                    else
                    {

                        // A real handle of 0 means RealPlay failed. The device error is thrown to
                        // the caller.
                        RollbackVisualization(realHandle, 0, handle);
                        throw HandleDeviceError(channel.Device);
                    }

                    long playPort;
                    try
                    {
                        // When GetPort reports failure, the DeviceException thrown here passes
                        // through the filter below unchanged. Any other exception from GetPort is
                        // turned into a timeout DeviceException after a rollback.
                        if (!PlaySDKClass.H264_PLAY_GetPort(out playPort))
                        {
                            RollbackVisualization(realHandle, 0, handle);
                            throw new DeviceException("Error geting new port at StartVisualizationSync");
                        }
                    }
                    catch (Exception ex) when (!(ex is DeviceException))
                    {
                        RollbackVisualization(realHandle, 0, handle);
                        throw new DeviceException("Timeout geting new port at StartVisualizationSync");
                    }

                    //Register interface for drawing rules and areas
                    PlaySDKClass.DrawCallBack drawCallback = new PlaySDKClass.DrawCallBack(DrawCallback);
                    // The draw delegate is kept in portHandleDrawCallBackMap so it stays
                    // referenced. StopVisualizationSync removes it. The return value of the
                    // registration is not checked.
                    PlaySDKClass.H264_PLAY_RigisterDrawFun(playPort, drawCallback, 0);
                    portHandleDrawCallBackMap[playPort] = drawCallback;

                    // From this point each failure rolls back both the port and the real handle
                    // before throwing.
                    if (!PlaySDKClass.H264_PLAY_SetStreamOpenMode(playPort, 0))
                    {
                        RollbackVisualization(realHandle, playPort, handle);
                        throw HandleDeviceError(channel.Device);
                    }

                    if (!PlaySDKClass.H264_PLAY_OpenStream(playPort, IntPtr.Zero, 0, 2 * 1024 * 1024))
                    {
                        RollbackVisualization(realHandle, playPort, handle);
                        throw HandleDeviceError(channel.Device);
                    }

                    if (realHandle != 0)
                    {
                        // Starts decoding the port into the given window handle.
                        if (!PlaySDKClass.H264_PLAY_Play(playPort, handle))
                        {
                            RollbackVisualization(realHandle, playPort, handle);
                            throw HandleDeviceError(channel.Device);
                        }
                        // All map updates happen under the write lock shared with ClosePlayHandle
                        // and TrackNewRealHandle. Errors raised while registering are logged and
                        // swallowed, so the stream keeps playing even if a mapping was not stored.
                        playMultiLock.EnterWriteLock();
                        try
                        {
                            try
                            {
                                if (videoStartedCallback != null)
                                {
                                    // The callback is kept per port. StopVisualizationSync later
                                    // runs it on a task when this port is closed.
                                    _playPortVideoStartCallbackMap[playPort] = videoStartedCallback;
                                }
                                if (streamType == StreamType.Main)
                                {
                                    channelRealHandleMap[channel.Id] = realHandle;
                                }
                                else
                                {
                                    channelRealHandleExtraMap[channel.Id] = realHandle;
                                }
                                logger.Debug("Created real handle number {0}, total open handles: {1}", realHandle, channelRealHandleMap.Count + channelRealHandleExtraMap.Count);
                                // Moves the port into this real handle's list and removes it from
                                // any other list first.
                                AddPlayHandleToRealHandleMap(realHandle, playPort);
                                windowHandlePlayPortMap[handle] = playPort;
                                logger.Debug("Created PlaySDK port number {0}, total open ports (streaming): {1}", playPort, windowHandlePlayPortMap.Count);
                            }
                            catch (Exception ex)
                            {
                                logger.Error(ex, "Error registering handles during StartVisualization for device {0}:{1}", channel.Device.Name, channel.Number);
                            }
                        }
                        finally
                        {
                            playMultiLock.ExitWriteLock();
                        }

                        // The device and the channel are both flagged as showing.
                        // StopVisualizationSync clears these flags again.
                        channel.Device.IsShowing = true;
                        channel.IsShowing = true;

                        if (fisheyeParameters != null && channel.IsFisheye)
                        {
                            // The fisheye path is used only when parameters are supplied and the
                            // channel is flagged as fisheye. Otherwise the IVS regions are
                            // fetched.
                            StartFishEye(channel, handle, fisheyeParameters);
                        }
                        else
                        {
                            var ivsRegionConfigurations = GetIVSRegionConfigurations(sdkClientId, channel.Number);
                            if (ivsRegionConfigurations.Regions.Count > 0)
                            {
                                // The play port is attached to the IVS configuration only when at
                                // least one region exists.
                                ivsRegionConfigurations.PortHandle = (int)playPort;
                            }
                        }

                    }
                    else
                    {
                        RollbackVisualization(realHandle, playPort, handle);
                        HandleDeviceError(channel.Device);
                    }
                }
                else
                {
                   throw new DeviceException(channel.Device.ConnectionStatus.ToString());
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            // On success the requested stream type is returned. Null is returned only when an SDK
            // id lookup misses.
            return streamType;
        }
        

        private void StopVisualizationSync(Model.Devices.Channel channel, IntPtr handle)
        {
            try
            {
                // An unknown window is not an error. It is logged only when a channel is given,
                // and the method returns quietly.
                if (!windowHandlePlayPortMap.TryGetValue(handle, out long playPort))
                {
                    if (channel != null)
                    {
                        logger.Error("No windowHandlePlayPortMap key found for {0}:{1}", channel.Device.Name, channel.Id);
                    }
                    return;
                }
                //First we need to know on which RealHandle (Main or Extra) the PlayPort of this window is shown.
                //Then the port is removed from the PlayPort list of that RealHandle (realHandlePlayPortMap).
                //When theres nobody left showing on the RealHandle, it shuts it down

                //Search MAIN stream
                long realHandle = 0;
                long channelId = 0;
                bool isMain = true;
                List<long> playPorts;
                // Looks up which real handle lists this port. Each map goes from channel id to
                // real handle. The last match wins, and because the extra map is scanned second,
                // an extra-stream match overrides a main-stream match.
                foreach (KeyValuePair<long, long> pair in channelRealHandleMap)
                {
                    long key = pair.Value;
                    if (realHandlePlayPortMap.TryGetValue(key, out playPorts) && playPorts.Contains(playPort)) //Gets if playPort is a existing value on the PortHandle for the main stream
                    {
                        realHandle = key;
                        isMain = true;
                        channelId = pair.Key;
                    }
                }
                //Search for the EXTRA stream
                foreach (KeyValuePair<long, long> pair in channelRealHandleExtraMap)
                {
                    long key = pair.Value;
                    if (realHandlePlayPortMap.TryGetValue(key, out playPorts) && playPorts.Contains(playPort))  //Gets if playPort is a existing value on the PortHandle for the extra stream
                    {
                        realHandle = key;
                        isMain = false;
                        channelId = pair.Key;
                    }
                }

                // If realHandle stays 0, the port is not listed under any channel, and only the
                // window mapping is removed below.
                var isNullPlayPort = false;
                if (realHandle != 0)
                {
                    // ClosePlayHandle returns false when any SDK call fails. The failure is thrown
                    // only after the cleanup below has finished.
                    isNullPlayPort = !ClosePlayHandle(channelId, realHandle, playPort, isMain);

                    playMultiLock.EnterWriteLock();
                    try
                    {
                        // A pending video-start callback is handed to the thread pool and removed
                        // under the lock, so it runs at most once per port.
                        if (_playPortVideoStartCallbackMap.TryGetValue(playPort, out var action))
                        {
                            Task.Factory.StartNew(action);
                            _playPortVideoStartCallbackMap.Remove(playPort);
                        }
                    }
                    finally
                    {
                        playMultiLock.ExitWriteLock();
                    }
                    // The showing flags are cleared only when ClosePlayHandle dropped the real
                    // handle from the map, meaning no other window and no matching recording still
                    // uses it. The device flag is cleared once none of its channels is showing.
                    if (!realHandlePlayPortMap.ContainsKey(realHandle) && channel != null)
                    {
                        channel.IsShowing = false;
                        if (channel.Device != null && channel.Device.Channels.All(x => !x.IsShowing))
                        {
                            channel.Device.IsShowing = false;
                        }
                    }
                    // Releases the draw delegate registered for this port in
                    // StartVisualizationSync.
                    portHandleDrawCallBackMap.Remove(playPort);
                    logger.Debug("Closed PlaySDK port number {0}, total open ports (streaming): {1}", playPort, windowHandlePlayPortMap.Count);
                }

                // The window mapping is removed even when no real handle was found, so the window
                // can be reused.
                windowHandlePlayPortMap.Remove(handle);

                // The error is thrown only when the channel and its device are known. The
                // exception built by HandleDeviceError is logged with its code before being
                // thrown.
                if (isNullPlayPort && channel != null && channel.Device != null)
                {
                    DeviceException error = HandleDeviceError(channel.Device);
                    logger.Error("StopVisualizationSync threw error {0} for device {1}:{2}", error.ErrorCode, channel.Device.Name, channel.Id);
                    throw error;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// Keeps every port in at most one real handle's list. For example, if port 5 is already
        /// listed under handle 100 and is now added to handle 200, it is removed from 100 (and
        /// logged) before being appended to 200. The list is created on first use.
        /// </summary>
        private void AddPlayHandleToRealHandleMap(long realHandle, long playPort)
        {
            foreach (var v in realHandlePlayPortMap)
            {
                if (v.Value.Remove(playPort))
                {
                    logger.Error("Visualization duplication detected and prevented, the playport:" + playPort + " was already on the RealHandle:" + v.Key + ", overriden to RealHandle:" + realHandle);
                }
            }
            if (!realHandlePlayPortMap.ContainsKey(realHandle))
            {
                realHandlePlayPortMap[realHandle] = new List<long>();
            }
            realHandlePlayPortMap[realHandle].Add(playPort);
        }

        /// <summary>
        /// Registers a newly opened real handle with no ports yet, so a rollback can stop it.
        /// </summary>
        private void TrackNewRealHandle(long realHandle)
        {
            // A zero handle means RealPlay failed, so nothing is tracked. The assignment replaces
            // any list already stored for the same handle.
            if (realHandle == 0)
            {
                return;
            }
            playMultiLock.EnterWriteLock();
            try
            {
                realHandlePlayPortMap[realHandle] = new List<long>();
            }
            finally
            {
                playMultiLock.ExitWriteLock();
            }
        }
        /// <summary>
        /// Removes the port from the real handle's list and decides under the lock whether the real
        /// handle must stop. It then stops the real handle and frees the port outside that lock
        /// section. It returns false if any SDK step failed, but every step is still attempted.
        /// </summary>
        private bool ClosePlayHandle(long channelId, long realHandle, long playPort, bool isMain, bool isLPR = false)
        {
            var success = true;
            //finally close original.
            //dant close RealHandle if its already being shown in other windows  between different player ports.
            var shouldCloseRealHandle = false;
            List<long> playPorts = new List<long>();
            playMultiLock.EnterWriteLock();
            try
            {
                // If the real handle is not in the map, shouldCloseRealHandle stays false, but the
                // port is still released further below.
                if (realHandlePlayPortMap.TryGetValue(realHandle, out playPorts))
                {
                    //remove port from list of windows that are ignited on the specific handle. If we got it, we proceed to destroy the RealHandle AND the port.
                    //if its the last one, destroy the realHandle as well after destiying all of the windows.
                    if (playPorts.Remove(playPort))
                    {
                        // The last port is leaving, so the data callback is detached by passing
                        // null before the real handle is stopped.
                        if (playPorts.Count == 0)
                        {
                            if (!NetSDKClass.H264_DVR_SetRealDataCallBack(realHandle, null, 0))
                            {
                                logger.Error("NETSetRealDataCallBack failed for channelId {0}, realHandle {1}, playPort {2}", channelId, realHandle, playPort);
                                success = false;
                            }
                            shouldCloseRealHandle = true;
                        }
                    }
                    else
                    {
                        // The port was not in the list. The handle is closed only when its list is
                        // already empty.
                        shouldCloseRealHandle = playPorts.Count == 0; //Whaaaat. Anyway a realHandle without association to ports makes no sense so destroy it
                    }
                }
            }
            finally
            {
                playMultiLock.ExitWriteLock();
            }
            Video movingVideo;
            // A real handle feeding an active recording of the same stream type (main or extra) on
            // this channel stays open, along with its mappings. Passing isLPR as true skips this
            // check.
            if (!isLPR && _videoRecordingMap.TryGetValue(channelId, out movingVideo) && (_videoRecordingTypeMap[movingVideo] == StreamType.Main) == isMain)
            {
                //If the window being closed is the one that its showing the video, it shouldnt be closed because it means that the video is still recording
                shouldCloseRealHandle = false;
            }

            if (shouldCloseRealHandle)
            {
                // StopRealPlay runs outside the lock. Only the map removals that follow are
                // locked.
                if (!NetSDKClass.H264_DVR_StopRealPlay(realHandle, IntPtr.Zero))
                {
                    logger.Error("NETStopRealPlayEx failed for channelId {0}, realHandle {1}, playPort {2}", channelId, realHandle, playPort);
                    success = false;
                }
                playMultiLock.EnterWriteLock();
                try
                {
                    realDataCallbackMap.Remove(realHandle);
                    realHandlePlayPortMap.Remove(realHandle);
                    if (isMain)
                    {
                        channelRealHandleMap.Remove(channelId);
                    }
                    else
                    {
                        channelRealHandleExtraMap.Remove(channelId);
                    }
                }
                finally
                {
                    playMultiLock.ExitWriteLock();
                }
            }
            // A port of 0 means there is no PlaySDK port to release.
            if (playPort != 0)
            {
                // Drawing state is dropped before the draw callback is unregistered. The four
                // release calls all run, and each failure is recorded separately in the log line.
                CloseDrawingPorts(playPort);
                bool registerCommand = !PlaySDKClass.H264_PLAY_RigisterDrawFun(playPort, null, 0);
                bool stopCommand = !PlaySDKClass.H264_PLAY_Stop(playPort);
                bool closeCommand = !PlaySDKClass.H264_PLAY_CloseStream(playPort);
                bool releaseCommand = !PlaySDKClass.H264_PLAY_FreePort(playPort);
                if (registerCommand || stopCommand || closeCommand || releaseCommand)
                {
                    success = false;
                    logger.Error("ClosePlayHandle failed stopping commands for channelId {0}, realHandle {1}, playPort {2}.\nregisterCommand {3}, stopCommand {4}, closeCommand {5}, releaseCommand {6}", channelId, realHandle, playPort, registerCommand, stopCommand, closeCommand, releaseCommand);
                }
            }
            return success;
        }

        /// <summary>
        /// Removes all per-port drawing state: lines, rectangle, text and fisheye data.
        /// </summary>
        private void CloseDrawingPorts(long playPort)
        {
            playPortToDrawLineMap.Remove(playPort);
            playPortToDrawRectangleMap.Remove(playPort);
            playPortToMessageInfoMap.Remove(playPort);
            playPortToFisheyeDataMap.Remove(playPort);
        }

        /// <summary>
        /// Roll back visualization with real time handle
        /// </summary>
        /// <param name="realHandle"></param>
        private void RollbackVisualization(long realHandle)
        {
            // Undoes only the real-handle side, with no port and no window.
            RollbackVisualization(realHandle, 0, IntPtr.Zero);
        }

        /// <summary>
        /// Roll back the play handle
        /// </summary>
        /// <param name="playPort"></param>
        /// <param name="windowHandle"></param>
        private void RollbackVisualization(long playPort, IntPtr windowHandle)
        {
            // Undoes only the port side, with no real handle.
            RollbackVisualization(0, playPort, windowHandle);
        }

        /// <summary>
        /// The port is torn down first, then the real handle. The SDK calls on the port ignore
        /// their return values, and each part is skipped when its value is 0.
        /// </summary>
        private void RollbackVisualization(long realHandle, long playPort, IntPtr windowHandle)
        {
            if (playPort != 0)
            {
                PlaySDKClass.H264_PLAY_Stop(playPort);
                PlaySDKClass.H264_PLAY_CloseStream(playPort);
                PlaySDKClass.H264_PLAY_FreePort(playPort);
                // Clears the window mapping and any pending video-start callback stored for this
                // port.
                if (windowHandlePlayPortMap.ContainsKey(windowHandle))
                {
                    windowHandlePlayPortMap.Remove(windowHandle);
                }
                if (_playPortVideoStartCallbackMap.ContainsKey(playPort))
                {
                    _playPortVideoStartCallbackMap.Remove(playPort);
                }
            }

            if (realHandle != 0)
            {
                try
                {
                    // Under the write lock, playPort is removed from the real handle's list. The
                    // real handle is stopped and forgotten only when the list ends up empty. For
                    // example, a handle tracked by TrackNewRealHandle with no ports is stopped,
                    // while a handle that another window still shows keeps running.
                    playMultiLock.EnterWriteLock();
                    List<long> list = new List<long>();
                    if (realHandlePlayPortMap.ContainsKey(realHandle))
                    {
                        list = realHandlePlayPortMap[realHandle];
                        if (list.Count > 0)
                        {
                            list.Remove(playPort);
                        }
                        else
                        {
                            realHandlePlayPortMap.Remove(realHandle);
                        }
                        if (list.Count == 0)
                        {
                            NetSDKClass.H264_DVR_DelRealDataCallBack(realHandle, null, 0);
                            NetSDKClass.H264_DVR_StopRealPlay(realHandle, windowHandle);
                            realHandlePlayPortMap.Remove(realHandle);
                            realDataCallbackMap.Remove(realHandle);
                        }
                    }
                }
                finally
                {
                    playMultiLock.ExitWriteLock();
                }
            }
        }
        

        #endregion
        #region Public methods
        public void SetPlotsOnZoom(IntPtr handle, bool enable, Model.Devices.Channel channel = null)
        {
        }
        /// <summary>
        /// Builds the line plus two arrowhead segments at its end point, then stores them for the
        /// window's port together with the view box size that the drawing uses.
        /// </summary>
        public void StartDrawLine(IntPtr handle, LineProperties lineProperties, double width, double height)
        {
            var list = new List<LineProperties>();
            list.Add(lineProperties);
            // Integer division truncates toward zero, so gaps under 50 give 0. For example, start
            // 100 and end 300 give -200 / 50 = -4, while start 100 and end 149 give 0. Only when
            // both are 0 is no arrowhead added.
            int intervalX = (lineProperties.StartPositionX - lineProperties.EndPositionX) / 50;
            int intervalY = (lineProperties.StartPositionY - lineProperties.EndPositionY) / 50;
            if (intervalX != 0 || intervalY != 0)
            {
                LineProperties arrowheadSegment1 = new LineProperties();
                LineProperties arrowheadSegment2 = new LineProperties();
                // Diagonal cases are checked first and use offsets of 21 and 7. Axis-aligned cases
                // use 20 and 10. Each segment starts at the end point and runs back toward the
                // start side. For start (100,300) and end (300,100), intervalX is -4 and intervalY
                // is 4, giving segments to (279,107) and (293,121).
                if (intervalX < 0 && intervalY > 0)
                {
                    arrowheadSegment1.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment1.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment1.EndPositionX = lineProperties.EndPositionX - 21;
                    arrowheadSegment1.EndPositionY = lineProperties.EndPositionY + 7;
                    list.Add(arrowheadSegment1);
                    arrowheadSegment2.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment2.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment2.EndPositionX = lineProperties.EndPositionX - 7;
                    arrowheadSegment2.EndPositionY = lineProperties.EndPositionY + 21;
                    list.Add(arrowheadSegment2);
                }
                else if (intervalX < 0 && intervalY < 0)
                {
                    arrowheadSegment1.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment1.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment1.EndPositionX = lineProperties.EndPositionX - 21;
                    arrowheadSegment1.EndPositionY = lineProperties.EndPositionY - 7;
                    list.Add(arrowheadSegment1);
                    arrowheadSegment2.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment2.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment2.EndPositionX = lineProperties.EndPositionX - 7;
                    arrowheadSegment2.EndPositionY = lineProperties.EndPositionY - 21;
                    list.Add(arrowheadSegment2);
                }
                else if (intervalX > 0 && intervalY > 0)
                {
                    arrowheadSegment1.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment1.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment1.EndPositionX = lineProperties.EndPositionX + 21;
                    arrowheadSegment1.EndPositionY = lineProperties.EndPositionY + 7;
                    list.Add(arrowheadSegment1);
                    arrowheadSegment2.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment2.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment2.EndPositionX = lineProperties.EndPositionX + 7;
                    arrowheadSegment2.EndPositionY = lineProperties.EndPositionY + 21;
                    list.Add(arrowheadSegment2);
                }
                else if (intervalX > 0 && intervalY < 0)
                {
                    arrowheadSegment1.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment1.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment1.EndPositionX = lineProperties.EndPositionX + 21;
                    arrowheadSegment1.EndPositionY = lineProperties.EndPositionY - 7;
                    list.Add(arrowheadSegment1);
                    arrowheadSegment2.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment2.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment2.EndPositionX = lineProperties.EndPositionX + 7;
                    arrowheadSegment2.EndPositionY = lineProperties.EndPositionY - 21;
                    list.Add(arrowheadSegment2);
                }
                else if (intervalX < 0)
                {
                    // Reached only when intervalY is 0: a line running left to right.
                    arrowheadSegment1.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment1.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment1.EndPositionX = lineProperties.EndPositionX - 20;
                    arrowheadSegment1.EndPositionY = lineProperties.EndPositionY - 10;
                    list.Add(arrowheadSegment1);
                    arrowheadSegment2.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment2.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment2.EndPositionX = lineProperties.EndPositionX - 20;
                    arrowheadSegment2.EndPositionY = lineProperties.EndPositionY + 10;
                    list.Add(arrowheadSegment2);
                }
                else if (intervalX > 0)
                {
                    // Also reached only with intervalY 0: a line running right to left.
                    arrowheadSegment1.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment1.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment1.EndPositionX = lineProperties.EndPositionX + 20;
                    arrowheadSegment1.EndPositionY = lineProperties.EndPositionY - 10;
                    list.Add(arrowheadSegment1);
                    arrowheadSegment2.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment2.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment2.EndPositionX = lineProperties.EndPositionX + 20;
                    arrowheadSegment2.EndPositionY = lineProperties.EndPositionY + 10;
                    list.Add(arrowheadSegment2);
                }
                else if (intervalY > 0)
                {
                    // Reached only with intervalX 0, for a vertical line in one of the two
                    // directions.
                    arrowheadSegment1.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment1.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment1.EndPositionX = lineProperties.EndPositionX - 10;
                    arrowheadSegment1.EndPositionY = lineProperties.EndPositionY + 20;
                    list.Add(arrowheadSegment1);
                    arrowheadSegment2.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment2.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment2.EndPositionX = lineProperties.EndPositionX + 10;
                    arrowheadSegment2.EndPositionY = lineProperties.EndPositionY + 20;
                    list.Add(arrowheadSegment2);
                }
                else if (intervalY < 0)
                {
                    arrowheadSegment1.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment1.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment1.EndPositionX = lineProperties.EndPositionX - 10;
                    arrowheadSegment1.EndPositionY = lineProperties.EndPositionY - 20;
                    list.Add(arrowheadSegment1);
                    arrowheadSegment2.StartPositionX = lineProperties.EndPositionX;
                    arrowheadSegment2.StartPositionY = lineProperties.EndPositionY;
                    arrowheadSegment2.EndPositionX = lineProperties.EndPositionX + 10;
                    arrowheadSegment2.EndPositionY = lineProperties.EndPositionY - 20;
                    list.Add(arrowheadSegment2);
                }
            }

            // Without a port for the window, the built list is discarded. _viewBoxWidth and
            // _viewBoxHeight are shared fields, so the last call from any window sets them.
            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                var playPort = windowHandlePlayPortMap[handle];
                playPortToDrawLineMap[playPort] = list;
                _viewBoxWidth = width;
                _viewBoxHeight = height;
            }
        }
        /// <summary>
        /// Removes only the line. Rectangle and text drawings on the same port remain.
        /// </summary>
        public void StopDrawLine(IntPtr handle)
        {
            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                var playPort = windowHandlePlayPortMap[handle];
                playPortToDrawLineMap.Remove(playPort);
            }
        }
        /// <summary>
        /// Replaces any earlier rectangle on the window's port and updates the shared view box
        /// size.
        /// </summary>
        public void StartDrawRectangle(IntPtr handle, RectangleProperties rectangleProperties, double width, double height)
        {
            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                var playPort = windowHandlePlayPortMap[handle];
                playPortToDrawRectangleMap[playPort] = rectangleProperties;
                _viewBoxWidth = width;
                _viewBoxHeight = height;
            }
        }
        /// <summary>
        /// Removes only the rectangle for the window's port. Nothing happens when the window has no
        /// port.
        /// </summary>
        public void StopDrawRectangle(IntPtr handle)
        {
            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                var playPort = windowHandlePlayPortMap[handle];
                playPortToDrawRectangleMap.Remove(playPort);
            }
        }

        public void StartDrawFisheyeRegion(int portHandle, FisheyeParameters parameters)
        {
            // This adapter does not support fisheye region drawing, so every call throws.
            throw new NotSupportedException();
        }

        public void StopDrawRegion(int portHandle)
        {
            // Takes a port number directly instead of a window handle and widens it to the long
            // key used by the map.
            playPortToFisheyeDataMap.Remove((long)portHandle);
        }

        /// <summary>
        /// Texts accumulate per port until ClearTextDraw. The list is created when the entry is
        /// missing or holds null.
        /// </summary>
        public void AddTextDraw(IntPtr handle, ITextRectangle text)
        {
            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                var playPort = windowHandlePlayPortMap[handle];
                if (playPortToMessageInfoMap.ContainsKey(playPort))
                {
                    if (playPortToMessageInfoMap[playPort] == null)
                    {
                        playPortToMessageInfoMap[playPort] = new List<ITextRectangle>();
                    }
                }
                else
                {
                    playPortToMessageInfoMap[playPort] = new List<ITextRectangle>();
                }
                
                playPortToMessageInfoMap[playPort].Add(text);
            }

        }

        public void ClearTextDraw(IntPtr handle)
        {
            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                var playPort = windowHandlePlayPortMap[handle];
                // Removes the whole text list for the port. Texts added afterwards start a new
                // list.
                playPortToMessageInfoMap.TryRemove(playPort, out _);
            }
        }
        #endregion
    }
}
