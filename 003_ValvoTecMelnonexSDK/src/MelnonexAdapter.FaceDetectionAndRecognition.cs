/*
 * Face-related device work for the camera adapter: it finds and downloads face-detection photos,
 * forwards IVS listening requests to the message adapter, and creates, edits, deletes and searches
 * face-recognition groups. It also searches recordings by a face picture. Each device call first
 * resolves the device's login handle from deviceSDKIdMap and returns false, null or nothing when
 * the device has none. A photo download begins in DownloadFaceDetectionPhoto, which records the
 * download handle against its FaceDetectionEvent in a dictionary guarded by
 * _faceDetectionDownloadLock. FaceDetectionDownloadCallback later looks the event up by that
 * handle, stops the download, drops the entry and raises FaceDetectionDownloadCompleted. The
 * picture search runs on the camera task queue and resets the shared fields _findFaceProgress,
 * _findTotalCount and _findCompleted, which are then read while it waits.
 */
using NetSDKCS;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Utils;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.Model.Devices;
using ValvoTec.Model.FaceRecognition;
using ValvoTec.Model.IVS.FaceDetection;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using static ValvoTec.MelnonexSDK.Wrapper.NetSDKClass;


namespace ValvoTec.MelnonexSDK
{
	public partial class MelnonexAdapter : ValvoTec.Core.ICameraSDK
	{
		#region FaceDetection

		/// <summary>
		/// Progress callback for photo downloads. It acts only when the downloaded size is 0 or
		/// uint.MaxValue, which it treats as the end of the download. A handle that is not in the
		/// map is ignored. If all three stop attempts fail, about 9 seconds pass in sleeps, the
		/// handle stays mapped and no completion event is raised.
		/// </summary>
		private void FaceDetectionDownloadCallback(IntPtr lPlayHandle, uint dwTotalSize, uint dwDownLoadSize, IntPtr dwUser)
		{
			if (dwDownLoadSize == 0 || dwDownLoadSize == uint.MaxValue)
			{
				logger.Error("lPlayHandle: {0} Download end!", lPlayHandle);

				// The work is moved to a delayed continuation so the SDK's callback thread returns
				// at once. The 3-second delay also gives DownloadFaceDetectionPhoto time to store
				// the handle after CLIENT_DownloadByRecordFile returns.
				Task.Delay(3000).ContinueWith(t =>
				{
					if (_downloadHandleToFaceDetectionEvent.TryGetValue(lPlayHandle, out FaceDetectionEvent faceEvent))
					{
						// Up to three stop attempts. The loop leaves on the first success.
						for (int i = 0; i < 3; i++)
						{
							if (CLIENT_StopDownloadMediaFile(lPlayHandle))
							{
								logger.Debug("FaceDetection Download {0} - id: {1} finished at {2}", lPlayHandle, faceEvent.Id, DateTime.Now);
								// DownloadFaceDetectionPhoto writes this dictionary from another
								// thread, so the removal takes the same lock.
								lock (_faceDetectionDownloadLock)
								{
									_downloadHandleToFaceDetectionEvent.Remove(lPlayHandle);
								}
								// The status is set before the event is raised, so subscribers
								// already see the event as Completed.
								faceEvent.DownloadStatus = ValvoTec.Model.LicensePlate.DownloadStatus.Completed;
								OnDownloadFaceDetectionPhotoCompleted(this, new EntityChangedEventArgs<FaceDetectionEvent>(faceEvent, DataOperationType.Update));
								break;
							} else
							{
								// On failure the error is reported for the event's channel and the
								// thread waits 3 seconds before the next attempt.
								HandleGetMediaError(faceEvent.Channel, nameof(CLIENT_StopDownloadMediaFile));
								Thread.Sleep(3000);
							}
						}
					}
				});

			}
		}

		/// <summary>
		/// Data callback that ignores every buffer it receives and returns 0.
		/// </summary>
		private int FaceDetectionDataCallback(IntPtr lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr dwUser)
		{
			return 0;
		}

