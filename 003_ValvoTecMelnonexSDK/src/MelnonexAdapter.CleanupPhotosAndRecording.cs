/*
 * Manages the camera SDK session's long-running work: shutdown, snapshots from playback ports,
 * manual recording from open live streams, time-range downloads, DAV-to-MP4 conversion, the list
 * of unauthorized auto-register attempts, and helpers that marshal native buffers. The methods
 * share handle-keyed dictionaries: live-stream handles per channel (main and extra), download
 * handles mapped to videos, recordings keyed by channel id and by video, and play ports keyed by
 * window handle. Recording requires that StartManualRecording finds a live-stream handle opened
 * earlier for the channel, and StopManualRecording finds the recording again through the
 * video-to-stream-type map. CleanupSDK unwinds every tracked activity before disconnecting devices
 * and releasing the native clients.
 */
using Autofac;
using MoreLinq;
using NetSDKCS;
using Newtonsoft.Json;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Utils;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Utils;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Channel = ValvoTec.Model.Devices.Channel;
using Fisheye_DewarpType = NetSDKCS.Fisheye_DewarpType;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// In this part it is raised through OnDownloadingVideoChanged with RecordingCancelled,
        /// both by CleanupSDK for downloads and recordings and by StopDownloadPlayback.
        /// </summary>
        public event EventHandler<VideoChangedArgs> DownloadingVideoChanged;
        /// <summary>
        /// ConvertDavToMP4 raises it with the video as sender after each chunk it feeds to the
        /// converter, and again when an IOException ends the conversion.
        /// </summary>
        public event EventHandler ConvertingVideoChanged;
        
        /// <summary>
        /// Teardown order: the camera task queue is disposed first, then the plate-image downloads,
        /// playback downloads, live plays, recordings, fisheye parameters and play ports are
        /// stopped. Only after that do the disconnect and native cleanup run, so no tracked handle
        /// is still in use when the SDK is released.
        /// </summary>
        public void CleanupSDK()
        {
            _cameraTaskQueue.Dispose();
            foreach (var download in _downloadHandleToLPREvent)
            {
                // The plate image is deleted only when the native stop succeeds. On failure the
                // error is logged and the file is left on disk.
                bool stopped = NetSDKClass.CLIENT_StopDownloadMediaFile(download.Key);
                if (!stopped)
                {
                    logger.Error(NETClient.GetLastError());
                    continue;
                }
                if (File.Exists(download.Value.PlateImage))
                    File.Delete(download.Value.PlateImage);
            }

            foreach (var download in _downloadingHandleToVideoMap)
            {
                var stopped = NETClient.StopDownload(download.Key);
                // The cancellation event is raised before the stop result is checked, so listeners
                // hear about every tracked download even if the native stop fails.
                OnDownloadingVideoChanged(this, new VideoChangedArgs(download.Value, VideoChangedType.RecordingCancelled));
                if (!stopped)
                {
                    logger.Error(NETClient.GetLastError());
                }
            }

            foreach (var realHandle in realHandlePlayPortMap)
            {
                NETClient.StopRealPlay(realHandle.Key);
                // Registering a null callback with a zero user pointer detaches the raw-data
                // callback for this handle after playback stops.
                NETClient.SetRealDataCallBack(realHandle.Key, null, IntPtr.Zero, EM_REALDATA_FLAG.RAW_DATA);
            }

            foreach (var videoRecording in _videoRecordingMap)
            {
                var stopped = false;
                var video = videoRecording.Value;
                if (video.Channel != null)
                {
                    // A recording may sit on either stream, so the main-stream map is tried first
                    // and the extra-stream map second. With no channel or no handle, stopped stays
                    // false and the last SDK error is logged.
                    if (channelRealHandleMap.TryGetValue(video.Channel.Id, out IntPtr realHandle) || channelRealHandleExtraMap.TryGetValue(video.Channel.Id, out realHandle))
                    {
                       stopped = NETClient.StopSaveRealData(realHandle);
                    }
                }
                
                // The video is marked finished whatever the stop result, so listeners see it as
                // complete and no longer recording.
                video.IsRecording = false;
                video.IsDownloadComplete = true;
                OnDownloadingVideoChanged(this, new VideoChangedArgs(video, VideoChangedType.RecordingCancelled));
                if (!stopped)
                {
                    logger.Error(NETClient.GetLastError());
                }
            }

            foreach (var portFecParams in portHandleFisheyeParams)
            {
                CleanupFisheyeParameters(portFecParams.Value);
            }

            foreach (var portHandleToVideo in _playPortToVideoMap)
            {
                PlaySDKClass.PLAY_Stop(portHandleToVideo.Key);
                PlaySDKClass.PLAY_CloseFile(portHandleToVideo.Key);
            }

            // The disconnect runs on its own task and blocks that task through .Result.
            // _p2pSDK.Cleanup and NETClient.Cleanup run only once every device has been
            // disconnected.
            var forceCloseTask = Task.Factory.StartNew(() =>
            {
                var connectedDevices = DisconnectAllAsync().Result;
                _p2pSDK.Cleanup();
                NETClient.Cleanup();
            });
            // Waits for whichever finishes first, so CleanupSDK returns after at most about 30
            // seconds. If the disconnect hangs, the task keeps running in the background.
            Task.WaitAny(forceCloseTask, Task.Delay(30000));
        }

        public void OnStatusChanged(object sender, UniqueAccountStatusChangeEventArgs e)
        {
            _uniqueAccountConnectionStatus = e.Status;
        }

        protected virtual void OnChannelChanged(object sender, ChannelChangedEventArgs e)
        {
            _logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{e.Channel.Device.Name}|{e.Channel.Device.AddressPortOrSerialNumber}# OnChannelChanged called for device, Channel {e.Channel.Name} with operation {e.DataOperationType} ");
            ChannelChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Counts window-to-play-port entries under _streamLock, so the count does not race with
        /// code that adds or removes streams under the same lock.
        /// </summary>
        private int GetOpenStreams()
        {
            lock (_streamLock)
            {
                return windowHandlePlayPortMap.Count; // Return the count of streams in the dictionary
            }
        }

        /// <summary>
        /// The caller must make sure pBuf points to at least length readable bytes, because
        /// Marshal.Copy reads exactly that many.
        /// </summary>
        private byte[] ConvertByteArray(IntPtr pBuf, int length)
        {
            byte[] bytes = new byte[length];
            Marshal.Copy(pBuf, bytes, 0, length);
            return bytes;
        }

        /// <summary>
        /// Reads numItems consecutive structs of T from native memory. It copies the whole block,
        /// splits it into one row per item, then marshals each row through a single scratch buffer.
        /// Example: a 16-byte T with numItems 3 copies 48 bytes into 3 rows of 16. A zero pointer,
        /// or any exception, yields an empty list, because items is only replaced after ToList
        /// completes.
        /// </summary>
        private List<T> PtrToArray<T>(IntPtr ptr, int numItems)
        {
            List<T> items = new List<T>();
            if (ptr == IntPtr.Zero)
                return items;

            try
            {
                int objSize = Marshal.SizeOf(typeof(T));
                int length = objSize * numItems;
                var byteArr = new byte[length];
                Marshal.Copy(ptr, byteArr, 0, length);
                var byteMatrix = MakeByteArrayArray(byteArr, numItems, objSize);

                // One scratch buffer serves every item: ToList runs the Select lambda
                // sequentially, copying each row in and marshalling it out before the next. The
                // buffer is freed only after the whole list is built.
                var objPtr = Marshal.AllocHGlobal(objSize);
                items = byteMatrix.Select(obj =>
                {
                    Marshal.Copy(obj, 0, objPtr, objSize);
                    return (T)Marshal.PtrToStructure(objPtr, typeof(T));
                }).ToList();
                Marshal.FreeHGlobal(objPtr);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error parsing pointer to array");
            }
            return items;
        }

        /// <summary>
        /// Splits a flat array into height rows of width bytes, where row i holds input[i*width]
        /// through input[i*width+width-1]. Example: six bytes, height 2, width 3 give {b0,b1,b2}
        /// and {b3,b4,b5}. Input shorter than height*width throws IndexOutOfRangeException.
        /// </summary>
        private byte[][] MakeByteArrayArray(byte[] input, int height, int width)
        {
            return Enumerable.Range(0, height).Select(i =>
            {
                var output = new byte[width];
                for (int j = 0; j < width; j++)
                {
                    output[j] = input[i * width + j];
                }
                return output;
            }).ToArray();
        }

        /// <summary>
        /// Copies a rows-by-columns block starting at (rowOffset, columnOffset). Example: rows 2,
        /// columns 3, rowOffset 1, columnOffset 2 produce input[1][2..4] and input[2][2..4]. Any
        /// out-of-range access is logged and the method returns null, so callers have to handle
        /// null.
        /// </summary>
        private byte[][] SliceByteMatrix(byte[][] input, int rows, int columns, int rowOffset = 0, int columnOffset = 0)
        {
            try
            {
                byte[][] output = new byte[rows][];
                for (int i = 0; i < rows; ++i)
                {
                    output[i] = new byte[columns];
                    Buffer.BlockCopy(input[rowOffset + i], columnOffset, output[i], 0, columns);
                }
                return output;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error Slicing ArrayArray. Make sure input's size is compatible with slicing parameters.");
            }
            return null;
        }

        private DateTime DevTimeToDateTime(NETDEVTIME devTime)
        {
            // Copies each field directly. The DateTime constructor throws
            // ArgumentOutOfRangeException for impossible values such as month 0 or day 32.
            return new DateTime((int)devTime.Year, (int)devTime.Month, (int)devTime.Day, (int)devTime.Hour, (int)devTime.Minute, (int)devTime.Second);
        }

        private string FixString(byte[] oldValue)
        {
            // Decodes with the system default code page, then trims in three steps. Trim removes
            // whitespace at both ends, though it does not treat '\0' as whitespace. The next two
            // calls strip trailing nulls and then trailing newlines. Example: "abc\n\0\0" stays
            // unchanged after Trim, becomes "abc\n", and ends as "abc". With "abc\r\n\0" the
            // result is "abc\r".
            return Encoding.Default.GetString(oldValue).Trim().TrimEnd(new char[] { '\0' }).TrimEnd(new char[] { '\n' });
        }

        /// <summary>
        /// Same block-copy and scratch-buffer steps as PtrToArray, fixed to NET_DEVICE_LOG_ITEM_EX.
        /// There is no zero-pointer check here: any exception is logged and the empty list is
        /// returned.
        /// </summary>
        List<NET_DEVICE_LOG_ITEM_EX> PtrToDeviceLogList(IntPtr ptr, int numLogs)
        {
            List<NET_DEVICE_LOG_ITEM_EX> log = new List<NET_DEVICE_LOG_ITEM_EX>();
            try
            {
                int objSize = Marshal.SizeOf(typeof(NET_DEVICE_LOG_ITEM_EX));
                int length = objSize * numLogs;
                var byteArr = new byte[length];
                Marshal.Copy(ptr, byteArr, 0, length);
                var byteMatrix = MakeByteArrayArray(byteArr, numLogs, objSize);

                var objPtr = Marshal.AllocHGlobal(objSize);
                log = byteMatrix.Select(obj =>
                {
                    Marshal.Copy(obj, 0, objPtr, objSize);
                    return (NET_DEVICE_LOG_ITEM_EX)Marshal.PtrToStructure(objPtr, typeof(NET_DEVICE_LOG_ITEM_EX));
                }).ToList();
                Marshal.FreeHGlobal(objPtr);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error parsing pointer to array of pstuInfo");
            }
            return log;
        }

        /// <summary>
        /// Opens a file search and returns how many matches the device reports. The search handle
        /// is handed back through findHandle so the caller can keep using it. The result is 0 when
        /// loginId is zero or when either native call fails; both failures go through
        /// HandleGetMediaError first.
        /// </summary>
        private int GetTotalFiles<T>(IntPtr loginId, Model.Devices.Channel channel, T queryCondition, ref IntPtr findHandle, EM_FILE_QUERY_TYPE queryType)
        {
            if (loginId == IntPtr.Zero)
            {
                return 0;
            }

            var nTotalFileCount = 0;
            IntPtr intPtr = IntPtr.Zero;
            try
            {
                // The condition is boxed and copied into unmanaged memory sized for it. The
                // finally block frees this buffer on every path, including the early returns.
                intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(queryCondition));
                // fDeleteOld is false because the buffer was just allocated and holds no earlier
                // structure whose members would need releasing.
                Marshal.StructureToPtr(queryCondition, intPtr, fDeleteOld: false);
                // Both native calls use a 1000 ms timeout.
                findHandle = NetSDKClass.CLIENT_FindFileEx(loginId, queryType, intPtr, IntPtr.Zero, 1000);
                if (findHandle == IntPtr.Zero)
                {
                    HandleGetMediaError(channel, nameof(NetSDKClass.CLIENT_FindFileEx));
                    return 0;
                }

                // If this call fails, findHandle has already been set by CLIENT_FindFileEx and
                // stays non-zero for the caller.
                if (!NetSDKClass.CLIENT_GetTotalFileCount(findHandle, out nTotalFileCount, IntPtr.Zero, 1000))
                {
                    HandleGetMediaError(channel, nameof(NetSDKClass.CLIENT_GetTotalFileCount));
                    return 0;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(intPtr);
            }

            return nTotalFileCount;
        }

        public List<UnauthorizedRegisterAttempt> GetUnauthorizedRegisterAttempts()
        {
            // Returns the live list itself, not a copy, so the caller sees every later add, update
            // or removal.
            return _unauthorizedRegisterAttempts;
        }

        public void ClearUnauthorizedRegisterAttempts()
        {
            _unauthorizedRegisterAttempts.Clear();
            // The list is passed as the event sender, so handlers can read the current attempts
            // directly from it.
            UnauthorizedRegisterAttemptsChanged?.Invoke(_unauthorizedRegisterAttempts, EventArgs.Empty);
        }

        public void RemoveUnauthorizedRegisterByItem(UnauthorizedRegisterAttempt unauthorizedRegister)
        {
            _unauthorizedRegisterAttempts.Remove(unauthorizedRegister);
            UnauthorizedRegisterAttemptsChanged?.Invoke(_unauthorizedRegisterAttempts, EventArgs.Empty);
        }

        public void SetPendingRegisterDevice(AutoRegisterDeviceModel autoregisterDeviceModel)
        {
            _pendingRegisterDevice = autoregisterDeviceModel;
        }

        /// <summary>
        /// Keeps one entry per IP in this method. A repeat IP only updates LastAttempt and
        /// UnknownDevice, without raising the change event, and the stored register id is left as
        /// it was. A new IP is appended and the event is raised.
        /// </summary>
        private void AddRegisterAttemptToUnauthorizedList(string ip, string registerId, bool unknownDevice = false)
        {
            if (_unauthorizedRegisterAttempts.Where(d => d.Ip == ip).Any())
            {
                int index = _unauthorizedRegisterAttempts.FindIndex(x => x.Ip == ip);
                _unauthorizedRegisterAttempts[index].LastAttempt = DateTime.Now;
                _unauthorizedRegisterAttempts[index].UnknownDevice = unknownDevice;
            }
            else
            {
                _unauthorizedRegisterAttempts.Add(new UnauthorizedRegisterAttempt(registerId, ip, DateTime.Now, unknownDevice));
                UnauthorizedRegisterAttemptsChanged?.Invoke(_unauthorizedRegisterAttempts, EventArgs.Empty);
            }
        }

        private void RemoveUnauthorizedRegisterAttemptByRegisterId(string registerId)
        {
            // The removal happens only when some entry with this register id is not being
            // validated. FindIndex then removes the first entry with that id.
            if (_unauthorizedRegisterAttempts.Where(d => d.RegisterId == registerId && !d.IsValidating).Any())
            {
                int index = _unauthorizedRegisterAttempts.FindIndex(x => x.RegisterId == registerId);
                _unauthorizedRegisterAttempts.RemoveAt(index);
                UnauthorizedRegisterAttemptsChanged?.Invoke(_unauthorizedRegisterAttempts, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Resolves the window handle to its play port and delegates to the port-based overload. A
        /// window with no play port throws DeviceException("NoVideo").
        /// </summary>
        public Photo CreatePhoto(IntPtr handle, Channel channel, string basePath)
        {
            var photo = new Photo();
            if (windowHandlePlayPortMap.TryGetValue(handle, out int portHandle))
            {
                return CreatePhoto(portHandle, channel, basePath);
            }

            throw new DeviceException("NoVideo");
        }

        /// <summary>
        /// Takes the timestamp from the play port, writes a BMP snapshot to a path built from
        /// channel, basePath and that time, and then fits the image to one of the channel's known
        /// resolutions. Any failure is logged and rethrown as the device error from
        /// HandleDeviceError.
        /// </summary>
        private Photo CreatePhoto(int portHandle, Channel channel, string basePath)
        {
            Photo photo = new Photo();
            DateTime dateTime;
            try
            {
                int nLenRet = 0;
                IntPtr tempIntPtr = Marshal.AllocHGlobal(1024);
                int lenTempIntPtr = 1024;
                if (PlaySDKClass.PLAY_QueryInfo(portHandle, 1, tempIntPtr, lenTempIntPtr, ref nLenRet))
                {
                    var cTime = Marshal.PtrToStructure<NET_TIME>(tempIntPtr);
                    // Falls back to local time when the query fails or the returned time is not a
                    // valid date, so the file path always has a timestamp.
                    dateTime = cTime.IsValidDate() ? cTime.ToDateTime() : DateTime.Now;
                }
                else
                {
                    dateTime = DateTime.Now;
                }
                Marshal.FreeHGlobal(tempIntPtr);
            }
            catch (Exception e)
            {
                logger.Error(e, "Failed to get photo details on CreatePhoto");
                throw HandleDeviceError(channel.Device);
            }

            var file = ValvoTec.Core.Utils.FileUtils.GetFilePath(channel, basePath, dateTime, "bmp");
            var result = PlaySDKClass.PLAY_CatchPic(portHandle, file);
            if (!result)
            {
                throw HandleDeviceError(channel.Device);
            }

            try
            {
                photo.Name = FileUtils.GetFileName(file);
                photo.ImageSrc = file;
                photo.CreatedAt = dateTime;
                photo.Channel = channel;
                photo.Owner = UserState.LoggedUser.UserName;

                // Image.FromFile keeps the file locked until the image is disposed, which is why
                // img is disposed before the file is deleted and rewritten.
                var img = System.Drawing.Image.FromFile(file);

                var width = channel.MainWidth;
                var height = channel.MainHeight;
                var resize = false;

                var sameMainWidthHeightAsCamera =
                    img.Height == channel.MainHeight && img.Width == channel.MainWidth;
                var sameExtaWidthHeightAsCamera =
                    img.Height == channel.ExtraHeight && img.Width == channel.ExtraWidth;

                // The image is resized only when it matches neither the main nor the extra
                // resolution. If height or width matches main, the target is main; otherwise it is
                // extra. Example: main 1920x1080, extra 704x576 and a 1920x1088 snapshot share the
                // main width, so it is resized to 1920x1080. A 640x480 snapshot goes to 704x576.
                if (!sameMainWidthHeightAsCamera && !sameExtaWidthHeightAsCamera)
                {
                    resize = true;
                    if (img.Height == channel.MainHeight || img.Width == channel.MainWidth)
                    {
                        width = channel.MainWidth;
                        height = channel.MainHeight;
                    }
                    else
                    {
                        width = channel.ExtraWidth;
                        height = channel.ExtraHeight;
                    }
                }

                // A zero target dimension skips resizing. photo.Width and photo.Height are set
                // only on the resize path.
                if (resize && width != 0 && height != 0)
                {
                    var bm = new Bitmap(width, height);

                    // Resize the image
                    var gs = System.Drawing.Graphics.FromImage(bm);
                    gs.SmoothingMode = SmoothingMode.AntiAlias;
                    gs.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    gs.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    gs.DrawImage(img, new Rectangle(0, 0, width, height));
                    gs.Dispose();

                    //Delete old Image
                    img.Dispose();
                    // The original file is deleted and the resized bitmap is saved under the same
                    // path, so photo.ImageSrc and photo.Name stay valid.
                    File.Delete(file);

                    //Create new image
                    bm.Save(file, ImageFormat.Bmp);
                    photo.Width = width;
                    photo.Height = height;
                    bm.Dispose();
                }
                // Releases the file lock on the path where no resize took place.
                img.Dispose();
            }
            catch (Exception e)
            {
                logger.Error(e, "Failed to create photo on CreatePhoto");
                throw HandleDeviceError(channel.Device);
            }

            return photo;
        }

        /// <summary>
        /// Takes three JPEG snapshots about 2 seconds apart, roughly 4 seconds in all, with each
        /// delayed capture running in a ContinueWith continuation. An entry is null when its
        /// capture failed. The method returns null when the window has no play port.
        /// </summary>
        public async Task<List<string>> CreateTriplePhotos(IntPtr handle, Channel channel, string basePath)
        {
            if (windowHandlePlayPortMap.TryGetValue(handle, out int portHandle))
            {
                var pictures = new List<string>();
                pictures.Add(GetJPEGPicture(portHandle, channel, basePath));
                var secondPic = await Task.Delay(2 * 1000).ContinueWith(task =>
                {
                    return GetJPEGPicture(portHandle, channel, basePath);
                });
                pictures.Add(secondPic);
                var thirdPic = await Task.Delay(2 * 1000).ContinueWith(nexttask =>
                {
                    return GetJPEGPicture(portHandle, channel, basePath);
                });
                pictures.Add(thirdPic);
                return pictures;
            }

            return null;
        }

        private string GetJPEGPicture(int portHandle, Channel channel, string basePath)
        {
            var filepath = ValvoTec.Core.Utils.FileUtils.GetFilePath(channel, basePath, DateTime.Now, "jpg");
            // The path is built from the local time at capture, so each of the triple photos gets
            // its own timestamped name. Failure returns null instead of throwing.
            var result = PlaySDKClass.PLAY_CatchPicEx(portHandle, filepath, 1);
            if (!result)
            {
                return null;
            }

            return filepath;
        }

        /// <summary>
        /// Starts saving an already open live stream to filePath. It throws MemoryLimitException
        /// when current RAM usage exceeds RAMLimit. It returns null when no live handle exists for
        /// the channel or when the SDK refuses to save. Main uses the main-stream map; any other
        /// stream type uses the extra-stream map.
        /// </summary>
        public Video StartManualRecording(Channel channel, string filePath, string fileName, StreamType streamType, Action videoReadyCallback = null)
        {
            IntPtr realHandle = IntPtr.Zero;

            long ramUsage = CpuRamUsageUtils.GetCurrentRAMUsage();
            if (ramUsage > RAMLimit)
            {
                logger.Error("RAM Limit reached. Current RAM: {0} MB", ramUsage);
                throw new MemoryLimitException("MemoryLimitExceeded");
            }

            if (streamType == StreamType.Main)
            {
                if (!channelRealHandleMap.TryGetValue(channel.Id, out realHandle))
                {
                    logger.Error("no stream open to start manual recording.");
                    return null;
                }
            }
            else
            {
                if (!channelRealHandleExtraMap.TryGetValue(channel.Id, out realHandle))
                {
                    logger.Error("no stream open to start manual recording.");
                    return null;
                }
            }

            var isRecordedSaved = NETClient.SaveRealData(realHandle, filePath);
            if (isRecordedSaved)
            {
                // Start and end both take the device clock here; StopManualRecording later
                // replaces EndDateTime with the device time at stop.
                var timeForRecording = GetDeviceTime(channel.Device);
                var video = new Video()
                {
                    Name = fileName,
                    VideoSrc = filePath,
                    ChannelName = channel.Name,
                    StartDateTime = timeForRecording,
                    EndDateTime = timeForRecording,
                    CreatedAt = DateTime.Now,
                    Channel = channel,
                    Owner = UserState.LoggedUser != null ? UserState.LoggedUser.UserName : ""
                };

                // Recordings are keyed by channel id, so a newer recording on the same channel
                // replaces this entry. The stream type is stored per video so StopManualRecording
                // can find the right handle.
                _videoRecordingMap[channel.Id] = video;
                _videoRecordingTypeMap[video] = streamType;
                if (streamType == StreamType.Main)
                {
                    channel.IsRecordingMain = true;
                }
                else
                {
                    channel.IsRecordingExtra = true;
                }
                

                // Callbacks are gathered per live-stream handle, so several recordings on the same
                // handle add to one list.
                if (videoReadyCallback != null)
                {
                    if (_realPlayVideoStartCallbacksMap.ContainsKey(realHandle))
                    {
                        _realPlayVideoStartCallbacksMap[realHandle].Add(videoReadyCallback);
                    }
                    else
                    {
                        _realPlayVideoStartCallbacksMap[realHandle] = new List<System.Action>() { videoReadyCallback };
                    }
                }

                return video;
            }

            return null;
        }

        /// <summary>
        /// Under the write lock it looks up the stream type, finds the handle (main map for Main,
        /// extra map for Sub), stops saving, drops both map entries, and finalizes the video and
        /// channel flags. An unknown video or a missing handle leaves everything unchanged.
        /// </summary>
        public void StopManualRecording(Video video)
        {
            bool shouldCloseHandle = false;
            playMultiLock.EnterWriteLock();
            StreamType streamType;
            var channel = video.Channel;
            IntPtr realHandle = IntPtr.Zero;
            try
            {
                if (_videoRecordingTypeMap.TryGetValue(video, out streamType))
                {
                    if ((streamType == StreamType.Main && channelRealHandleMap.TryGetValue(channel.Id, out realHandle))
                        || (streamType == StreamType.Sub && channelRealHandleExtraMap.TryGetValue(channel.Id, out realHandle)))
                    {
                        NETClient.StopSaveRealData(realHandle);
                        _videoRecordingMap.Remove(channel.Id);
                        _videoRecordingTypeMap.Remove(video);

                        video.IsRecording = false;
                        video.IsDownloadComplete = true;
                        // The end time comes from the device clock, matching the device time used
                        // as the start in StartManualRecording.
                        video.EndDateTime = GetDeviceTime(video.Channel.Device);
                        if (streamType == StreamType.Main)
                        {
                            video.Channel.IsRecordingMain = false;
                        }
                        else
                        {
                            video.Channel.IsRecordingExtra = false;
                        }
                        shouldCloseHandle = true;
                    }
                }
            }
            finally
            {
                playMultiLock.ExitWriteLock();
            }

            // The play handle is closed only after the write lock is released, and only when the
            // recording was found and stopped.
            if (shouldCloseHandle)
            {
                ClosePlayHandle(channel.Id, realHandle,0, streamType == StreamType.Main, false);
            }
        }
       
        /// <summary>
        /// Logs the device in first when it has no SDK login id, blocking until ConnectDevice
        /// completes. If there is still no login id, it returns an empty Video. Otherwise it sets
        /// the record stream type, starts the time-range download and registers the handle, all on
        /// a background task.
        /// </summary>
        public async Task<Video> StartPlaybackDownloadByTime(Device device, Channel channel, DateTime startDate, DateTime endDate, StreamType streamType, string filePath, string fileName)
        {
            var video = new Video();
            if (!deviceSDKIdMap.ContainsKey(device.Id))
            {
                Task.WaitAll(ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));
            }
            if (!deviceSDKIdMap.TryGetValue(device.Id, out var loginId))
            {
                return video;
            }

            await Task.Factory.StartNew(() =>
            {
                if (loginId != IntPtr.Zero)
                {
                    IntPtr inBufferPtr = Marshal.AllocHGlobal(4);
                    // Maps the requested stream to the value written into the 4-byte buffer: Both
                    // gives 0, Sub gives 2, and anything else, such as Main, gives 1.
                    var typeValue = streamType == StreamType.Both ? 0 : streamType == StreamType.Sub ? 2 : 1;
                    Marshal.WriteInt32(inBufferPtr, 0, typeValue);
                    if (!NETClient.SetDeviceMode(loginId, EM_USEDEV_MODE.RECORD_STREAM_TYPE, inBufferPtr))
                    {
                        // The error is handled but not thrown, so the download below is still
                        // attempted.
                        HandleDeviceError(device);
                    }
                    Marshal.FreeHGlobal(inBufferPtr);

                    // A zero handle means the download did not start. The returned Video then
                    // keeps its default values, and channel.IsDownloading is left unchanged.
                    var hDownloadByTime = NETClient.DownloadByTime(loginId, channel.Number, EM_QUERY_RECORD_TYPE.ALL, startDate, endDate, filePath, _timeDownloadCallback, IntPtr.Zero);
                    if (hDownloadByTime != IntPtr.Zero)
                    {
                        video.Name = fileName;
                        video.VideoSrc = filePath;
                        video.ChannelName = channel.Name;
                        video.StartDateTime = startDate;
                        video.EndDateTime = endDate;
                        video.IsDownloading = true;
                        video.CreatedAt = DateTime.Now;
                        video.Channel = channel;
                        video.Owner = UserState.LoggedUser != null ? UserState.LoggedUser.UserName : "";
                        channel.IsDownloading = true;
                        // Registering the handle lets StopDownloadPlayback and CleanupSDK find and
                        // cancel this download later.
                        _downloadingHandleToVideoMap[hDownloadByTime] = video;
                    }
                }
            });

            return video;
        }

        public Task<bool> StopDownloadPlayback(Video video)
        {
            return Task.Factory.StartNew(() =>
            {
                // Looks up the handle by video Id. When nothing matches, FirstOrDefault returns a
                // default pair whose key is IntPtr.Zero, the ContainsKey check then fails, and the
                // task returns false.
                var hDownload = _downloadingHandleToVideoMap.FirstOrDefault(v => v.Value.Id == video.Id).Key;
                var stopped = false;
                if (_downloadingHandleToVideoMap.ContainsKey(hDownload))
                {
                    // The entry is removed before the native stop is attempted. The video is
                    // marked cancelled and the event is raised even when the stop fails.
                    _downloadingHandleToVideoMap.Remove(hDownload);
                    stopped = NETClient.StopDownload(hDownload);
                    video.IsDownloading = false;
                    video.IsDownloadCancelled = true;
                    OnDownloadingVideoChanged(this, new VideoChangedArgs(video, VideoChangedType.RecordingCancelled));
                    if (!stopped)
                    {
                        logger.Error(NETClient.GetLastError());
                    }
                }

                return stopped;
            });
        }


        /// <summary>
        /// Streams the DAV file into the MP4 converter in 1024-byte chunks and tracks progress in
        /// whole kilobytes. Example: a 2500-byte file gives TotalSize 2. Chunks of 1024, 1024 and
        /// 452 bytes add 1, 1 and 0, so ConvertedSize reaches 2. It returns false when opening or
        /// input fails, and the cleanup result on success.
        /// </summary>
        public bool ConvertDavToMP4(Video video, string sourcePath, string destinationPath, CancellationToken cancellationToken)
        {
            var result = false;
            FileStream fileStream = null;
            SCHANDLE SCConvert = SCHANDLE.SCERR_NoError;
            try
            {
                // A missing source file makes FileInfo.Length throw FileNotFoundException, an
                // IOException, so the catch below turns it into false.
                video.TotalSize = new FileInfo(sourcePath).Length / 1024;
                fileStream = new FileStream(sourcePath, FileMode.Open, FileAccess.Read);
                if (fileStream != null)
                {
                    // The destination length is passed as the path's character count.
                    if (StreamConverterClass.SC_OpenFile(SC_TYPE.SC_MP4, destinationPath, destinationPath.Length, out SCConvert) < 0)
                    {
                        ConversionCleanup(video, fileStream, SCConvert);
                        logger.Error("Open file fails");
                        return false;
                    }

                    byte[] strChBuffer = new byte[1024];
                    var numBytesRead = 0;
                    video.IsExporting = true;
                    while ((numBytesRead = fileStream.Read(strChBuffer, 0, strChBuffer.Length)) > 0)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            // On cancellation the converter and stream are cleaned up and the
                            // partial MP4 is deleted. ThrowIfCancellationRequested then throws an
                            // OperationCanceledException, which the IOException handler does not
                            // catch.
                            result = ConversionCleanup(video, fileStream, SCConvert);
                            // Cancel Convert and Delete the File
                            if (File.Exists(destinationPath))
                            {
                                File.Delete(destinationPath);
                            }
                            cancellationToken.ThrowIfCancellationRequested();
                        }

                        if (StreamConverterClass.SC_InputData(SCConvert, strChBuffer, numBytesRead) < 0)
                        {
                            ConversionCleanup(video, fileStream, SCConvert);
                            logger.Error("Input data file.");
                            return false;
                        }
                        else
                        {
                            // Integer division means only full 1024-byte chunks add to the count;
                            // the last partial chunk adds nothing.
                            video.ConvertedSize += numBytesRead / 1024;
                            OnConvertingVideoChanged(video, EventArgs.Empty);
                        }
                    }

                    result = ConversionCleanup(video, fileStream, SCConvert);
                }
            }
            catch (IOException ex)
            {
                // This path closes the stream and converter directly instead of calling
                // ConversionCleanup, then clears IsExporting and notifies listeners so progress
                // displays stop.
                fileStream?.Close();
                StreamConverterClass.SC_EndInput(SCConvert);
                StreamConverterClass.SC_Close(SCConvert);
                video.IsExporting = false;
                OnConvertingVideoChanged(video, EventArgs.Empty);
                logger.Error(ex.Message, ex);
                result = false;
            }

            return result;
        }
    }

}
