/*
 * Plays recorded video from a networked recorder or from a local file into a window handle, and
 * exposes snapshot, seek, pause, speed and live-visualization entry points on the camera adapter.
 * Remote playback opens a network playback handle whose data arrives in PlaybackDataCallback,
 * which pushes it into a play port opened in stream mode. That port renders into the window. Local
 * playback opens the file directly on a play port. Shared dictionaries tie together channels,
 * window handles, network handles, play ports and the delegates given to native code. Starts take
 * resources in order (port, draw callback, stream or file, play), and stops and RollbackPlayback
 * release them in reverse. Two timers poll played time every 250 ms and pause/resume active remote
 * playbacks every 5 s.
 */
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Utils;
using ValvoTec.MelnevelSDK.Structs;
using ValvoTec.MelnonexSDK;
using ValvoTec.MelnevelSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using Autofac;
using MoreLinq;
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ValvoTec.MelnevelSDK
{
    public partial class MelnevelAdapter : ICameraSDK 
    {
        #region playback methods
        /// <summary>
        /// Picks the record file with the latest StartDate that is still at or before startDate,
        /// and plays it by name from startDate to that file's EndDate. For example, with files
        /// starting at 10:00, 11:00 and 12:00 and startDate 11:30, the 11:00 file is used; with
        /// startDate 9:00 none qualifies and a device error is thrown. Each failure after the
        /// network handle exists goes through RollbackPlayback before throwing, so no handle or
        /// port stays open.
        /// </summary>
        private void StartExternalPlaybackSync(IntPtr handle, Channel channel, DateTime startDate, DateTime endDate, List<RecordFile> recordFiles, FisheyeParameters fisheyeParameters = null, bool isPlayingBackwards = false, StreamType streamType = StreamType.Sub, Action<DateTime> UpdateTimeCallback = null)
        {
            // Drops the previous played-time timer before a new one is created by SetPlaybackTimer
            // on success.
            if (_updatePlaybackTimeTimer != null)
            {
                _updatePlaybackTimeTimer.Dispose();
            }
            DateTimeToSystemTime(startDate);
            DateTimeToSystemTime(endDate);

            long sdkId;
            long realHandle = 0;
            var device = channel.Device;

            // Only one remote playback per channel; a second start for the same channel is
            // rejected until StopExternalPlaybackSync removes the entry.
            if (channelPlaybackHandleMap.TryGetValue(channel, out realHandle))
            {
                throw new DeviceException("The display already have a channel playing");
            }

            // Blocks until the login finishes when the device has no SDK id yet; this runs inside
            // the queued task, not on the caller's thread.
            if (!deviceSDKIdMap.ContainsKey(device.Id))
            {
                Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));
            }

            // If the connection attempt still produced no id, the exception message is the
            // device's connection status.
            if (!deviceSDKIdMap.TryGetValue(device.Id, out sdkId))
            {
                var deviceConnectionStatus = device.ConnectionStatus;
                throw new DeviceException($"{deviceConnectionStatus}");
            }

            // Refuses new playback once the open stream count is already above
            // MaxConcurrentStreams or process RAM is above RAMLimit.
            if (GetOpenStreams() > MaxConcurrentStreams)
            {
                throw new CameraLimitExceededException("LimitExceeded");
            }
            long currentRAMUsage = CpuRamUsageUtils.GetCurrentRAMUsage();
            if (currentRAMUsage > RAMLimit)
            {
                logger.Error($"RAM Limit reached. Current RAM: {currentRAMUsage} MB");
                throw new CameraLimitExceededException("LimitExceeded");
            }

            // This delegate is given to native code, so it is stored in playbackDataCallbackMap
            // below to keep it reachable for the garbage collector while the playback runs.
            var realDataCallback = new NetSDKClass.fRealDataCallBack(PlaybackDataCallback);

            RecordFile recordFile = recordFiles.OrderByDescending(r => r.StartDate).FirstOrDefault(r => r.StartDate <= startDate);
            if (recordFile == null)
            {
                throw HandleDeviceError(device);
            }

            // The begin time is the requested startDate rather than the file's own start, so
            // playback starts partway into the chosen file.
            H264_DVR_FILE_DATA fileData = new H264_DVR_FILE_DATA()
            {
                ch = (Int32)recordFile.ChannelNumber,
                size = (Int32)recordFile.FileSize,
                sFileName = recordFile.FileName.ToCharArray(),
                stBeginTime = DateTimeToSystemTime(startDate),
                stEndTime = DateTimeToSystemTime(recordFile.EndDate),
                hWnd = IntPtr.Zero,
                StreamType = recordFile.StreamType
            };

            // A result of 0 means the recorder refused the playback.
            realHandle = NetSDKClass.H264_DVR_PlayBackByName(sdkId, ref fileData, _downloadCallback, realDataCallback, 0);

            if (realHandle == 0)
            {
                throw HandleDeviceError(device);
            }
            playbackDataCallbackMap[realHandle] = realDataCallback;

            // From here on both the network handle and the play port may need releasing, so each
            // failure passes whatever exists to RollbackPlayback.
            if (!PlaySDKClass.H264_PLAY_GetPort(out long playPort))
            {
                RollbackPlayback(realHandle, 0, handle);
                throw new DeviceException($"Error geting new port at StartExternalPlaybackSync");
            }

            // Kept in portHandleDrawCallBackMap for the same reason as the data delegate: native
            // code holds it for the port's lifetime.
            PlaySDKClass.DrawCallBack drawCallBack = new PlaySDKClass.DrawCallBack(DrawCallback);

            if (!PlaySDKClass.H264_PLAY_RigisterDrawFun(playPort, drawCallBack, 0))
            {
                RollbackPlayback(realHandle, playPort, handle);
                throw HandlePlayError(playPort);
            }

            portHandleDrawCallBackMap[playPort] = drawCallBack;

            if (!PlaySDKClass.H264_PLAY_SetStreamOpenMode(playPort, 1))
            {
                RollbackPlayback(realHandle, playPort, handle);
                throw HandleDeviceError(device);
            }

            // The play port must be in stream mode and open before data arrives, because
            // PlaybackDataCallback feeds it with H264_PLAY_InputData rather than a file.
            if (!PlaySDKClass.H264_PLAY_OpenStream(playPort, IntPtr.Zero, 0, 2073600))
            {
                RollbackPlayback(realHandle, playPort, handle);
                throw HandleDeviceError(device);
            }

            if (realHandle != 0)
            {
                if (!PlaySDKClass.H264_PLAY_Play(playPort, handle))
                {
                    RollbackPlayback(realHandle, playPort, handle);
                    throw HandleDeviceError(device);
                }
                else
                {
                    // These maps are what StopExternalPlaybackSync, UpdateTime,
                    // RestartExternalPlayback, PauseOrResumePlayback and GetPlayedTime use to find
                    // this playback; they are filled only after Play succeeds.
                    channelPlaybackHandleMap[channel] = realHandle;
                    windowHandlePlayPortMap[handle] = playPort;
                    playbackHandlePlayPortMap[realHandle] = playPort;
                    playbackHandleIsPlayingMap[realHandle] = true;
                    actionUpdateTimeCallbackMap[playPort] = UpdateTimeCallback;

                    // Created once for all remote playbacks: first run after 5 s, then every 5 s;
                    // StopExternalPlaybackSync disposes it when no playback remains.
                    if (_timer == null)
                    {
                        _timer = new Timer(RestartExternalPlayback, null, 5000, 5000);
                    }

                    channel.IsPlayingBack = true;

                    SetPlaybackTimer();
                }
            }
            else
            {
                RollbackPlayback(realHandle, playPort, handle);
                HandleDeviceError(device);
            }

            // Fisheye dewarping is attached only after the port is playing, and only for channels
            // flagged as fisheye.
            if (fisheyeParameters != null && channel.IsFisheye)
            {
                StartFishEye(channel, handle, fisheyeParameters);
            }
        }

        /// <summary>
        /// Does nothing if the window has no play port. The channel must have a remote playback
        /// handle; otherwise it logs and throws before touching anything.
        /// </summary>
        private void StopExternalPlaybackSync(Channel channel, IntPtr handle)
        {
            long realHandle;

            var hasError = false;

            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                if (!channelPlaybackHandleMap.TryGetValue(channel, out realHandle))
                {
                    logger.Error("No channelPlaybackHandleMap key found");
                    throw new DeviceException("No channelPlaybackHandleMap key found");
                }

                var playPort = windowHandlePlayPortMap[handle];
                // Removing the handle mappings under _playLock means PlaybackDataCallback, which
                // looks up the port under the same lock, stops feeding data before the port is
                // closed and freed below.
                lock (_playLock)
                {
                    DictionaryUtils.Remove(channelPlaybackHandleMap, channel);
                    DictionaryUtils.Remove(playbackHandlePlayPortMap, realHandle);
                    DictionaryUtils.Remove(playbackHandleIsPlayingMap, realHandle);
                    DictionaryUtils.Remove(startedExternalPlayback, realHandle);
                }

                channel.IsPlayingBack = false;

                // Once no remote playback is tracked, the periodic pause/resume timer is no longer
                // needed.
                if (playbackHandleIsPlayingMap.Count == 0 && _timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }

                if (channel.IsFisheye)
                {
                    StopFisheye(channel, handle);
                }

                // Each release call runs and its result is saved before any check, so one failure
                // does not skip the later steps.
                var stopPlayBackResult = NetSDKClass.H264_DVR_StopPlayBack(realHandle);
                var playStopResult = PlaySDKClass.H264_PLAY_Stop(playPort);

                var closeStreamResult = PlaySDKClass.H264_PLAY_CloseStream(playPort);
                var freePortResult = PlaySDKClass.H264_PLAY_FreePort(playPort);

                // If any of the four steps failed, the remaining map entries are still removed
                // first and the error is raised afterwards.
                if (!(stopPlayBackResult & playStopResult & closeStreamResult & freePortResult))
                {
                    hasError = true;
                }

                DictionaryUtils.Remove(windowHandlePlayPortMap, handle);
                DictionaryUtils.Remove(playbackDataCallbackMap, realHandle);
                if (hasError)
                {
                    throw HandleDeviceError(channel.Device);
                }
            }
        }


        /// <summary>
        /// Queues the start on the camera task queue keyed by the window handle, so starts and
        /// stops for one window run one after another.
        /// </summary>
        public Task StartLocalPlayback(IntPtr handle, Video video, Action endCallback, FisheyeParameters fisheyeParameters = null, bool isPlayingBackwards = false, Action<DateTime> UpdateTimeCallback = null, bool isSeekingValidate = false)
        {
            return _cameraTaskQueue.AppendTask(() => StartLocalPlaybackSync(handle, video, endCallback, fisheyeParameters, isPlayingBackwards, UpdateTimeCallback, isSeekingValidate), CameraTaskType.StartVideoPlayback, handle);
        }

        public Task StopLocalPlayback(IntPtr handle, Video video)
        {
            return _cameraTaskQueue.AppendTask(() => StopLocalPlaybackSync(handle, video), CameraTaskType.StopVideoPlayback, handle);
        }

        /// <summary>
        /// Opens a local file on a new play port and registers draw, display and file-end
        /// callbacks, but does not start playing; PlayLocalPlayback does that. Every delegate
        /// handed to native code is stored in a map keyed by port so it stays reachable until
        /// StopLocalPlaybackSync removes it.
        /// </summary>
        private void StartLocalPlaybackSync(IntPtr handle, Video video, Action endCallback, FisheyeParameters fisheyeParameters, bool isPlayingBackwards, Action<DateTime> UpdateTimeCallback = null, bool isSeekingValidate = false)
        {
            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                throw new DeviceException("The display already has a channel playing");
            }

            if (GetOpenStreams() > MaxConcurrentStreams)
            {
                throw new CameraLimitExceededException("LimitExceeded");
            }
            long currentRAMUsage = CpuRamUsageUtils.GetCurrentRAMUsage();
            if (currentRAMUsage > RAMLimit)
            {
                logger.Error($"RAM Limit reached. Current RAM: {currentRAMUsage} MB");
                throw new CameraLimitExceededException("LimitExceeded");
            }

            // No port exists yet, so there is nothing to roll back on this failure.
            if (!PlaySDKClass.H264_PLAY_GetPort(out long playPort))
            {
                throw new DeviceException($"Error geting new port at StartLocalPlaybackSync");
            }

            PlaySDKClass.DrawCallBack drawCallBack = new PlaySDKClass.DrawCallBack(DrawCallback);

            bool drawFunResult = PlaySDKClass.H264_PLAY_RigisterDrawFun(playPort, drawCallBack, 0);
            if (!drawFunResult)
            {
                // A playback handle of 0 makes RollbackPlayback release only the play port.
                RollbackPlayback(0, playPort, handle);
                throw new DeviceException("Error registering DrawFunEx");
            }

            bool playResult = PlaySDKClass.H264_PLAY_OpenFile(playPort, video.VideoSrc);
            if (!playResult)
            {
                RollbackPlayback(0, playPort, handle);
                logger.Error("Error opening file: {0}", video.VideoSrc);
                throw new LocalVideoPlaybackException("FileNotFound");
            }

            portHandleDrawCallBackMap[playPort] = drawCallBack;

            // The window is mapped only after the file opened, so a failed start leaves the window
            // free for another attempt.
            windowHandlePlayPortMap[handle] = playPort;

            _playPortToVideoMap[playPort] = video;

            // VideoDisplayCallback turns the port's played time into Channel.CurrentTime and the
            // optional update callback.
            PlaySDKClass.DisplayCallBack displayCallback = new PlaySDKClass.DisplayCallBack(VideoDisplayCallback);
            PlaySDKClass.H264_PLAY_SetDisplayCallBack(playPort, displayCallback, 0);
            _videoPlaybackCallback[playPort] = displayCallback;

            actionUpdateTimeCallbackMap[playPort] = UpdateTimeCallback;

            // EndVideoCallback runs the caller's endCallback once when the file reaches its end.
            PlaySDKClass.FileCallBack fileCallback = new PlaySDKClass.FileCallBack(EndVideoCallback);
            PlaySDKClass.H264_PLAY_SetFileEndCallBack(playPort, fileCallback, 0);
            _fileEndCallbackMap[playPort] = fileCallback;

            _videoEndCallbackMap[playPort] = endCallback;

            // Local file playback leaves the channel's IsPlayingBack flag false.
            if (video != null && video.Channel != null)
            {
                video.Channel.IsPlayingBack = false;
            }

            if (fisheyeParameters != null && IsFisheye(video.Channel))
            {
                StartFishEye(video.Channel, handle, fisheyeParameters);
            }
        }

        /// <summary>
        /// TryRemove both finds and unmaps the port in one step, so a second stop for the same
        /// window does nothing. Results of the native release calls are not checked.
        /// </summary>
        private void StopLocalPlaybackSync(IntPtr handle, Video video)
        {
            if (windowHandlePlayPortMap.TryRemove(handle, out long playPort))
            {
                PlaySDKClass.H264_PLAY_Stop(playPort);
                PlaySDKClass.H264_PLAY_CloseFile(playPort);
                PlaySDKClass.H264_PLAY_FreePort(playPort);

                DictionaryUtils.Remove(actionUpdateTimeCallbackMap, playPort);
                DictionaryUtils.Remove(portHandleDrawCallBackMap, playPort);
                DictionaryUtils.Remove(_playPortToVideoMap, playPort);
                DictionaryUtils.Remove(_videoPlaybackCallback, playPort);

                DictionaryUtils.Remove(_fileEndCallbackMap, playPort);
                DictionaryUtils.Remove(_videoEndCallbackMap, playPort);

                if (video != null && video.Channel != null)
                {
                    video.Channel.IsPlayingBack = false;
                }
            }
        }

        /// <summary>
        /// Opens the file on a temporary port, plays it with no window, and tries to capture a
        /// picture up to 10 times 200 ms apart (about 2 s at most). The port is freed on every
        /// path. Returns false if opening or playing fails, or no capture succeeded.
        /// </summary>
        public bool GetSnapshotDav(string videoSrc, string photoSrc)
        {
            if (!PlaySDKClass.H264_PLAY_GetPort(out long portHandle))
            {
                throw new DeviceException($"Error geting new port at GetSnapshotDav");
            }

            bool ok = false;
            if (!PlaySDKClass.H264_PLAY_OpenFile(portHandle, videoSrc)
                || !PlaySDKClass.H264_PLAY_Play(portHandle, IntPtr.Zero))
            {
                logger.Error(new DeviceException("Error opening file."));
                PlaySDKClass.H264_PLAY_FreePort(portHandle);

                return false;
            }

            for (var i = 0; i < 10; i++)
            {
                ok = PlaySDKClass.H264_PLAY_CatchPic(portHandle, photoSrc, 1);
                if (ok)
                {
                    break;
                }
                Thread.Sleep(200);
            }

            PlaySDKClass.H264_PLAY_Stop(portHandle);
            PlaySDKClass.H264_PLAY_CloseFile(portHandle);
            PlaySDKClass.H264_PLAY_FreePort(portHandle);
            
            return ok;
        }

        /// <summary>
        /// Seeks by fraction of the video's length. For a video from 10:00 to 10:10 (600000 ms),
        /// setTime 10:02:30 gives 150000 / 600000 = 0.25. Times outside the video give values below
        /// 0 or above 1, passed as-is. A zero-length video divides by zero in double arithmetic,
        /// giving NaN or infinity rather than an exception. Returns false if the window has no
        /// port.
        /// </summary>
        public bool SetLocalPlaybackTime(IntPtr handle, Video video, DateTime setTime)
        {
            var timeSpanSetTime = setTime - video.StartDateTime;
            var timeSpanVideo = video.EndDateTime - video.StartDateTime;

            float position = (float)(timeSpanSetTime.TotalMilliseconds / timeSpanVideo.TotalMilliseconds);

            if (windowHandlePlayPortMap.TryGetValue(handle, out long playPort))
            {
                bool result = PlaySDKClass.H264_PLAY_SetPlayPos(playPort, position);

                if (!result)
                {
                    logger.Error(HandlePlayError(playPort));
                }

                return result;
            }

            return false;
        }

        /// <summary>
        /// Starts a port prepared by StartLocalPlaybackSync. If Play fails, the port is released,
        /// the window unmapped and the file closed before throwing. Returns false when the window
        /// has no port.
        /// </summary>
        public bool PlayLocalPlayback(IntPtr handle)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out long playPort))
            {
                if (!PlaySDKClass.H264_PLAY_Play(playPort, handle))
                {
                    RollbackPlayback(0, playPort, handle);
                    
                    PlaySDKClass.H264_PLAY_CloseFile(playPort);

                    throw new DeviceException("Error starting file.");
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false without changing speed.
        /// </summary>
        public bool FastPlayBack()
        {
            return false;
        }

        /// <summary>
        /// Returns false without changing speed.
        /// </summary>
        public bool SlowPlayBack()
        {
            return false;
        }

        /// <summary>
        /// Pauses with flag 1 and resumes with 0. Without a channel, a failed call is ignored. With
        /// a channel, a failure throws. Success updates playbackHandleIsPlayingMap so
        /// RestartExternalPlayback leaves paused playbacks alone.
        /// </summary>
        public void PauseOrResumePlayback(IntPtr handle, bool isPause, Channel channel = null)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out long playPort))
            {
                bool error;
                if (isPause)
                {
                    error = !PlaySDKClass.H264_PLAY_Pause(playPort, 1);
                }
                else
                {
                    error = !PlaySDKClass.H264_PLAY_Pause(playPort, 0);
                }

                if (channel != null)
                {
                    if (error)
                    {
                        throw HandleDeviceError(channel.Device);
                    }

                    if (channelPlaybackHandleMap.TryGetValue(channel, out long playbackHandle))
                    {
                        if (isPause)
                        {
                            playbackHandleIsPlayingMap[playbackHandle] = false;
                        }
                        else
                        {
                            playbackHandleIsPlayingMap[playbackHandle] = true;
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void StepExternalPlayback(Channel channel, IntPtr handle)
        {

        }

        /// <summary>
        /// Does nothing.
        /// </summary>
        public void StepBackwardsExternalPlayback(Channel channel, IntPtr handle)
        {

        }

        /// <summary>
        /// The speed is truncated to a whole number before being passed as the port's FPS: 1.5
        /// becomes 1 and 0.5 becomes 0. Does nothing if the window has no port.
        /// </summary>
        public void SetExternalPlaybackSpeed(Channel channel, IntPtr handle, float speed, int direction, bool repeatSetSpeed)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out long playPort))
            {
                if (!PlaySDKClass.H264_PLAY_SetPlayFPS(playPort, (long)speed))
                {
                    throw HandleDeviceError(channel.Device);
                }
            }
        }

        /// <summary>
        /// Both dictionary indexers throw KeyNotFoundException when the channel has no remote
        /// playback; the port's played time is returned as an unsigned value.
        /// </summary>
        public uint GetPlayedTime(Channel channel)
        {
            long realHandle = channelPlaybackHandleMap[channel];
            return (uint)PlaySDKClass.H264_PLAY_GetPlayedTime(playbackHandlePlayPortMap[realHandle]);
        }

        /// <summary>
        /// Returns an already completed task whose result is null.
        /// </summary>
        public Task<List<MotionDetectionInformation>> GetSmartSearchFrames(Channel channel, DateTime startDate, DateTime endDate, CancellationToken cancellationToken)
        {
            return Task.FromResult<List<MotionDetectionInformation>>(null);
        }

        /// <summary>
        /// Completes immediately without waiting for anything.
        /// </summary>
        public Task WaitReproductionStarted(Channel channel, CancellationToken cancellationToken)
        {
            return Task.FromResult<List<MotionDetectionInformation>>(null);
        }

        /// <summary>
        /// Returns false without changing direction.
        /// </summary>
        public bool ReversePlayback(IntPtr handle, bool playBackwards)
        {
            return false;
        }


        /// <summary>
        /// Native data callback for remote playback; only data type 0 is forwarded. It retries
        /// every 100 ms until the play port accepts the buffer, which blocks the SDK's delivery
        /// thread meanwhile. The lock is released between retries so StopExternalPlaybackSync can
        /// take it. Once the handle is unmapped by a stop, the loop ends and the data is dropped.
        /// The first delivery marks the handle in startedExternalPlayback. Always returns 1.
        /// </summary>
        private int PlaybackDataCallback(long lRealHandle, long dwDataType, IntPtr pBuffer, long dwBufSize, long dwUser)
        {   
            if (dwDataType == 0)
            {
                bool isOk = false;

                while (!isOk)
                {
                    lock(_playLock)
                    {
                        if (playbackHandlePlayPortMap.TryGetValue(lRealHandle, out long playPort))
                        {
                            isOk = PlaySDKClass.H264_PLAY_InputData(playPort, pBuffer, (int)dwBufSize);

                            if (!startedExternalPlayback.ContainsKey(lRealHandle))
                            {
                                startedExternalPlayback[lRealHandle] = true;
                            }
                        }
                        else
                        {
                            isOk = true;
                        }
                    }
                    if (!isOk)
                    {
                        Thread.Sleep(100);
                    }
                }
            }

            return 1;
        }

        /// <summary>
        /// Played time is counted in whole seconds added to default(DateTime). For example, 90 s
        /// gives a value 1 min 30 s past DateTime's minimum, so only its time-of-day part carries
        /// the position. Videos with no channel get no update.
        /// </summary>
        private void VideoDisplayCallback(int portHandle, IntPtr buffer, int size, int width, int height, int timeStamp, int type, int received)
        {
            int timeInSeconds = PlaySDKClass.H264_PLAY_GetPlayedTime(portHandle);

            if (_playPortToVideoMap.TryGetValue(portHandle, out Video video) && video.Channel != null)
            {
                DateTime currentTimeSeek = default(DateTime).AddSeconds(timeInSeconds);
                video.Channel.CurrentTime = currentTimeSeek;
                if (actionUpdateTimeCallbackMap.TryGetValue(portHandle, out Action<DateTime> updateTimeCallback))
                {
                    updateTimeCallback?.Invoke(currentTimeSeek);
                }
            }
        }

        private void DownloadCallback(long lPlayHandle, long dwTotalSize, long dwDownLoadSize, long dwUser)
        {

        }

        /// <summary>
        /// The callback is unmapped before it runs, so each registered end callback fires at most
        /// once.
        /// </summary>
        private void EndVideoCallback(long nPort, long nUser)
        {
            if (_videoEndCallbackMap.TryGetValue(nPort, out Action endCallback) && endCallback != null)
            {
                DictionaryUtils.Remove(_videoEndCallbackMap, nPort);
                endCallback();
            }
        }

        /// <summary>
        /// Releases whatever part of a start already exists: a port of 0 or a handle of 0 means
        /// that part was never obtained. The window mapping and any video-start callback for the
        /// port are removed too. Results of the native calls are ignored.
        /// </summary>
        private void RollbackPlayback(long playbackHandle, long playPort, IntPtr windowHandle)
        {
            if (playPort != 0)
            {
                PlaySDKClass.H264_PLAY_Stop(playPort);
                PlaySDKClass.H264_PLAY_CloseStream(playPort);
                PlaySDKClass.H264_PLAY_FreePort(playPort);

                DictionaryUtils.Remove(windowHandlePlayPortMap, windowHandle);

                if (_playPortVideoStartCallbackMap.ContainsKey(playPort))
                {
                    DictionaryUtils.Remove(_playPortVideoStartCallbackMap, playPort);
                }
            }

            if (playbackHandle != 0)
            {
                NetSDKClass.H264_DVR_StopPlayBack(playbackHandle);
            }

        }

        /// <summary>
        /// Disposes the played-time timer if one exists; the field keeps its reference.
        /// </summary>
        public void DisposePlaybackTimer()
        {
            if (_updatePlaybackTimeTimer != null){
                _updatePlaybackTimeTimer.Dispose();
            }
        }

        /// <summary>
        /// Replaces the field with a new timer that calls UpdateTime after 250 ms and then every
        /// 250 ms.
        /// </summary>
        private void SetPlaybackTimer()
        {
            _updatePlaybackTimeTimer = new Timer(UpdateTime, null, 250, 250);
        }


        /// <summary>
        /// Runs on a timer thread every 250 ms. For each remote playback it reads the port's played
        /// seconds, finds the channel by scanning channelPlaybackHandleMap for the handle, sets
        /// CurrentTime the same way as VideoDisplayCallback, and calls any update callback. Once no
        /// remote playback remains, the timer disposes itself and clears the field.
        /// </summary>
        private void UpdateTime(object state)
        {
            if (playbackHandlePlayPortMap.Any())
            {
                foreach (var item in playbackHandlePlayPortMap)
                {
                    long playPort = item.Value;
                        long realHandle = item.Key;
                        int timeInSeconds = PlaySDKClass.H264_PLAY_GetPlayedTime(playPort);

                        Channel channel = channelPlaybackHandleMap.FirstOrDefault(p => p.Value == realHandle).Key;
                        if (channel != null)
                        {
                            DateTime time = default(DateTime).AddSeconds(timeInSeconds);
                            channel.CurrentTime = time;
                            if (actionUpdateTimeCallbackMap != null && actionUpdateTimeCallbackMap.ContainsKey(playPort) && actionUpdateTimeCallbackMap[playPort] != null)
                            {
                                actionUpdateTimeCallbackMap[playPort](time);

                            }
                        }
                }
            }
            else
            {
                _updatePlaybackTimeTimer.Dispose();
                _updatePlaybackTimeTimer = null;
            }
        }

        /// <summary>
        /// Every 5 s, each remote playback marked as playing is paused and at once resumed on the
        /// recorder; playbacks paused through PauseOrResumePlayback are skipped.
        /// </summary>
        private void RestartExternalPlayback(object state)
        {
            foreach (KeyValuePair<long, bool> playbackHandleIsPlaying in playbackHandleIsPlayingMap)
            {
                if (playbackHandleIsPlaying.Value)
                {
                    NetSDKClass.H264_DVR_PauseRealPlay(playbackHandleIsPlaying.Key, true);
                    NetSDKClass.H264_DVR_PauseRealPlay(playbackHandleIsPlaying.Key, false);
                }
            }
        }

        #endregion

        /// <summary>
        /// Every playback-group method here returns false without acting.
        /// </summary>
        public bool OpenPlaybackGroup()
        {
            return false;
        }

        public bool PausePlayGroup(bool pause)
        {
            return false;
        }

        public bool ClosePlaybackGroup()
        {
            return false;
        }

        public bool RemoveChannelFromPlaybackGroup(IntPtr handle, Channel channel)
        {
            return false;
        }

        public bool SetPlaybackGroupSpeed(float fSpeed)
        {
            return false;
        }

        public bool StepPlaybackGroup()
        {
            return false;
        }

        public bool AddChannelToPlaybackGroup(Channel channel, IntPtr handle, bool needPause = false)
        {
            return false;
        }

        #region private methods - device searching

        /// <summary>
        /// Device search does nothing: no callback is ever invoked.
        /// </summary>
        public void StartDeviceSearch(Action<Device> deviceFoundCB, Action<Exception> errorCB)
        {
        }

        public void StopDeviceSearch()
        {
        }

        #endregion

        #region common configuration - not supported directly but right over the camera

        /// <summary>
        /// Returns 0 on every path, whatever the stream type.
        /// </summary>
        public long GetNetworkFlow(Channel channel, StreamType streamType, bool isPlayback = false)
        {
            if (channel != null && channel.Device != null)
            {
                if (streamType == StreamType.Main)
                {
                    if (deviceSDKIdMap.TryGetValue(channel.Device.Id, out long sdkId) && channelRealHandleMap.TryGetValue(channel.Id, out long realHanlde))
                    {
                    }
                }
                else
                {
                    if (deviceExtraIdMap.TryGetValue(channel.Device.Id, out long sdkId))
                    {
                        channelRealHandleExtraMap.TryGetValue(channel.Id, out long realHanlde);
                    }
                }
            }

            return 0;
        }

        #endregion

        #region private methods
        /// <summary>
        /// Start visualization from camera network
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="handle"></param>
        /// <param name="streamType"></param>
        /// <param name="fisheyeParameters"></param>
        public Task<StreamType?> StartVisualization(Channel channel, IntPtr handle, StreamType streamType, FisheyeParameters fisheyeParameters = null, Action videoStartedCallback = null, bool enforceStreamLimit = true)
        {
            try
            {
                // Queues StartVisualizationSync keyed by the window handle; an exception thrown
                // while queueing is passed to the caller.
                return _cameraTaskQueue.AppendTask(() => StartVisualizationSync(channel, handle, streamType, fisheyeParameters, videoStartedCallback, enforceStreamLimit), CameraTaskType.StartVisualization, handle);
            }
            catch (Exception e)
            {
                throw e;
            }

        }

        public Task StopVisualization(Channel channel, IntPtr handle)
        {
            // Stops go through AppendStop rather than AppendTask, still keyed by the window
            // handle.
            return _cameraTaskQueue.AppendStop(() => StopVisualizationSync(channel, handle), handle);
        }


        /// <summary>
        /// Counts the play ports attached to the channel's main or sub real-time handle; a list of
        /// two ports gives 2. Returns 0 when the channel has no handle for that stream type or the
        /// handle has no port list.
        /// </summary>
        public int CountStreamsOpen(Channel channel, StreamType streamType)
        {
            if (streamType == StreamType.Main)
            {
                if (channelRealHandleMap.TryGetValue(channel.Id, out long realHandle) && realHandlePlayPortMap.TryGetValue(realHandle, out List<long> ports))
                {
                    return ports.Count;
                }
            }
            else if (channelRealHandleExtraMap.TryGetValue(channel.Id, out long realHandle) && realHandlePlayPortMap.TryGetValue(realHandle, out List<long> ports))
            {
                return ports.Count;
            }

            return 0;
        }

        /// <summary>
        /// Returns (0, 0) when the window has no port or the size query fails. A width outside 0 to
        /// 15360 or a height outside 0 to 8640 also resets both values to 0.
        /// </summary>
        public Tuple<int, int> GetResolution(IntPtr handle)
        {
            long videoWidth = 0, videoHeight = 0;
            if (windowHandlePlayPortMap.TryGetValue(handle, out long playPort) && PlaySDKClass.H264_PLAY_GetPictureSize(playPort, ref videoWidth, ref videoHeight))
            {
                if (videoWidth < 0 || videoWidth > 15360 || videoHeight < 0 || videoHeight > 8640)
                {
                    videoWidth = 0;
                    videoHeight = 0;
                }
            }

            return new Tuple<int, int>((int)videoWidth, (int)videoHeight);
        }
        #endregion
    }
}
