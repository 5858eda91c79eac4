/*
 * Part of the camera adapter that turns device data into application models. It holds converters
 * between SDK time structures, DateTime and C strings, captures still frames from a playing port,
 * and searches recordings. Photo capture maps a window handle to a play port through
 * windowHandlePlayPortMap and writes a frame to disk. If the frame's size matches neither stream
 * resolution, it is rescaled in place. Record searches run as jobs on _cameraTaskQueue and need a
 * nonzero SDK login id from deviceSDKIdMap. They page through the SDK file search with an
 * unmanaged buffer and convert raw entries with ProcessRecordFiles, while playback start and stop
 * go through the same queue with the window handle passed along.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Newtonsoft.Json.Linq;
using NLog;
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
using static ValvoTec.Core.UserState;

namespace ValvoTec.MelnevelSDK
{
	public partial class MelnevelAdapter : ICameraSDK
	{
		#region Converters

		// Method to convert a flat byte array into a 2D array (byte[][])
		private static byte[][] MakeByteArrayArray(byte[] input, int height, int width)
		{
			// Row i copies input[i*width] up to input[i*width+width-1], so input must hold at
			// least height*width bytes. With height 2 and width 3, row 1 is input[3..5], and any
			// extra trailing bytes are ignored.
			return Enumerable.Range(0, height).Select(i =>
			{
				var row = new byte[width];
				for (int j = 0; j < width; j++)
				{
					row[j] = input[i * width + j];
				}
				return row;
			}).ToArray();
		}

		/// <summary>
		/// Builds a DateTime from the SDK fields and drops wday and isdst. The DateTime constructor
		/// throws ArgumentOutOfRangeException for an impossible value such as month 0 or day 31 in
		/// April, so an unfilled structure fails here.
		/// </summary>
		private DateTime SystemTimeToDateTime(SDK_SYSTEM_TIME stLogTime)
		{
			return new DateTime(stLogTime.year, stLogTime.month, stLogTime.day, stLogTime.hour, stLogTime.minute, stLogTime.second);
		}

		/// <summary>
		/// Inverse of SystemTimeToDateTime. Milliseconds are lost, wday takes DayOfWeek numbering
		/// (Sunday 0 to Saturday 6), and isdst is always written as 0.
		/// </summary>
		private SDK_SYSTEM_TIME DateTimeToSystemTime(DateTime dateTime)
		{
			return new SDK_SYSTEM_TIME
			{
				year = dateTime.Year,
				month = dateTime.Month,
				day = dateTime.Day,
				wday = (int)dateTime.DayOfWeek,
				hour = dateTime.Hour,
				minute = dateTime.Minute,
				second = dateTime.Second,
				isdst = 0
			};
		}

		private string SystemTimeToString(SDK_SYSTEM_TIME stLogTime)
		{
			// Goes through SystemTimeToDateTime, so the same out-of-range fields throw here as
			// well.
			var dateTime = this.SystemTimeToDateTime(stLogTime);
			return dateTime.ToString("yyyy-MM-dd hh:mm:ss");
		}

		/// <summary>
		/// Copies the six date and time fields one to one; wday and isdst have no counterpart in
		/// H264_DVR_TIME and are dropped.
		/// </summary>
		private H264_DVR_TIME SystemToDvrTime(SDK_SYSTEM_TIME systemTime)
		{
			return new H264_DVR_TIME()
			{
				dwYear = systemTime.year,
				dwMonth = systemTime.month,
				dwDay = systemTime.day,
				dwHour = systemTime.hour,
				dwMinute = systemTime.minute,
				dwSecond = systemTime.second
			};
		}

		/// <summary>
		/// Builds the search bounds for H264_DVR_FindFile. Sub-second precision is dropped, so
		/// 10:15:30.900 is sent as 10:15:30.
		/// </summary>
		private H264_DVR_TIME DateTimeToDVRTime(DateTime dateTime)
		{
			return new H264_DVR_TIME()
			{
				dwYear = dateTime.Year,
				dwMonth = dateTime.Month,
				dwDay = dateTime.Day,
				dwHour = dateTime.Hour,
				dwMinute = dateTime.Minute,
				dwSecond = dateTime.Second
			};
		}

		/// <summary>
		/// Same construction as SystemTimeToDateTime for the DVR layout, with the same exceptions
		/// on impossible fields.
		/// </summary>
		private DateTime DVRTimeToDateTime(H264_DVR_TIME dvrTime) => new DateTime(dvrTime.dwYear, dvrTime.dwMonth, dvrTime.dwDay, dvrTime.dwHour, dvrTime.dwMinute, dvrTime.dwSecond);

		/// <summary>
		/// Same result as SystemTimeToDateTime; GetRecordFileList uses this one to derive the start
		/// time of the next page.
		/// </summary>
		private DateTime SystemToDateTime(SDK_SYSTEM_TIME systemTime) => new DateTime(systemTime.year, systemTime.month, systemTime.day, systemTime.hour, systemTime.minute, systemTime.second);

		private string FixString(byte[] oldValue)
		{
			// Decodes the raw bytes with Encoding.Default before cleaning, so non-ASCII bytes
			// depend on that encoding.
			string strValue = Encoding.Default.GetString(oldValue);
			return this.FixString(strValue);
		}

		private string FixString(char[] oldValue)
		{
			// Wraps the whole char array, NUL padding included, and leaves the cutting to
			// FixString(string).
			string strValue = new string(oldValue);
			return this.FixString(strValue);
		}
		private string FixString(char[] oldValue, int finalSize)
		{
			string strValue = new string(oldValue);
			// PadRight only lengthens. A cleaned string of 3 chars with finalSize 108 comes back
			// as 108 chars ending in 105 NULs, while one already 108 or longer is returned as is.
			return this.FixString(strValue).PadRight(finalSize, '\0');
		}
		private string FixString(string oldValue)
		{
			// Keeps only the text before the first NUL, then strips surrounding whitespace. So
			// "cam 1" followed by a space, a newline, a NUL and leftover bytes reduces to "cam 1",
			// and a string with no NUL is kept whole before trimming.
			var stopIndex = oldValue.Contains('\0') ? oldValue.IndexOf('\0') : oldValue.Length;
			return oldValue.Substring(0, stopIndex).Trim().TrimEnd(new char[1] { '\0' }).TrimEnd(new char[1] { '\n' });
		}
		#endregion

		public Task<bool> IsP2pActive(long deviceId)
		{
			// Runs the P2P check on a thread-pool thread so the caller is not blocked by _p2pSDK.
			return Task.Factory.StartNew(() => _p2pSDK.P2pIsActive(deviceId));
		}

		/// <summary>
		/// disconnects the device, call this method to Disconnect device asynchronously
		/// </summary>
		/// <param name="device"></param>
		/// <returns></returns>
		public Task<Device> DisconnectionDeviceAsync(Device device)
		{
			return this.DisconnectDeviceAsync(device);
		}

		public bool PingDevice(long Id)
		{
			// Reads only the local login map and makes no network call. True means the device has
			// a nonzero SDK id; an unknown id and an id stored as 0 both give false.
			if (deviceSDKIdMap.TryGetValue(Id, out var deviceSDKId))
			{
				if (deviceSDKId == 0)
				{
					return false;
				}

				return true;
			}

			return false;
		}

		public Task UpdateAlarmInputAttributesAsync(Device device)
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Activa el manejo de eventos IVS para el canal
		/// </summary>
		public void StartListenIVS(Device device, IvsTrigger trigger)
		{
		}

		/// <summary>
		/// Desactiva el manejo de eventos IVS para el canal
		/// </summary>
		public void StopListenIVS(Device device, IvsTrigger trigger)
		{
		}

		public List<UnauthorizedRegisterAttempt> GetUnauthorizedRegisterAttempts()
		{
			return null;
		}

		public void ClearUnauthorizedRegisterAttempts()
		{
		}

		public void RemoveUnauthorizedRegisterByItem(UnauthorizedRegisterAttempt unauthorizedRegister)
		{
		}

		public void SetPendingRegisterDevice(AutoRegisterDeviceModel device)
		{
		}

		public bool ReversePlaybackGroup(bool isPlayBackwards)
		{
			return false;
		}

        public event EventHandler<VideoChangedArgs> DownloadingVideoChanged;
        public event EventHandler ConvertingVideoChanged;

        #region Fotos
        /// <summary>
        /// Calls GetPlayedTime to get the current time on the player
		/// Calls CatchPic to get the snap of the camera
		/// Generates a Photo with the catched picture as ImageSrc 
		/// </summary>
		/// <param name="handle">Window where the video is playing</param>
		/// <returns>The Photo generated</returns>
		public Photo CreatePhoto(IntPtr handle, Channel channel, string basePath)
        {
            Photo photo = new Photo();

            // Only windows registered in windowHandlePlayPortMap have a play port. Any other
            // handle raises DeviceException with the key "NoVideo" instead of returning null.
            if (windowHandlePlayPortMap.TryGetValue(handle, out long nPort))
            {
                return this.CreatePhoto(nPort, channel, basePath);
            }

            throw new DeviceException("NoVideo");
        }

        /// <summary>
        /// Calls GetPlayedTime to get the current time on the player
        /// Calls CatchPic to get the snap of the camera
        /// Generates a Photo with the catched picture as ImageSrc 
        /// </summary>
        /// <param name="portHandle">Port where the video is playing</param>
        /// <returns>The Photo generated</returns>
        private Photo CreatePhoto(long portHandle, Channel channel, string basePath)
        {
            Photo photo = new Photo();
            DateTime now;

            try
            {
                // The played time sets the photo's timestamp and file path. A nonzero value is
                // added to DateTime's zero point (1 January of year 1), so 90 seconds gives
                // 00:01:30 on that day, while 0 falls back to the local clock.
                var seconds = PlaySDKClass.H264_PLAY_GetPlayedTime(portHandle);
                if (seconds != 0)
                {
                    now = new DateTime().AddSeconds(seconds);
                }
                else
                {
                    now = DateTime.Now;
                }
            }
            catch(Exception ex)
            {
                // Any exception from the player is logged and replaced by the exception
                // HandleDeviceError returns for the channel's device.
                logger.Error(ex, "Failed to get photo details on CreatePhoto");
                throw this.HandleDeviceError(channel.Device);
            }

            var imagePath = FileUtils.GetFilePath(channel, basePath, now, "bmp");

            // A false return from the capture call aborts before any Photo field is filled, with
            // the same device error as above.
            if (!PlaySDKClass.H264_PLAY_CatchPic(portHandle, imagePath, 1))
            {
                throw this.HandleDeviceError(channel.Device);
            }

            try
            {
                photo.Name = FileUtils.GetFileName(imagePath);
                photo.ImageSrc = imagePath;
                photo.CreatedAt = now;
                photo.Channel = channel;
                // LoggedUser comes from the statically imported UserState, so the owner is whoever
                // is logged in at capture time.
                photo.Owner = LoggedUser.UserName;

                // Image.FromFile keeps the file locked until it is disposed, which is why img is
                // disposed before File.Delete below.
                System.Drawing.Image img = System.Drawing.Image.FromFile(imagePath);
                int width = channel.MainWidth;
                int height = channel.MainHeight;

                bool ImageResolutionIsDifferent = false;
                // A capture that matches either the main or the extra resolution is kept
                // unchanged, and Width and Height are then left unset on the photo.
                bool ImageResolutionIsMain = (img.Height == channel.MainHeight && img.Width == channel.MainWidth);
                bool ImageResolutionIsExtra = (img.Height == channel.ExtraHeight && img.Width == channel.ExtraWidth);
                if (!ImageResolutionIsMain && !ImageResolutionIsExtra)
                {
                    ImageResolutionIsDifferent = true;
                    // Target size for a mismatched capture: if either side equals the main
                    // stream's, rescale to main, otherwise to extra. With main 1920x1080 and extra
                    // 704x576, a 1920x1088 capture becomes 1920x1080 and a 640x480 one becomes
                    // 704x576.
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

                if (ImageResolutionIsDifferent)
                {
                    // Scales the whole capture into the target rectangle with bicubic
                    // interpolation, without keeping the aspect ratio.
                    Bitmap bitmap = new Bitmap(width, height);
                    Graphics gfx = Graphics.FromImage(bitmap);
                    gfx.SmoothingMode = SmoothingMode.AntiAlias;
                    gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    gfx.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    gfx.DrawImage(img, new Rectangle(0, 0, width, height));
                    gfx.Dispose();
                    img.Dispose();
                    // The original file is deleted and the rescaled bitmap is written as BMP under
                    // the same path, so ImageSrc stays valid.
                    File.Delete(imagePath);
                    bitmap.Save(imagePath, ImageFormat.Bmp);
                    photo.Width = width;
                    photo.Height = height;
                    bitmap.Dispose();
                }
                img.Dispose();
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Failed to create photo on CreatePhoto");
                throw this.HandleDeviceError(channel.Device);
            }


            return photo;
        }
        public async Task<List<string>> CreateTriplePhotos(IntPtr handle, Channel channel, string basePath)
        {
            // Unlike CreatePhoto, an unknown handle gives null here rather than an exception.
            if (windowHandlePlayPortMap.TryGetValue(handle, out long nPort))
            {
                var result = new List<string>();
                // Three JPEG frames are taken about two seconds apart. The first is captured on
                // the calling thread and the later ones inside ContinueWith on the thread pool; a
                // failed capture adds null instead of shortening the list.
                result.Add(GetJPEGPicture(nPort, channel, basePath));

                string url = await Task.Delay(2000).ContinueWith(task => GetJPEGPicture(nPort, channel, basePath));
                result.Add(url);

                string url2 = await Task.Delay(2000).ContinueWith(nexttask => GetJPEGPicture(nPort, channel, basePath));
                result.Add(url2);
                return result;
            }
            return null;
        }

        private string GetJPEGPicture(long portHandle, Channel channel, string basePath)
        {
            // Timestamped with the local clock at capture, not with the played time CreatePhoto
            // uses. Returns null rather than throwing when the capture fails.
            var imagePath = FileUtils.GetFilePath(channel, basePath, DateTime.Now, "jpg");
            if (!PlaySDKClass.H264_PLAY_CatchPic(portHandle, imagePath, 1))
            {
                return null;
            }
            return imagePath;
        }
        #endregion

        #region Vídeos
        public Video StartManualRecording(Channel channel, string filePath, string fileName, StreamType streamType, Action videoReadyCallback = null)
        {
            return null;
        }
        public void StopManualRecording(Video video)
        {
            return;
        }

        public async Task<Video> StartPlaybackDownloadByTime(Device device, Channel channel, DateTime startDate, DateTime endDate, StreamType streamType, string filePath, string fileName)
        {
            return null;
        }

        public Task<bool> StopDownloadPlayback(Video video)
        {
            return Task.Factory.StartNew(() => { return false; });
        }

        public bool ConvertDavToMP4(Video video, string sourcePath, string destinationPath, CancellationToken cancellationToken)
        {
            return false;
        }

        public bool ConvertDavToMP4(List<Video> sourceVideos, Video destinationVideo, CancellationToken cancellationToken, out bool isCanceled)
        {
            isCanceled = true;
            return false;
        }

        private bool ConversionCleanup(Video video, FileStream fileStream)
        {
            return false;
        }

        #endregion

        #region  Historial de eventos

        private List<SDK_File_Type> RecordToFileTypeList(List<RecordFileType> recordFileTypes)
        {
            List<SDK_File_Type> sdkFileList = new List<SDK_File_Type>();
            // Expands each application type into SDK search types, with Regular covering regular,
            // manual and key recordings; other values add nothing. Duplicates are not removed, so
            // Regular given twice queues six searches, and an empty input queues none.
            foreach (var recordFileType in recordFileTypes)
            {
                if (recordFileType == RecordFileType.Regular)
                {
                    sdkFileList.AddRange(new List<SDK_File_Type>() { SDK_File_Type.SDK_RECORD_REGULAR, SDK_File_Type.SDK_RECORD_MANUAL , SDK_File_Type.SDK_RECORD_KEY});
                }
                else if (recordFileType == RecordFileType.Alarm)
                {
                    sdkFileList.Add(SDK_File_Type.SDK_RECORD_ALARM);
                }
                else if (recordFileType == RecordFileType.Detect)
                {
                    sdkFileList.Add(SDK_File_Type.SDK_RECORD_DETECT);
                }
            }
            return sdkFileList;
        }

        private RecordFileType FileToRecordType(SDK_File_Type fileType)
        {
            // Inverse of RecordToFileTypeList; any SDK type outside the three mapped groups is
            // reported as Regular.
            if (fileType == SDK_File_Type.SDK_RECORD_REGULAR || fileType == SDK_File_Type.SDK_RECORD_MANUAL || fileType == SDK_File_Type.SDK_RECORD_KEY)
            {
                return RecordFileType.Regular;
            }
            else if (fileType == SDK_File_Type.SDK_RECORD_ALARM)
            {
                return RecordFileType.Alarm;
            }
            else if (fileType == SDK_File_Type.SDK_RECORD_DETECT)
            {
                return RecordFileType.Detect;
            }
            return RecordFileType.Regular;
        }

        private Tuple<int, int> ChannelToMask(int channelNumber)
        {
            long mask = 1;
            if (channelNumber == 0)
            {
                // All channels
                mask = 0;
            }
            else
            {
                // Channel numbers are 1-based: channel 3 sets bit 2, giving mask 4 and the pair
                // (4, 0), while channel 0 yields (0, 0).
                mask = 1 << (channelNumber - 1);
            }
            // Splits the 64-bit mask into its low and high 32-bit words.
            int lowHalf = (int)(mask & 0xFFFFFFFF);
            int highHalf = (int)(mask >> 32);

            return new Tuple<int, int>(lowHalf, highHalf);
        }

        public Task<List<RecordFile>> GetRecordFileList(Channel channel, DateTime startDate, DateTime endDate, List<RecordFileType> recordFileTypes, CancellationToken cancellationToken, StreamType streamType = StreamType.Auto)
        {
            // Runs as a GetRecordFileList job on _cameraTaskQueue. It returns null both when the
            // device has no SDK login id (missing or 0) and when the search finds nothing, never
            // an empty list.
            return this._cameraTaskQueue.AppendTask<List<RecordFile>>(() =>
            {
                List<ValvoTec.Model.RecordFile> RecordList = null;
                if (!this.deviceSDKIdMap.TryGetValue(channel.Device.Id, out long nSDKId) || nSDKId == 0)
                    return null;

                int nRecordFileCount = 0;
                IntPtr malloc = IntPtr.Zero;
                // Room for 64 entries. The 64 passed to H264_DVR_FindFile and the cap on
                // returnCount must match this size, because entries are read straight out of the
                // buffer.
                int nBufferLen = Marshal.SizeOf(typeof(H264_DVR_FILE_DATA)) * 64;
                List<Tuple<H264_DVR_FILE_DATA, SDK_File_Type>> allResultsList = new List<Tuple<H264_DVR_FILE_DATA, SDK_File_Type>>();
                // Cancellation is checked only before and after the whole search, not between
                // pages or stream types, so a cancel waits for all running SDK calls.
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }
                List<StreamType> currentStreamTypeList = new List<StreamType>();
                // Auto searches the main stream, then the sub stream, and each hit is tagged with
                // the stream it was found in.
                if (streamType == StreamType.Auto)
                {
                    currentStreamTypeList.Add(StreamType.Main);
                    currentStreamTypeList.Add(StreamType.Sub);
                }
                else
                {
                    currentStreamTypeList.Add(streamType);
                }
                try
                {
                    malloc = Marshal.AllocHGlobal(nBufferLen);
                    if (malloc != IntPtr.Zero)
                    {
                        foreach (StreamType currentStreamType in currentStreamTypeList)
                        {
                            foreach (SDK_File_Type sdkRecordFile in this.RecordToFileTypeList(recordFileTypes))
                            {
                                // Each stream and type pair pages from the caller's startDate;
                                // only currentStartDate moves forward.
                                DateTime currentStartDate = startDate;
                                do
                                {
                                    H264_DVR_FINDINFO findinfo = new H264_DVR_FINDINFO()
                                    {
                                        nChannelN0 = channel.Number,
                                        nFileType = sdkRecordFile,
                                        startTime = this.DateTimeToDVRTime(currentStartDate),
                                        endTime = this.DateTimeToDVRTime(endDate),
                                        szFileName = new char[32],
                                        hWnd = IntPtr.Zero,
                                        StreamType = (int)currentStreamType
                                    };
                                    // nRecordFileCount alone decides how many buffer entries are
                                    // read and whether another page follows.
                                    NetSDKClass.H264_DVR_FindFile
                                    (
                                        nSDKId,
                                        ref findinfo,
                                        malloc,
                                        64,
                                        ref nRecordFileCount,
                                        10000
                                    );

                                    // Clamps the count to the buffer's 64 slots, so reading never
                                    // goes past the allocation even if a larger count is reported.
                                    var returnCount = nRecordFileCount <= 64 ? nRecordFileCount : 64;
                                    // offset from last record: a later page of this type's search starts with it
                                    for (int i = currentStartDate == startDate ? 0 : 1; i < returnCount; i++)
                                    {
                                        // Entry i sits i struct sizes from the buffer start. With
                                        // 64 results, record 64's begin time becomes the next
                                        // start, and slot 0 of that next page, the same record, is
                                        // skipped.
                                        H264_DVR_FILE_DATA fileInfo = (H264_DVR_FILE_DATA)Marshal.PtrToStructure(IntPtr.Add(malloc, Marshal.SizeOf(typeof(H264_DVR_FILE_DATA)) * i), typeof(H264_DVR_FILE_DATA));
                                        // Overwrites the stream field with the stream just
                                        // searched, so ProcessRecordFiles passes it on.
                                        fileInfo.StreamType = (int)currentStreamType;
                                        allResultsList.Add(new Tuple<H264_DVR_FILE_DATA, SDK_File_Type>(fileInfo, sdkRecordFile));
                                    }
                                    if (returnCount > 0)
                                    {
                                        // The next page starts where the last collected record
                                        // begins. The end date stays fixed.
                                        currentStartDate = this.SystemToDateTime(allResultsList.Last().Item1.stBeginTime);
                                    }
                                    // Only a full buffer asks for a next page: a page from the last
                                    // begin holds again the recordings that overlap it, so two that
                                    // overlap kept the search going forever.
                                } while (nRecordFileCount >= 64);
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even if the SDK call or marshalling throws, so the unmanaged buffer is
                    // released on every path.
                    Marshal.FreeHGlobal(malloc);
                }
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }
                if (allResultsList.Count > 0)
                {
                    RecordList = this.ProcessRecordFiles(channel, allResultsList);
                }
                return RecordList;
            }, CameraTaskType.GetRecordFileList);
        }

        public Task<List<DateTime>> GetDateListWithRecords(Channel channel, DateTime startDate, DateTime endDate, List<RecordFileType> recordFileTypes, CancellationToken cancellationToken, List<DateTime> bypassDateList)
        {
            return this._cameraTaskQueue.AppendTask<List<DateTime>>(() =>
            {
                // Same queue job type and login check as GetRecordFileList. Here null means only
                // that the device has no SDK id, since an empty search returns an empty list.
                if (!this.deviceSDKIdMap.TryGetValue(channel.Device.Id, out long nSDKId) || nSDKId == 0)
                    return null;

                int nRecordFileCount = 0;
                // Midnight of tomorrow in local time; days on or after it are skipped without a
                // device call.
                DateTime tomorrow = DateTime.Now.AddDays(1).Date;
                IntPtr malloc = IntPtr.Zero;
                // Room for a single entry, because the query only needs to know whether a day has
                // any recording; max count 1 is passed below.
                int nBufferLen = Marshal.SizeOf(typeof(H264_DVR_FILE_DATA));
                List<DateTime> datesWithRecords = new List<DateTime>() { };
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }
                try
                {
                    malloc = Marshal.AllocHGlobal(nBufferLen);
                    if (malloc != IntPtr.Zero)
                    {
                        // Days are checked per SDK type and added without deduplication, so a day
                        // with both regular and manual recordings appears twice when Regular is
                        // requested.
                        foreach (var sdkRecordFile in this.RecordToFileTypeList(recordFileTypes))
                        {
                            DateTime day = startDate.Date;
                            // Walks from midnight to midnight and includes both end dates. A start
                            // of Monday 15:00 and an end of Wednesday 09:00 query Monday, Tuesday
                            // and Wednesday, each from its midnight to the next.
                            while (day.CompareTo(endDate.Date) <= 0)
                            {
                                // Days already known to the caller are not queried again. day is
                                // always midnight, so bypass entries only match if they are
                                // date-only values.
                                if (bypassDateList == null || !bypassDateList.Contains(day))
                                {
                                    if (day < tomorrow)
                                    {
                                        var nextDay = day.AddDays(1);
                                        H264_DVR_FINDINFO findinfo = new H264_DVR_FINDINFO()
                                        {
                                            nChannelN0 = channel.Number,
                                            nFileType = sdkRecordFile,
                                            startTime = this.DateTimeToDVRTime(day),
                                            endTime = this.DateTimeToDVRTime(nextDay),
                                            szFileName = new char[32],
                                            hWnd = IntPtr.Zero,
                                            StreamType = 0
                                        };
                                        NetSDKClass.H264_DVR_FindFile
                                        (
                                            nSDKId,
                                            ref findinfo,
                                            malloc,
                                            1,
                                            ref nRecordFileCount,
                                            5000
                                        );
                                        // Checked after every day's query, so a cancel takes
                                        // effect after at most one more SDK call.
                                        if (cancellationToken.IsCancellationRequested)
                                        {
                                            cancellationToken.ThrowIfCancellationRequested();
                                        }
                                        if (nRecordFileCount > 0)
                                        {
                                            datesWithRecords.Add(day);
                                        }
                                    }
                                }
                                day = day.AddDays(1);
                            }
                        }
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(malloc);
                }
                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }
                return datesWithRecords;
            }, CameraTaskType.GetRecordFileList);
        }

        private List<RecordFile> ProcessRecordFiles(Channel channel, List<Tuple<H264_DVR_FILE_DATA, SDK_File_Type>> tupleList)
        {
            var RecordList = new List<RecordFile>();
            foreach (var item in tupleList)
            {
                H264_DVR_FILE_DATA recordFile = item.Item1;
                SDK_File_Type recordType = item.Item2;
                // Maps raw SDK entries to RecordFile in input order, with no sorting or
                // deduplication. ChannelNumber comes from the entry's own ch field, not from
                // channel.Number, and the search's SDK type is turned back into a RecordFileType.
                // FileName is cleaned, then padded with NULs to 108 chars.
                ValvoTec.Model.RecordFile file = new ValvoTec.Model.RecordFile()
                {
                    ChannelName = channel.Name,
                    FileSize = (uint)recordFile.size,
                    ChannelNumber = (uint)recordFile.ch,
                    StartDate = this.SystemTimeToDateTime(recordFile.stBeginTime),
                    EndDate = this.SystemTimeToDateTime(recordFile.stEndTime),
                    RecordFileType = FileToRecordType(recordType),
                    StreamType = recordFile.StreamType,
                    FileName = this.FixString(recordFile.sFileName, 108)
                };
                RecordList.Add(file);
            }
            return RecordList;
        }

        public Task StartExternalPlayback(IntPtr handle, Channel channel, DateTime startDate, DateTime endDate, List<RecordFile> recordFiles, FisheyeParameters fisheyeParameters = null, bool isPlayingBackwards = true, StreamType streamType = StreamType.Auto, Action<DateTime> UpdateTimeCallback = null)
        {
            // Queued as a StartPlayback job carrying the window handle; the work itself is
            // StartExternalPlaybackSync, run by the queue.
            return this._cameraTaskQueue.AppendTask(() =>
            {
                this.StartExternalPlaybackSync(handle,channel,startDate,endDate,recordFiles, fisheyeParameters, isPlayingBackwards, streamType,UpdateTimeCallback);
                return;
            }, CameraTaskType.StartPlayback, handle);
        }


        public Task StopExternalPlayback(Channel channel, IntPtr handle)
        {
            // Queued like StartExternalPlayback but as a StopPlayback job for the same handle, so
            // ordering against earlier jobs is left to _cameraTaskQueue.
            return this._cameraTaskQueue.AppendTask(() =>
            {
                this.StopExternalPlaybackSync(channel,handle);
                return;
            }, CameraTaskType.StopPlayback, handle, 10000);//10 seconds
        }
        #endregion


    }



}