		/// <summary>
		/// Raises FaceDetectionDownloadCompleted only when it has subscribers, passing the caller's
		/// sender through unchanged.
		/// </summary>
		private void OnDownloadFaceDetectionPhotoCompleted(object sender, EntityChangedEventArgs<FaceDetectionEvent> e)
		{
			if (this.FaceDetectionDownloadCompleted != null)
			{
				this.FaceDetectionDownloadCompleted(sender, e);
			}
		}

		#endregion

		#region GetMedia

		/// <summary>
		/// Counts the face-detection files on the event's channel in a 5-second window that starts
		/// at StartDate. For example, a StartDate of 10:00:00 queries 10:00:00 to 10:00:05. A zero
		/// loginId returns 0 without querying. findHandle receives the query handle from
		/// GetTotalFiles.
		/// </summary>
		private int GetFaceTotalFiles(IntPtr loginId, FaceDetectionEvent faceDetection, ref IntPtr findHandle)
		{
			int toReturn = 0;
			if (loginId != IntPtr.Zero)
			{

				// The defaults are built first, then the channel and the time window replace them.
				var condition = InitializeFaceDetectionMediaQuery();
				condition.dwSize = (uint)Marshal.SizeOf(typeof(Structs.MEDIAFILE_FACE_DETECTION_PARAM));
				condition.nChannelID = faceDetection.Channel.Number;
				condition.stuStartTime = NET_TIME.FromDateTime(faceDetection.StartDate);
				condition.stuEndTime = NET_TIME.FromDateTime(faceDetection.StartDate.AddSeconds(5));

				toReturn = GetTotalFiles(loginId, faceDetection.Channel, condition, ref findHandle, EM_FILE_QUERY_TYPE.EM_FILE_QUERY_TYPE_FACEDETECT_MERGE);
			}
			return toReturn;
		}

		/// <summary>
		/// Default query: channel -1, panoramic pictures, unknown sex, age filter off, no emotion
		/// values and an empty detail struct. GetFaceTotalFiles overwrites the channel afterwards.
		/// </summary>
		private Structs.MEDIAFILE_FACE_DETECTION_PARAM InitializeFaceDetectionMediaQuery()
		{
			Structs.MEDIAFILE_FACE_DETECTION_PARAM condition = new Structs.MEDIAFILE_FACE_DETECTION_PARAM();
			condition.nChannelID = -1;
			condition.emPicType = EM_FACEPIC_TYPE.EM_FACEPIC_TYPE_PANORAMIC;
			condition.emSex = EM_DEV_EVENT_FACEDETECT_SEX_TYPE.EM_DEV_EVENT_FACEDETECT_SEX_TYPE_UNKNOWN;
			condition.bAgeEnable = 0;
			condition.nEmotionValidNum = 0;
			condition.stuDetail = new Structs.MEDIAFILE_FACE_DETECTION_DETAIL_PARAM();

			return condition;
		}

		/// <summary>
		/// Copies the media file's location into a NET_RECORDFILE_INFO, marshals it to unmanaged
		/// memory and starts a download into faceEvent.ImagePath. Progress is reported through
		/// _faceDetectionDownloadCallback. A true result means only that the download started;
		/// completion arrives later through the callback. It returns false when the SDK returns a
		/// zero handle.
		/// </summary>
		private bool DownloadFaceDetectionPhoto(IntPtr loginId, Structs.MEDIAFILE_FACE_DETECTION_INFO mediafileInfo, FaceDetectionEvent faceEvent)
		{
			bool toReturn = true;

			IntPtr pRecord = IntPtr.Zero;

			try
			{
				IntPtr downLoadHandle = IntPtr.Zero;

				NET_RECORDFILE_INFO recordInfo = new NET_RECORDFILE_INFO
				{
					starttime = mediafileInfo.starttime,
					endtime = mediafileInfo.endtime,
					driveno = mediafileInfo.bDriveNo,
					startcluster = mediafileInfo.nCluster,
					nRecordFileType = 9,
					bHint = mediafileInfo.bHint,
					ch = mediafileInfo.ch,
					filename = mediafileInfo.szFilePath,
				};

				// The marshalled size serves both as the struct's own size field and as the size
				// of the unmanaged buffer.
				recordInfo.size = (uint)Marshal.SizeOf(recordInfo);
				pRecord = Marshal.AllocHGlobal((int)recordInfo.size);
				Marshal.StructureToPtr(recordInfo, pRecord, true);
				downLoadHandle = CLIENT_DownloadByRecordFile(loginId, pRecord, faceEvent.ImagePath, _faceDetectionDownloadCallback, IntPtr.Zero);
				if (downLoadHandle == IntPtr.Zero)
				{
					HandleGetMediaError(faceEvent.Channel, "CLIENT_DownloadMediaFile");
					toReturn = false;
				}
				else
				{
					// The handle is mapped under the lock shared with the callback, which later
					// removes the entry.
					lock (_faceDetectionDownloadLock)
					{
						_downloadHandleToFaceDetectionEvent[downLoadHandle] = faceEvent;
					}
					logger.Debug("FaceDetection Download {0} - id: {1} start at {2}", downLoadHandle, faceEvent.Id, DateTime.Now);
				}

			}
			finally
			{
				// The record buffer is released on every path, including when the download call
				// throws.
				Marshal.FreeHGlobal(pRecord);
			}

			return toReturn;
		}

