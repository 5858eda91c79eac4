/*
 * Handles recorded video on cameras reached through the native network SDK, with the play SDK and
 * a stream converter: it searches a channel's recordings, checks whether days or date spans hold
 * records, tracks record downloads, joins local source files into one MP4 output, and starts and
 * stops playback. The public device calls are queued on _cameraTaskQueue under a CameraTaskType,
 * and the Sync methods run inside those queued tasks. deviceSDKIdMap turns a device id into the
 * SDK login handle used by each query. Starting playback fills dictionaries that link channels,
 * playback handles, window handles and play ports, and stopping playback removes those entries
 * again. Download and conversion progress is reported through the DownloadingVideoChanged and
 * ConvertingVideoChanged events.
 */
using MoreLinq;
using Newtonsoft.Json;
using NetSDKCS;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Utils;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Utils;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using static ValvoTec.MelnonexSDK.Structs.PLAY_COMMAND;
using static ValvoTec.MelnonexSDK.Wrapper.PlaySDKClass;
using _Structs = NetSDKCS;
using static System.Net.Mime.MediaTypeNames;
using DeviceType = ValvoTec.Model.Devices.DeviceType;

namespace ValvoTec.MelnonexSDK
{
    /// <summary>
    /// Adapter for Melnonex Technology's camera
    /// </summary>
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Feeds every source file, in list order, into one MP4 stream converter writing to
        /// destinationVideo.VideoSrc, and raises progress events after each accepted chunk. It
        /// returns true unless the converter fails to open, a chunk is rejected, the run is
        /// cancelled or an IOException occurs. isCanceled is set on open failure, on cancellation
        /// and on IOException, but not when a chunk is rejected.
        /// </summary>
        public bool ConvertDavToMP4(List<Video> sourceVideos, Video destinationVideo, CancellationToken cancellationToken, out bool isCanceled)
        {
            string outputFile = destinationVideo.VideoSrc;
            // TotalSize and DownloadedSize are counted in whole kilobytes, so the progress the UI
            // sees is DownloadedSize measured against TotalSize.
            destinationVideo.TotalSize = 0;
            // This flag starts true and is only cleared on a failure, so despite its name a true
            // return means the export went through.
            bool anyExportFailures = true;
            isCanceled = false;

            FileStream fileStream = null;
            SCHANDLE schandle = SCHANDLE.SCERR_NoError;
            try
            {
                foreach (var sourceFile in sourceVideos)
                {
                    // Sizes use integer division per file, so a 3000-byte file adds 2 and a file
                    // under 1024 bytes adds 0. Entries with a null path are skipped here.
                    if(sourceFile.VideoSrc != null)
                        destinationVideo.TotalSize += new FileInfo(sourceFile.VideoSrc).Length / 1024;
                }
                // The converter handle from this call is used by every later SC_ call; a negative
                // result is treated as failure, and the method returns before any file is read.
                if (StreamConverterClass.SC_OpenFile(SC_TYPE.SC_MP4, outputFile, outputFile.Length, out schandle) < 0)
                {
                    logger.Error("Open file fails");
                    isCanceled = true;
                    return false;
                }

                foreach (var sourceFile in sourceVideos)
                {
                    fileStream = new FileStream(sourceFile.VideoSrc, FileMode.Open, FileAccess.Read);
                    if (fileStream != null)
                    {
                        // Files are streamed in 1024-byte chunks, and each chunk is passed to the
                        // converter as soon as it is read.
                        byte[] fileStreamBuffer = new byte[1024];
                        int count = 0;
                        while ((count = fileStream.Read(fileStreamBuffer, 0, fileStreamBuffer.Length)) > 0)
                        {
                            // On cancel the converter is closed and the partly written output file
                            // is deleted before returning, so no incomplete MP4 is left behind.
                            if (cancellationToken.IsCancellationRequested)
                            {
                                isCanceled = true;
                                fileStream.Close();
                                StreamConverterClass.SC_EndInput(schandle);
                                StreamConverterClass.SC_Close(schandle);
                                if(File.Exists(outputFile))
                                {
                                    File.Delete(outputFile);
                                }
                                return false;
                            }
                            // A rejected chunk is logged and makes the final result false, but
                            // reading goes on, so the remaining chunks are still fed to the
                            // converter.
                            if (StreamConverterClass.SC_InputData(schandle, fileStreamBuffer, count) < 0)
                            {
                                logger.Error("Input data file.");
                                anyExportFailures = false;
                            }
                            else
                            {
                                destinationVideo.IsConverting = true;
                                destinationVideo.IsDownloadComplete = false;
                                destinationVideo.IsDownloading = true;
                                // count / 1024 floors, so a final partial chunk (for example 500
                                // bytes) adds nothing; the progress therefore tends to end
                                // slightly below TotalSize.
                                destinationVideo.DownloadedSize += count / 1024;

                                // Invoke events here. 
                                OnDownloadingVideoChanged(this, new VideoChangedArgs(destinationVideo, Core.Enums.VideoChangedType.Changed));
                                OnConvertingVideoChanged(destinationVideo, EventArgs.Empty);
                            }
                        }
                        if (fileStream != null)
                        {
                            fileStream.Close();
                        }
                    }
                }

                // End of input data.
                StreamConverterClass.SC_EndInput(schandle);

                // Close to release resources
                StreamConverterClass.SC_Close(schandle);

                // These flags are set only after SC_EndInput and SC_Close, so listeners see
                // completion once the converter handle has been released.
                destinationVideo.IsDownloadComplete = true;
                destinationVideo.IsDownloading = false;
                destinationVideo.IsConverting = false;

                OnDownloadingVideoChanged(this, new VideoChangedArgs(destinationVideo, Core.Enums.VideoChangedType.Changed));
                OnConvertingVideoChanged(destinationVideo, EventArgs.Empty);
            }
            catch (IOException ex)
            {
                // On an I/O error the open source stream and the converter are closed, and the
                // video is marked finished and no longer converting. The result is false and
                // isCanceled is true, and the partly written output file is left on disk.
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                StreamConverterClass.SC_EndInput(schandle);
                StreamConverterClass.SC_Close(schandle);
                destinationVideo.IsDownloadComplete = true;
                destinationVideo.IsDownloading = false;
                destinationVideo.IsConverting = false;
                logger.Error(ex.Message, ex);
                anyExportFailures = false;
                isCanceled = true;
            }
            return anyExportFailures;
        }


