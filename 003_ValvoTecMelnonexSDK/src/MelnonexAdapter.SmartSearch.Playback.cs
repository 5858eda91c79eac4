/*
 * Drives local file playback and motion-based smart search through the native play and network SDK
 * wrappers. StartLocalPlaybackSync claims a free play port, registers draw, display and file-end
 * callbacks, and opens the file; the later pause, seek, step, speed, direction and stop methods
 * then find that port through windowHandlePlayPortMap. The callback delegates are kept in per-port
 * dictionaries until StopLocalPlaybackSync removes them. GetSmartSearchFrames first lists record
 * files on the camera task queue, then opens a frame-info search per file and turns the returned
 * motion frames into MotionDetectionInformation entries. The native input and output buffers are
 * allocated and freed around each search.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using NetSDKCS;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Utils;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Utils;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Devices;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Prepares a play port for a window without starting it; PlayLocalPlayback does the actual
        /// start. The guards run first so nothing native is allocated when the window is busy or
        /// stream or RAM limits are exceeded, and every failure after GetFreePort calls
        /// RollbackPlayback before throwing.
        /// </summary>
        private void StartLocalPlaybackSync(IntPtr handle, Video video, Action endCallback, FisheyeParameters fisheyeParameters, bool isPlayingBackwards, Action<DateTime> UpdateTimeCallback, bool isSeekingValidate = false)
        {
            if (windowHandlePlayPortMap.ContainsKey(handle))
            {
                throw new DeviceException("The display already has a channel playing");
            }
            // The comparison is strict, so a new stream is still allowed when the open count
            // equals MaxConcurrentStreams; with a limit of 16 and 16 open, the call goes ahead.
            if (GetOpenStreams() > MaxConcurrentStreams)
            {
                throw new CameraLimitExceededException("LimitExceeded");
            }
            var currentRAMUsage = CpuRamUsageUtils.GetCurrentRAMUsage();
            if (currentRAMUsage > RAMLimit)
            {
                logger.Error("RAM Limit reached. Current RAM: {0} MB", currentRAMUsage);
                throw new CameraLimitExceededException("LimitExceeded");
            }

            if (!PlaySDKClass.GetFreePort(out var portHandle))
            {
                throw new DeviceException("Error geting new port at StartLocalPlaybackSync");
            }

            // Held in a local and later in portHandleDrawCallBackMap so the delegate stays
            // referenced from managed code and the garbage collector cannot collect it while
            // native code may still call it.
            PlaySDKClass.fDrawCBFunEx drawCBFunEx = DrawCallback;
            if (!PlaySDKClass.PLAY_RigisterDrawFunEx(portHandle, 0, drawCBFunEx, 0))
            {
                RollbackPlayback(IntPtr.Zero, portHandle, handle);
                throw new DeviceException("Error registering DrawFunEx");
            }

            if (!PlaySDKClass.PLAY_RenderPrivateData(portHandle, true, 0))
            {
                RollbackPlayback(IntPtr.Zero, portHandle, handle);
                throw new DeviceException("Error render private data");
            }

            // Decoder and renderer come from the system settings and must be set on the port
            // before the file is opened.
            PlaySDKClass.PLAY_SetEngine(portHandle, _systemSettings.SelectedDecodeType, _systemSettings.SelectedRenderType);

            if (!PlaySDKClass.PLAY_OpenFile(portHandle, video.VideoSrc))
            {
                RollbackPlayback(IntPtr.Zero, portHandle, handle);
                logger.Error("Error opening file: {0}", video.VideoSrc);
                throw new LocalVideoPlaybackException("FileNotFound");
            }

            // The maps are filled only after the file opened, so a failed start leaves no entry
            // behind for the other playback methods to find.
            portHandleDrawCallBackMap[portHandle] = drawCBFunEx;
            windowHandlePlayPortMap[handle] = portHandle;
            _playPortToVideoMap[portHandle] = video;

            // Display and file-end delegates are stored per port for the same reason as the draw
            // delegate: native code keeps only the function pointer.
            var cb = new PlaySDKClass.DisplayCBFun(VideoDisplayCallback);

            PlaySDKClass.PLAY_SetDisplayCallBack(portHandle, cb, 0);
            _videoPlaybackCallback[portHandle] = cb;
            actionUpdateTimeCallbackMap[portHandle] = UpdateTimeCallback;


            var fileEndCb = new PlaySDKClass.FileEndCBFun(EndVideoCallback);
            PlaySDKClass.PLAY_SetFileEndCallBack(portHandle, fileEndCb, 0);
            _fileEndCallbackMap[portHandle] = fileEndCb;
            _videoEndCallbackMap[portHandle] = endCallback;
            // The channel flags are set only when the video has a channel; video itself is
            // dereferenced earlier for VideoSrc, so it must be non-null anyway.
            if (video != null && video.Channel != null)
            {
                video.Channel.IsPlayingBack = true;
                if (isSeekingValidate)
                {
                    video.Channel.IsSeekingChannel = true;
                }
            }
            // The overlay state follows the global IVS setting at start; ReversePlayback changes
            // it later for backward play.
            SetIvsDrawerEnable(portHandle, _systemSettings.IsIVSDrawerEventEnabled);
            if (fisheyeParameters != null && IsFisheye(video.Channel))
            {
                StartFishEye(video.Channel, handle, fisheyeParameters);
            }
        }

        /// <summary>
        /// Switches the four IVS overlay kinds (track, alarm, extended track, smart motion) on or
        /// off together for one port; the four calls' results are not checked.
        /// </summary>
        public void SetIvsDrawerEnable(int portHandle, bool isEnabled)
        {
            PlaySDKClass.PLAY_SetIvsEnable(portHandle, IVSDRAWER_TYPE.IVSDRAWER_TRACK, isEnabled);
            PlaySDKClass.PLAY_SetIvsEnable(portHandle, IVSDRAWER_TYPE.IVSDRAWER_ALARM, isEnabled);
            PlaySDKClass.PLAY_SetIvsEnable(portHandle, IVSDRAWER_TYPE.IVSDRAWER_TRACKEX2, isEnabled);
            PlaySDKClass.PLAY_SetIvsEnable(portHandle, IVSDRAWER_TYPE.IVSDRAWER_SMARTMOTION, isEnabled);
        }

        /// <summary>
        /// Does nothing when the window has no port. Stop and close run before the delegate maps
        /// are cleared, so the port stops producing native callbacks before their delegates lose
        /// their managed references.
        /// </summary>
        private void StopLocalPlaybackSync(IntPtr handle, Video video)
        {
            if (windowHandlePlayPortMap.TryRemove(handle, out int portHandle))
            {
                PlaySDKClass.PLAY_Stop(portHandle);
                PlaySDKClass.PLAY_CloseFile(portHandle);
                PlaySDKClass.PlayControl(PLAY_COMMAND.ReleasePort, portHandle);
                ((IDictionary<int, Action<DateTime>>)actionUpdateTimeCallbackMap).Remove(portHandle);
                portHandleDrawCallBackMap.Remove(portHandle);
                _playPortToVideoMap.Remove(portHandle);
                _videoPlaybackCallback.Remove(portHandle);
                _fileEndCallbackMap.Remove(portHandle);
                _videoEndCallbackMap.Remove(portHandle);
                if (video != null && video.Channel != null)
                {
                    video.Channel.IsPlayingBack = false;
                    video.Channel.IsSeekingChannel = true;
                }
            }
        }

        /// <summary>
        /// Takes one picture from a video file on a temporary port that is not tied to a window
        /// (IntPtr.Zero) and returns whether a picture was caught.
        /// </summary>
        public bool GetSnapshotDav(string videoSrc, string photoSrc)
        {
            if (!PlaySDKClass.GetFreePort(out var portHandle))
            {
                throw new DeviceException("Error geting new port at GetSnapshotDav");
            }
            var resultCatch = false;
            if (PlaySDKClass.PLAY_OpenFile(portHandle, videoSrc) && PlaySDKClass.PLAY_Play(portHandle, IntPtr.Zero))
            {
                // Capture can fail until the first frame is decoded, so it retries up to 10 times
                // with 200 ms pauses, about two seconds at most before giving up.
                for (var i = 0; i < 10; i++)
                {
                    resultCatch = PlaySDKClass.PLAY_CatchPicEx(portHandle, photoSrc, 1);
                    if (resultCatch) break;
                    Thread.Sleep(200);
                }
            }
            else
            {
                logger.Error(new DeviceException("Error opening file."));
                return false;
            }

            // The temporary port is stopped, closed and released once the capture loop has run,
            // whatever its result.
            PlaySDKClass.PLAY_Stop(portHandle);
            PlaySDKClass.PLAY_CloseFile(portHandle);
            PlaySDKClass.PlayControl(PLAY_COMMAND.ReleasePort, portHandle);
            return resultCatch;
        }

        /// <summary>
        /// Seeks by converting an absolute time into a fraction of the video's span. For a video
        /// from 10:00 to 11:00 and setTime 10:15, 15 of 60 minutes gives 0.25. No range check is
        /// made, so a time before the start gives a negative fraction.
        /// </summary>
        public bool SetLocalPlaybackTime(IntPtr handle, Video video, DateTime setTime)
        {
            var wantedTime = setTime - video.StartDateTime;
            var timeDifference = video.EndDateTime - video.StartDateTime;

            var percentageSetTime = (float)(wantedTime.TotalMilliseconds / timeDifference.TotalMilliseconds);
            if (windowHandlePlayPortMap.TryGetValue(handle, out int portHandle))
            {
                var result = PlaySDKClass.PLAY_SetPlayPos(portHandle, percentageSetTime);
                if (!result)
                {
                    var deviceException = HandlePlayError(portHandle);
                    logger.Error(deviceException);
                    return result;
                }
                // A successful seek clears the seeking flag that StartLocalPlaybackSync may have
                // set.
                video.Channel.IsSeekingChannel = false;
                return result;
            }
            return false;
        }

        /// <summary>
        /// Returns false when no port is mapped to the window. Passing the window handle makes the
        /// SDK render into that window.
        /// </summary>
        public bool PlayLocalPlayback(IntPtr handle)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out int portHandle))
            {
                if (!PlaySDKClass.PLAY_Play(portHandle, handle))
                {
                    // A failed start tears down the whole port setup, so the caller must call
                    // StartLocalPlaybackSync again before retrying.
                    RollbackPlayback(IntPtr.Zero, portHandle, handle);
                    PlaySDKClass.PLAY_CloseFile(portHandle);
                    throw new DeviceException("Error starting file.");
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// PLAY_Pause takes 1 to pause and 0 to resume; isNotPaused is true when that call failed.
        /// Errors are only raised, and the playing-state maps only updated, when a channel is
        /// given.
        /// </summary>
        public void PauseOrResumePlayback(IntPtr handle, bool isPause, Channel channel = null)
        {
            if (!windowHandlePlayPortMap.TryGetValue(handle, out var portHandle))
            {
                return;
            }
            bool isNotPaused;
            if (isPause)
            {
                isNotPaused = !PlaySDKClass.PLAY_Pause(portHandle, 1);
            }
            else
            {
                isNotPaused = !PlaySDKClass.PLAY_Pause(portHandle, 0);
            }
            if (channel != null)
            {
                if (isNotPaused)
                {
                    throw HandleDeviceError(channel.Device);
                }

                // TryUpdate only changes the port's state when it holds the opposite value, so
                // pausing moves true to false and resuming moves false to true; a port that is
                // absent or already in the target state is left as it is.
                if (channelPlaybackHandleMap.TryGetValue(channel, out var playbackHandle))
                {
                    if (isPause)
                    {
                        playbackHandleIsPlayingMap[playbackHandle] = false;
                        playPortIsPlayingMap.TryUpdate(portHandle, false, true);
                    }
                    else
                    {
                        playbackHandleIsPlayingMap[playbackHandle] = true;
                        playPortIsPlayingMap.TryUpdate(portHandle, true, false);
                    }
                }
            }
        }

        /// <summary>
        /// Advances one frame, then reads the current play time so the channel's clock follows the
        /// stepped frame.
        /// </summary>
        public void StepExternalPlayback(Channel channel, IntPtr handle)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out var portHandle))
            {
                if (!PlaySDKClass.PLAY_OneByOne(portHandle))
                    throw HandleDeviceError(channel.Device);

                var value = 0;
                // Query type 1 writes its result into a 1024-byte unmanaged buffer that is read
                // back as a NET_TIME; the buffer is freed once the query is done.
                var lpQueryInfo = Marshal.AllocHGlobal(1024);
                var length = 1024;
                if (PlaySDKClass.PLAY_QueryInfo(portHandle, 1, lpQueryInfo, length, ref value))
                {
                    var netTime = Marshal.PtrToStructure<NET_TIME>(lpQueryInfo);
                    // An invalid device date falls back to the local clock, so CurrentTime is
                    // always set to some value when the query succeeds.
                    var dateTime = netTime.IsValidDate() ? netTime.ToDateTime() : DateTime.Now;
                    if (channel != null)
                    {
                        channel.CurrentTime = dateTime;
                    }
                }
                Marshal.FreeHGlobal(lpQueryInfo);
            }
        }

        /// <summary>
        /// Mirror of StepExternalPlayback for one frame backward; the time query and buffer
        /// handling are the same.
        /// </summary>
        public void StepBackwardsExternalPlayback(Channel channel, IntPtr handle)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out var portHandle))
            {
                PlaySDKClass.PLAY_OneByOneBack(portHandle);
                var value = 0;
                var byteArray = Marshal.AllocHGlobal(1024);
                var length = 1024;
                if (PlaySDKClass.PLAY_QueryInfo(portHandle, 1, byteArray, length, ref value))
                {
                    var netTime = Marshal.PtrToStructure<NET_TIME>(byteArray);
                    var dateTime = netTime.IsValidDate() ? netTime.ToDateTime() : DateTime.Now;
                    if (channel != null)
                    {
                        channel.CurrentTime = dateTime;
                    }
                }
                Marshal.FreeHGlobal(byteArray);
            }
        }

        /// <summary>
        /// When the window has a port and the channel has a network playback handle, the local
        /// speed is set and the device stream is also sped up or slowed down with repeated Fast or
        /// Slow commands; direction 0 changes only the local speed.
        /// </summary>
        public void SetExternalPlaybackSpeed(Channel channel, IntPtr handle, float speed, int direction, bool repeatSetSpeed)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out var portHandle) && channelPlaybackHandleMap.TryGetValue(channel, out var playbackHandle))
            {
                var result = PlaySDKClass.PLAY_SetPlaySpeed(portHandle, speed);
                if (direction != 0)
                {
                    if (direction > 0)
                    {
                        result = result && NETClient.PlayBackControl(playbackHandle, PlayBackType.Fast);
                        if (repeatSetSpeed)
                        {
                            // Sends one extra Fast for each halving above 2. For speed 8 the loop
                            // runs at 8 and 4, so with the first call three Fast commands go out;
                            // for speed 2 only the first one is sent.
                            for (var decreasingSpeed = speed; decreasingSpeed > 2; decreasingSpeed /= 2)
                            {
                                result = result && NETClient.PlayBackControl(playbackHandle, PlayBackType.Fast);
                            }
                        }
                    }
                    else
                    {

                        result = result && NETClient.PlayBackControl(playbackHandle, PlayBackType.Slow);
                        if (repeatSetSpeed)
                        {
                            // Sends one extra Slow for each doubling below 0.5. For speed 0.125
                            // the loop runs at 0.125 and 0.25, so three Slow commands go out in
                            // all.
                            for (var increasingSpeed = speed; increasingSpeed < .5f; increasingSpeed *= 2)
                            {
                                result = result && NETClient.PlayBackControl(playbackHandle, PlayBackType.Slow);
                            }
                        }
                    }
                }
                // The && chain stops sending commands after the first failure, and any failure is
                // reported through the channel's device.
                if (!result)
                    throw HandleDeviceError(channel.Device);
            }
            else if (portHandle != 0)
            {
                if (!PlaySDKClass.PLAY_SetPlaySpeed(portHandle, speed))
                    throw HandleDeviceError(channel.Device);
            }
        }

        /// <summary>
        /// Goes from channel to playback handle to play port; returns 0 when either link is
        /// missing, the same value as playback that has not advanced yet.
        /// </summary>
        public uint GetPlayedTime(Channel channel)
        {
            if (channelPlaybackHandleMap.TryGetValue(channel, out var playbackHandle) && playbackHandlePlayPortMap.TryGetValue(playbackHandle, out var portHandle))
            {
                return PlaySDKClass.PLAY_GetPlayedTime(portHandle);
            }
            return 0;
        }

        /// <summary>
        /// Opens a native frame-info search on one record file. Both parameter structs must carry
        /// their own size in dwSize, the call waits up to 1000 ms, and IntPtr.Zero signals failure
        /// to the caller.
        /// </summary>
        private IntPtr OpenSmartSearchHandle(Channel channel, NET_RECORDFILE_INFO netRecordFileInfo, IntPtr loginId)
        {
            var findHandle = IntPtr.Zero;
            var pParam = new NET_IN_FIND_FRAMEINFO_PRAM
            {
                stuRecordInfo = netRecordFileInfo,
                dwFramTypeMask = 1u, //The search supports to look for every motion detection frame by default.
            };

            pParam.dwSize = (uint)Marshal.SizeOf(pParam);

            NET_OUT_FIND_FRAMEINFO_PRAM pOutParam = new NET_OUT_FIND_FRAMEINFO_PRAM
            {
                lFindHandle = findHandle,
            };

            pOutParam.dwSize = (uint)Marshal.SizeOf(pOutParam);

            var result = NetSDKClass.CLIENT_FindFrameInfo(loginId, ref pParam, ref pOutParam, 1000);

            if (!result)
            {
                return IntPtr.Zero;
            }
            return pOutParam.lFindHandle;
        }

        /// <summary>
        /// Lays out maxFrames NET_FILE_FRAME_INFO structs back to back in frameInfoPointer, each
        /// pointing at its own unmanaged NET_MOTION_FRAME_INFO buffer for the SDK to fill. The
        /// managed array keeps those pointers so the caller can free every motion buffer later.
        /// </summary>
        private void InitializeSmartSearchFrames(NET_FILE_FRAME_INFO[] frameInfoArray, IntPtr frameInfoPointer, int maxFrames)
        {
            var currentPointer = frameInfoPointer;
            var frameSize = Marshal.SizeOf<NET_FILE_FRAME_INFO>();

            for (int i = 0; i < maxFrames; i++)
            {
                // Allocate memory for NET_MOTION_FRAME_INFO
                var motionFramePointer = Marshal.AllocHGlobal(Marshal.SizeOf<NET_MOTION_FRAME_INFO>());
                var motionFrameInfo = new NET_MOTION_FRAME_INFO
                {
                    dwSize = (uint)Marshal.SizeOf<NET_MOTION_FRAME_INFO>(),
                    stuTime = new NET_TIME(),
                    nMotionRow = 0,
                    nMotionCol = 0,
                    byRegion = new byte[1024]
                };

                Marshal.StructureToPtr(motionFrameInfo, motionFramePointer, true);

                // Initialize the array element
                frameInfoArray[i] = new NET_FILE_FRAME_INFO
                {
                    nChannelId = 0,
                    stuStartTime = new NET_TIME(),
                    stuEndTime = new NET_TIME(),
                    wRecType = 0,
                    wFameType = 0,
                    pFramInfo = motionFramePointer,
                    dwSize = (uint)frameSize
                };

                // Copy the array element to unmanaged memory
                Marshal.StructureToPtr(frameInfoArray[i], currentPointer, true);

                // Move pointer for next element
                currentPointer = currentPointer + frameSize;
            }
        }

        /// <summary>
        /// Reads back nRetFramCount contiguous frame structs from the SDK output. Motion details
        /// are only marshalled for frames whose wFameType is 1; other slots in motionFrames keep
        /// the default struct, with a zero size grid.
        /// </summary>
        private void ParseSmartSearchOutput(NET_FILE_FRAME_INFO[] frameInfoOutputs, NET_MOTION_FRAME_INFO[] motionFrames, NET_OUT_FINDNEXT_FRAMEINFO_PRAM outputParam)
        {
            var frameSize = Marshal.SizeOf<NET_FILE_FRAME_INFO>();
            var currentPointer = outputParam.pFramInfos;

            for (int i = 0; i < outputParam.nRetFramCount; i++)
            {
                frameInfoOutputs[i] = Marshal.PtrToStructure<NET_FILE_FRAME_INFO>(currentPointer);
                currentPointer = currentPointer + frameSize;

                if (frameInfoOutputs[i].wFameType == 1)
                {
                    motionFrames[i] = Marshal.PtrToStructure<NET_MOTION_FRAME_INFO>(frameInfoOutputs[i].pFramInfo);
                }
            }
        }

        private bool CloseSmartSearchHandle(IntPtr handle)
        {
            return NetSDKClass.CLIENT_FindFrameInfoClose(handle);
        }

        /// <summary>
        /// Runs on the camera task queue so the device query is serialized with other camera work.
        /// Returns null when the device has no login ID, the query fails, or no file is found.
        /// </summary>
        private Task<NET_RECORDFILE_INFO[]> GetNetRecordFiles(Channel channel, DateTime startDate, DateTime endDate)
        {
            return _cameraTaskQueue.AppendTask<NET_RECORDFILE_INFO[]>(() =>
            {
                var loginId = IntPtr.Zero;
                var queryTimeout = 10000;
                // The result array has a fixed capacity of 2000 and is returned whole, so entries
                // past the last real file have an empty filename; GetSmartSearchFrames stops at
                // the first such entry.
                var arrayMax = 2000;
                var netRecordFileInfoArray = new NET_RECORDFILE_INFO[arrayMax];
                if (this.deviceSDKIdMap.ContainsKey(channel.Device.Id))
                {
                    loginId = this.deviceSDKIdMap[channel.Device.Id];
                }
                if (loginId != IntPtr.Zero)
                {
                    // Writes a 4-byte mode value of 0 and sets the record stream type with it
                    // before querying; the buffer is freed right after the call.
                    var pMode = Marshal.AllocHGlobal(4);
                    Marshal.WriteInt32(pMode, 0, 0);

                    NETClient.SetDeviceMode(loginId, EM_USEDEV_MODE.RECORD_STREAM_TYPE, pMode);
                    Marshal.FreeHGlobal(pMode);

                    var netFileCount = 0;
                    var result = NETClient.QueryRecordFile(
                        loginId,
                        channel.Number,
                        EM_QUERY_RECORD_TYPE.ALL,//The search supports all video types by default.
                        startDate,
                        endDate,
                        null,
                        ref netRecordFileInfoArray,
                        ref netFileCount,
                        queryTimeout,
                        true);

                    if (result && netFileCount > 0)
                    {
                        return netRecordFileInfoArray;
                    }
                }
                return null;
            }, CameraTaskType.GetRecordFileList, IntPtr.Zero, 0);
        }

        /// <summary>
        /// Reports a hit when any non-zero selected cell has the same value in the motion matrix.
        /// Every row is scanned up to the first row's length, so motionMatrix must be at least as
        /// large as selectedSquares in both directions.
        /// </summary>
        private bool HasMotionInSelectedSquares(byte[][] selectedSquares, byte[][] motionMatrix)
        {
            for (int i = 0; i < selectedSquares.Length; i++)
            {
                for (int j = 0; j < selectedSquares[0].Length; j++)
                {
                    if (selectedSquares[i][j] != 0 && motionMatrix[i][j] == selectedSquares[i][j])
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Continues after the record-file query. A faulted or null result gives an empty list;
        /// otherwise each listed file gets one search, and each motion frame found becomes an
        /// entry, or the file gets one IsRecordFileOnly entry.
        /// </summary>
        public Task<List<MotionDetectionInformation>> GetSmartSearchFrames(Channel channel, DateTime startDate, DateTime endDate, CancellationToken cancellationToken)
        {
            return GetNetRecordFiles(channel, startDate, endDate).ContinueWith(o =>
            {
                var result = new List<MotionDetectionInformation>();
                if (o.IsCompleted && !o.IsFaulted && o.Result != null)
                {
                    // Failures are collected as flags per call and logged once each after the
                    // loop, so a search over many files writes at most three error lines.
                    var handlerNotOpened = false;
                    var framesNotFound = false;
                    var handlerNotClosed = false;
                    var netRecordFileInfoArray = o.Result;
                    // Only alarm and event files are passed as file types; the result is indexed
                    // with the same i as the raw array, so both lists are expected to line up by
                    // position.
                    var recordFiles = ProcessRecordFiles(channel, netRecordFileInfoArray, netRecordFileInfoArray.Length, new List<RecordFileType> { RecordFileType.Alarm, RecordFileType.Event });

                    for (var i = 0; i < netRecordFileInfoArray.Length; i++)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                        }
                        if (string.IsNullOrWhiteSpace(netRecordFileInfoArray[i].filename))
                        {
                            break;
                        }

                        // The login is looked up again for every file, so a device that logs out
                        // during the loop makes the remaining files be skipped quietly.
                        if (deviceSDKIdMap.TryGetValue(channel.DeviceId, out var loginId) && loginId != IntPtr.Zero)
                        {
                            var handle = OpenSmartSearchHandle(channel, netRecordFileInfoArray[i], loginId);
                            if (handle != IntPtr.Zero)
                            {
                                // 2000 frame slots, each with its own motion buffer, are allocated
                                // per file and released in the finally block, including when
                                // cancellation throws.
                                var frameInfoArray = new NET_FILE_FRAME_INFO[2000];
                                var frameInfoPointer = Marshal.AllocHGlobal(Marshal.SizeOf<NET_FILE_FRAME_INFO>() * 2000);

                                InitializeSmartSearchFrames(frameInfoArray, frameInfoPointer, 2000);

                                try
                                {
                                    if (cancellationToken.IsCancellationRequested)
                                    {
                                        // The search handle is closed before throwing so the
                                        // native search is not left open on cancellation.
                                        CloseSmartSearchHandle(handle);
                                        cancellationToken.ThrowIfCancellationRequested();
                                    }

                                    // nFramCount 0 is sent with an output capacity of 2000 frames,
                                    // and the SDK reports in nRetFramCount how many frames it
                                    // filled.
                                    var pParam = new NET_IN_FINDNEXT_FRAMEINFO_PRAM()
                                    {
                                        dwSize = (ushort)Marshal.SizeOf<NET_IN_FINDNEXT_FRAMEINFO_PRAM>(),
                                        nFramCount = 0
                                    };

                                    var pOutParam = new NET_OUT_FINDNEXT_FRAMEINFO_PRAM()
                                    {
                                        pFramInfos = frameInfoPointer,
                                        nMaxFramCount = 2000,
                                        nRetFramCount = 0
                                    };
                                    pOutParam.dwSize = (uint)Marshal.SizeOf<NET_OUT_FINDNEXT_FRAMEINFO_PRAM>();

                                    // Only one batch is fetched per file, with a 1000 ms timeout;
                                    // frames beyond the first batch of 2000 are not read.
                                    var findNextResult = NetSDKClass.CLIENT_FindNextFrameInfo(handle, ref pParam, ref pOutParam, 1000);

                                    if (findNextResult)
                                    {
                                        var frameInfoOutputs = new NET_FILE_FRAME_INFO[pOutParam.nRetFramCount];
                                        var motionFrames = new NET_MOTION_FRAME_INFO[pOutParam.nRetFramCount];

                                        ParseSmartSearchOutput(frameInfoOutputs, motionFrames, pOutParam);

                                        // NOTE : To support that a record file could not have motions,
                                        // we are setting the RecordFile with no motion detection.
                                        // On cases such as evidence discard per video file, we need the
                                        // RecordFile with only one motion which has no motion square(s) and time informed.
                                        if (motionFrames.Count() == 0)
                                        {
                                            result.Add(new MotionDetectionInformation { IsRecordFileOnly = true, RecordFile = recordFiles[i] });
                                        }

                                        foreach (var motionFrame in motionFrames)
                                        {
                                            if (cancellationToken.IsCancellationRequested)
                                            {
                                                CloseSmartSearchHandle(handle);
                                                cancellationToken.ThrowIfCancellationRequested();
                                            }
                                            var motionDetectionInformation = new MotionDetectionInformation
                                            {
                                                RecordFile = recordFiles[i],
                                                IsRecordFileOnly = false,
                                                EventTime = motionFrame.stuTime.IsValidDate() ? motionFrame.stuTime.ToDateTime() : DateTime.Now,
                                                GridRows = motionFrame.nMotionRow,
                                                GridColumns = motionFrame.nMotionCol,
                                            };

                                            // NOTE : Motion Detection results are, most of the time,
                                            // set in 32x32 matrix. However, the zone is not a perfect fit 
                                            // for the screen (4:3) ratio
                                            // For instance, motionDetectionRows = 23 and motionDetectionCols = 32
                                            // To avoid that, we are removing not used quadrants of the 32x32 matrix.

                                            var byteArrayArray = MakeByteArrayArray(motionFrame.byRegion, 32, 32);
                                            // The 1024-byte region is reshaped to 32x32 and then
                                            // cut to nMotionRow by nMotionCol starting at the
                                            // origin.
                                            motionDetectionInformation.GridPosition = SliceByteMatrix(byteArrayArray, motionFrame.nMotionRow, motionFrame.nMotionCol, 0, 0);
                                            result.Add(motionDetectionInformation);
                                        }
                                    }
                                    else
                                    {
                                        // A failed fetch still records the file as
                                        // IsRecordFileOnly so the caller sees every file, and
                                        // flags the error for logging.
                                        result.Add(new MotionDetectionInformation { IsRecordFileOnly = true, RecordFile = recordFiles[i] });
                                        framesNotFound = true;
                                    }

                                    // The handle is closed on the normal path here; the
                                    // cancellation paths above close it themselves.
                                    if (!CloseSmartSearchHandle(handle))
                                    {
                                        handlerNotClosed = true;
                                    }
                                }
                                finally
                                {
                                    Marshal.FreeHGlobal(frameInfoPointer);
                                    // Frees each per-frame motion buffer set up by
                                    // InitializeSmartSearchFrames; all 2000 are freed no matter
                                    // how many frames the SDK returned.
                                    for (int frameIndex = 0; frameIndex < 2000; frameIndex++)
                                    {
                                        Marshal.FreeHGlobal(frameInfoArray[frameIndex].pFramInfo);
                                    }
                                }
                            }
                            else
                            {
                                handlerNotOpened = true;
                            }
                        }
                    }
                    if (framesNotFound)
                    {
                        logger.Error("No Smart Search frames found {0}:{1}, time interval: {2} to {3}",
                            channel.Device.AddressPortOrSerialNumber, channel.Number, startDate.ToString("yyyy/MM/dd HH:mm:ss"), endDate.ToString("yyyy/MM/dd HH:mm:ss"));
                    }

                    if (handlerNotClosed)
                    {
                        logger.Error("Couldn't close Smart Search handle {0}:{1}, time interval: {2} to {3}",
                            channel.Device.AddressPortOrSerialNumber, channel.Number, startDate.ToString("yyyy/MM/dd HH:mm:ss"), endDate.ToString("yyyy/MM/dd HH:mm:ss"));
                    }

                    if (handlerNotOpened)
                    {
                        logger.Error("Couldn't open handle to perform Smart Search {0}:{1}, time interval: {2} to {3}",
                            channel.Device.AddressPortOrSerialNumber, channel.Number, startDate.ToString("yyyy/MM/dd HH:mm:ss"), endDate.ToString("yyyy/MM/dd HH:mm:ss"));
                    }
                }
                return result;
            });
        }

        /// <summary>
        /// Blocks the calling thread until playback for the channel has a port and that port
        /// appears in playPortCompletedPlotMap, then returns an already completed task.
        /// Cancellation before the loop throws; cancellation while waiting returns a canceled task.
        /// </summary>
        public Task WaitReproductionStarted(Channel channel, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }
            var shouldSearchStartReproduction = true;
            // Until the channel has a playback handle with a port, this loop repeats without
            // sleeping, checking cancellation on each pass.
            while (shouldSearchStartReproduction)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return Task.FromCanceled(cancellationToken);
                }
                if (channelPlaybackHandleMap.TryGetValue(channel, out var playbackHandleInfo) && playbackHandlePlayPortMap.TryGetValue(playbackHandleInfo, out var portHandle))
                {
                    do
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            return Task.FromCanceled(cancellationToken);
                        }
                        // Polls every 50 ms for the port's completed-plot marker, which other code
                        // adds to the map.
                        Thread.Sleep(50);
                    }
                    while (!playPortCompletedPlotMap.ContainsKey(portHandle));
                    shouldSearchStartReproduction = false;
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Backward play always turns the IVS overlay off, while forward play restores the global
        /// setting; for example, forward play with the setting disabled keeps it off. Direction 1
        /// is backward and 0 forward.
        /// </summary>
        public bool ReversePlayback(IntPtr handle, bool playBackwards)
        {
            var shouldToogleIVSDrawer = !playBackwards && _systemSettings.IsIVSDrawerEventEnabled;
            if (windowHandlePlayPortMap.TryGetValue(handle, out var portHandle))
            {
                SetIvsDrawerEnable(portHandle, shouldToogleIVSDrawer);
                var result = PlaySDKClass.PLAY_SetPlayDirection(portHandle, playBackwards ? 1U : 0U);
                if (!result)
                {
                    // The error is fetched but not logged here; the caller only gets false.
                    HandlePlayError(portHandle);
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when no synchronization group exists, since there is nothing to change. A
        /// failure is logged using HandlePlayError with port 0 and returns false.
        /// </summary>
        public bool ReversePlaybackGroup(bool playBackwards)
        {
            if (_groupHandler != IntPtr.Zero)
            {
                var result = PlaySDKClass.PLAY_SetPlayGroupDirection(_groupHandler, playBackwards ? 1 : 0);
                if (!result)
                {
                    var deviceException = HandlePlayError(0);
                    logger.Error("Unable to create playback synchronization group: {0}", deviceException.ToString());
                    return false;
                }
            }
            return true;
        }
    }
}
