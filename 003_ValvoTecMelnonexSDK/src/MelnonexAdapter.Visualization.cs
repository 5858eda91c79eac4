/*
 * Opens and closes live camera views by pairing a real-play handle, which pulls a channel's stream
 * from the device through NETClient, with a PlaySDK port that decodes it into a window handle, and
 * puts overlay drawing on top. StartVisualizationSync logs in when needed, gets or reuses a
 * real-play handle per channel and stream type, opens and starts a port, wires the draw callback
 * and IVS layers, and then records channel, handle, port and window in shared maps under
 * playMultiLock. Several windows can share one real-play handle: realHandlePlayPortMap keeps its
 * list of ports, and ClosePlayHandle stops the real play only when that list empties.
 * RollbackVisualization undoes a start that failed part way, and StopVisualizationSync walks the
 * maps back from the window handle. SetPlotsOnZoom and StartDrawLine change what is drawn on a
 * port already mapped to a window.
 */
using NetSDKCS;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Utils;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using Utils = ValvoTec.Core.Utils;
using Structs = ValvoTec.MelnonexSDK.Structs;
using NLog;
using System.Net.NetworkInformation;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        #region ICameraSDK Member
        /// <summary>
        /// Starts live video of one channel in the given window and returns the stream type asked
        /// for, or null when the device has no login id or no extra login id in the maps. A second
        /// window on the same channel and stream type reuses the cached real-play handle instead of
        /// opening another, and each window gets its own PlaySDK port. When a checked SDK step
        /// fails after the real-play handle exists, RollbackVisualization runs before the exception
        /// is thrown. enforceStreamLimit false skips both the stream-count and the RAM checks.
        /// </summary>
        private StreamType? StartVisualizationSync(Channel channel, IntPtr handle,
            StreamType streamType, FisheyeParameters fisheyeParameters = null, Action videoStartedCallback = null,
            bool enforceStreamLimit = true)
        {
            // The #number|name|address# prefix matches the one StopVisualizationSync logs, so a
            // channel's start and stop lines can be paired.
            _logLevelManager.Log(LogArea.CameraSDK, LogLevel.Debug,
               $"#{channel.Number}|{channel.Device.Name}|{channel.Device.AddressPortOrSerialNumber}# " +
               $"StartVisualizationSync for channel, Window Handle {handle}, stream type {streamType}");

            // Se o handle passado já está sendo utilizado, forçamos o fechamento da instância anterior
            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                // Passing null as channel makes StopVisualizationSync skip its logging, its
                // IsShowing updates and its throw on close failure, so the old view on this window
                // is torn down quietly before the window is reused.
                StopVisualizationSync(null, handle);
            }

            // Auto-login runs only for a device with no login id yet that is neither pending nor
            // connected. .Wait() blocks this thread until ConnectDevice finishes, and the map is
            // checked again below because the login may still have failed.
            if (!deviceSDKIdMap.ContainsKey(channel.Device.Id) && channel.Device.AutoLogin
                && channel.Device.ConnectionStatus != DeviceConnectionStatus.Pending
                && channel.Device.ConnectionStatus != DeviceConnectionStatus.Connected)
            {
                ConnectDevice(channel.Device, channel.Device.UserName, channel.Device.Password,
                    CancellationToken.None, true).Wait();
            }

            if (deviceSDKIdMap.ContainsKey(channel.Device.Id))
            {
                // The check is strictly greater than: with MaxConcurrentStreams at 10, a start is
                // refused only once GetOpenStreams reports 11 or more.
                int streamsOpen = GetOpenStreams();
                if (enforceStreamLimit)
                {
                    if (streamsOpen > MaxConcurrentStreams)
                    {
                        throw new CameraLimitExceededException("LimitExceeded");
                    }

                    // RAM usage is compared against RAMLimit in the unit the error log prints, MB.
                    // Both limits throw the same CameraLimitExceededException, so only the log
                    // tells them apart.
                    var ramUsage = ValvoTec.Core.Utils.CpuRamUsageUtils.GetCurrentRAMUsage();
                    if (ramUsage > RAMLimit)
                    {
                        logger.Error("RAM Limit reached. Current RAM: {0} MB", ramUsage);
                        throw new CameraLimitExceededException("LimitExceeded");
                    }
                }

                // A playPort of 0 means no port yet; RollbackVisualization and ClosePlayHandle
                // both treat 0 as nothing to release.
                IntPtr playHandle = IntPtr.Zero;
                int playPort = 0;

                // Tipo main
                if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out nint loginId))
                {
                    // Nothing has been opened at this point, so returning null needs no rollback.
                    return null;
                }

                // Tipo extra
                if (!deviceExtraIdMap.TryGetValue(channel.Device.Id, out nint loginExtraId))
                {
                    // The extra login id is required even for a main-stream start, so a device
                    // lacking it returns null for both stream types.
                    return null;
                }

                // Each stream type has its own cache keyed by channel id and its own login: main
                // opens through loginId, and any other stream type opens through loginExtraId and
                // is always requested as StreamType.Sub.
                if (streamType == StreamType.Main)
                {
                    // acquire RealPlayHandle - main
                    if (!channelRealHandleMap.TryGetValue(channel.Id, out playHandle))
                    {
                        // RealPlay gets no window; the window handle is only handed to PlaySDK at
                        // PLAY_COMMAND.Start further down.
                        playHandle = NetSDKCS.NETClient.RealPlay(loginId, channel.Number, IntPtr.Zero, ToRealType(StreamType.Main));
                    }
                }
                else
                {
                    // acquire RealPlayHandle - extra
                    if (!channelRealHandleExtraMap.TryGetValue(channel.Id, out playHandle))
                    {
                        playHandle = NetSDKCS.NETClient.RealPlay(loginExtraId, channel.Number, IntPtr.Zero, ToRealType(StreamType.Sub));
                    }
                }

                if (playHandle != IntPtr.Zero)
                {
                    // A handle taken from the cache already has its data callback, so registration
                    // happens once per real-play handle.
                    if (!realDataCallbackMap.ContainsKey(playHandle))
                    {
                        // 注册监视数据回调
                        fRealDataCallBackEx2 cbRealDataCallBackEx = new fRealDataCallBackEx2(RealDataCallback);
                        if (!NetSDKCS.NETClient.SetRealDataCallBack(playHandle, cbRealDataCallBackEx, IntPtr.Zero,
                            EM_REALDATA_FLAG.RAW_DATA))
                        {
                            // No PlaySDK port exists yet, so rollback gets port 0 and only the
                            // real-play side is undone. The channel's cache entries in both maps
                            // are then dropped, so the next start opens a fresh handle.
                            RollbackVisualization(playHandle, 0, handle);
                            if(channelRealHandleMap.TryGetValue(channel.Id, out playHandle))
                            {
                                logger.Error("Error while setting RealDataCallback. Channel: {0}, Device: {1}. Removing handle from channelRealHandleMap", channel.Name, channel.Device.Name);
                                DictionaryUtils.Remove(channelRealHandleMap, channel.Id);
                            }
                            if(channelRealHandleExtraMap.TryGetValue(channel.Id, out playHandle))
                            {
                                logger.Error("Error while setting RealDataCallback. Channel: {0}, Device: {1}. Removing handle from channelRealHandleExtraMap", channel.Name, channel.Device.Name);
                                DictionaryUtils.Remove(channelRealHandleExtraMap, channel.Id);
                            }
                            // HandleDeviceError builds the exception rather than throwing it, so
                            // the throw keyword is needed here.
                            throw HandleDeviceError(channel.Device);
                        }
                        // Storing the delegate keeps a managed reference to it while native code
                        // may still call it; a delegate reachable only from unmanaged code can be
                        // garbage-collected.
                        realDataCallbackMap[playHandle] = cbRealDataCallBackEx;
                    }
                }
                else
                {
                    // Masking with 0x7FFFFFFF clears the top bit, so the logged error code is
                    // never negative; for example 0x80000007 is logged as 7.
                    int lastError = NetSDKClass.CLIENT_GetLastError() & 0x7FFFFFFF;
                    logger.Error("RealPlayHandle not accquired. Possible connection in erratic state for device id {0} name {1} channel id {2} channel name {3}. Error code: {4}",
                        channel.Device.Id, channel.Device.Name, channel.Id, channel.Name, lastError);
                    throw new DeviceException("Error acquiring realplayhandle at StartVisualizationSync", lastError);
                }

                // Get PlaySDK port
                if(!PlaySDKClass.GetFreePort(out playPort))
                {
                    logger.Error("PlaySDK port not accquired. Possible connection in erratic state for device id {0} name {1} channel id {2} channel name {3}",
                    channel.Device.Id, channel.Device.Name, channel.Id, channel.Name);
                    // GetFreePort failed, so playPort is still 0 and the rollback releases only
                    // the real-play handle side.
                    RollbackVisualization(playHandle, 0, handle);
                    throw new DeviceException("Error geting new port at StartVisualizationSync");
                }

                // Fisheye channels skip the engine and cache settings; ConfigureVideoBuffer runs
                // only for ordinary channels.
                if (!channel.IsFisheye)
                {
                    ConfigureVideoBuffer(channel, playPort);
                }

                // 设置流播模式
                if (!PlaySDKClass.SetStreamOpenMode(playPort, PLAY_MODE.STREAME_REALTIME))
                {
                    // A port now exists, so from here rollback also stops, closes and releases it
                    // and drops the window mapping.
                    RollbackVisualization(playHandle, playPort, handle);
                    throw HandleDeviceError(channel.Device);
                }

                // 开启流播
                if (!PlaySDKClass.PlayControl(PLAY_COMMAND.OpenStream, playPort, IntPtr.Zero, 0, (uint)1024 * 2048))
                {
                    // The OpenStream call above passes a buffer size of 1024 * 2048, which is
                    // 2,097,152. Its failure is logged with device and channel ids before the
                    // rollback.
                    logger.Error("PlaySDK PlayControl error. Possible connection in erratic state for device id {0} name {1} channel id {2} channel name {3}",
                        channel.Device.Id, channel.Device.Name, channel.Id, channel.Name);
                    RollbackVisualization(playHandle, playPort, handle);
                    throw HandleDeviceError(channel.Device);
                }

                // Starting playback is the only step that receives the window handle; the port
                // renders into that window from here on.
                if (playHandle != IntPtr.Zero)
                {
                    // 开启播放
                    if (!PlaySDKClass.PlayControl(PLAY_COMMAND.Start, playPort, handle))
                    {
                        RollbackVisualization(playHandle, playPort, handle);
                        throw HandleDeviceError(channel.Device);
                    }

                    // Failing to enable private-data rendering is handled like a playback failure:
                    // the whole start is rolled back.
                    if (!PlaySDKClass.PLAY_RenderPrivateData(playPort, true, 0))
                    {
                        RollbackVisualization(playHandle, playPort, handle);
                        throw HandleDeviceError(channel.Device);
                    }

                    // compatibilityForceRuleDrawer becomes the last argument of
                    // PLAY_RigisterDrawFunEx. It is 1 only for compatibility-mode devices and
                    // stays 0 otherwise, including when rule drawing is merely turned off in
                    // settings.
                    var compatibilityForceRuleDrawer = 0;
                    if (!_systemSettings.IsIVSDrawerRuleEnabled || channel.Device.CompatibilityMode)
                    {
                        // Desativo o IVSDrawer do SDK, e deixo apenas as regras por LPR funcionarem, evitando
                        // conflito entre os dois.
                        PlaySDKClass.PLAY_SetIvsEnable(playPort, IVSDRAWER_TYPE.IVSDRAWER_RULE, false);
                        if(channel.Device.CompatibilityMode)
                        {
                            compatibilityForceRuleDrawer = 1;
                        }
                    }

                    // The draw delegate is kept in portHandleDrawCallBackMap so it stays
                    // referenced while PlaySDK holds it. ClosePlayHandle later unregisters it with
                    // a null callback, and StopVisualizationSync drops the map entry.
                    PlaySDKClass.fDrawCBFunEx drawCBFunEx = new PlaySDKClass.fDrawCBFunEx(DrawCallback);
                    PlaySDKClass.PLAY_RigisterDrawFunEx(playPort, 0, drawCBFunEx, compatibilityForceRuleDrawer);
                    portHandleDrawCallBackMap[playPort] = drawCBFunEx;


                    // O evento sempre chega por LPR, mas em casos de problemas com o LPR, o boolean serve
                    // como paleativo, habilitando o evento do SDK também para que o desenho seja feito, caso esta 
                    // opção esteja habilitada nas configurações.
                    if (!_systemSettings.IsIVSDrawerEventEnabled)
                    {
                        // With IVS events off in settings, the track, alarm and trackex2 layers
                        // are switched off, and smart-motion is left as the port has it.
                        PlaySDKClass.PLAY_SetIvsEnable(playPort, IVSDRAWER_TYPE.IVSDRAWER_TRACK, false);
                        PlaySDKClass.PLAY_SetIvsEnable(playPort, IVSDRAWER_TYPE.IVSDRAWER_ALARM, false);
                        PlaySDKClass.PLAY_SetIvsEnable(playPort, IVSDRAWER_TYPE.IVSDRAWER_TRACKEX2, false);
                    }
                    else
                    {
                        // Sempre ativo por padrão
                        PlaySDKClass.PLAY_SetIvsEnable(playPort,
                            IVSDRAWER_TYPE.IVSDRAWER_SMARTMOTION, true);
                    }

                    // Every map update that ties channel, real-play handle, port and window
                    // together happens under the write lock that ClosePlayHandle and
                    // RollbackVisualization also take. An exception inside is only logged, so the
                    // start carries on and returns normally.
                    playMultiLock.EnterWriteLock();
                    try
                    {
                        if (videoStartedCallback != null)
                        {
                            // One callback is stored per port. StopVisualizationSync runs it on a
                            // task when that port closes, and RollbackVisualization drops it
                            // without running it.
                            _playPortVideoStartCallbackMap[playPort] = videoStartedCallback;
                        }

                        if (streamType == StreamType.Main)
                        {
                            channelRealHandleMap[channel.Id] = playHandle;
                        }
                        else
                        {
                            channelRealHandleExtraMap[channel.Id] = playHandle;
                        }
                        // AddPlayHandleToRealHandleMap first removes this port from every list, so
                        // a port number that PlaySDK hands out again never stays attached to an
                        // earlier real-play handle.
                        AddPlayHandleToRealHandleMap(playHandle, playPort);
                        // StopVisualizationSync, SetPlotsOnZoom and StartDrawLine look up this
                        // window-to-port entry, and a later start on the same window finds it and
                        // stops the old view first.
                        windowHandlePlayPortMap[handle] = playPort;
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, "Error registering handles during StartVisualization for device {0}:{1}", channel.Device.Name, channel.Number);
                    }
                    finally
                    {
                        playMultiLock.ExitWriteLock();
                    }

                    // Device IsShowing is set on every successful start; StopVisualizationSync
                    // clears it only once all of the device's channels have IsShowing false.
                    channel.Device.IsShowing = true;
                    channel.IsShowing = true;

                    // As vezes o SDK retorna erro, tendo que repetir o processo até retornar sucesso
                    var taskDrawerIVS = new Task(() =>
                    {
                        // The task body runs either right away on this thread or through
                        // ProbeFishEye. With rule drawing on, region data is loaded for this port;
                        // with it off, the region map is cleared for every port, not only this
                        // one.
                        if (_systemSettings.IsIVSDrawerRuleEnabled)
                        {
                            InitializeIVSDrawingParameters(loginId, channel, playPort);
                        }
                        else
                        {
                            playPortToIVSRegionDataMap.Clear();
                        }

                        // Fisheye handling starts only when the caller passed parameters and the
                        // channel is marked fisheye.
                        if (fisheyeParameters != null && channel.IsFisheye)
                        {
                            StartFishEye(channel, handle, fisheyeParameters);
                        }
                    });
                    // Devices flagged IsFisheyeUnsupported hand the task to ProbeFishEye instead
                    // of running it here. Otherwise RunSynchronously runs it on the current thread
                    // before this method returns.
                    if(channel.Device.IsFisheyeUnsupported)
                    {
                        ProbeFishEye(channel, handle, taskDrawerIVS);
                    }
                    else
                    {
                        taskDrawerIVS.RunSynchronously();
                    }
                }
                else
                {
                    RollbackVisualization(playHandle, playPort, handle);
                    HandleDeviceError(channel.Device);
                }
            }
            else
            {
                // Reached when the device still has no login id after the optional auto-login; the
                // message is the connection status name.
                throw new DeviceException(channel.Device.ConnectionStatus.ToString());
            }

            return streamType;
        }

        /// <summary>
        /// Applies the decode and render engines chosen in settings to the port. Only when the
        /// video buffer option is off is the cache mode switched to real-time-first. Both failures
        /// are logged and ignored, so the start continues with whatever engine and cache mode the
        /// port already has.
        /// </summary>
        private void ConfigureVideoBuffer(Channel channel, int portHandle)
        {
            if (!PlaySDKClass.PLAY_SetEngine(portHandle, _systemSettings.SelectedDecodeType, _systemSettings.SelectedRenderType))
            {
                logger.Error($"[Erro] PLAY_SetEngine " +
                    $" Faill. Port: {portHandle}, Mode: RENDER_X11, Device: {channel.Device.Name}, Channel: {channel.Name}");
            }

            if (!_systemSettings.EnableVideoBuffer)
            {
                // 设置低延时模式
                if (!PlaySDKClass.PLAY_SetCacheMode(portHandle, CACHE_MODE.REALTIME_FIRST))
                {
                    logger.Error($"[Erro] PLAY_SetCacheMode " +
                        $"Faill. Port: {portHandle}, Mode: {CACHE_MODE.REALTIME_FIRST}, Device: {channel.Device.Name}, Channel: {channel.Name}");
                }
            }
        }

        /// <summary>
        /// Stops the view in a window. It finds the window's port, scans the main and then the
        /// extra cache for the real-play handle whose list holds that port, closes the port and
        /// possibly the handle, and forgets the window. channel may be null, as when
        /// StartVisualizationSync clears a reused window; logging, IsShowing updates and the error
        /// throw are then skipped.
        /// </summary>
        private void StopVisualizationSync(Channel channel, IntPtr handle)
        {
            // A window with no port is only logged, and only when a channel is given; the method
            // returns without touching any map.
            if (!windowHandlePlayPortMap.TryGetValue(handle, out int playPort))
            {
                if(channel != null)
                {
                    _logLevelManager.Log(LogArea.CameraSDK, LogLevel.Debug,
                    $"#{channel.Number}|{channel.Device.Name}|{channel.Device.AddressPortOrSerialNumber}# " +
                    $"StopVisualizationSync error for channel, Display Handle {handle}");
                    logger.Error("No windowHandlePlayPortMap key found for {0}:{1}", channel.Device.Name, channel.Id);
                }
                return;
            }

            if(channel != null)
            {
                _logLevelManager.Log(LogArea.CameraSDK, LogLevel.Debug,
                    $"#{channel.Number}|{channel.Device.Name}|{channel.Device.AddressPortOrSerialNumber}# " +
                    $"StopVisualizationSync for channel, Display Handle {handle}, PlayPort Handle {playPort}");
            }

            IntPtr realHandle = IntPtr.Zero;
            long channelIdKey = 0;
            List<int> playPortList;
            bool isMain = true;
            // The loop does not break, so if several handles listed the port the last match would
            // win. The extra cache is scanned only when no main handle owns the port, and it sets
            // isMain false so ClosePlayHandle removes the entry from the right cache.
            foreach (var elem in channelRealHandleMap)
            {
                var tmpRealHandle = elem.Value;
                if (realHandlePlayPortMap.TryGetValue(tmpRealHandle, out playPortList) &&
                    playPortList.Contains(playPort))
                {
                    realHandle = tmpRealHandle;
                    isMain = true;
                    channelIdKey = elem.Key;
                }
            }

            if (realHandle == IntPtr.Zero)
            {
                foreach (var elem in channelRealHandleExtraMap)
                {
                    var tmpRealHandle = elem.Value;
                    if (realHandlePlayPortMap.TryGetValue(tmpRealHandle, out playPortList) &&
                        playPortList.Contains(playPort))
                    {
                        realHandle = tmpRealHandle;
                        isMain = false;
                        channelIdKey = elem.Key;
                    }
                }
            }

            bool fail = false;
            // When no handle owns the port, nothing is closed, fail stays false, and only the
            // window entry below is removed.
            if (realHandle != IntPtr.Zero)
            {
                // ClosePlayHandle takes the port out of the handle's list and stops the real play
                // only when the list becomes empty, so other windows on the same channel keep
                // playing.
                fail = !ClosePlayHandle(channelIdKey, realHandle, playPort, isMain);
                // The stored callback runs on a separate task, so this method does not wait for
                // it, and it is removed so it runs once per port.
                if(_playPortVideoStartCallbackMap.TryGetValue(playPort, out Action videoStartedCallback))
                {
                    Task.Factory.StartNew(videoStartedCallback);
                    DictionaryUtils.Remove(_playPortVideoStartCallbackMap, playPort);
                }

                // The handle no longer being in realHandlePlayPortMap means its last window has
                // closed; only then is the channel marked as not showing.
                if (!realHandlePlayPortMap.ContainsKey(realHandle) && channel != null)
                {
                    channel.IsShowing = false;
                    if (channel.Device != null)
                    {
                        // Define que o dispositivo está sem exibição de vídeo RTSP
                        // somente quando não há mais canais exibindo vídeo.
                        if (channel.Device.Channels.All(q => !q.IsShowing))
                        {
                            channel.Device.IsShowing = false;
                        }
                    }
                }

                // The draw delegate is dropped only after ClosePlayHandle has unregistered it from
                // the port, so it stays referenced while the native side could still call it.
                DictionaryUtils.Remove(portHandleDrawCallBackMap, playPort);
                if(channel != null)
                {
                    _logLevelManager.Log(LogArea.CameraSDK, LogLevel.Debug,
                    $"#{channel.Number}|{channel.Device.Name}|{channel.Device.AddressPortOrSerialNumber}#  " +
                    $"StopVisualizationSync successfully closed channel, Display Handle {handle}, PlayPort Handle {playPort}");
                }
            }

            // The window entry is removed whether or not closing succeeded, so the window can take
            // a new start.
            DictionaryUtils.Remove(windowHandlePlayPortMap, handle);

            // Close failures are raised only after all the bookkeeping above, so the throw finds
            // the maps already cleared for this window.
            if (fail && channel != null && channel.Device != null)
            {
                var ex = HandleDeviceError(channel.Device);
                logger.Error("StopVisualizationSync threw error {0} for device {1}:{2}", ex.ErrorCode, channel.Device.Name, channel.Id);
                throw ex;
            }
        }

        /// <summary>
        /// Keeps each port in at most one real-play handle's list: the port is first removed from
        /// every list, then appended to this handle's list, which is created on first use. Example:
        /// port 5 listed under handle A and then added for B ends up only in B's list. A list
        /// emptied by the removal stays in the map.
        /// </summary>
        private void AddPlayHandleToRealHandleMap(IntPtr realHandle, int playPort)
        {
            foreach(var kvp in realHandlePlayPortMap)
            {
                kvp.Value.Remove(playPort);
            }

            if(!realHandlePlayPortMap.ContainsKey(realHandle))
            {
                realHandlePlayPortMap[realHandle] = new List<int>();
            }

            realHandlePlayPortMap[realHandle].Add(playPort);
        }

        /// <summary>
        /// Returns false if any SDK stop call fails, but still runs every cleanup step. The
        /// real-play side is shut only when removing this port leaves the handle's list empty. For
        /// a nonzero port, fisheye state, drawing maps and the draw callback are cleared before the
        /// port is stopped, closed and released.
        /// </summary>
        private bool ClosePlayHandle(long channelId, IntPtr realHandle, int playPort, bool isMain, bool isLPR = false)
        {
            bool ok = true;

            var portHandleList = new List<int>();
            // If the handle has no list, or the port is not in it, the real-play side is left
            // alone and only the port is closed.
            if (realHandlePlayPortMap.TryGetValue(realHandle, out portHandleList))
            {
                if (portHandleList.Remove(playPort))
                {
                    if (portHandleList.Count == 0)
                    {
                        // Stop realplay and the real data callback.
                        if (!NetSDKCS.NETClient.StopRealPlay(realHandle))
                        {
                            ok = false;
                        }

                        // The cache maps change under the same write lock StartVisualizationSync
                        // uses, and the channel's entry leaves the main or the extra cache
                        // according to isMain.
                        playMultiLock.EnterWriteLock();
                        try
                        {
                            DictionaryUtils.Remove(realDataCallbackMap, realHandle);
                            DictionaryUtils.Remove(realHandlePlayPortMap, realHandle);
                            if (isMain)
                            {
                                DictionaryUtils.Remove(channelRealHandleMap, channelId);
                            }
                            else
                            {
                                DictionaryUtils.Remove(channelRealHandleExtraMap, channelId);
                            }
                        }
                        finally
                        {
                            playMultiLock.ExitWriteLock();
                        }
                    }
                }
            }

            // Port 0 means no port, as in StartVisualizationSync before GetFreePort succeeds.
            if (playPort != 0)
            {
                bool fail1, fail2, fail3;

                // Fisheye parameters stored for the port are cleaned up before the port is
                // released.
                if (portHandleFisheyeCallback.ContainsKey(playPort)) {
                    FISHEYE_OPTPARAM fisheyeParam = portHandleFisheyeParams[playPort];
                    CleanupFisheyeParameters(fisheyeParam);
                    DictionaryUtils.Remove(portHandleFisheyeParams, playPort);
                    DictionaryUtils.Remove(portHandleFisheyeCallback, playPort);
                }
                CloseDrawingPorts(playPort);

                // The draw callback is detached with a null delegate before Stop, CloseStream and
                // ReleasePort. The results are combined only after all four calls have run, so one
                // failure does not skip the rest.
                var fail5 = !PlaySDKClass.PLAY_RigisterDrawFunEx(playPort, 0, null, 0);
                fail1 = !PlaySDKClass.PlayControl(PLAY_COMMAND.Stop, playPort);
                fail2 = !PlaySDKClass.PlayControl(PLAY_COMMAND.CloseStream, playPort);
                fail3 = !PlaySDKClass.PlayControl(PLAY_COMMAND.ReleasePort, playPort);
                if (fail5 | fail1 | fail2 | fail3)
                {
                    ok = false;
                }
            }

            return ok;
        }

        /// <summary>
        /// Removes the overlay data held for the port (lines, rectangles, messages, fisheye and IVS
        /// regions), so a port number reused later starts with no leftover overlays.
        /// </summary>
        private void CloseDrawingPorts(int playPort)
        {
            DictionaryUtils.Remove(playPortToDrawLineMap, playPort);
            DictionaryUtils.Remove(playPortToDrawRectangleMap, playPort);
            DictionaryUtils.Remove(playPortToMessageInfoMap, playPort);
            DictionaryUtils.Remove(playPortToFisheyeDataMap, playPort);
            DictionaryUtils.Remove(playPortToIVSRegionDataMap, playPort);
        }

        /// <summary>
        /// Overload for a start that has only a real-play handle: no port and no window.
        /// </summary>
        private void RollbackVisualization(IntPtr realHandle)
        {
            RollbackVisualization(realHandle, 0, IntPtr.Zero);
        }

        /// <summary>
        /// Overload for a start that has a port and a window but no real-play handle to undo.
        /// </summary>
        private void RollbackVisualization(int playPort, IntPtr windowHandle)
        {
            RollbackVisualization(IntPtr.Zero, playPort, windowHandle);
        }

        /// <summary>
        /// Undoes a view that was only partly built. A nonzero port is stopped, closed and
        /// released, and its window and callback entries are dropped. A nonzero real-play handle is
        /// then handled under the write lock according to its port list.
        /// </summary>
        private void RollbackVisualization(IntPtr realHandle, int playPort, IntPtr windowHandle)
        {
            if (playPort != 0)
            {
                PlaySDKClass.PlayControl(PLAY_COMMAND.Stop, playPort);
                PlaySDKClass.PlayControl(PLAY_COMMAND.CloseStream, playPort);
                PlaySDKClass.PlayControl(PLAY_COMMAND.ReleasePort, playPort);
                if (windowHandlePlayPortMap.ContainsKey(windowHandle))
                {
                    DictionaryUtils.Remove(windowHandlePlayPortMap, windowHandle);
                }
                if (_playPortVideoStartCallbackMap.ContainsKey(playPort))
                {
                    DictionaryUtils.Remove(_playPortVideoStartCallbackMap, playPort);
                }
            }

            if (realHandle != IntPtr.Zero)
            {
                try
                {
                    playMultiLock.EnterWriteLock();
                    // Trace for a known handle with list [3, 7] and playPort 7: 7 is removed, [3]
                    // remains, and real play continues for port 3. With list [7] the list empties,
                    // so real play stops, the callback is unset and the handle leaves the map. An
                    // already empty list is removed from the map, and because it still has Count 0
                    // the real play is stopped as well.
                    if(realHandlePlayPortMap.ContainsKey(realHandle))
                    {
                        var playPortList = realHandlePlayPortMap[realHandle];
                        if (playPortList.Count > 0)
                        {
                            playPortList.Remove(playPort);
                        }
                        else
                        {
                            DictionaryUtils.Remove(realHandlePlayPortMap, realHandle);
                        }
                        if(playPortList.Count == 0)
                        {
                            NetSDKCS.NETClient.StopRealPlay(realHandle);
                            NetSDKCS.NETClient.SetRealDataCallBack(realHandle, null, IntPtr.Zero, EM_REALDATA_FLAG.RAW_DATA);
                            DictionaryUtils.Remove(realHandlePlayPortMap, realHandle);
                        }
                    }
                    else
                    {
                        // A handle with no port entry was opened by this start and is used by no
                        // other view, so its real play is ended here.
                        NetSDKCS.NETClient.StopRealPlay(realHandle);
                        NetSDKCS.NETClient.SetRealDataCallBack(realHandle, null, IntPtr.Zero, EM_REALDATA_FLAG.RAW_DATA);
                        DictionaryUtils.Remove(realDataCallbackMap, realHandle);
                    }
                }
                finally
                {
                    playMultiLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// Turns overlay layers on or off for the port shown in a window, then reloads or drops
        /// region data to match. Nothing happens if the window has no port. The track, alarm and
        /// trackex2 layers always follow enable. Rule and smart-motion layers follow it only when
        /// rule drawing is on in settings, a channel is given, its device is not in compatibility
        /// mode, and the channel is not a fisheye with a set FisheyeType.
        /// </summary>
        public void SetPlotsOnZoom(IntPtr handle, bool enable, Channel channel = null)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out int playPort))
            {
                if (_systemSettings.IsIVSDrawerRuleEnabled && channel != null && !channel.Device.CompatibilityMode)
                {
                    // 180 ptz e 360 ptz desativa regras e smartmotion, para n duplicar o redesenho
                    if(!channel.IsFisheye || channel.FisheyeType == FisheyeType.None)
                    {
                        PlaySDKClass.PLAY_SetIvsEnable(playPort, IVSDRAWER_TYPE.IVSDRAWER_SMARTMOTION, enable);
                        PlaySDKClass.PLAY_SetIvsEnable(playPort, IVSDRAWER_TYPE.IVSDRAWER_RULE, enable);
                    }
                }

                PlaySDKClass.PLAY_SetIvsEnable(playPort, IVSDRAWER_TYPE.IVSDRAWER_TRACK, enable);
                PlaySDKClass.PLAY_SetIvsEnable(playPort, IVSDRAWER_TYPE.IVSDRAWER_ALARM, enable);
                PlaySDKClass.PLAY_SetIvsEnable(playPort, IVSDRAWER_TYPE.IVSDRAWER_TRACKEX2, enable);

                if (channel != null)
                {
                    if (enable)
                    {
                        // Enabling re-reads the IVS regions through the main login. For a fisheye
                        // with a set type, it also builds fisheye parameters from the channel's
                        // type, FisheyeVisualization and main resolution before drawing the
                        // region. With no login id, nothing is reloaded.
                        if (deviceSDKIdMap.TryGetValue(channel.Device.Id, out nint loginId))
                        {
                            InitializeIVSDrawingParameters(loginId, channel, playPort);
                            if(channel.IsFisheye && channel.FisheyeType != FisheyeType.None)
                            {
                                FisheyeParameters fisheyeParams = new FisheyeParameters();
                                fisheyeParams.Type = channel.FisheyeType;
                                fisheyeParams.Visualization = channel.FisheyeVisualization;
                                fisheyeParams.ScreenWidth = channel.MainWidth;
                                fisheyeParams.ScreenHeight = channel.MainHeight;

                                StartDrawFisheyeRegion(playPort, fisheyeParams);
                            }
                        }
                    }
                    else
                    {
                        // Disabling drops the port's region data, and for a fisheye with a set
                        // type also its fisheye data; enabling later runs the loading path above
                        // again.
                        DictionaryUtils.Remove(playPortToIVSRegionDataMap, playPort);
                        
                        // 180 ptz e 360 ptz desativa regras e smartmotion, para n duplicar o redesenho
                        if (channel.IsFisheye && channel.FisheyeType != FisheyeType.None)
                        {
                            DictionaryUtils.Remove(playPortToFisheyeDataMap, playPort);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the channel's IVS regions through the login and stores them for the port only
        /// when at least one region exists. An empty result leaves any earlier entry for the port
        /// as it was.
        /// </summary>
        private void InitializeIVSDrawingParameters(IntPtr loginId, Channel channel, int portHandle)
        {
            var data = GetIVSRegionConfigurations(loginId, channel.Number);
            if(data.Regions.Count > 0)
            {
                data.PortHandle = portHandle;
                playPortToIVSRegionDataMap[portHandle] = data;
            }
        }

        /// <summary>
        /// Builds the overlay line for a window's port plus two short strokes at its end point, and
        /// replaces any earlier line list for that port. dx and dy use integer division by 50,
        /// which truncates toward zero, so a line shorter than 50 units on both axes gets no
        /// strokes. The view box size is stored only when the window has a port.
        /// </summary>
        public void StartDrawLine(IntPtr handle, LineProperties lineProperties, double width, double height)
        {
            var linePropertiesList = new List<LineProperties>();
            linePropertiesList.Add(lineProperties);

            // o Trecho abaixo desenha uma seta como indicador de velocidade no ponto final da linha
            int dx = (lineProperties.StartPositionX - lineProperties.EndPositionX) / 50;
            int dy = (lineProperties.StartPositionY - lineProperties.EndPositionY) / 50;
            // Example: start (100,100) and end (200,40) give dx = -100/50 = -2 and dy = 60/50 = 1,
            // so the first branch adds strokes from (200,40) to (179,47) and to (193,61). The
            // strokes point back toward the start side: a negative dx means the end lies right of
            // the start, so they go left. The diagonal branches use offsets 21 and 7.
            if ((dx != 0) || (dy != 0))
            {
                var linePropertiesEnd1 = new LineProperties();
                var linePropertiesEnd2 = new LineProperties();
                if (dx < 0 && dy > 0)
                {
                    linePropertiesEnd1.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd1.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd1.EndPositionX = lineProperties.EndPositionX - (20 + 1);
                    linePropertiesEnd1.EndPositionY = lineProperties.EndPositionY + (10 - 3);
                    linePropertiesList.Add(linePropertiesEnd1);

                    linePropertiesEnd2.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd2.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd2.EndPositionX = lineProperties.EndPositionX - (10 - 3);
                    linePropertiesEnd2.EndPositionY = lineProperties.EndPositionY + (20 + 1);
                    linePropertiesList.Add(linePropertiesEnd2);
                }
                else if (dx < 0 && dy < 0)
                {
                    linePropertiesEnd1.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd1.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd1.EndPositionX = lineProperties.EndPositionX - (20 + 1);
                    linePropertiesEnd1.EndPositionY = lineProperties.EndPositionY - (10 - 3);
                    linePropertiesList.Add(linePropertiesEnd1);

                    linePropertiesEnd2.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd2.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd2.EndPositionX = lineProperties.EndPositionX - (10 - 3);
                    linePropertiesEnd2.EndPositionY = lineProperties.EndPositionY - (20 + 1);
                    linePropertiesList.Add(linePropertiesEnd2);
                }
                else if (dx > 0 && dy > 0)
                {
                    linePropertiesEnd1.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd1.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd1.EndPositionX = lineProperties.EndPositionX + (20 + 1);
                    linePropertiesEnd1.EndPositionY = lineProperties.EndPositionY + (10 - 3);
                    linePropertiesList.Add(linePropertiesEnd1);

                    linePropertiesEnd2.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd2.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd2.EndPositionX = lineProperties.EndPositionX + (10 - 3);
                    linePropertiesEnd2.EndPositionY = lineProperties.EndPositionY + (20 + 1);
                    linePropertiesList.Add(linePropertiesEnd2);
                }
                else if (dx > 0 && dy < 0)
                {
                    linePropertiesEnd1.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd1.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd1.EndPositionX = lineProperties.EndPositionX + (20 + 1);
                    linePropertiesEnd1.EndPositionY = lineProperties.EndPositionY - (10 - 3);
                    linePropertiesList.Add(linePropertiesEnd1);

                    linePropertiesEnd2.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd2.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd2.EndPositionX = lineProperties.EndPositionX + (10 - 3);
                    linePropertiesEnd2.EndPositionY = lineProperties.EndPositionY - (20 + 1);
                    linePropertiesList.Add(linePropertiesEnd2);
                }
                else if (dx < 0)
                {
                    // From here only one of dx and dy is nonzero. Mostly horizontal lines get
                    // strokes 20 back in X and 10 up and down in Y; mostly vertical ones get 10
                    // left and right in X and 20 back in Y.
                    linePropertiesEnd1.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd1.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd1.EndPositionX = lineProperties.EndPositionX - (20);
                    linePropertiesEnd1.EndPositionY = lineProperties.EndPositionY - (10);
                    linePropertiesList.Add(linePropertiesEnd1);

                    linePropertiesEnd2.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd2.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd2.EndPositionX = lineProperties.EndPositionX - (20);
                    linePropertiesEnd2.EndPositionY = lineProperties.EndPositionY + (10);
                    linePropertiesList.Add(linePropertiesEnd2);
                }
                else if (dx > 0)
                {
                    linePropertiesEnd1.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd1.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd1.EndPositionX = lineProperties.EndPositionX + (20);
                    linePropertiesEnd1.EndPositionY = lineProperties.EndPositionY - (10);
                    linePropertiesList.Add(linePropertiesEnd1);

                    linePropertiesEnd2.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd2.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd2.EndPositionX = lineProperties.EndPositionX + (20);
                    linePropertiesEnd2.EndPositionY = lineProperties.EndPositionY + (10);
                    linePropertiesList.Add(linePropertiesEnd2);
                }
                else if (dy > 0)
                {
                    linePropertiesEnd1.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd1.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd1.EndPositionX = lineProperties.EndPositionX - (10);
                    linePropertiesEnd1.EndPositionY = lineProperties.EndPositionY + (20);
                    linePropertiesList.Add(linePropertiesEnd1);

                    linePropertiesEnd2.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd2.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd2.EndPositionX = lineProperties.EndPositionX + (10);
                    linePropertiesEnd2.EndPositionY = lineProperties.EndPositionY + (20);
                    linePropertiesList.Add(linePropertiesEnd2);
                }
                else if (dy < 0)
                {
                    linePropertiesEnd1.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd1.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd1.EndPositionX = lineProperties.EndPositionX - (10);
                    linePropertiesEnd1.EndPositionY = lineProperties.EndPositionY - (20);
                    linePropertiesList.Add(linePropertiesEnd1);

                    linePropertiesEnd2.StartPositionX = lineProperties.EndPositionX;
                    linePropertiesEnd2.StartPositionY = lineProperties.EndPositionY;
                    linePropertiesEnd2.EndPositionX = lineProperties.EndPositionX + (10);
                    linePropertiesEnd2.EndPositionY = lineProperties.EndPositionY - (20);
                    linePropertiesList.Add(linePropertiesEnd2);
                }
            }

            // Coordinates are stored as given. _viewBoxWidth and _viewBoxHeight are single fields,
            // not kept per port, so each call overwrites the previous size.
            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                int playPort = windowHandlePlayPortMap[handle];
                playPortToDrawLineMap[playPort] = linePropertiesList;
                _viewBoxWidth = width;
                _viewBoxHeight = height;
            }
        }

        #endregion
    }
}