        /// <summary>
        /// The cleanup needed after a Video export
        /// </summary>
        private bool ConversionCleanup(Video video, FileStream fileStream, SCHANDLE handle)
        {
            // Clears the exporting flag and raises the change event first, then ends and closes
            // the converter and the file stream; the return value is always true.
            video.IsExporting = false;
            OnConvertingVideoChanged(video, EventArgs.Empty);
            StreamConverterClass.SC_EndInput(handle);
            StreamConverterClass.SC_Close(handle);
            fileStream.Close();
            return true;
        }

        /// <summary>
        /// The Video object itself is passed as the event sender, so handlers can read progress
        /// without casting the event arguments.
        /// </summary>
        protected virtual void OnConvertingVideoChanged(Video video, EventArgs e)
        {
            ConvertingVideoChanged?.Invoke(video, e);
        }

        protected virtual void OnDownloadingVideoChanged(object sender, VideoChangedArgs e)
        {
            DownloadingVideoChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// Play SDK callback for AVI conversion: any nonzero change type asks the SDK to continue,
        /// and a negative type also stops the conversion on that port.
        /// </summary>
        private void AVIConversionCallback(int nPort, int lMediaChangeType, IntPtr pUserData, out bool pbIfContinue, string sNewFileName)
        {
            pbIfContinue = lMediaChangeType != 0;

            if (lMediaChangeType < 0)
            {
                PlaySDKClass.PLAY_StopAVIConvert(nPort);
            }
        }

        /// <summary>
        /// Download progress callback from the network SDK. Only handles registered in
        /// _downloadingHandleToVideoMap are handled; callbacks for other handles are ignored.
        /// </summary>
        private void TimeDownLoadPosCallBack(IntPtr lPlayHandle, uint dwTotalSize, uint dwDownLoadSize, int index, _Structs.NET_RECORDFILE_INFO recordfileinfo, IntPtr dwUser)
        {
            if (_downloadingHandleToVideoMap.ContainsKey(lPlayHandle))
            {
                var video = _downloadingHandleToVideoMap[lPlayHandle];
                // A downloaded size of 0 or uint.MaxValue is taken as the end of the download; the
                // download is then stopped and its handle removed from the map, so later callbacks
                // for that handle are ignored.
                if (dwDownLoadSize == 0 || dwDownLoadSize == uint.MaxValue) // End of download
                {
                    video.IsDownloadComplete = true;
                    video.IsDownloading = false;
                    // The stream type is taken from the record info: bRecType 0 means the main
                    // stream, and any other value means the sub stream.
                    video.StreamType = recordfileinfo.bRecType == 0 ? Model.Devices.StreamType.Main : Model.Devices.StreamType.Sub;
                    if (video.Channel != null)
                    {
                        video.Channel.IsDownloading = false;
                    }
                    _Structs.NETClient.StopDownload(lPlayHandle);
                    _downloadingHandleToVideoMap.Remove(lPlayHandle);
                }
                else // Downloading in progress
                {
                    video.IsDownloadComplete = false;
                    video.IsDownloading = true;
                    video.DownloadedSize = (int)dwDownLoadSize;
                    // TotalSize never falls below the downloaded amount: with dwTotalSize 5000 and
                    // dwDownLoadSize 5200, TotalSize becomes 5200.
                    if (dwDownLoadSize <= dwTotalSize)
                    {
                        video.TotalSize = dwTotalSize;
                    }
                    else
                    {
                        video.TotalSize = dwDownLoadSize;
                    }
                }
                // The change event is raised for both progress and completion callbacks.
                OnDownloadingVideoChanged(this, new VideoChangedArgs(video, VideoChangedType.Changed));
            }
        }


        /// <summary>
        /// Pages through the device's record search and keeps only the requested record types. It
        /// returns null when the device has no login handle, the handle is zero, or the first query
        /// fails or finds nothing. When records exist but every one is filtered out on the first
        /// page, it returns an empty list instead. Cancellation is checked before and after each
        /// query and throws OperationCanceledException.
        /// </summary>
        public Task<List<RecordFile>> GetRecordFileList(Channel channel, DateTime startDate, DateTime endDate, List<RecordFileType> recordFileTypes, CancellationToken cancellationToken, StreamType streamType = StreamType.Auto)
        {
            return _cameraTaskQueue.AppendTask(() => {

                nint deviceId = IntPtr.Zero;
                bool bRet = false;
                int WaittingTime = 10000; //设置等待时间 Set a waiting time
                int sizeStruct = Marshal.SizeOf(typeof(_Structs.NET_RECORDFILE_INFO));
                _Structs.NET_RECORDFILE_INFO[] netRecordFileInfoArray = new _Structs.NET_RECORDFILE_INFO[2000]; // The search interface returns at most 2000 records at a time
                List<RecordFile> totalRecordFiles = new List<RecordFile>();

                // deviceSDKIdMap holds an entry only for a device that has a login handle; without
                // one there is nothing to query.
                if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out deviceId))
                    return null;

                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }

                    if (deviceId != IntPtr.Zero)
                {
                    IntPtr ptr = Marshal.AllocHGlobal(4);
                    // Stream type mapping used throughout this adapter: Auto sends 0, Sub sends 2,
                    // and any other value sends 1. The device mode has to be set before
                    // QueryRecordFile so that the search covers the chosen stream.
                    int intValueToSend = (streamType == StreamType.Auto) ? 0 : ((streamType == StreamType.Sub) ? 2 : 1);
                    Marshal.WriteInt32(ptr, 0, intValueToSend);
                    bool result = _Structs.NETClient.SetDeviceMode(deviceId, _Structs.EM_USEDEV_MODE.RECORD_STREAM_TYPE, ptr);
                    if (!result)
                    {
                        // A failed mode change is reported through HandleDeviceError, and the
                        // search still goes ahead.
                        this.HandleDeviceError(channel.Device);
                    }
                    Marshal.FreeHGlobal(ptr);
                    
                    // Cameras without the "Date Span Has Records" functionality will not have DateTime startDate loaded (as shown by its Camera Settings)
                    // In that case, the search starts 10 seconds before the desired timestamp. These cameras loads at the 24-hour/max view.

                    DateTime newStartDate;

                    // Only Melnonex devices whose model reads "Unknown" get the 10-second lead; every
                    // other device searches from startDate as given.
                    if (channel.Device.Model == "Unknown" && channel.Device.Manufacturer == ManufacturerType.Melnonex)
                    {
                        // For example, a startDate of 12:00:00 makes the search begin at 11:59:50.
                        newStartDate = startDate.AddSeconds(-10);
                    }
                    else
                    {
                        newStartDate = startDate;
                    }

                    int fileCount = 0;
                    // This stays false until the first page has been stored, so the first page can
                    // never end the loop through the repeated start-time test below.
                    bool hasSetRecordedSoFarLastValue = false;


                    do
                    {
                        // The same array of 2000 entries is filled again on each call, and
                        // fileCount says how many entries are valid for this page.
                        bRet = _Structs.NETClient.QueryRecordFile(deviceId, channel.Number, _Structs.EM_QUERY_RECORD_TYPE.ALL, newStartDate, endDate, null, ref netRecordFileInfoArray, ref fileCount, WaittingTime, true);
                        if (cancellationToken.IsCancellationRequested)
                        {
                            cancellationToken.ThrowIfCancellationRequested();
                        }
                        if (bRet && fileCount > 0)
                        {
                            // The queries might retrieve empty records which should be ignored (as shown by their RecordFileType's ToString())
                            RecordFile[] recordFilesPage = ProcessRecordFiles(channel, netRecordFileInfoArray, fileCount, recordFileTypes);
                            // ProcessRecordFiles leaves null slots for records whose type is not
                            // wanted; those slots are dropped here.
                            recordFilesPage = recordFilesPage.Where(c => c != null).ToArray();

                            // && binds tighter than ||, so the loop stops when the filtered page
                            // is empty, or when a later page's last record still starts at the
                            // current search start, meaning the search can move no further.
                            if (recordFilesPage.Length == 0 || (DateTime.Compare(newStartDate, recordFilesPage.Last().StartDate) == 0) && hasSetRecordedSoFarLastValue)
                                break;

                            RecordFile lastKept = totalRecordFiles.LastOrDefault();
                            // Only records equal to the last stored one in both start and end are
                            // skipped. Example: after a page with records starting at 08:00, 09:00
                            // and 10:00, the next query starts at 10:00 and returns the 10:00
                            // record again, which is dropped.
                            totalRecordFiles.AddRange(recordFilesPage.Where(r => lastKept == null || r.StartDate != lastKept.StartDate || r.EndDate != lastKept.EndDate));
                            // The next query starts at the last record's start time, so that
                            // record comes back again on the next page, where it is skipped when
                            // the page is added to totalRecordFiles.
                            newStartDate = totalRecordFiles.Last().StartDate;
                            hasSetRecordedSoFarLastValue = true;
                        }
                        if (fileCount == 0 || !bRet)
                        {
                            // A failed or empty query before anything was gathered gives null;
                            // after earlier pages it ends the search and keeps what was found.
                            if (totalRecordFiles.Count == 0)
                                return null;
                            break;
                        }
                    } while (fileCount == 2000 || fileCount > 1);
                    return totalRecordFiles;
                }
                return null;
            }, CameraTaskType.GetRecordFileList);
        }

        /// <summary>
        /// Gathers the days with recordings by asking the device for the monthly record status of
        /// three months. The cancellation token is not checked inside the task. When no login
        /// handle exists, an empty list is returned.
        /// </summary>
        private Task<List<DateTime>> GetDayListWithRecords(Channel channel, DateTime startDate, DateTime endDate, CancellationToken cancellationToken)
        {
            return _cameraTaskQueue.AppendTask(() => {
                var dateList = new List<DateTime>();
                // This is the date seven days after startDate, and its month is the second month
                // queried.
                DateTime threeMonthsAhead = startDate.AddDays(7);
                nint deviceId;
                if (deviceSDKIdMap.TryGetValue(channel.Device.Id, out deviceId))
                {
                    // The months of startDate, of startDate plus seven days, and of endDate are
                    // each queried in turn. When two of them are the same month, that month is
                    // queried again and its days are appended again, so the list can contain the
                    // same day twice.
                    RetrieveRecordStatus(deviceId, channel.Number, startDate.Month, startDate.Year, ref dateList);
                    RetrieveRecordStatus(deviceId, channel.Number, threeMonthsAhead.Month, threeMonthsAhead.Year, ref dateList);
                    RetrieveRecordStatus(deviceId, channel.Number, endDate.Month, endDate.Year, ref dateList);

                }
                return dateList;
            }, CameraTaskType.GetDateListWithRecords);
        }

        /// <summary>
        /// Asks the device for one month's record status, with a 5-second wait, and appends a date
        /// for each flagged day. On a failed query it adds nothing.
        /// </summary>
        private void RetrieveRecordStatus(IntPtr loginId, int channelNo, int month, int year, ref List<DateTime> dateList)
        {
            _Structs.NET_TIME date = new _Structs.NET_TIME();
            date.dwYear = (uint)year;
            date.dwMonth = (uint)month;
            // The month is requested through its first day; only the year and month identify which
            // month's status comes back.
            date.dwDay = 1;

            NET_RECORD_STATUS recordStatus = new NET_RECORD_STATUS();
            bool queryMonthSucess = ValvoTec.MelnonexSDK.Wrapper.NetSDKClass.CLIENT_QueryRecordStatus(loginId, channelNo, 0, date, IntPtr.Zero, ref recordStatus, 5000);
            if (queryMonthSucess)
            {
                for (int i = 0; i < recordStatus.flag.Length; ++i)
                {
                    // flag is indexed from 0, so flag[0] == 1 adds day 1 of the month and flag[14]
                    // == 1 adds day 15.
                    if (recordStatus.flag[i] == 1)
                    {
                        dateList.Add(new DateTime(year, month, i + 1));
                    }
                }
            }
        }

        /// <summary>
        /// Only the channel, the two dates and the token are passed on, so the result covers whole
        /// months and is not filtered by record type.
        /// </summary>
        public Task<List<DateTime>> GetDateListWithRecords(Channel channel, DateTime startDate, DateTime endDate, List<RecordFileType> recordFileTypes, CancellationToken cancellationToken, List<DateTime> bypassDateList)
        {
            return this.GetDayListWithRecords(channel, startDate, endDate, cancellationToken);
        }

        /// <summary>
        /// Answers whether the device finds at least one record of any type in the span, using a
        /// one-entry result buffer and a 1.5-second wait. It returns false when the device has no
        /// login handle or the query fails.
        /// </summary>
        public Task<bool> DateSpanHasRecords(Channel channel, DateTime startDate, DateTime endDate, CancellationToken cancellationToken, StreamType streamType)
        {
            return _cameraTaskQueue.AppendTask(() => {

                nint deviceId = IntPtr.Zero;
                int WaittingTime = 1500; //设置等待时间 Set a waiting time
                int sizeStruct = Marshal.SizeOf(typeof(_Structs.NET_RECORDFILE_INFO));
                _Structs.NET_RECORDFILE_INFO[] netRecordFileInfoArray = new _Structs.NET_RECORDFILE_INFO[1]; //检索的时候，不需要接收具体的，只需要知道是否存在文件 retrieve it, no need to get the specifics, just know if the file exists
                List<DateTime> dateList = new List<DateTime>();

                if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out deviceId))
                    return false;

                if (cancellationToken.IsCancellationRequested)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                }

                if (deviceId != IntPtr.Zero)
                {
                    IntPtr ptr = Marshal.AllocHGlobal(4);
                    int intValueToSend = (streamType == StreamType.Auto) ? 0 : ((streamType == StreamType.Sub) ? 2 : 1);
                    Marshal.WriteInt32(ptr, 0, intValueToSend);
                    // Unlike GetRecordFileList, a failed mode change is not checked here, and the
                    // query runs whatever that result was.
                    _Structs.NETClient.SetDeviceMode(deviceId, _Structs.EM_USEDEV_MODE.RECORD_STREAM_TYPE, ptr);
                    Marshal.FreeHGlobal(ptr);

                    int fileCount = 0;
                    bool bRet = _Structs.NETClient.QueryRecordFile(deviceId, channel.Number, _Structs.EM_QUERY_RECORD_TYPE.ALL, startDate, endDate, null, ref netRecordFileInfoArray, ref fileCount, WaittingTime, true);

                    if (cancellationToken.IsCancellationRequested)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    // With a one-entry buffer, fileCount only needs to be above zero; the records
                    // themselves are never read.
                    if (bRet && fileCount > 0)
                    {
                        return true;
                    }
                    return false;
                }
                return false;

            }, CameraTaskType.DateSpanHasRecords);
        }

		/// <summary>
		/// Same check as DateSpanHasRecords, narrowed to a single calendar day of the given date.
		/// </summary>
		public Task<bool> DateHasRecords(Channel channel, DateTime date, CancellationToken cancellationToken, StreamType streamType)
		{
			return _cameraTaskQueue.AppendTask(() => {

				nint deviceId = IntPtr.Zero;
				int WaittingTime = 1500; //设置等待时间 Set a waiting time
				int sizeStruct = Marshal.SizeOf(typeof(_Structs.NET_RECORDFILE_INFO));
				_Structs.NET_RECORDFILE_INFO[] netRecordFileInfoArray = new _Structs.NET_RECORDFILE_INFO[1]; //检索的时候，不需要接收具体的，只需要知道是否存在文件 retrieve it, no need to get the specifics, just know if the file exists
				List<DateTime> dateList = new List<DateTime>();

				if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out deviceId))
					return false;

				if (cancellationToken.IsCancellationRequested)
				{
					cancellationToken.ThrowIfCancellationRequested();
				}

				if (deviceId != IntPtr.Zero)
				{
					IntPtr ptr = Marshal.AllocHGlobal(4);
					int intValueToSend = (streamType == StreamType.Auto) ? 0 : ((streamType == StreamType.Sub) ? 2 : 1);
					Marshal.WriteInt32(ptr, 0, intValueToSend);
					_Structs.NETClient.SetDeviceMode(deviceId, _Structs.EM_USEDEV_MODE.RECORD_STREAM_TYPE, ptr);
					Marshal.FreeHGlobal(ptr);

					int fileCount = 0;
					var dateStart = date.Date;
					// The window runs from midnight to 23:59:00 of that day; the time of day in
					// the passed date is dropped.
					var dateEnd = date.Date.AddHours(23).AddMinutes(59);
					bool bRet = _Structs.NETClient.QueryRecordFile(deviceId, channel.Number, _Structs.EM_QUERY_RECORD_TYPE.ALL, dateStart, dateEnd, null, ref netRecordFileInfoArray, ref fileCount, WaittingTime, true);

					if (cancellationToken.IsCancellationRequested)
					{
						cancellationToken.ThrowIfCancellationRequested();
					}

					if (bRet && fileCount > 0)
					{
						return true;
					}
					return false;
				}
				return false;

			}, CameraTaskType.DateHasRecords);
		}

		/// <summary>
		/// Turns raw search results into RecordFile objects, keeping only wanted types. The
		/// returned array always has fileCount entries, and index i stays null when record i's
		/// native type is not selected, so callers have to drop the nulls.
		/// </summary>
		private RecordFile[] ProcessRecordFiles(Channel channel, _Structs.NET_RECORDFILE_INFO[] netRecordFileInfoArray, int fileCount, List<RecordFileType> recordFileTypes)
        {
            RecordFile[] recordFiles = new RecordFile[fileCount];
            // Whitelist of native type codes this adapter accepts; all start out disabled and are
            // only switched on by the requested types below.
            Dictionary<int, bool> recordFileTypesToInclude = new Dictionary<int, bool>
            {
                {0, false}, // 全部录像 All record
                {1, false}, // 外部报警藕合 External alarm coupling
                {2, false}, // 动态监测藕合 Dynamic monitoring coupling
                {5, false }, // Presets
                {11, false }, // Manual enabled
                {19, false } // Fire alarm event recording file type
            };

            foreach (RecordFileType recordFileType in recordFileTypes)
            {
                // A type with no native one (Manual, POS, Picture, SmartSearch) is none the device records.
                if (!RecordFileTypeMap.ContainsValue(recordFileType))
                    continue;
                // The reverse lookup takes the first native key mapped to the type, so when
                // several native codes map to one RecordFileType, only the first of them is
                // enabled.
                int key = RecordFileTypeMap.First(k => k.Value == recordFileType).Key;
                if (recordFileTypesToInclude.ContainsKey(key))
                {
                    recordFileTypesToInclude[key] = true;
                }
                else
                {
                    // A mapped native code outside the whitelist is logged and left out, so
                    // records of that code are never returned.
                    logger.Error("Unexpected record type on {0}:{1}, type {2}", channel.Device.AddressPortOrSerialNumber, channel.Number, key);
                }
            }

            for (int i = 0; i < fileCount; ++i)
            {
                var record = netRecordFileInfoArray[i];
                var nativeRecordFileType = record.nRecordFileType;

                // Native codes that are absent from the whitelist, or present but not requested,
                // leave slot i null.
                if (recordFileTypesToInclude.ContainsKey(nativeRecordFileType) && recordFileTypesToInclude[nativeRecordFileType])
                {
                    RecordFile recordFile = new RecordFile();
                    recordFile.ChannelName = channel.Name;
                    recordFile.ChannelNumber = record.ch;
                    // A start or end time that fails IsValidDate is replaced by the current time,
                    // so such a record appears to end or start now.
                    recordFile.StartDate = record.starttime.IsValidDate() ? record.starttime.ToDateTime() : DateTime.Now;
                    recordFile.EndDate = record.endtime.IsValidDate() ? record.endtime.ToDateTime() : DateTime.Now;
                    recordFile.RecordFileType = RecordFileTypeMap[nativeRecordFileType];
                    // StreamType stores the raw bRecType value as an int, not the Main/Sub mapping
                    // used by the download callback.
                    recordFile.StreamType = (int)record.bRecType;
                    recordFiles[i] = recordFile;
                }
            }
            return recordFiles;
        }

        /// <summary>
        /// Queues playback of a time range from the device into the given window handle. The
        /// recordFiles argument is not passed on; the range alone defines what plays.
        /// </summary>
        public Task StartExternalPlayback(IntPtr handle, Channel channel, DateTime startDate, DateTime endDate, List<RecordFile> recordFiles, FisheyeParameters fisheyeParameters = null, bool isPlayingBackwards = true, StreamType streamType = StreamType.Auto, Action<DateTime> UpdateTimeCallback = null)
        {
            return _cameraTaskQueue.AppendTask(() => {
                StartExternalPlaybackSync(handle, channel, startDate, endDate, fisheyeParameters, isPlayingBackwards, streamType, UpdateTimeCallback);
            },CameraTaskType.StartPlayback, handle);
        }

        /// <summary>
        /// Queues the stop as a StopPlayback task for the same window handle, so it runs through
        /// the same queue as the matching start.
        /// </summary>
        public Task StopExternalPlayback(Channel channel, IntPtr handle)
        {
            return _cameraTaskQueue.AppendTask(() => {
                StopExternalPlaybackSync(channel, handle);
            }, CameraTaskType.StopPlayback, handle, 10000);
        }

        /// <summary>
        /// Opens a network playback by time, feeds it into a free play SDK port that renders into
        /// the window handle, and records the session in the shared playback dictionaries. Each
        /// failure after the port has been taken calls RollbackPlayback before throwing, so the
        /// ports and handles taken so far are released.
        /// </summary>
        private void StartExternalPlaybackSync(IntPtr handle, Channel channel, DateTime startDate, DateTime endDate, FisheyeParameters fisheyeParameters = null, bool isPlayingBackwards = false, StreamType streamType = StreamType.Auto, Action<DateTime> UpdateTimeCallback = null)
        {
            // Any earlier playback time timer is disposed here; SetPlaybackTimer creates the new
            // one once playback has started.
            if(_updatePlaybackTimeTimer != null)
            {
                _updatePlaybackTimeTimer.Dispose();
            }

            IntPtr deviceId = IntPtr.Zero;

            NET_TIME sTime = _Structs.NET_TIME.FromDateTime(startDate);
            NET_TIME eTime = _Structs.NET_TIME.FromDateTime(endDate);

            IntPtr channelHandle = IntPtr.Zero;

            var device = channel.Device;

            // Only one playback per channel is allowed; a second start on a playing channel throws
            // until StopExternalPlaybackSync removes the entry.
            if (channelPlaybackHandleMap.TryGetValue(channel, out channelHandle))
            {
                throw new DeviceException("The display already have a channel playing");
            }

            if (!deviceSDKIdMap.ContainsKey(device.Id))
            {
                // The device is connected on demand and this thread blocks until the connection
                // task ends; the lookup below decides whether it worked.
                Task.WaitAll(this.ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, true));
            }

            if (!deviceSDKIdMap.TryGetValue(device.Id, out deviceId))
            {
                throw new DeviceException(device.ConnectionStatus.ToString());
            }

            // Running out of streams
            if (this.GetOpenStreams() > MaxConcurrentStreams)
            {
                // The check uses >, so a call made with exactly MaxConcurrentStreams streams open
                // still goes ahead.
                throw new CameraLimitExceededException("LimitExceeded");
            }

            // Running low in RAM
            long ramUsage = CpuRamUsageUtils.GetCurrentRAMUsage();
            if (ramUsage > RAMLimit)
            {
                logger.Error("RAM Limit reached. Current RAM: {0} MB", ramUsage);
                throw new CameraLimitExceededException("LimitExceeded");
            }

            // Four bytes hold the 32-bit stream type value passed to SetDeviceMode; the buffer is
            // freed only after PlayBackByTime has returned a handle.
            var ptr = Marshal.AllocHGlobal(4);
            int streamTypeValue = (streamType == StreamType.Auto) ? 0 : (streamType == StreamType.Sub) ? 2 : 1;
            Marshal.WriteInt32(ptr, 0, streamTypeValue);
            NETClient.SetDeviceMode(deviceId, _Structs.EM_USEDEV_MODE.RECORD_STREAM_TYPE, ptr);

            // The delegate is stored in playbackDataCallbackMap below so that it stays referenced
            // while native code can still call it; a collected delegate would leave native code
            // with a dangling function pointer.
            var dataCallback = new _Structs.fDataCallBack(this.PlaybackDataCallback);
            // Backward playback swaps start and stop times and sets direction 1. hWnd is
            // IntPtr.Zero here, since the lookup above failed, so the stream data goes to
            // PlaybackDataCallback.
            var inStruct = new _Structs.NET_IN_PLAY_BACK_BY_TIME_INFO
            {
                stStartTime = isPlayingBackwards ? eTime : sTime,
                stStopTime = isPlayingBackwards ? sTime : eTime,
                hWnd = channelHandle,
                cbDownLoadPos = this._downloadCallback,
                dwPosUser = IntPtr.Zero,
                fDownLoadDataCallBack = dataCallback,
                dwDataUser = IntPtr.Zero,
                nPlayDirection = isPlayingBackwards ? 1 : 0,
                nWaittime = 10000,
                bReserved = new byte[1024]
            };

            var outStruct = new _Structs.NET_OUT_PLAY_BACK_BY_TIME_INFO()
            {
                bReserved = new byte[1024]
            };

            // A zero handle means the SDK refused the playback, and HandleDeviceError builds the
            // exception that is thrown.
            channelHandle = _Structs.NETClient.PlayBackByTime(deviceId, channel.Number, inStruct, ref outStruct);

            if (channelHandle != IntPtr.Zero)
            {
                this.playbackDataCallbackMap[channelHandle] = dataCallback;
            }
            else
            {
                throw this.HandleDeviceError(device);
            }
            
            Marshal.FreeHGlobal(ptr);

            int port;
            // The rollback passes port 0 because no port has been taken yet.
            if (!PlaySDKClass.GetFreePort(out port))
            {
                this.RollbackPlayback(channelHandle, 0, handle);
                throw new DeviceException("Error geting new port at StartExternalPlaybackSync");
            }

            PlaySDKClass.fDrawCBFunEx drawCallbackFunction = this.DrawCallback;
            PlaySDKClass.PLAY_RigisterDrawFunEx(port, 0, drawCallbackFunction, 0);
            // The draw delegate is kept per port for the same reason as the data callback: native
            // code holds only a function pointer to it.
            this.portHandleDrawCallBackMap[port] = drawCallbackFunction;
            // The selected decode and render engine is applied only to non-fisheye channels.
            if (!channel.IsFisheye)
            {
                PlaySDKClass.PLAY_SetEngine(port, _systemSettings.SelectedDecodeType, _systemSettings.SelectedRenderType);
            }
            if (!PlaySDKClass.SetStreamOpenMode(port, PLAY_MODE.STREAME_FILE))
            {
                this.RollbackPlayback(channelHandle, port, handle);
                throw this.HandleDeviceError(device);
            }

            // A failed direction change is reported through HandlePlayError, but playback setup
            // still continues.
            if(!PlaySDKClass.PLAY_SetPlayDirection(port, Convert.ToUInt32(isPlayingBackwards ? 1 : 0)))
            {
                this.HandlePlayError(port);
            }


            // The play port is opened in stream mode with a 2 * 1024 * 1024 = 2,097,152-byte
            // buffer for the incoming data.
            if (!PlaySDKClass.PlayControl(OpenStream, port, IntPtr.Zero, 0, 2 * 1024 * 1024))
            {
                this.RollbackPlayback(channelHandle, port, handle);
                throw this.HandleDeviceError(device);
            }

            if (channelHandle != IntPtr.Zero)
            {
                if (!PlaySDKClass.PlayControl(Start, port, handle))
                {
                    this.RollbackPlayback(channelHandle, port, handle);
                    throw this.HandleDeviceError(device);
                }

                // Turns out we don't have to turn this on before.
                if (!PlaySDKClass.PLAY_RenderPrivateData(port, true, 0))
                {
                    this.RollbackPlayback(channelHandle, port, handle);
                    throw this.HandleDeviceError(channel.Device);
                }
                // These entries tie the channel, playback handle, window handle and port together;
                // StopExternalPlaybackSync looks them up and removes them, and the shared timers
                // rely on them.
                this.channelPlaybackHandleMap[channel] = channelHandle;
                this.windowHandlePlayPortMap[handle] = port;
                this.playbackHandlePlayPortMap[channelHandle] = port;
                this.playbackHandleIsPlayingMap[channelHandle] = true;
                this.playPortIsPlayingMap[port] = true;
                this.actionUpdateTimeCallbackMap[port] = UpdateTimeCallback;

                // One shared timer calls RestartExternalPlayback every 5 seconds while any
                // playback is active; the stop path disposes it when no playbacks remain.
                if (this._timer == null)
                {
                    this._timer = new Timer(this.RestartExternalPlayback, null, 5000, 5000);
                }
                SetIvsDrawerEnable(port, this._systemSettings.IsIVSDrawerEventEnabled);

                channel.IsPlayingBack = true;

                SetPlaybackTimer();
            }
            else
            {
                this.RollbackPlayback(channelHandle, port, handle);
                this.HandleDeviceError(device);
            }

            // The fisheye view starts only after playback is running, and only when parameters are
            // given and the channel is a fisheye.
            if (fisheyeParameters != null && channel.IsFisheye)
            {
                this.StartFishEye(channel, handle, fisheyeParameters);
            }
        }

        /// <summary>
        /// Tears down the playback shown in a window. When the window has no registered port, the
        /// call does nothing; when the window has a port but the channel has no playback handle, it
        /// throws.
        /// </summary>
        private void StopExternalPlaybackSync(Channel channel, IntPtr handle)
        {
            IntPtr channelHandle;
            bool hasException = false;
            if (this.windowHandlePlayPortMap.ContainsKey(handle))
            {
                if (!this.channelPlaybackHandleMap.TryGetValue(channel, out channelHandle))
                {
                    logger.Error("No channelPlaybackHandleMap key found");
                    throw new DeviceException("No channelPlaybackHandleMap key found");
                }

                var port = this.windowHandlePlayPortMap[handle];

                // The dictionary entries are removed before the native stop calls, so a failed
                // stop still leaves no bookkeeping for this channel, window or port.
                this.channelPlaybackHandleMap.Remove(channel);
                this.playbackHandlePlayPortMap.Remove(channelHandle);
                this.playbackHandleIsPlayingMap.Remove(channelHandle);
                this.playPortIsPlayingMap.Remove(port);
                this.startedExternalPlayback.Remove(channelHandle);
                this.playPortToIVSRegionDataMap.Remove(port);
                this.playPortCompletedPlotMap.Remove(port);

                channel.IsPlayingBack = false;
                // The restart timer is shared, so it is disposed only when this was the last
                // playback handle.
                if (this.playbackHandleIsPlayingMap.Count == 0 && this._timer != null)
                {
                    this._timer.Dispose();
                    this._timer = null;
                }

                if (channel.IsFisheye)
                {
                    this.StopFisheye(channel, handle);
                }

                this.windowHandlePlayPortMap.Remove(handle);
                // The non-short-circuit | makes all three native calls run even when an earlier
                // one fails, so the stream and port are still closed and released.
                if (!NETClient.PlayBackControl(channelHandle, _Structs.PlayBackType.Stop) |
                    !PlaySDKClass.PlayControl(CloseStream, port) |
                    !PlaySDKClass.PlayControl(ReleasePort, port)
                    )
                {
                    hasException = true;
                }

                // The data callback delegate is dropped only after the native playback has been
                // told to stop, so it stays referenced while the SDK may still call it.
                this.playbackDataCallbackMap.Remove(channelHandle);

                // The error is raised only after every cleanup step above has run.
                if (hasException)
                {
                    throw this.HandleDeviceError(channel.Device);
                }
            }

        }

        /// <summary>
        /// Queues local file playback in the window handle as a StartVideoPlayback task.
        /// </summary>
        public Task StartLocalPlayback(IntPtr handle, Video video, Action endCallback, FisheyeParameters fisheyeParameters = null, bool isPlayingBackwards = false, Action<DateTime> UpdateTimeCallback = null, bool isSeekingValidate = false)
        {
            return _cameraTaskQueue.AppendTask(() => {

                StartLocalPlaybackSync(handle, video, endCallback, fisheyeParameters, isPlayingBackwards, UpdateTimeCallback, isSeekingValidate);
            },CameraTaskType.StartVideoPlayback, handle);
        }

        /// <summary>
        /// Queues the stop of local playback for the window handle through the same task queue.
        /// </summary>
        public Task StopLocalPlayback(IntPtr handle, Video video)
        {
            return _cameraTaskQueue.AppendTask(() => {

                this.StopLocalPlaybackSync(handle, video);
            }, CameraTaskType.StopVideoPlayback,handle);
        }
    }
} 
