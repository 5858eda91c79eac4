/*
 * Searches a device's face-recognition results and licence-plate (LPR) traffic records through the
 * native SDK, and downloads the matching pictures to local files. Each LPR walk opens a find
 * handle via GetLPRTotalFiles, reads records one at a time with FindNextFile and closes the handle
 * with CLIENT_FindCloseEx, all while holding _lprDownloadLock. DownloadLPRPhoto starts an
 * asynchronous download and records its handle in _downloadHandleToLPREvent.
 * LPRDownLoadPosCallBack later stops that handle, removes the entry and raises
 * LPRPlateDownloadCompleted, and StopLPRDownload cancels pending handles for a channel. Face
 * searches fill unmanaged path buffers that are freed in a finally block.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using MoreLinq;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Utils;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model.Devices;
using ValvoTec.Model.FaceRecognition;
using ValvoTec.Model.LicensePlate;
using NetSDKCS;
using Newtonsoft.Json;
using DownloadStatus = ValvoTec.Model.LicensePlate.DownloadStatus;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        public event EventHandler<ChannelChangedEventArgs> ChannelChanged;
        /// <summary>
        /// Raised from the delayed continuation in LPRDownLoadPosCallBack once a download handle
        /// has been stopped and its image file exists; the args carry the event with
        /// DataOperationType.Update.
        /// </summary>
        public event EventHandler<EntityChangedEventArgs<LPREvent>> LPRPlateDownloadCompleted;
        public event EventHandler UnauthorizedRegisterAttemptsChanged;

        /// <summary>
        /// Fetches one page of up to 20 candidates, starting at the first result, from a face
        /// search already opened on findHandle, and downloads each candidate's first face picture
        /// through loginHandle. Returns the list when at least one candidate comes back, and null
        /// when the call fails or reports none. A failed search or picture download is reported
        /// through HandleGetMediaError for channel.
        /// </summary>
        private List<FaceRecognitionCandidateInfo> FindFaceRecognition( Channel channel, IntPtr findHandle, IntPtr loginHandle)
        {
            NET_IN_DOFIND_FACERECONGNITION stFindIn = new NET_IN_DOFIND_FACERECONGNITION
            {
                dwSize = (uint)Marshal.SizeOf(typeof(NET_IN_DOFIND_FACERECONGNITION)),
                lFindHandle = findHandle,
                nCount = 20,
                nBeginNum = 0,
                emDataType = EM_NEEDED_PIC_RETURN_TYPE.URL
            };

            // The candidate array is sized to match the nCount of 20 requested above; the real
            // number filled in is read back from nCadidateExNum.
            NET_OUT_DOFIND_FACERECONGNITION stFindOut = new NET_OUT_DOFIND_FACERECONGNITION
            {
                dwSize = (uint)Marshal.SizeOf(typeof(NET_OUT_DOFIND_FACERECONGNITION)),
                bUseCandidatesEx = true,
                stuCandidatesEx = new NET_CANDIDATE_INFOEX[20]
            };

            try
            {
                // Each of the 20 candidates gets 48 picture slots, and each slot gets a 1000-byte
                // unmanaged buffer for the SDK to write a file path into: 20 × 48 = 960 buffers,
                // all of them released by the finally block.
                for ( int i = 0; i < stFindOut.stuCandidatesEx.Length; i++)
                {
                    stFindOut.stuCandidatesEx[i].stPersonInfo.szFacePicInfo = new NET_PIC_INFO[48];

                    for ( int a = 0; a < stFindOut.stuCandidatesEx[i].stPersonInfo.szFacePicInfo.Length; a++)
                    {
                        stFindOut.stuCandidatesEx[i].stPersonInfo.szFacePicInfo[a].pszFilePath = Marshal.AllocHGlobal(1000);
                        stFindOut.stuCandidatesEx[i].stPersonInfo.szFacePicInfo[a].nFilePathLen = 1000;
                    }
                }

                if ( NETClient.DoFindFaceRecognition(ref stFindIn, ref stFindOut, 3000))
                {
                    if (stFindOut.nCadidateExNum > 0)
                    {
                        List<FaceRecognitionCandidateInfo> faceRecognitionCandidateInfos = new List<FaceRecognitionCandidateInfo>();

                        // Only the first nCadidateExNum entries hold data; the rest of the 20
                        // slots stay as allocated.
                        for (int CandidateIndex = 0; CandidateIndex < stFindOut.nCadidateExNum; CandidateIndex++)
                        {
                            FaceRecognitionCandidateInfo info = new FaceRecognitionCandidateInfo()
                            {
                                Uid = stFindOut.stuCandidatesEx[CandidateIndex].stPersonInfo.szUID,
                                Name = stFindOut.stuCandidatesEx[CandidateIndex].stPersonInfo.szPersonName,
                                Id = stFindOut.stuCandidatesEx[CandidateIndex].stPersonInfo.szID,
                                GroupId = stFindOut.stuCandidatesEx[CandidateIndex].stPersonInfo.szGroupID,
                                Similarity = (int)stFindOut.stuCandidatesEx[CandidateIndex].bySimilarity,
                                Time = stFindOut.stuCandidatesEx[CandidateIndex].stTime.ToDateTime()
                            };

                            // Only picture slot 0 is read. Its path names the file on the device
                            // and is used both as the remote name and to build the local name.
                            String localPath = Marshal.PtrToStringAnsi(stFindOut.stuCandidatesEx[CandidateIndex].stPersonInfo.szFacePicInfo[0].pszFilePath);
                            // The local name is the temp folder's sn_face_recog path with the last
                            // '/'-separated segment of the remote path appended directly and its
                            // colons turned into underscores. For example, a/b/12:30.jpg gives
                            // <temp>/sn_face_recog12_30.jpg.
                            String localFilePath = Path.Combine(Path.GetTempPath(), "sn_face_recog") + localPath.Split('/')[localPath.Split('/').Length - 1].Replace(":", "_");

                            if (DownloadRemoteFile(loginHandle, localPath, localFilePath))
                            {
                                try
                                {
                                    // The picture is read into memory and the temporary file is
                                    // removed. A read or delete failure is only written to the
                                    // console, so the candidate is still added, possibly without a
                                    // Picture.
                                    info.Picture = File.ReadAllBytes(localFilePath);
                                    File.Delete(localFilePath);
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine(ex);
                                }
                            }
                            else
                                HandleGetMediaError(channel, "DownloadRemoteFile");

                            // Candidates are kept even when their picture could not be downloaded,
                            // leaving Picture unset.
                            faceRecognitionCandidateInfos.Add(info);
                        }

                        return faceRecognitionCandidateInfos;
                    }
                }
                else
                {
                    HandleGetMediaError(channel, "DoFindFaceRecognition");
                }
            }
            finally
            {
                // Runs after the return inside the try block as well, so the path buffers are
                // released on success, on failure and when an exception is thrown.
                for ( int i = 0; i < stFindOut.stuCandidatesEx.Length; i++)
                {

                    for ( int a = 0; a < stFindOut.stuCandidatesEx[i].stPersonInfo.szFacePicInfo.Length; a++)
                    {
                        Marshal.FreeHGlobal(stFindOut.stuCandidatesEx[i].stPersonInfo.szFacePicInfo[a].pszFilePath);
                    }

                }
            }

            // Reached when the search call fails or reports zero candidates.
            return null;
        }


        /// <summary>
        /// Copies remoteFile from the device logged in as handle to storeFile on local disk,
        /// passing waitTime (5000 by default) to the SDK call. Both paths are marshalled as ANSI
        /// strings into unmanaged memory freed in finally. Any exception becomes a false result
        /// instead of propagating.
        /// </summary>
        private bool DownloadRemoteFile( IntPtr handle,  string remoteFile,  string storeFile,  int waitTime = 5000)
        {
            NET_IN_DOWNLOAD_REMOTE_FILE pInParam = new NET_IN_DOWNLOAD_REMOTE_FILE();

            try
            {
                pInParam.dwSize = (uint)Marshal.SizeOf(pInParam);
                pInParam.pszFileDst = Marshal.StringToHGlobalAnsi(storeFile);
                pInParam.pszFileName = Marshal.StringToHGlobalAnsi(remoteFile);

                if (NETClient.DownloadRemoteFile(handle, pInParam, waitTime))
                {
                    return true;
                }

                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
                Marshal.FreeHGlobal(pInParam.pszFileDst);
                Marshal.FreeHGlobal(pInParam.pszFileName);
            }
        }

        /// <summary>
        /// Native callback for face-search progress; attach handles other than _attachHandle are
        /// ignored. It reads nStateNum structures stored back to back at pstStates and copies each
        /// one's progress and current count into the shared fields. It stops at the first state
        /// whose progress is 100 and sets _findCompleted.
        /// </summary>
        private void FaceFindStatus( IntPtr lLoginID,  IntPtr lAttachHandle,  IntPtr pstStates,  int nStateNum,  uint dwUser)
        {
            if (lAttachHandle == _attachHandle)
            {
                NET_CB_FACE_FIND_STATE[] states = new NET_CB_FACE_FIND_STATE[nStateNum];

                for (int i = 0; i < nStateNum; i++)
                {
                    // Element i starts at pstStates plus i times the structure size; for i = 2
                    // that is twice the size past the start.
                    states[i] = (NET_CB_FACE_FIND_STATE)Marshal.PtrToStructure(pstStates + i * Marshal.SizeOf(typeof(NET_CB_FACE_FIND_STATE)), typeof(NET_CB_FACE_FIND_STATE));

                    // Later states overwrite earlier ones, so the fields hold the last state read.
                    _findFaceProgress = states[i].nProgress;
                    _findTotalCount = states[i].nCurrentCount;

                    if (_findFaceProgress == 100)
                    {
                        _findCompleted = true;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Looks for the traffic record of lprEvent near its date and starts downloading that
        /// record's image to path. Returns path once the download has been started, not when the
        /// file is complete; the file is finished later by the download callback. Returns null when
        /// the device has no login, no find handle is opened, no record has the same plate, the
        /// download cannot start, or the find handle fails to close.
        /// </summary>
        public string GetLPRPhoto(LPREvent lprEvent, string path)
        {
            lock (_lprDownloadLock)
            {
                if (deviceSDKIdMap.TryGetValue(lprEvent.Channel.DeviceId, out IntPtr loginId))
                {
                    IntPtr findHandle = IntPtr.Zero;

                    // The start is Date minus 3 s, which GetLPRTotalFiles moves forward one
                    // second. An event at 10:00:00 is therefore searched from 09:59:58 to
                    // 10:00:05.
                    var totalFiles = GetLPRTotalFiles(loginId, lprEvent.Channel, lprEvent.Date.AddSeconds(-3), ref findHandle, endDate: lprEvent.Date.AddSeconds(5));

                    if (findHandle != IntPtr.Zero)
                    {
                        int index = 1;
                        bool downloadResult = false;
                        // Each pass requests one record (index stays 1) and subtracts it from the
                        // remaining count, so a count of 4 allows at most four FindNextFile calls.
                        // A failed call is reported and still counted.
                        while (totalFiles > 0)
                        {
                            MEDIAFILE_TRAFFICCAR_INFO_EX mediafileInfo = new MEDIAFILE_TRAFFICCAR_INFO_EX();
                            mediafileInfo.dwSize = (uint)Marshal.SizeOf<MEDIAFILE_TRAFFICCAR_INFO_EX>();

                            if (!NetSDKClass.FindNextFile(findHandle, index, ref mediafileInfo, IntPtr.Zero, 3000))
                            {
                                HandleGetMediaError(lprEvent.Channel, "CLIENT_FindNextFileEx");
                            }
                            else
                            {
                                // The plate comes back padded with NUL characters, which are
                                // trimmed before the exact, case-sensitive comparison with the
                                // event's plate.
                                var plateTrimmed = mediafileInfo.stuInfo.szPlateNumber.TrimEnd('\0');

                                if (plateTrimmed.Equals(lprEvent.Plate))
                                {
                                    downloadResult = DownloadLPRPhoto(loginId, mediafileInfo.stuInfo, path, lprEvent);
                                    break;
                                }
                            }

                            totalFiles -= index;
                        }

                        // A close failure returns null even when a download was already started.
                        if (!NetSDKClass.CLIENT_FindCloseEx(findHandle))
                        {
                            HandleGetMediaError(lprEvent.Channel, "CLIENT_FindCloseEx");
                            return null;
                        }

                        return downloadResult ? path : null;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Starts DownloadLPREventMethod on the default task scheduler and returns the running
        /// task. Because the same token is given to the task, a cancellation thrown inside ends the
        /// task as Canceled rather than Faulted.
        /// </summary>
        public Task<List<LPREvent>> DownloadLPREvents( Channel channel,  DateTime startDate,  string basePath,  List<LPREvent> lprEventListToDownload,  CancellationToken cancellationToken)
        {
            Task<List<LPREvent>> task = new Task<List<LPREvent>>(() => DownloadLPREventMethod(channel, startDate, basePath, lprEventListToDownload, cancellationToken), cancellationToken);
            task.Start();
            return task;
        }

        /// <summary>
        /// Walks every traffic record from startDate plus one second up to now. For each record
        /// whose start time and plate match an entry in lprEventListToDownload, it sets that
        /// entry's PlateImage to a jpg path under basePath and starts its download. Entries whose
        /// download starts are removed, so the returned list holds the events not yet started.
        /// Returns null when the device has no login or no find handle was opened.
        /// </summary>
        private List<LPREvent> DownloadLPREventMethod(Channel channel, DateTime startDate, string basePath, List<LPREvent> lprEventListToDownload, CancellationToken cancellationToken)
        {
            lock (_lprDownloadLock)
            {
                if (deviceSDKIdMap.TryGetValue(channel.DeviceId, out IntPtr loginId))
                {
                    IntPtr findHandle = IntPtr.Zero;

                    var totalFiles = GetLPRTotalFiles(loginId, channel, startDate, ref findHandle);

                    if (findHandle != IntPtr.Zero)
                    {
                        int index = 1;
                        while (totalFiles > 0)
                        {
                            // Cancellation is checked once per record, before the next
                            // FindNextFile call.
                            if (cancellationToken.IsCancellationRequested)
                            {
                                cancellationToken.ThrowIfCancellationRequested();
                            }

                            MEDIAFILE_TRAFFICCAR_INFO_EX mediafileInfo = new MEDIAFILE_TRAFFICCAR_INFO_EX();
                            mediafileInfo.dwSize = (ushort)Marshal.SizeOf<MEDIAFILE_TRAFFICCAR_INFO_EX>();

                            if (!NetSDKClass.FindNextFile(findHandle, index, ref mediafileInfo, IntPtr.Zero, 3000))
                            {
                                HandleGetMediaError(channel, "CLIENT_FindNextFileEx");
                            }
                            else
                            {
                                var plate = mediafileInfo.stuInfo.szPlateNumber.TrimEnd('\0');

                                var startDatetime = mediafileInfo.stuInfo.starttime;
                                // A device time with a zero year, month or day is treated as
                                // missing and becomes null, which equals no event Date, so the
                                // record matches nothing.
                                var startDateTime = (startDatetime.dwYear > 0 && startDatetime.dwMonth > 0 && startDatetime.dwDay > 0) ? DevTimeToDateTime(startDatetime) : (DateTime?)null;
                                // Matching needs exact equality with the device's whole-second
                                // time plus an equal trimmed plate; GetLPREventMethod instead
                                // drops milliseconds on both sides before comparing.
                                var lprEvent = lprEventListToDownload.FirstOrDefault(q => q.Date == startDateTime && q.Plate.Equals(plate));

                                if (!String.IsNullOrEmpty(plate))
                                {
                                    if (lprEventListToDownload != null && lprEvent != null)
                                    {
                                        lprEvent.PlateImage = FileUtils.GetFilePath(lprEvent.Channel, basePath, lprEvent.Date, "jpg");

                                        if (DownloadLPRPhoto(loginId, mediafileInfo.stuInfo, lprEvent.PlateImage, lprEvent))
                                        {
                                            // Removing the entry during the walk keeps a later
                                            // record with the same time and plate from starting a
                                            // second download for it.
                                            lprEventListToDownload.Remove(lprEvent);
                                        }
                                    }
                                }
                            }

                            totalFiles -= index;
                        }

                        if (!NetSDKClass.CLIENT_FindCloseEx(findHandle))
                        {
                            HandleGetMediaError(channel, "CLIENT_FindCloseEx");
                        }

                        return lprEventListToDownload;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Starts GetLPREventMethod on the default task scheduler and returns the running task; a
        /// cancellation thrown inside ends it as Canceled.
        /// </summary>
        public Task<List<LPREvent>> GetLPREvents( Channel channel,  DateTime startDate,  CancellationToken cancellationToken,  List<LPREvent> lprEventIgnoreList = null)
        {
            Task<List<LPREvent>> task = new Task<List<LPREvent>>(() => GetLPREventMethod(channel, startDate, cancellationToken, lprEventIgnoreList), cancellationToken);
            task.Start();
            return task;
        }

        /// <summary>
        /// Returns the number of traffic records from startDate plus one second up to now, or 0
        /// when the device has no login.
        /// </summary>
        public int GetLPRTotalFiles( Channel channel, DateTime startDate)
        {
            if (deviceSDKIdMap.TryGetValue(channel.DeviceId, out IntPtr loginId))
            {
                IntPtr findHandle = IntPtr.Zero;
                return GetLPRTotalFiles(loginId, channel, startDate, ref findHandle);
            }

            return 0;
        }


        /// <summary>
        /// Creates new LPREvent objects for traffic records since startDate that have a plate and a
        /// valid date and are not already in lprEventIgnoreList. New events are marked
        /// synchronized, synchronizing and Downloading, and their access is taken from the
        /// channel's LPR settings for that plate. Returns null when the device has no login or no
        /// find handle was opened.
        /// </summary>
        private List<LPREvent> GetLPREventMethod( Channel channel,  DateTime startDate,  CancellationToken cancellationToken, List<LPREvent> lprEventIgnoreList = null)
        {
            lock (_lprDownloadLock)
            {
                if (deviceSDKIdMap.TryGetValue(channel.DeviceId, out IntPtr loginId))
                {
                    List<LPREvent> lprEventList = new List<LPREvent>();
                    IntPtr findHandle = IntPtr.Zero;

                    var totalFiles = GetLPRTotalFiles(loginId, channel, startDate, ref findHandle);

                    if (findHandle != IntPtr.Zero)
                    {
                        int index = 1;
                        while (totalFiles > 0)
                        {
                            if (cancellationToken.IsCancellationRequested)
                            {
                                cancellationToken.ThrowIfCancellationRequested();
                            }

                            MEDIAFILE_TRAFFICCAR_INFO_EX mediafileInfo = new MEDIAFILE_TRAFFICCAR_INFO_EX();
                            mediafileInfo.dwSize = (ushort)Marshal.SizeOf<MEDIAFILE_TRAFFICCAR_INFO_EX>();

                            if (!NetSDKClass.FindNextFile(findHandle, index, ref mediafileInfo, IntPtr.Zero, 3000))
                            {
                                HandleGetMediaError(channel, "CLIENT_FindNextFileEx");
                            }
                            else
                            {
                                var plate = mediafileInfo.stuInfo.szPlateNumber.TrimEnd('\0');

                                var startDatetime = mediafileInfo.stuInfo.starttime;

                                if (startDatetime.dwYear > 0 && startDatetime.dwMonth > 0 && startDatetime.dwDay > 0)
                                {
                                    var startDateTime = DevTimeToDateTime(startDatetime);
                                    // Milliseconds are removed on both sides, so an ignored event
                                    // at 10:00:00.450 matches a device record at 10:00:00 with the
                                    // same plate.
                                    var lprEventExsited = lprEventIgnoreList?.FirstOrDefault(q => q.Date.AddMilliseconds(-q.Date.Millisecond) == startDateTime.AddMilliseconds(-startDateTime.Millisecond) && q.Plate.Equals(plate));

                                    if (!String.IsNullOrEmpty(plate))
                                    {
                                        // A null ignore list lets every record that has a plate
                                        // and a date through.
                                        if (lprEventIgnoreList == null || (lprEventIgnoreList != null && lprEventExsited == null))
                                        {
                                            var newEvent = new LPREvent()
                                            {
                                                Plate = plate,
                                                OriginalPlate = plate,
                                                IsSynchronized = true,
                                                IsSynchronizing = true,
                                                Channel = channel,
                                                DownloadStatus = DownloadStatus.Downloading,
                                                Date = startDateTime,
                                                AllowedAccess = channel.LPRChannel.GetAccessFromPlate(plate)
                                            };
                                            lprEventList.Add(newEvent);
                                        }
                                    }
                                }
                            }

                            totalFiles -= index;
                        }

                        if (!NetSDKClass.CLIENT_FindCloseEx(findHandle))
                        {
                            HandleGetMediaError(channel, "CLIENT_FindCloseEx");
                        }

                        return lprEventList;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Stops each pending download whose event belongs to lprChannel. It tries up to three
        /// times per handle, pausing 3 seconds after each failure, and deletes the partly written
        /// image after a successful stop. The whole pass holds _lprDownloadLock, so walks and
        /// completion callbacks that need the lock wait until it ends. A handle that fails all
        /// three attempts stays in the map.
        /// </summary>
        public void StopLPRDownload(LPRChannel lprChannel)
        {
            lock (_lprDownloadLock)
            {
                // ToList takes a snapshot so entries can be removed from the map inside the loop.
                foreach (var downloadItem in _downloadHandleToLPREvent.Where(kvp => kvp.Value.Channel.LPRChannel == lprChannel).ToList())
                {
                    for (int i = 0; i < 3; i++)
                    {
                        if (NetSDKClass.CLIENT_StopDownloadMediaFile(downloadItem.Key))
                        {
                            logger.Debug("Download {0} - id: {1} finished at {2}", downloadItem.Key, downloadItem.Value.Id, DateTime.Now);

                            // The lock is already held by this thread, so this nested lock enters
                            // at once.
                            lock (_lprDownloadLock)
                            {
                                _downloadHandleToLPREvent.Remove(downloadItem.Key);
                            }

                            if(File.Exists(downloadItem.Value.PlateImage))
                                File.Delete(downloadItem.Value.PlateImage);

                            break;
                        }
                        else
                        {
                            HandleGetMediaError(downloadItem.Value.Channel, "CLIENT_StopDownloadMediaFile");
                            Thread.Sleep(3000);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises LPRPlateDownloadCompleted for the given event, if anyone has subscribed.
        /// </summary>
        protected virtual void OnDownloadLPRPhotoCompleted(object sender,  EntityChangedEventArgs<LPREvent> e)
        {
            LPRPlateDownloadCompleted?.Invoke(sender, e);
        }


        /// <summary>
        /// Progress callback for LPR media downloads. A downloaded size of 0 or uint.MaxValue is
        /// treated as the end of the download, and every other report is ignored. At the end, the
        /// handle is looked up in _downloadHandleToLPREvent; handles not in the map are left alone.
        /// </summary>
        private void LPRDownLoadPosCallBack( IntPtr lPlayHandle,  uint dwTotalSize,  uint dwDownLoadSize,  IntPtr dwUser)
        {
            if (dwDownLoadSize == default || dwDownLoadSize == uint.MaxValue)
            {
                logger.Error("lPlayHandle: {0} Download end!", lPlayHandle);
                // The callback returns at once; the stop call, the retries and their sleeps run in
                // a thread-pool continuation that starts 3 seconds later.
                var task = Task.Delay(3000).ContinueWith(t =>
                {
                    if (_downloadHandleToLPREvent.TryGetValue(lPlayHandle, out var lprEvent))
                    {
                        for (int i = 0; i < 3; i++)
                        {
                            // Success needs a stopped handle and a non-blank PlateImage that
                            // exists on disk. If the stop works but the file is missing, the
                            // attempt counts as a failure and is retried, up to three attempts in
                            // all.
                            if (NetSDKClass.CLIENT_StopDownloadMediaFile(lPlayHandle) && !String.IsNullOrWhiteSpace(lprEvent.PlateImage) && File.Exists(lprEvent.PlateImage))
                            {
                                logger.Debug("LPR Download {0} - id: {1} finished at {2}", lPlayHandle, lprEvent.Id, DateTime.Now);
                                lock (_lprDownloadLock)
                                {
                                    _downloadHandleToLPREvent.Remove(lPlayHandle);
                                }
                                OnDownloadLPRPhotoCompleted(this, new EntityChangedEventArgs<LPREvent>(lprEvent, DataOperationType.Update));
                                return;
                            }
                            else
                            {
                                HandleGetMediaError(lprEvent.Channel, "CLIENT_StopDownloadMediaFile");
                                Thread.Sleep(3000);
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Wraps the base condition. dwSize is left 0 here and set to the real structure size by
        /// GetLPRTotalFiles.
        /// </summary>
        private MEDIA_QUERY_TRAFFICCAR_PARAM_EX InitializeQueryTrafficarParamEx()
        {
            return new MEDIA_QUERY_TRAFFICCAR_PARAM_EX()
            {
                dwSize = 0,
                stuParam = InitializeQueryTrafficarParam()
            };
        }

        /// <summary>
        /// Builds a traffic-record query condition with -1 for channel, group, lane and direction
        /// and a single event type. The event-type array is copied into unmanaged memory that the
        /// caller frees; GetLPRTotalFiles does so right after its query.
        /// </summary>
        private MEDIA_QUERY_TRAFFICCAR_PARAM InitializeQueryTrafficarParam()
        {
            var condition = new MEDIA_QUERY_TRAFFICCAR_PARAM();
            // 通道号
            condition.nChannelID = -1;
            // 媒体文件
            condition.nMediaType = 0;
            // 查询固态硬盘录像
            condition.byFileFlag = 0;
            // 候选库ID
            condition.nGroupID = -1;
            condition.byRandomAccess = 0;
            condition.byLane = -1;
            condition.nDirection = -1;
            condition.nEventTypeNum = 1;
            int[] types = new int[condition.nEventTypeNum];
            types[0] = 23;
            // Four bytes per int, so one event type takes 4 bytes.
            condition.pEventTypes = Marshal.AllocHGlobal(types.Length * 4);
            Marshal.Copy(types, 0, condition.pEventTypes, condition.nEventTypeNum);
            return condition;
        }

        /// <summary>
        /// Counts traffic records from startDate plus one second to endDate, or to the current time
        /// when endDate is null, with media type 1. GetTotalFiles returns the count and also sets
        /// findHandle, which callers then walk and close. When loginId is zero it returns 0 and
        /// leaves findHandle unchanged.
        /// </summary>
        private int GetLPRTotalFiles( IntPtr loginId,  Channel channel,  DateTime startDate, ref IntPtr findHandle,  DateTime? endDate = null)
        {
            if (loginId != IntPtr.Zero)
            {
                var condition = this.InitializeQueryTrafficarParamEx();
                int cbCondition = Marshal.SizeOf<MEDIA_QUERY_TRAFFICCAR_PARAM_EX>();
                condition.dwSize = (uint)cbCondition;
                condition.stuParam.nMediaType = 1;

                // For example, a startDate of 10:00:00 starts the query at 10:00:01.
                condition.stuParam.StartTime = NET_TIME.FromDateTime(startDate.AddSeconds(1));

                condition.stuParam.EndTime = NET_TIME.FromDateTime(endDate.HasValue ? endDate.Value : DateTime.Now);

                int count = GetTotalFiles(loginId, channel, condition, ref findHandle, EM_FILE_QUERY_TYPE.TRAFFICCAR_EX);
                // The event-type buffer is freed once the query returns, since the condition is
                // not used again.
                Marshal.FreeHGlobal(condition.stuParam.pEventTypes);
                return count;
            }

            return 0;
        }


        /// <summary>
        /// Starts an asynchronous download of one traffic record's image to path and returns
        /// whether the SDK accepted it; completion arrives later through the download callback. The
        /// record is copied into a temporary unmanaged block and the path into an ANSI string, both
        /// freed in finally after the start call. A started handle is mapped to lprEvent so the
        /// callback and StopLPRDownload can find it.
        /// </summary>
        private bool DownloadLPRPhoto( IntPtr loginId,  MEDIAFILE_TRAFFICCAR_INFO mediafileInfo,  string path,  LPREvent lprEvent)
        {
            bool downloadResult = true;
            IntPtr ptrInfo = IntPtr.Zero;
            IntPtr ptrPath = IntPtr.Zero;
            try
            {
                ptrInfo = Marshal.AllocHGlobal(Marshal.SizeOf<MEDIAFILE_TRAFFICCAR_INFO>());
                ptrPath = Marshal.StringToHGlobalAnsi(path);
                Marshal.StructureToPtr(mediafileInfo, ptrInfo, false);
                var downloadHandle = NetSDKClass.CLIENT_DownloadMediaFile(
                           loginId,
                            EM_FILE_QUERY_TYPE.TRAFFICCAR,
                            ptrInfo,
                            ptrPath,
                            _lprDownloadCallback,
                            IntPtr.Zero,
                            //waiting by callback
                            IntPtr.Zero);

                if (downloadHandle == IntPtr.Zero)
                {
                    HandleGetMediaError(lprEvent.Channel, "CLIENT_DownloadMediaFile");
                    downloadResult = false;
                }
                else
                {
                    lock (_lprDownloadLock)
                    {
                        _downloadHandleToLPREvent[downloadHandle] = lprEvent;
                    }

                    logger.Debug("Download {0} - id: {1} start at {2}", downloadHandle, lprEvent.Id, DateTime.Now);
                }
            }
            finally
            {

                Marshal.FreeHGlobal(ptrPath);
                Marshal.FreeHGlobal(ptrInfo);
            }
            return downloadResult;
        }

        /// <summary>
        /// Builds a DateTime of unspecified kind, to whole seconds, from the device fields. A zero
        /// or out-of-range field makes the constructor throw, so callers check year, month and day
        /// first.
        /// </summary>
        private DateTime DevTimeToDateTime(NET_TIME devTime)
        {
            return new DateTime((int)devTime.dwYear, (int)devTime.dwMonth, (int)devTime.dwDay, (int)devTime.dwHour, (int)devTime.dwMinute, (int)devTime.dwSecond);
        }

    }
}