		#endregion

		#region Alarm
		/// <summary>
		/// Forwards to the message adapter with the device's login handle. It does nothing when the
		/// device has no login.
		/// </summary>
		public void StartListenIVS(Device device, IvsTrigger trigger)
		{
			if(deviceSDKIdMap.TryGetValue(device.Id, out IntPtr loginId))
			{
				_messageAdapter.StartListenIVS(loginId, device, trigger);
			}
		}

		/// <summary>
		/// Mirror of StartListenIVS. It also does nothing for a device without a login.
		/// </summary>
		public void StopListenIVS(Device device, IvsTrigger trigger)
		{
			if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr loginId))
			{
				_messageAdapter.StopListenIVS(loginId, device, trigger);
			}
		}

		#endregion

		#region FaceRecognition 
		/// <summary>
		/// Runs the create operation on a started task. The same token is handed to the task and to
		/// ManipulateFaceRecognitionGroup, which checks it just before the SDK call.
		/// </summary>
		public Task<bool> CreateFaceRecognitionGroup(FaceRecognitionGroupInfo faceRecognitionGroup, Device device, CancellationToken cancellationToken)
		{
			var task = new Task<bool>(() => {

				return ManipulateFaceRecognitionGroup(FaceRecognitionGroupOperationType.CreateGroup, faceRecognitionGroup, device, cancellationToken);
			}, cancellationToken);
			task.Start();

			return task;
		}

		/// <summary>
		/// Same pattern as CreateFaceRecognitionGroup, using the edit operation.
		/// </summary>
		public Task<bool> UpdateFaceRecognitionGroup(FaceRecognitionGroupInfo faceRecognitionGroup, Device device, CancellationToken cancellationToken)
		{
			var task = new Task<bool>(() => {
				return ManipulateFaceRecognitionGroup(FaceRecognitionGroupOperationType.EditGroup, faceRecognitionGroup, device, cancellationToken);
			}, cancellationToken);
			task.Start();

			return task;
		}		
		
		/// <summary>
		/// Same pattern as CreateFaceRecognitionGroup, using the delete operation.
		/// </summary>
		public Task<bool> DeleteFaceRecognitionGroup(FaceRecognitionGroupInfo faceRecognitionGroup, Device device, CancellationToken cancellationToken)
		{
			var task = new Task<bool>(() => {
				return ManipulateFaceRecognitionGroup(FaceRecognitionGroupOperationType.DeleteGroup, faceRecognitionGroup, device, cancellationToken);
			}, cancellationToken);
			task.Start();

			return task;
		}

		/// <summary>
		/// A null szGroupId searches without a group id. A given id restricts the search to that
		/// group.
		/// </summary>
		public Task<IEnumerable<FaceRecognitionGroupInfo>> SearchFaceRecognitionGroup(Device device, CancellationToken cancellationToken, string szGroupId = null)
        {
			var task = new Task<IEnumerable<FaceRecognitionGroupInfo>>(() => {
				return SearchFaceRecognitionGroupInfo(device, cancellationToken, szGroupId);
			}, cancellationToken);
			task.Start();

			return task;
		}

		#endregion

		/// <summary>
		/// Searches the recordings of the given channel for faces that match the given picture,
		/// within the given time range and with at least the given similarity.
		/// </summary>
		/// <param name="channel">The scene we need to find</param>
		/// <param name="startDate">The facial search starting of time</param>
		/// <param name="endDate">The facial search ending time</param>
		/// <param name="similarity">Search of Similarity</param>
		/// <param name="imgBuffer">picture</param>
		/// <returns> List of persons to filter </returns>
		public Task<List<FaceRecognitionCandidateInfo>> SearchFaceByPicture(Channel channel,DateTime startDate,DateTime endDate,int similarity, byte[] imgBuffer)
		{
			// Queued work. It returns null when the device has no login or the search cannot
			// start. Otherwise it fetches results, either at once or after waiting for the search
			// state, and then stops the find.
			return _cameraTaskQueue.AppendTask(
					() => {
						IntPtr loginId = IntPtr.Zero;
						if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out loginId))
						{
							return null;
						}

						// These shared fields are reset before every search because the wait below
						// reads them.
						_findFaceProgress = 0;
						_findTotalCount = 0;
						_findCompleted = false;

						NET_IN_STARTFIND_FACERECONGNITION stuInParam = new NET_IN_STARTFIND_FACERECONGNITION();
						NET_OUT_STARTFIND_FACERECONGNITION stuOutParam = new NET_OUT_STARTFIND_FACERECONGNITION();
						stuOutParam.dwSize = (uint)Marshal.SizeOf(typeof(NET_OUT_STARTFIND_FACERECONGNITION));
						List<FaceRecognitionCandidateInfo> toReturn = null;

						try
						{
							//参数初始化
							stuInParam.stMatchOptions.dwSize = (uint)Marshal.SizeOf(stuInParam.stMatchOptions);
							stuInParam.stFilterInfo.dwSize = (uint)Marshal.SizeOf(stuInParam.stFilterInfo);

							// Enables the extended person info so that the picture fields set
							// below are sent.
							stuInParam.bPersonExEnable = true;
							//检索条件
							stuInParam.nChannelID = channel.Number;                                 //通道号
							stuInParam.stMatchOptions.nSimilarity = similarity;

							stuInParam.stMatchOptions.nMaxCandidate = 20; //候选人最大数量限制，设备会返回相似度[similarity,100]最高的nMaxCandidate个结果

							stuInParam.stFilterInfo.stStartTime = NET_TIME.FromDateTime(startDate);
							stuInParam.stFilterInfo.stEndTime = NET_TIME.FromDateTime(endDate);

							// With a null image the search runs without a picture. pBuffer stays
							// zero, and freeing a zero pointer does nothing.
							if (imgBuffer != null)
							{
								stuInParam.stPersonInfoEx.wFacePicNum = 1;
								// The array is created at its full 48 entries, but only the first
								// entry describes the picture, which fills the buffer from offset
								// 0.
								stuInParam.stPersonInfoEx.szFacePicInfo = new NET_PIC_INFO[48];
								stuInParam.stPersonInfoEx.szFacePicInfo[0].dwOffSet = 0;
								stuInParam.stPersonInfoEx.szFacePicInfo[0].dwFileLenth = (uint)imgBuffer.Length;
								stuInParam.nBufferLen = Convert.ToInt32(imgBuffer.Length);            // 查询图片信息的内存长度
								stuInParam.pBuffer = Marshal.AllocHGlobal(imgBuffer.Length);
								Marshal.Copy(imgBuffer, 0, stuInParam.pBuffer, stuInParam.nBufferLen);
							}

							// The outer size is computed last, after the nested sizes and the
							// buffer fields are set.
							stuInParam.dwSize = (uint)Marshal.SizeOf(stuInParam);
							if (!StartFindFaceRecognition(loginId, ref stuInParam, ref stuOutParam, 5000))
							{ //获取符合检索条件的查询句柄
								HandleGetMediaError(channel, "CLIENT_StartFindFaceRecognition");
								return null;
							}
						}
						catch
						{
							throw;
						}
						finally
						{
							// The picture buffer is freed after the start call on every path,
							// including the early null return.
							Marshal.FreeHGlobal(stuInParam.pBuffer);
						}

						// A total count of -1 makes the code attach to the search state and wait
						// before fetching. Any other count, including 0, fetches at once.
						if (-1 == stuOutParam.nTotalCount)
						{
							NET_IN_FACE_FIND_STATE stuFaceFindState = new NET_IN_FACE_FIND_STATE();
							stuFaceFindState.dwSize = (uint)Marshal.SizeOf(typeof(NET_IN_FACE_FIND_STATE));
							try
							{
								//设置token
								stuFaceFindState.nTokenNum = 1;
								stuFaceFindState.cbFaceFindState = FaceFindStatus;
								stuFaceFindState.dwUser = loginId;//回调使用
								// The single search token is copied into an int-sized unmanaged
								// buffer for the attach call. That buffer is freed as soon as the
								// call returns.
								int[] iTokens = new int[stuFaceFindState.nTokenNum];
								iTokens[0] = stuOutParam.nToken;
								stuFaceFindState.nTokens = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)));
								Marshal.StructureToPtr(iTokens[0], stuFaceFindState.nTokens, true);
								NET_OUT_FACE_FIND_STATE stuOutFaceFindState = new NET_OUT_FACE_FIND_STATE();
								stuOutFaceFindState.dwSize = Convert.ToUInt32(Marshal.SizeOf(typeof(NET_OUT_FACE_FIND_STATE)));
								_attachHandle = NETClient.AttachFaceFindState(loginId, ref stuFaceFindState, ref stuOutFaceFindState, 2000);
							}
							finally
							{
								Marshal.FreeHGlobal(stuFaceFindState.nTokens);
							}
							// If the attach fails, the error is reported and toReturn stays null,
							// but the find is still stopped below.
							if (_attachHandle == IntPtr.Zero)
							{
								HandleGetMediaError(channel, "CLIENT_AttachFaceFindState");
							}
							else
							{
								// Polls every 200 ms until _findCompleted is true or
								// _findingTimeout elapses. GetResult below holds the queued task
								// until the detach and fetch are done.
								var timeOutTask = Task.Delay(_findingTimeout);
								var mainTask = Task.Run(() =>
								{
									//需要客户等到查询完成才做下面的操作
									while (!_findCompleted && !timeOutTask.IsCompleted)
									{
										Thread.Sleep(200);
									}
								});

								Task.WhenAny(new Task[] {
									timeOutTask,
									mainTask
								}).ContinueWith(task =>
								{

									//取消订阅回调句柄
									if (!NETClient.DetachFaceFindState(_attachHandle))
									{
										HandleGetMediaError(channel, "DetachFaceFindState");
									}
									else
									{
										// Results are fetched only after completion with a
										// positive count. For example, a timeout with
										// _findCompleted false and _findTotalCount 5 matches
										// neither branch and returns null. A count of 0 only logs
										// a warning.
										if (_findCompleted && _findTotalCount > 0)
										{
											toReturn = FindFaceRecognition(channel, stuOutParam.lFindHandle, loginId);
										}
										else if (_findTotalCount == 0)
										{
											logger.Warn("No results were found for channel {0}", channel.Id);
										}
									}
								})
								.GetAwaiter()														
								.GetResult();
							}
						}
						else
						{
							// The count is already known here, so results are fetched without
							// waiting.
							toReturn = FindFaceRecognition(channel, stuOutParam.lFindHandle, loginId);
						}

						//释放资源
						if (!CLIENT_StopFindFaceInfo(loginId))
						{
							HandleGetMediaError(channel, "CLIENT_StopFindFaceInfo");
						}
						return toReturn;
					},
					 CameraTaskType.GetFaceRecognitionList
					);
		}

		/// <summary>
		/// The group's fields as the device takes them to add or to modify a group; the arrays are
		/// allocated at their native sizes before the group's values are copied in.
		/// </summary>
		private static NET_FACERECONGNITION_GROUP_INFO GroupInfoOf(FaceRecognitionGroupInfo faceRecognitionGroup)
		{
			NET_FACERECONGNITION_GROUP_INFO groupInfo = new NET_FACERECONGNITION_GROUP_INFO();
			groupInfo.dwSize = (uint)Marshal.SizeOf(typeof(NET_FACERECONGNITION_GROUP_INFO));
			groupInfo.nFeatureState = new uint[4];
			groupInfo.nChannel = new int[1024];
			groupInfo.nSimilarity = new int[1024];
			groupInfo.emFaceDBType = EM_FACE_DB_TYPE.LOCAL;
			groupInfo.szGroupName = faceRecognitionGroup.Name;
			groupInfo.szGroupRemarks = faceRecognitionGroup.Remarks;
			groupInfo.nGroupSize = faceRecognitionGroup.GroupSize;
			// The channel and similarity arrays hold 1024 slots each and nFeatureState holds 4.
			// Copying more entries than that makes Array.Copy throw.
			groupInfo.nRetChnCount = faceRecognitionGroup.ChannelIdToSimilarityList.Count; //用于指定从数组nSimilarity,nChannel中取多少个对象来新增

			// Values and keys are copied separately and stay paired by index. For example, {3:80,
			// 5:90} gives nChannel [3,5], nSimilarity [80,90] and nRetChnCount 2.
			Array.Copy(faceRecognitionGroup.ChannelIdToSimilarityList.Values.ToArray(), groupInfo.nSimilarity, faceRecognitionGroup.ChannelIdToSimilarityList.Values.ToArray().Length);
			Array.Copy(faceRecognitionGroup.ChannelIdToSimilarityList.Keys.ToArray(), groupInfo.nChannel, faceRecognitionGroup.ChannelIdToSimilarityList.Keys.ToArray().Length);
			Array.Copy(faceRecognitionGroup.FeatureState, groupInfo.nFeatureState, faceRecognitionGroup.FeatureState.Length);
			return groupInfo;
		}

		/// <summary>
		/// Builds the operation's info struct in unmanaged memory pointed to by pOPerateInfo, then
		/// calls the SDK with a 3000 ms timeout. It returns the SDK's result, or false when the
		/// device has no login. An operation type matching none of the branches leaves pOPerateInfo
		/// zero.
		/// </summary>
		private bool ManipulateFaceRecognitionGroup(FaceRecognitionGroupOperationType operationType, FaceRecognitionGroupInfo faceRecognitionGroup, Device device, CancellationToken cancellationToken)
        {
			bool toReturn = false;

			if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr loginId))		
			{
				NET_IN_OPERATE_FACERECONGNITION_GROUP stuIn = new NET_IN_OPERATE_FACERECONGNITION_GROUP();
				stuIn.dwSize = (uint)Marshal.SizeOf(typeof(NET_IN_OPERATE_FACERECONGNITION_GROUP));
				NET_OUT_OPERATE_FACERECONGNITION_GROUP stuOut = new NET_OUT_OPERATE_FACERECONGNITION_GROUP();
				stuOut.dwSize = (uint)Marshal.SizeOf(typeof(NET_OUT_OPERATE_FACERECONGNITION_GROUP));

				try
				{
					if (operationType == FaceRecognitionGroupOperationType.CreateGroup)
                    {
						stuIn.emOperateType = EM_OPERATE_FACERECONGNITION_GROUP_TYPE.ADD_GROUP;

						// The buffer is sized to the add struct that is marshalled into it below.
						stuIn.pOPerateInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NET_ADD_FACERECONGNITION_GROUP_INFO)));
						if (stuIn.pOPerateInfo == IntPtr.Zero)
						{
							throw new System.InsufficientMemoryException("Error on allocation of unmanaged memory for NET_ADD_FACERECONGNITION_GROUP_INFO");
						}

						NET_ADD_FACERECONGNITION_GROUP_INFO stuAddInfo = new NET_ADD_FACERECONGNITION_GROUP_INFO();
						stuAddInfo.dwSize = (uint)Marshal.SizeOf(typeof(NET_ADD_FACERECONGNITION_GROUP_INFO));
						stuAddInfo.stuGroupInfo = GroupInfoOf(faceRecognitionGroup);

						Marshal.StructureToPtr(stuAddInfo, stuIn.pOPerateInfo, true);
					}
					else if (operationType == FaceRecognitionGroupOperationType.EditGroup)
					{
						stuIn.emOperateType = EM_OPERATE_FACERECONGNITION_GROUP_TYPE.MODIFY_GROUP;

						stuIn.pOPerateInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NET_MODIFY_FACERECONGNITION_GROUP_INFO)));
						if (stuIn.pOPerateInfo == IntPtr.Zero)
						{
							throw new System.InsufficientMemoryException("Error on allocation of unmanaged memory for NET_MODIFY_FACERECONGNITION_GROUP_INFO");
						}
						// The edit sends the group id together with the group's fields.
						NET_MODIFY_FACERECONGNITION_GROUP_INFO stuInfo = new NET_MODIFY_FACERECONGNITION_GROUP_INFO()
                        {
							dwSize = (uint)Marshal.SizeOf(typeof(NET_MODIFY_FACERECONGNITION_GROUP_INFO)),
						};
						stuInfo.stuGroupInfo = GroupInfoOf(faceRecognitionGroup);
						// The id is set after GroupInfoOf fills the other fields, so the edit
						// names the existing group.
						stuInfo.stuGroupInfo.szGroupId = faceRecognitionGroup.SzId;
						Marshal.StructureToPtr(stuInfo, stuIn.pOPerateInfo, true);

					}
					else if (operationType == FaceRecognitionGroupOperationType.DeleteGroup)
					{
						stuIn.emOperateType = EM_OPERATE_FACERECONGNITION_GROUP_TYPE.DELETE_GROUP;

						stuIn.pOPerateInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NET_DELETE_FACERECONGNITION_GROUP_INFO)));
						
						if (stuIn.pOPerateInfo == IntPtr.Zero)
						{
							throw new System.InsufficientMemoryException("Error on allocation of unmanaged memory for NET_DELETE_FACERECONGNITION_GROUP_INFO");
						}

						// A delete sends only the group id.
						NET_DELETE_FACERECONGNITION_GROUP_INFO stuInfo = new NET_DELETE_FACERECONGNITION_GROUP_INFO()
						{
							dwSize = (uint)Marshal.SizeOf(typeof(NET_DELETE_FACERECONGNITION_GROUP_INFO)),
							szGroupId = faceRecognitionGroup.SzId
						};
						Marshal.StructureToPtr(stuInfo, stuIn.pOPerateInfo, true);
					}
					
					// Cancellation is checked once, after the buffer is prepared and just before
					// the device call. The finally block still frees the buffer when it throws.
					if (cancellationToken.IsCancellationRequested)
					{
						cancellationToken.ThrowIfCancellationRequested();
					}

					toReturn = CLIENT_OperateFaceRecognitionGroup(loginId, ref stuIn, ref stuOut, 3000);
					if(!toReturn)
						logger.Debug("Error on CLIENT_OperateFaceRecognitionGroup operation {0} device {1} group {2}", operationType.ToString(), device.Name.ToString(), faceRecognitionGroup.Name);
					
				}
				finally
				{
					//释放内存
					Marshal.FreeHGlobal(stuIn.pOPerateInfo);
				}

			}

			return toReturn;
		}

		/// <summary>
		/// Reserves room for 20 group structs and pre-fills each with its size, then calls the SDK
		/// with a 20-second timeout and reads back nRetGroupNum entries. It returns null when the
		/// device has no login or the SDK call fails, and an empty list when the buffer pointer is
		/// zero.
		/// </summary>
		private IEnumerable<FaceRecognitionGroupInfo> SearchFaceRecognitionGroupInfo(Device device, CancellationToken cancellationToken, string szGroupId = null)
		{
			if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr loginId))
			{
				var maxGroupNum = 20;

				NET_IN_FIND_GROUP_INFO stuIn = new NET_IN_FIND_GROUP_INFO();
				NET_OUT_FIND_GROUP_INFO stuOut = new NET_OUT_FIND_GROUP_INFO();

				List<FaceRecognitionGroupInfo> toReturn = new List<FaceRecognitionGroupInfo>();

				int iGroupSize = Marshal.SizeOf(typeof(NET_FACERECONGNITION_GROUP_INFO));
				try
				{
					//设置入参
					stuIn.dwSize = (uint)Marshal.SizeOf(typeof(NET_IN_FIND_GROUP_INFO));

					stuIn.szGroupId = szGroupId != null ? szGroupId : null;  //不输入则进行模糊查询，输入则按照groupId查询							

					stuOut.dwSize = (uint)Marshal.SizeOf(typeof(NET_OUT_FIND_GROUP_INFO));
					stuOut.nMaxGroupNum = maxGroupNum;
					stuOut.pGroupInfos = Marshal.AllocHGlobal(iGroupSize * maxGroupNum);

					if (stuOut.pGroupInfos != IntPtr.Zero)
					{
						NET_FACERECONGNITION_GROUP_INFO infoTemp = new NET_FACERECONGNITION_GROUP_INFO();
						infoTemp.dwSize = (uint)Marshal.SizeOf(infoTemp);
						// Each slot lies one struct size further on: slot i starts at i times
						// dwSize, which equals iGroupSize.
						for (int i = 0; i < maxGroupNum; i++)
						{
							IntPtr ptr = IntPtr.Add(stuOut.pGroupInfos, (int)infoTemp.dwSize * i);
							Marshal.StructureToPtr(infoTemp, ptr, true);
						}

						if (cancellationToken.IsCancellationRequested)
						{
							cancellationToken.ThrowIfCancellationRequested();
						}

						if (!CLIENT_FindGroupInfo(loginId, ref stuIn, ref stuOut, 20000))
						{
							logger.Debug("Error on CLIENT_FindGroupInfo on device {0} group ID {1}", device.Name.ToString(), szGroupId);
							return null;
						}

						NET_FACERECONGNITION_GROUP_INFO stuGroupInfo = new NET_FACERECONGNITION_GROUP_INFO();

						// Entries are read at the same stride. For example, nRetGroupNum 3 reads
						// offsets 0, 1 and 2 times the struct size.
						for (int i = 0; i < stuOut.nRetGroupNum; i++)
						{
							stuGroupInfo = (NET_FACERECONGNITION_GROUP_INFO)Marshal.PtrToStructure(IntPtr.Add(stuOut.pGroupInfos, Marshal.SizeOf(typeof(NET_FACERECONGNITION_GROUP_INFO)) * i), typeof(NET_FACERECONGNITION_GROUP_INFO));
							FaceRecognitionGroupInfo newGroupInfo = new FaceRecognitionGroupInfo
                            {
								SzId = stuGroupInfo.szGroupId,
								Name = stuGroupInfo.szGroupName,
								Remarks = stuGroupInfo.szGroupRemarks,
								GroupSize = stuGroupInfo.nGroupSize
							};

							Array.Copy(stuGroupInfo.nFeatureState, newGroupInfo.FeatureState, stuGroupInfo.nFeatureState.Length);

							// Only the first nRetChnCount channel and similarity pairs are valid.
							// Each channel number is also resolved to the device's Channel object.
							for (int j = 0; j < stuGroupInfo.nRetChnCount; j++)
							{
								newGroupInfo.ChannelIdToSimilarityList.Add(stuGroupInfo.nChannel[j], stuGroupInfo.nSimilarity[j]);                                

								newGroupInfo.Channels.Add(device.GetChannelByNumber(stuGroupInfo.nChannel[j]));
							}

							toReturn.Add(newGroupInfo);
						}
					}
				}
				finally
				{
					//释放内存
					Marshal.FreeHGlobal(stuOut.pGroupInfos);
				}

				return toReturn;
			}
			else
			{
				return null;
			}
		}
	}
}
