/*
 * Turns native SDK callbacks into .NET events and keeps a per-channel alarm state cache for each
 * logged-in device. DvrMessage handles device messages registered through SetDVRMessCallback.
 * Commands in the basic table are compared against cached state bytes, and events fire only for
 * channels whose state changed. Other commands carry structured IVS alarms or a remote-device
 * list. StartListenIVS opens one picture analyzer per device, and AnalyzerEvent turns its payloads
 * into plate, face, smart-motion and cross-line events. Both callback paths resolve devices
 * through maps filled by StartListenMessages and StartListenIVS, so those calls must come first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MoreLinq;
using NetSDKCS;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Utils;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.Model;
using ValvoTec.Model.Alarms;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.FaceRecognition;
using ValvoTec.Model.LicensePlate;
using ValvoTec.Model.LiveEvents;
using ValvoTec.Model.LiveEvents.Enums;

namespace ValvoTec.MelnonexSDK
{
	public class MessageAdapter : IMessageAdapter
	{
		private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Maps an SDK login handle to its Device. StartListenMessages fills it, and every callback
		/// path needs an entry here to resolve the device.
		/// </summary>
		private ConcurrentDictionary<IntPtr, Device> _loginToDeviceMap;

		/// <summary>
		/// For each login and alarm type, holds one byte per channel: 1 means active and 0 means
		/// idle. Arrays created by DvrMessage are 64 long. Arrays first created by
		/// UpdateChannelAlarmCache are sized to the device's channel count.
		/// </summary>
		private ConcurrentDictionary<IntPtr, Dictionary<AlarmType, byte[]>> _deviceStateMap;

		/// <summary>
		/// Basic alarm commands whose payload is read as a per-channel state buffer or a small
		/// per-channel struct. Several commands map to the same AlarmType and so share one cached
		/// array.
		/// </summary>
		private ConcurrentDictionary<int, AlarmType> _commandToAlarmType;

		/// <summary>
		/// Commands that carry a structured IVS alarm for DvrMessage. Any command also present in
		/// the basic table is handled there and never reaches this table.
		/// </summary>
		private ConcurrentDictionary<int, AlarmType> _ivsCommandToAlarmType;

		/// <summary>
		/// Event types delivered through the analyzer callback. They are looked up by the
		/// dwAlarmType value that AnalyzerEvent receives.
		/// </summary>
		private ConcurrentDictionary<int, AlarmType> _ivsAnalyzerCommandToAlarmType;

		/// <summary>
		/// Kept in a field so the delegate given to native code stays reachable for as long as the
		/// adapter lives. A delegate that only a temporary referenced could be collected while the
		/// SDK still calls it.
		/// </summary>
		private fMessCallBackEx messageCallback;

		/// <summary>
		/// Maps a native analyzer handle to its device and the triggers currently using it.
		/// StartListenIVS keeps at most one handle per device reference.
		/// </summary>
		private ConcurrentDictionary<IntPtr, Tuple<Device, List<IvsTrigger>>> _analyzerToChannelMap;

		/// <summary>
		/// Held in a field for the same reason as messageCallback: RealLoadPicture keeps calling it
		/// after StartListenIVS returns.
		/// </summary>
		private fAnalyzerDataCallBack AnalyzerCallback;

		/// <summary>
		/// For each device, maps a channel number to the object id of a face detection that is
		/// waiting for its follow-up picture in AnalyzerEvent.
		/// </summary>
		private ConcurrentDictionary<Device, Dictionary<int, int>> _analyzerCurrentEvents;

		/// <summary>
		/// Guards the start and stop of analyzers, so that a device check and the RealLoadPicture
		/// call cannot interleave with a stop.
		/// </summary>
		private readonly object _lockAnalyzerToDeviceMap = new object();

		/// <summary>
		/// PTS values of face detections already reported. A repeat with the same non-zero PTS is
		/// skipped.
		/// </summary>
		private ConcurrentBag<double> _currentsFaceDetectionPTS;

		public event EventHandler<AlarmEventArgs> AlarmEvent;

		public event EventHandler<LPREventArgs> LPRAlarmEvent;

		public event EventHandler<FaceDetectionEventArgs> FaceDetectionEvent;

		public event EventHandler<FaceRecognitionEventArgs> FaceRecognitionEvent;

		public event EventHandler<AlarmEventArgs> SMDEvent;

		public event EventHandler<LiveEventArgs> LiveEvent;

		public event EventHandler<RemoteDeviceEventArgs> RemoteDevicesChanged;

		/// <summary>
		/// Fills the lookup tables. Each TryAdd targets a fresh dictionary, so every key is stored
		/// once. The delegate fields are bound here, before any registration with the SDK.
		/// </summary>
		public MessageAdapter()
		{
			_loginToDeviceMap = new ConcurrentDictionary<IntPtr, Device>();
			_deviceStateMap = new ConcurrentDictionary<IntPtr, Dictionary<AlarmType, byte[]>>();
			_currentsFaceDetectionPTS = new ConcurrentBag<double>();
			_commandToAlarmType = new ConcurrentDictionary<int, AlarmType>();
			_commandToAlarmType.TryAdd(8449, AlarmType.AlarmLocal);
			_commandToAlarmType.TryAdd(8450, AlarmType.VideoMotion);
			_commandToAlarmType.TryAdd(8451, AlarmType.VideoLoss);
			_commandToAlarmType.TryAdd(8498, AlarmType.VideoLoss);
			_commandToAlarmType.TryAdd(8452, AlarmType.Masking);
			_commandToAlarmType.TryAdd(8454, AlarmType.StorageNotExist);
			_commandToAlarmType.TryAdd(8455, AlarmType.StorageFailure);
			_commandToAlarmType.TryAdd(8579, AlarmType.StorageFailure);
			_commandToAlarmType.TryAdd(12303, AlarmType.AlarmLocal);
			_ivsCommandToAlarmType = new ConcurrentDictionary<int, AlarmType>();
			_ivsCommandToAlarmType.TryAdd(12309, AlarmType.SmartMotionDetect);
			_ivsCommandToAlarmType.TryAdd(12310, AlarmType.SmartMotionDetect);
			_ivsCommandToAlarmType.TryAdd(13382, AlarmType.SmartMotionDetect);
			_ivsCommandToAlarmType.TryAdd(8584, AlarmType.CrossLineDetection);
			_ivsCommandToAlarmType.TryAdd(8585, AlarmType.CrossRegionDetection);
			_ivsCommandToAlarmType.TryAdd(8586, AlarmType.LeftDetection);
			_ivsCommandToAlarmType.TryAdd(8589, AlarmType.TakenAwayDetection);
			_ivsCommandToAlarmType.TryAdd(8587, AlarmType.FaceDetection);
			_ivsCommandToAlarmType.TryAdd(26, AlarmType.FaceDetection);
			_ivsCommandToAlarmType.TryAdd(279, AlarmType.FaceRecognition);
			_ivsCommandToAlarmType.TryAdd(8591, AlarmType.VideoMotion);
			_ivsCommandToAlarmType.TryAdd(8569, AlarmType.SceneChange);
			_ivsCommandToAlarmType.TryAdd(12781, AlarmType.AudioMutationDetection);
			_ivsAnalyzerCommandToAlarmType = new ConcurrentDictionary<int, AlarmType>();
			_ivsAnalyzerCommandToAlarmType.TryAdd(23, AlarmType.TrafficJunction);
			_ivsAnalyzerCommandToAlarmType.TryAdd(18, AlarmType.AudioMutationDetection);
			_ivsAnalyzerCommandToAlarmType.TryAdd(26, AlarmType.FaceDetection);
			_ivsAnalyzerCommandToAlarmType.TryAdd(279, AlarmType.FaceRecognition);
			_ivsAnalyzerCommandToAlarmType.TryAdd(2, AlarmType.IvsCrossLineDetection);
			_ivsAnalyzerCommandToAlarmType.TryAdd(3, AlarmType.IvsCrossRegionDetection);
			_ivsAnalyzerCommandToAlarmType.TryAdd(533, AlarmType.HumanTraitDetection);
			_analyzerToChannelMap = new ConcurrentDictionary<IntPtr, Tuple<Device, List<IvsTrigger>>>();
			_analyzerCurrentEvents = new ConcurrentDictionary<Device, Dictionary<int, int>>();
			messageCallback = DvrMessage;
			AnalyzerCallback = AnalyzerEvent;
		}

		/// <summary>
		/// Registers DvrMessage as the process-wide SDK message callback. A failure is only logged,
		/// so callers get no signal that registration failed.
		/// </summary>
		public void SetDVRMessCallback()
		{
			try
			{
				NETClient.SetDVRMessCallBack(messageCallback, IntPtr.Zero);
			}
			catch (Exception ex)
			{
				Logger.HandleExceptionFullStack(ex);
			}
		}

		/// <summary>
		/// Runs on a pool thread. The login-to-device entry is written before StartListen, so
		/// messages that arrive at once can already resolve the device. Any exception ends up in
		/// the returned Task.
		/// </summary>
		public Task StartListenMessages(IntPtr loginId, Device device)
		{
			return Task.Factory.StartNew(delegate
			{
				_loginToDeviceMap[loginId] = device;
				NETClient.StartListen(loginId);
			});
		}

		/// <summary>
		/// Only stops the native listener. The login-to-device entry and cached states stay in
		/// place.
		/// </summary>
		public void StopListenMessages(IntPtr loginId)
		{
			NETClient.StopListen(loginId);
		}

		/// <summary>
		/// Dispatches one SDK message. It returns true only when the basic-alarm path or the
		/// remote-device path handled it. Structured IVS alarms and unknown commands fall through
		/// to false. Exceptions, including lookups for a login with no registered device, are
		/// logged and also give false.
		/// </summary>
		private bool DvrMessage(int lCommand, IntPtr lLoginId, IntPtr pBuf, uint dwBufLen, IntPtr pchDVRIP, int nDVRPort, bool bAlarmAckFlag, int nEventID, IntPtr dwUser)
		{
			try
			{
				if (_commandToAlarmType.ContainsKey(lCommand))
				{
					AlarmType type = _commandToAlarmType[lCommand];
					// The payload is copied into a zeroed 64-byte buffer. A 10-byte message fills
					// bytes 0 to 9, and the rest read as idle.
					byte[] buffer = new byte[64];
					Marshal.Copy(pBuf, buffer, 0, Math.Min((int)dwBufLen, 64));
					// Creates the state array lazily on the first message for this login and type.
					// Later messages compare against it.
					if (!_deviceStateMap.ContainsKey(lLoginId))
					{
						_deviceStateMap[lLoginId] = new Dictionary<AlarmType, byte[]>();
					}
					if (!_deviceStateMap[lLoginId].ContainsKey(type))
					{
						_deviceStateMap[lLoginId][type] = new byte[64];
					}
					// This command carries a struct with one channel and an action instead of a
					// byte per channel. Only that channel's cached byte is checked and updated.
					if (lCommand == 12303)
					{
						ALARM_BOX_ALARM_INFO boxAlarmInfo = (ALARM_BOX_ALARM_INFO)Marshal.PtrToStructure(pBuf, typeof(ALARM_BOX_ALARM_INFO));
						// The cached byte is compared with nAction directly. An event fires only
						// when the action differs from what is stored and the login has a device.
						if (_deviceStateMap[lLoginId][type][boxAlarmInfo.nChannelID] != boxAlarmInfo.nAction && _loginToDeviceMap.ContainsKey(lLoginId))
						{
							SendAlarmEvent(new AlarmEventArgs(boxAlarmInfo.nAction == 1, _loginToDeviceMap[lLoginId], type, boxAlarmInfo.nChannelID));
							_deviceStateMap[lLoginId][type][boxAlarmInfo.nChannelID] = ((boxAlarmInfo.nAction == 1) ? ((byte)1) : ((byte)0));
						}
					}
					else if (lCommand == 8498)
					{
						ALARM_FRONTDISCONNET_INFO disconnectInfo = (ALARM_FRONTDISCONNET_INFO)Marshal.PtrToStructure(pBuf, typeof(ALARM_FRONTDISCONNET_INFO));
						// The flag is inverted here: action 0 is stored as active. The channel id
						// is 1-based, so nChannelID 3 updates index 2.
						int state = ((disconnectInfo.nAction == 0) ? 1 : 0);
						int channelIndex = disconnectInfo.nChannelID - 1;
						if (_deviceStateMap[lLoginId][type][channelIndex] != state && _loginToDeviceMap.ContainsKey(lLoginId))
						{
							SendAlarmEvent(new AlarmEventArgs(state == 1, _loginToDeviceMap[lLoginId], type, channelIndex));
							_deviceStateMap[lLoginId][type][channelIndex] = ((disconnectInfo.nAction == 0) ? ((byte)1) : ((byte)0));
						}
					}
					else
					{
						if (lCommand == 8579)
						{
							// An action of 1 returns at once. The cache, the events and the
							// channel flags are all left untouched.
							ALARM_NO_DISK_INFO noDiskInfo = (ALARM_NO_DISK_INFO)Marshal.PtrToStructure(pBuf, typeof(ALARM_NO_DISK_INFO));
							if (noDiskInfo.dwAction == 1)
							{
								return true;
							}
						}
						// Walks at most 64 entries and never past the message length. The Count()
						// check keeps indexing inside the cached array.
						for (int i = 0; i < Math.Min(64u, dwBufLen); i++)
						{
							if (i < _deviceStateMap[lLoginId][type].Count() && _deviceStateMap[lLoginId][type][i] != buffer[i] && _loginToDeviceMap.ContainsKey(lLoginId))
							{
								SendAlarmEvent(new AlarmEventArgs(buffer[i] != 0, _loginToDeviceMap[lLoginId], type, i));
								// The changed channel's byte is copied into the cached array, so
								// every changed channel in a message raises its own event.
								_deviceStateMap[lLoginId][type][i] = buffer[i];
							}
						}
					}
					// Recomputes IsAlarmTriggered for every channel of the device from all cached
					// types. This runs after every basic alarm, including those that changed
					// nothing.
					UpdateAllChannelsAlarm(lLoginId);
					return true;
				}
				// The payload is read as an ANSI string. Entries are separated by "&&", and the
				// fields inside an entry by "::". Each entry needs at least six fields, or
				// indexing throws and the whole message is dropped by the catch.
				if (lCommand == 12293)
				{
					string message = Marshal.PtrToStringAnsi(pBuf);
					if (message != null)
					{
						List<string> entries = message.Split(new string[1] { "&&" }, StringSplitOptions.RemoveEmptyEntries).ToList();
						List<RemoteDevice> remoteDevices = new List<RemoteDevice>();
						foreach (string entry in entries)
						{
							string[] parts = entry.Split(new string[1] { "::" }, StringSplitOptions.None);
							// Field 0 is the name, with field 3 (the address) used when the name
							// is empty. Field 4 is the port, and it becomes 0 when it does not
							// parse. Field 5 is re-read by taking its bytes in the system default
							// encoding and decoding them as UTF-8.
							RemoteDevice remoteDevice = new RemoteDevice
							{
								Name = ((parts[0] != "") ? parts[0] : parts[3]),
								Address = parts[3],
								Port = (int.TryParse(parts[4], out var port) ? port : 0),
								Type = Encoding.UTF8.GetString(Encoding.Default.GetBytes(parts[5])),
								Username = "admin",
								Password = "admin"
							};
							// Field 1 first tries an exact enum name, ignoring case. Any value
							// starting with "onvif" becomes Onvif. Anything else falls back to
							// Melnonex2.
							if (Enum.TryParse<RemoteDeviceProtocolType>(parts[1], ignoreCase: true, out var protocol))
							{
								remoteDevice.Protocol = protocol;
							}
							else if (parts[1].ToLowerInvariant().StartsWith("onvif"))
							{
								remoteDevice.Protocol = RemoteDeviceProtocolType.Onvif;
							}
							else
							{
								remoteDevice.Protocol = RemoteDeviceProtocolType.Melnonex2;
							}
							string nodeMac = parts[2];
							// An entry is kept only when its MAC field is non-empty and not all
							// zero, and its address is not already in the list. The first entry
							// seen for an address wins.
							if (!string.IsNullOrEmpty(nodeMac) && !nodeMac.Equals("00:00:00:00:00:00") && remoteDevices.All((RemoteDevice d) => d.Address != remoteDevice.Address))
							{
								remoteDevices.Add(remoteDevice);
							}
						}
						// The whole list replaces nothing here; it is handed to subscribers
						// together with the owning device. A null string skips this and falls
						// through to the IVS lookup.
						OnRemoteDevicesChanged(_loginToDeviceMap[lLoginId], remoteDevices);
						return true;
					}
				}
				if (_ivsCommandToAlarmType.ContainsKey(lCommand))
				{
					// Throws when the login has no device entry. The catch below logs it and the
					// message is dropped.
					Device device = _loginToDeviceMap[lLoginId];
					AlarmType alarmType = _ivsCommandToAlarmType[lCommand];
					switch (alarmType)
					{
					case AlarmType.Masking:
					case AlarmType.VideoLoss:
					case AlarmType.StorageNotExist:
					case AlarmType.StorageFailure:
					case AlarmType.AlarmLocal:
						break;
					case AlarmType.CrossLineDetection:
					{
						NET_ALARM_EVENT_CROSSLINE_INFO crossLineInfo = (NET_ALARM_EVENT_CROSSLINE_INFO)Marshal.PtrToStructure(pBuf, typeof(NET_ALARM_EVENT_CROSSLINE_INFO));
						// Across these IVS structs, an action of 2 is treated as the end of the
						// alarm and any other value as active. The same bool drives the alarm
						// event, the live event and the cache.
						SendAlarmEvent(new AlarmEventArgs(crossLineInfo.nEventAction != 2, device, AlarmType.CrossLineDetection, crossLineInfo.nChannelID));
						// The object type is a fixed-size byte field padded with nul characters.
						// Trimming them lets the comparison with "Human" or "Vehicle" succeed, and
						// any other type maps to All.
						string objectType = Encoding.UTF8.GetString(crossLineInfo.stuObject.szObjectType).Trim('\0');
						LiveEventsType liveEventType = ((objectType == "Human") ? LiveEventsType.PeopleDetection : ((objectType == "Vehicle") ? LiveEventsType.VehicleDetection : LiveEventsType.All));
						// Live events are published only on start, because SendLiveEvent drops
						// calls whose flag is false.
						SendLiveEvent(new LiveEventArgs(new ObjectDetectionModel(crossLineInfo.nChannelID, device, DetectionEventType.Crossing), crossLineInfo.UTC.ToDateTime(), liveEventType), crossLineInfo.nEventAction != 2);
						UpdateChannelAlarmCache(device, AlarmType.CrossLineDetection, crossLineInfo.nEventAction != 2, crossLineInfo.nChannelID);
						break;
					}
					case AlarmType.CrossRegionDetection:
					{
						NET_ALARM_EVENT_CROSSREGION_INFO crossRegionInfo = (NET_ALARM_EVENT_CROSSREGION_INFO)Marshal.PtrToStructure(pBuf, typeof(NET_ALARM_EVENT_CROSSREGION_INFO));
						SendAlarmEvent(new AlarmEventArgs(crossRegionInfo.nEventAction != 2, device, AlarmType.CrossRegionDetection, crossRegionInfo.nChannelID));
						string objectType = Encoding.UTF8.GetString(crossRegionInfo.stuObject.szObjectType).Trim('\0');
						LiveEventsType liveEventType = ((objectType == "Human") ? LiveEventsType.PeopleDetection : ((objectType == "Vehicle") ? LiveEventsType.VehicleDetection : LiveEventsType.All));
						SendLiveEvent(new LiveEventArgs(new ObjectDetectionModel(crossRegionInfo.nChannelID, device, DetectionEventType.CrossRegion), crossRegionInfo.UTC.ToDateTime(), liveEventType), crossRegionInfo.nEventAction != 2);
						UpdateChannelAlarmCache(device, AlarmType.CrossRegionDetection, crossRegionInfo.nEventAction != 2, crossRegionInfo.nChannelID);
						break;
					}
					case AlarmType.LeftDetection:
					{
						ALARM_EVENT_LEFT_INFO leftInfo = (ALARM_EVENT_LEFT_INFO)Marshal.PtrToStructure(pBuf, typeof(ALARM_EVENT_LEFT_INFO));
						SendAlarmEvent(new AlarmEventArgs(leftInfo.nEventAction != 2, device, AlarmType.LeftDetection, leftInfo.nChannelID));
						UpdateChannelAlarmCache(device, AlarmType.LeftDetection, leftInfo.nEventAction != 2, leftInfo.nChannelID);
						break;
					}
					case AlarmType.TakenAwayDetection:
					{
						ALARM_TAKENAWAY_DETECTION_INFO takenAwayInfo = (ALARM_TAKENAWAY_DETECTION_INFO)Marshal.PtrToStructure(pBuf, typeof(ALARM_TAKENAWAY_DETECTION_INFO));
						SendAlarmEvent(new AlarmEventArgs(takenAwayInfo.nEventAction != 2, device, AlarmType.TakenAwayDetection, takenAwayInfo.nChannelID));
						UpdateChannelAlarmCache(device, AlarmType.TakenAwayDetection, takenAwayInfo.nEventAction != 2, takenAwayInfo.nChannelID);
						break;
					}
					case AlarmType.FaceDetection:
					{
						ALARM_EVENT_FACE_INFO faceInfo = (ALARM_EVENT_FACE_INFO)Marshal.PtrToStructure(pBuf, typeof(ALARM_EVENT_FACE_INFO));
						SendAlarmEvent(new AlarmEventArgs(faceInfo.nEventAction != 2, device, AlarmType.FaceDetection, faceInfo.nChannelID));
						UpdateChannelAlarmCache(device, AlarmType.FaceDetection, faceInfo.nEventAction != 2, faceInfo.nChannelID);
						break;
					}
					case AlarmType.AudioMutationDetection:
					{
						NET_DEV_ALRAM_SCENECHANGE_INFO sceneChangeInfo = (NET_DEV_ALRAM_SCENECHANGE_INFO)Marshal.PtrToStructure(pBuf, typeof(NET_DEV_ALRAM_SCENECHANGE_INFO));
						SendAlarmEvent(new AlarmEventArgs(sceneChangeInfo.nEventAction != 2, device, AlarmType.AudioMutationDetection, sceneChangeInfo.nChannelID));
						UpdateChannelAlarmCache(device, AlarmType.AudioMutationDetection, sceneChangeInfo.nEventAction != 2, sceneChangeInfo.nChannelID);
						break;
					}
					case AlarmType.VideoMotion:
					{
						ALARM_MOTIONDETECT_INFO motionInfo = (ALARM_MOTIONDETECT_INFO)Marshal.PtrToStructure(pBuf, typeof(ALARM_MOTIONDETECT_INFO));
						SendAlarmEvent(new AlarmEventArgs(motionInfo.nEventAction != 2, device, AlarmType.VideoMotion, motionInfo.nChannelID));
						UpdateChannelAlarmCache(device, AlarmType.VideoMotion, motionInfo.nEventAction != 2, motionInfo.nChannelID);
						break;
					}
					case AlarmType.SmartMotionDetect:
						// Three commands share the SmartMotionDetect type, so the raw command
						// chooses which struct layout to read. A command with no matching case
						// raises nothing.
						switch ((CALLBACK_TYPE)lCommand)
						{
						case CALLBACK_TYPE.DH_ALARM_SMARTMOTION_HUMAN:
						{
							ALARM_SMARTMOTION_HUMAN_INFO humanInfo = (ALARM_SMARTMOTION_HUMAN_INFO)Marshal.PtrToStructure(pBuf, typeof(ALARM_SMARTMOTION_HUMAN_INFO));
							SendAlarmEvent(new AlarmEventArgs(humanInfo.nEventAction != 2, device, AlarmType.SmartMotionDetect, humanInfo.nChannelID));
							// Unlike the cross-line path, the timestamp goes through
							// CalculateAlarmTriggerDate. A zero dwUTC then gets the device's GMT
							// offset applied.
							SendLiveEvent(new LiveEventArgs(new ObjectDetectionModel(humanInfo.nChannelID, device, DetectionEventType.SmartMotionDetection), CalculateAlarmTriggerDate(device, humanInfo.UTC), LiveEventsType.PeopleDetection), humanInfo.nEventAction != 2);
							UpdateChannelAlarmCache(device, AlarmType.SmartMotionDetect, humanInfo.nEventAction != 2, humanInfo.nChannelID);
							break;
						}
						case CALLBACK_TYPE.DH_ALARM_SMARTMOTION_VEHICLE:
						{
							ALARM_SMARTMOTION_VEHICLE_INFO vehicleInfo = (ALARM_SMARTMOTION_VEHICLE_INFO)Marshal.PtrToStructure(pBuf, typeof(ALARM_SMARTMOTION_VEHICLE_INFO));
							SendAlarmEvent(new AlarmEventArgs(vehicleInfo.nEventAction != 2, device, AlarmType.SmartMotionDetect, vehicleInfo.nChannelID));
							SendLiveEvent(new LiveEventArgs(new ObjectDetectionModel(vehicleInfo.nChannelID, device, DetectionEventType.SmartMotionDetection), CalculateAlarmTriggerDate(device, vehicleInfo.UTC), LiveEventsType.VehicleDetection), vehicleInfo.nEventAction != 2);
							UpdateChannelAlarmCache(device, AlarmType.SmartMotionDetect, vehicleInfo.nEventAction != 2, vehicleInfo.nChannelID);
							break;
						}
						case CALLBACK_TYPE.DH_ALARM_TRAFFIC_JUNCTION:
						{
							ALARM_TRAFFIC_JUNCTION_INFO junctionInfo = (ALARM_TRAFFIC_JUNCTION_INFO)Marshal.PtrToStructure(pBuf, typeof(ALARM_TRAFFIC_JUNCTION_INFO));
							SendAlarmEvent(new AlarmEventArgs(junctionInfo.nAction != 2, device, AlarmType.SmartMotionDetect, junctionInfo.nChannelID));
							SendLiveEvent(new LiveEventArgs(new ObjectDetectionModel(junctionInfo.nChannelID, device, DetectionEventType.SmartMotionDetection), CalculateAlarmTriggerDate(device, junctionInfo.UTC), LiveEventsType.VehicleDetection), junctionInfo.nAction != 2);
							UpdateChannelAlarmCache(device, AlarmType.SmartMotionDetect, junctionInfo.nAction != 2, junctionInfo.nChannelID);
							break;
						}
						}
						break;
					case AlarmType.SceneChange:
					{
						NET_ALARM_AUDIO_MUTATION audioMutationInfo = (NET_ALARM_AUDIO_MUTATION)Marshal.PtrToStructure(pBuf, typeof(NET_ALARM_AUDIO_MUTATION));
						// Action 1 ends this alarm, as it ends a no-disk alarm; the alarm event and the cache
						// both count it as the end.
						SendAlarmEvent(new AlarmEventArgs(audioMutationInfo.dwAction != 1, device, AlarmType.SceneChange, (int)audioMutationInfo.dwChannelID));
						UpdateChannelAlarmCache(device, AlarmType.SceneChange, audioMutationInfo.dwAction != 1, (int)audioMutationInfo.dwChannelID);
						break;
					}
					}
				}
			}
			catch (Exception exception)
			{
				Logger.Error(exception, "Error when processing message " + lCommand);
			}
			return false;
		}

		/// <summary>
		/// Only checks whether the login has a device and discards the lookup result.
		/// </summary>
		private void LogAlarm(IntPtr lLoginId, AlarmType alarmType, byte[] buffer)
		{
			if (_loginToDeviceMap.ContainsKey(lLoginId))
			{
				_ = _loginToDeviceMap[lLoginId];
			}
		}

		/// <summary>
		/// Writes a Trace line of device name, alarm type and payload, separated by ";". Byte
		/// arrays are joined with no separator, so bytes {1, 0, 12} become "1012". An LPREvent
		/// payload uses its ToString. Any other payload leaves the last part empty.
		/// </summary>
		private void LogAlarm<T>(Device device, AlarmType alarmType, T buffer)
		{
			string message = "";
			message += device.Name;
			message = message + ";" + alarmType.ToString();
			string result = "";
			if (buffer is byte[])
			{
				(buffer as byte[]).ForEach(delegate(byte q)
				{
					result += q;
				});
			}
			else if (buffer is LPREvent)
			{
				result = buffer.ToString();
			}
			message = message + ";" + result;
			Logger.Trace(message);
		}

		/// <summary>
		/// Records one channel's state for a device and sets that channel's flag. Channel numbers
		/// at or above the channel count are ignored.
		/// </summary>
		private void UpdateChannelAlarmCache(ValvoTec.Model.Devices.Device device, AlarmType type, bool isActive, int channelNumber = 0)
		{
			if (channelNumber >= device.Channels.Count())
			{
				return;
			}
			// Finds the login by device reference. A device not in the map yields the default key
			// IntPtr.Zero, and then nothing is stored.
			IntPtr loginId = _loginToDeviceMap.FirstOrDefault((KeyValuePair<IntPtr, ValvoTec.Model.Devices.Device> k) => k.Value == device).Key;
			if (!(loginId == IntPtr.Zero))
			{
				if (!_deviceStateMap.ContainsKey(loginId))
				{
					_deviceStateMap[loginId] = new Dictionary<AlarmType, byte[]>();
				}
				if (!_deviceStateMap[loginId].ContainsKey(type))
				{
					// A new array is sized to the channel count. An existing 64-byte array from
					// DvrMessage is reused as it is.
					_deviceStateMap[loginId][type] = new byte[device.Channels.Count()];
				}
				_deviceStateMap[loginId][type][channelNumber] = (byte)(isActive ? 1 : 0);
				UpdateChannelAlarm(loginId, channelNumber, isActive);
			}
		}

		/// <summary>
		/// Runs UpdateChannelAlarm with isActive false for each channel, so each flag is recomputed
		/// from the cache and not forced on.
		/// </summary>
		private void UpdateAllChannelsAlarm(IntPtr loginId)
		{
			if (_loginToDeviceMap.ContainsKey(loginId))
			{
				foreach (Channel channel in _loginToDeviceMap[loginId].Channels)
				{
					UpdateChannelAlarm(loginId, channel.Number);
				}
			}
		}

		/// <summary>
		/// An active update sets the flag straight away. Otherwise the flag stays on while any
		/// cached type other than the two storage types has a non-zero byte for the channel. For
		/// example, motion clearing while cross-line is still 1 keeps it true. This reads
		/// _deviceStateMap[loginId] without a check, and both callers create that entry first.
		/// </summary>
		private void UpdateChannelAlarm(IntPtr loginId, int channelNumber = 0, bool isActive = false)
		{
			if (!_loginToDeviceMap.ContainsKey(loginId))
			{
				return;
			}
			Channel channel = _loginToDeviceMap[loginId].Channels.FirstOrDefault((Channel c) => c.Number == channelNumber);
			if (channel == null)
			{
				return;
			}
			if (isActive)
			{
				channel.IsAlarmTriggered = true;
				return;
			}
			foreach (KeyValuePair<AlarmType, byte[]> state in _deviceStateMap[loginId])
			{
				if (state.Key != AlarmType.StorageFailure && state.Key != AlarmType.StorageNotExist && channelNumber < state.Value.Length && state.Value[channelNumber] != 0)
				{
					channel.IsAlarmTriggered = true;
					return;
				}
			}
			channel.IsAlarmTriggered = false;
		}

		/// <summary>
		/// Subscribers run synchronously on the SDK callback thread, so a slow handler delays the
		/// next native message.
		/// </summary>
		private void SendAlarmEvent(AlarmEventArgs e)
		{
			if (this.AlarmEvent != null)
			{
				this.AlarmEvent(this, e);
			}
		}

		private void SendLPRAlarmEvent(LPREventArgs e)
		{
			if (LPRAlarmEvent != null)
			{
				LPRAlarmEvent(this, e);
			}
		}

		private void SendFaceDetectionAlarmEvent(FaceDetectionEventArgs e)
		{
			if (this.FaceDetectionEvent != null)
			{
				this.FaceDetectionEvent(this, e);
			}
		}

		private void SendFaceRecognitionAlarmEvent(FaceRecognitionEventArgs e)
		{
			if (this.FaceRecognitionEvent != null)
			{
				this.FaceRecognitionEvent(this, e);
			}
		}

		private void SendSMDAlarmEvent(AlarmEventArgs e)
		{
			if (this.SMDEvent != null)
			{
				this.SMDEvent(this, e);
			}
		}

		/// <summary>
		/// Dropping calls whose eventStart is false means subscribers see only alarm starts, never
		/// the matching end.
		/// </summary>
		private void SendLiveEvent(LiveEventArgs e, bool eventStart = true)
		{
			if (e != null && eventStart)
			{
				this.LiveEvent?.Invoke(this, e);
			}
		}

		/// <summary>
		/// Parses strings of the form "GMT+HH:MM". For "GMT-05:00", sign is "-" and time parses to
		/// 5 hours. Anything not starting with "GMT" gives null.
		/// </summary>
		private Tuple<string, TimeSpan> GetTimeZoneValueFromString(string timezone)
		{
			if (timezone != null && timezone.StartsWith("GMT"))
			{
				string offset = timezone.Remove(0, 3);
				string sign = offset.Remove(1, 5);
				string time = offset.Remove(0, 1);
				return new Tuple<string, TimeSpan>(sign, TimeSpan.Parse(time));
			}
			return null;
		}

		/// <summary>
		/// A non-zero dwUTC leaves the converted time as is. When dwUTC is 0 and a time zone is
		/// set, the offset is added for "+" and subtracted for "-". For example, 10:00 with
		/// GMT+02:00 becomes 12:00.
		/// </summary>
		private DateTime CalculateAlarmTriggerDate(Device device, NET_TIME_EX utc)
		{
			DateTime dateTime = utc.ToDateTime();
			if (utc.dwUTC == 0 && device.TimeZone != null)
			{
				Tuple<string, TimeSpan> timeZoneValueFromString = GetTimeZoneValueFromString(device.TimeZone);
				dateTime = ((!(timeZoneValueFromString.Item1 == "-")) ? dateTime.Add(timeZoneValueFromString.Item2) : dateTime.Subtract(timeZoneValueFromString.Item2));
			}
			return dateTime;
		}

		/// <summary>
		/// Virtual, so a subclass can change how the remote-device list is published.
		/// </summary>
		protected virtual void OnRemoteDevicesChanged(Device device, List<RemoteDevice> remoteDevice)
		{
			if (this.RemoteDevicesChanged != null)
			{
				this.RemoteDevicesChanged(this, new RemoteDeviceEventArgs(device, remoteDevice));
			}
		}

		/// <summary>
		/// The cancellation token is checked once, before the lock. Once the work is running it
		/// cannot be cancelled. A device that already has an analyzer only gains the trigger, and a
		/// duplicate trigger is ignored.
		/// </summary>
		public Task StartListenIVS(IntPtr loginId, Device device, IvsTrigger trigger, CancellationToken? cancellationToken = default(CancellationToken?))
		{
			return Task.Factory.StartNew(delegate
			{
				if (cancellationToken.HasValue)
				{
					cancellationToken.GetValueOrDefault().ThrowIfCancellationRequested();
				}
				lock (_lockAnalyzerToDeviceMap)
				{
					Tuple<Device, List<IvsTrigger>> analyzer = _analyzerToChannelMap.Values.FirstOrDefault((Tuple<Device, List<IvsTrigger>> c) => c.Item1 == device);
					if (analyzer == null)
					{
						// One native analyzer per device. If it returns a zero handle, nothing is
						// recorded, and a later call will try again.
						IntPtr analyzerHandle = NETClient.RealLoadPicture(loginId, -1, 1u, bNeedPicFile: true, AnalyzerCallback, IntPtr.Zero, IntPtr.Zero);
						if (analyzerHandle != IntPtr.Zero)
						{
							_analyzerToChannelMap[analyzerHandle] = new Tuple<Device, List<IvsTrigger>>(device, new List<IvsTrigger>());
							_analyzerToChannelMap[analyzerHandle].Item2.Add(trigger);
						}
					}
					else if (!analyzer.Item2.Contains(trigger))
					{
						analyzer.Item2.Add(trigger);
					}
				}
			});
		}

		/// <summary>
		/// IvsTrigger.All takes the login-based path and ignores device. Any other trigger needs a
		/// device and returns quietly without one.
		/// </summary>
		public void StopListenIVS(IntPtr loginId, Device device, IvsTrigger trigger)
		{
			lock (_lockAnalyzerToDeviceMap)
			{
				if (trigger != IvsTrigger.All)
				{
					if (device == null)
					{
						return;
					}
					StopListeningForSpecificTrigger(device, trigger);
				}
				else
				{
					StopListeningForAllTriggers(loginId);
				}
			}
		}

		/// <summary>
		/// Removing the last trigger stops the analyzer and frees its map entry, instead of leaving
		/// an analyzer with an empty trigger list.
		/// </summary>
		private void StopListeningForSpecificTrigger(Device device, IvsTrigger trigger)
		{
			Tuple<Device, List<IvsTrigger>> analyzer = _analyzerToChannelMap.Values.FirstOrDefault((Tuple<Device, List<IvsTrigger>> c) => c.Item1 == device && c.Item2.Contains(trigger));
			if (analyzer != null)
			{
				if (analyzer.Item2.Count > 1)
				{
					analyzer.Item2.Remove(trigger);
				}
				else
				{
					StopAnalyzer(analyzer.Item1);
				}
			}
		}

		/// <summary>
		/// Stops every analyzer whose list contains the trigger, even when it also serves other
		/// triggers. The matches are copied to a list first, so entries can be removed during the
		/// loop.
		/// </summary>
		public void ClearListenIVSByTrigger(IvsTrigger trigger)
		{
			foreach (Tuple<Device, List<IvsTrigger>> analyzer in _analyzerToChannelMap.Values.Where((Tuple<Device, List<IvsTrigger>> c) => c.Item2.Contains(trigger)).ToList())
			{
				KeyValuePair<IntPtr, Tuple<Device, List<IvsTrigger>>> entry = _analyzerToChannelMap.FirstOrDefault((KeyValuePair<IntPtr, Tuple<Device, List<IvsTrigger>>> a) => a.Value == analyzer);
				NETClient.StopLoadPic(entry.Key);
				_analyzerToChannelMap.TryRemove(entry.Key, out var _);
			}
		}

		/// <summary>
		/// Matches analyzers by device Id, not by reference, and only those registered with
		/// IvsTrigger.All. Each match is then stopped through StopAnalyzer.
		/// </summary>
		private void StopListeningForAllTriggers(IntPtr loginId)
		{
			if (_loginToDeviceMap.ContainsKey(loginId))
			{
				Device device = _loginToDeviceMap[loginId];
				IEnumerable<Device> devices = from x in _analyzerToChannelMap.Values
					where x.Item1.Id.Equals(device.Id) && x.Item2.Contains(IvsTrigger.All)
					select x.Item1;
				foreach (Device channel in devices.ToList())
				{
					Tuple<Device, List<IvsTrigger>> analyzer = _analyzerToChannelMap.Values.FirstOrDefault((Tuple<Device, List<IvsTrigger>> c) => c.Item1 == channel);
					if (analyzer != null)
					{
						StopAnalyzer(analyzer.Item1);
					}
				}
			}
		}

		/// <summary>
		/// Finds the handle by device reference. If no analyzer matches, the default handle
		/// IntPtr.Zero is passed to StopLoadPic and TryRemove.
		/// </summary>
		private void StopAnalyzer(Device device)
		{
			IntPtr analyzerHandle = _analyzerToChannelMap.FirstOrDefault((KeyValuePair<IntPtr, Tuple<Device, List<IvsTrigger>>> a) => a.Value.Item1 == device).Key;
			NETClient.StopLoadPic(analyzerHandle);
			_analyzerToChannelMap.TryRemove(analyzerHandle, out var _);
		}

		/// <summary>
		/// Native analyzer callback; it always returns 0. Payloads with no info pointer, an unknown
		/// event type or an unknown handle are ignored. Exceptions are logged so they never reach
		/// native code.
		/// </summary>
		private int AnalyzerEvent(IntPtr lAnalyzerHandle, uint dwAlarmType, IntPtr pAlarmInfo, IntPtr pBuffer, uint dwBufSize, IntPtr dwUser, int nSequence, IntPtr reserved)
		{
			if (pAlarmInfo == IntPtr.Zero)
			{
				return 0;
			}
			bool isKnownAlarm = _ivsAnalyzerCommandToAlarmType.TryGetValue((int)dwAlarmType, out AlarmType alarmType);
			bool hasAnalyzer = _analyzerToChannelMap.TryGetValue(lAnalyzerHandle, out var analyzer);
			Dictionary<int, int> currentEvents = null;
			if (hasAnalyzer)
			{
				// May stay null when no face detection has been recorded for this device yet. The
				// face branch then creates the dictionary.
				_analyzerCurrentEvents.TryGetValue(analyzer.Item1, out currentEvents);
			}
			if (!hasAnalyzer || !isKnownAlarm || !(pAlarmInfo != IntPtr.Zero))
			{
				return 0;
			}
			try
			{
				switch (alarmType)
				{
				case AlarmType.TrafficJunction:
				{
					NET_DEV_EVENT_TRAFFICJUNCTION_INFO junctionInfo = (NET_DEV_EVENT_TRAFFICJUNCTION_INFO)Marshal.PtrToStructure(pAlarmInfo, typeof(NET_DEV_EVENT_TRAFFICJUNCTION_INFO));
					long id = analyzer.Item1.Id;
					NET_DEV_EVENT_TRAFFIC_TRAFFICCAR_INFO trafficCar = junctionInfo.stTrafficCar;
					RectangleProperties plateBoundingBox = MyExtensions.ToRectangleProperties(junctionInfo.stuObject.stuOriginalBoundingBox);
					// The timestamp is built from the struct's calendar fields as written, with no
					// time-zone adjustment and DateTimeKind.Unspecified.
					DateTime triggeredDate = new DateTime((int)junctionInfo.UTC.dwYear, (int)junctionInfo.UTC.dwMonth, (int)junctionInfo.UTC.dwDay, (int)junctionInfo.UTC.dwHour, (int)junctionInfo.UTC.dwMinute, (int)junctionInfo.UTC.dwSecond, (int)junctionInfo.UTC.dwMillisecond);
					byte[] pictureData = null;
					// The full picture buffer is copied. The file length and offset are passed
					// along so subscribers can cut out the image they need.
					if (IntPtr.Zero != pBuffer && dwBufSize > 0)
					{
						pictureData = new byte[dwBufSize];
						Marshal.Copy(pBuffer, pictureData, 0, (int)dwBufSize);
					}
					uint dwFileLenth = junctionInfo.stuObject.stPicInfo.dwFileLenth;
					uint dwOffSet = junctionInfo.stuObject.stPicInfo.dwOffSet;
					// ChannelId is filled with the device Id, while the SDK channel number travels
					// separately in the event args.
					LPREvent lprEvent = new LPREvent
					{
						ChannelId = id,
						Plate = trafficCar.szPlateNumber,
						OriginalPlate = trafficCar.szPlateNumber,
						Date = triggeredDate,
						ImageWidth = junctionInfo.stuResolution.snWidth,
						ImageHeight = junctionInfo.stuResolution.snHight,
						PlateBoundingBox = plateBoundingBox
					};
					// The plate event is raised for every junction payload. The action only
					// affects the cached state below.
					SendLPRAlarmEvent(new LPREventArgs(lprEvent, AlarmType.TrafficJunction, plateBoundingBox, junctionInfo.nChannelID, pictureData, dwFileLenth, dwOffSet));
					UpdateChannelAlarmCache(analyzer.Item1, AlarmType.TrafficJunction, junctionInfo.bEventAction != 2, junctionInfo.nChannelID);
					break;
				}
				case AlarmType.FaceDetection:
				{
					DEV_EVENT_FACEDETECT_INFO faceDetectInfo = (DEV_EVENT_FACEDETECT_INFO)Marshal.PtrToStructure(pAlarmInfo, typeof(DEV_EVENT_FACEDETECT_INFO));
					double pts = faceDetectInfo.PTS;
					// A PTS of 0 never counts as a duplicate, so every zero-PTS detection is
					// processed.
					if (pts != 0.0 && _currentsFaceDetectionPTS.Contains(pts))
					{
						break;
					}
					if (faceDetectInfo.stuFaces.Length == 0)
					{
						break;
					}
					Channel channel = analyzer.Item1.GetChannelByNumber(faceDetectInfo.nChannelID);
					// The PTS is recorded before the picture checks, so a later copy with the same
					// PTS is skipped even if this one produced no event.
					_currentsFaceDetectionPTS.Add(pts);
					DH_RECT boundingBox = faceDetectInfo.stuObject.BoundingBox;
					Point point = new Point((int)faceDetectInfo.stuObject.Center.nx, (int)faceDetectInfo.stuObject.Center.ny);
					// Width and height come from the box corners. Left 100 and right 260 give
					// width 160.
					uint boxWidth = boundingBox.right - boundingBox.left;
					uint boxHeight = boundingBox.bottom - boundingBox.top;
					RectangleProperties face = new RectangleProperties
					{
						StartPositionX = (int)boundingBox.left,
						StartPositionY = (int)boundingBox.top,
						Height = (int)boxHeight,
						Width = (int)boxWidth
					};
					// The first picture must start at offset 0 and fit in the buffer. Otherwise no
					// event is raised.
					if (pBuffer == IntPtr.Zero || !IsRangeInBuffer(0u, faceDetectInfo.stuObject.stPicInfo.dwFileLenth, dwBufSize))
					{
						break;
					}
					byte[] faceImage = new byte[dwBufSize];
					Marshal.Copy(pBuffer, faceImage, 0, (int)faceDetectInfo.stuObject.stPicInfo.dwFileLenth);
					// Face detection works in two steps. The first detection on a channel stores
					// its object id. A later detection whose nRelativeID equals that id sends the
					// picture at its offset as an unrecognized face and clears the entry.
					if ((int)faceDetectInfo.stuObject.stPicInfo.dwFileLenth > 0 && channel != null)
					{
						SendFaceDetectionAlarmEvent(new FaceDetectionEventArgs(pts, channel.Id, faceDetectInfo.UTC.ToDateTime(), AlarmType.FaceDetection, faceImage, face, point));
						if (currentEvents != null)
						{
							KeyValuePair<int, int> currentEvent = currentEvents.FirstOrDefault((KeyValuePair<int, int> x) => x.Key == channel.Number);
							if (currentEvent.Equals(default(KeyValuePair<int, int>)))
							{
								_analyzerCurrentEvents[analyzer.Item1].Add(channel.Number, faceDetectInfo.stuObject.nObjectID);
								break;
							}
							int relativeId = currentEvent.Value;
							if (relativeId == faceDetectInfo.stuObject.nRelativeID && relativeId != 0 && IsRangeInBuffer(faceDetectInfo.stuObject.stPicInfo.dwOffSet, faceDetectInfo.stuObject.stPicInfo.dwFileLenth, dwBufSize))
							{
								// Overwrites the start of faceImage with the second picture. The
								// array keeps its full buffer length, so any bytes past the copied
								// length are left from the first copy.
								Marshal.Copy(IntPtr.Add(pBuffer, (int)faceDetectInfo.stuObject.stPicInfo.dwOffSet), faceImage, 0, (int)faceDetectInfo.stuObject.stPicInfo.dwFileLenth);
								SendLiveEvent(new LiveEventArgs(new FaceUnrecognizedModel(faceDetectInfo.nChannelID, analyzer.Item1, faceImage), faceDetectInfo.UTC.ToDateTime(), LiveEventsType.FaceUnrecognized));
								Dictionary<int, int> channelEvents = _analyzerCurrentEvents[analyzer.Item1];
								currentEvent = currentEvents.FirstOrDefault((KeyValuePair<int, int> x) => x.Key == channel.Number);
								channelEvents.Remove(currentEvent.Key);
							}
						}
						else
						{
							// The first face on a device creates its channel dictionary. The
							// detection is only stored here, with no live event.
							_analyzerCurrentEvents.TryAdd(analyzer.Item1, new Dictionary<int, int>());
							_analyzerCurrentEvents[analyzer.Item1].Add(channel.Number, faceDetectInfo.stuObject.nObjectID);
						}
					}
					break;
				}
				case AlarmType.FaceRecognition:
				{
					NET_DEV_EVENT_FACERECOGNITION_INFO recognitionInfo = (NET_DEV_EVENT_FACERECOGNITION_INFO)Marshal.PtrToStructure(pAlarmInfo, typeof(NET_DEV_EVENT_FACERECOGNITION_INFO));
					Channel channelByNumber = analyzer.Item1.GetChannelByNumber(recognitionInfo.nChannelID);
					if (channelByNumber != null)
					{
						FaceRecognitionEvent faceRecognitionEvent = new FaceRecognitionEvent();
						// One GUID names both the event picture and the matched person's picture,
						// which links the two files.
						string pictureFileName = Guid.NewGuid().ToString();
						faceRecognitionEvent.SzEventId = recognitionInfo.nEventID.ToString();
						faceRecognitionEvent.EventPicture.GuidFileName = pictureFileName;
						faceRecognitionEvent.Channel = channelByNumber;
						faceRecognitionEvent.UTC = recognitionInfo.UTC.ToDateTime();
						if (recognitionInfo.bGlobalScenePic)
						{
							NET_PIC_INFO stuGlobalScenePicInfo = recognitionInfo.stuGlobalScenePicInfo;
							faceRecognitionEvent.EventPicture.PicFileLenght = stuGlobalScenePicInfo.dwFileLenth;
							faceRecognitionEvent.EventPicture.PicOffSet = stuGlobalScenePicInfo.dwOffSet;
							faceRecognitionEvent.EventPicture.PicWidth = stuGlobalScenePicInfo.wWidth;
							faceRecognitionEvent.EventPicture.PicHeight = stuGlobalScenePicInfo.wHeight;
							if (stuGlobalScenePicInfo.dwFileLenth > 0)
							{
								faceRecognitionEvent.PictureTypes.Add(PictureType.EventPicture);
							}
						}
						NET_MSG_OBJECT stuObject = recognitionInfo.stuObject;
						FaceRecognitionDetectedObject faceRecognitionDetectedObject = new FaceRecognitionDetectedObject
						{
							nAction = stuObject.nAction,
							bPicEnable = ((stuObject.bPicEnble != 0) ? true : false),
							dwCurrentSequence = stuObject.dwCurrentSequence,
							dwBeginSequence = stuObject.dwBeginSequence,
							dwEndSequence = stuObject.dwEndSequence,
							beginFileOffset = stuObject.nBeginFileOffset,
							endFileOffset = stuObject.nEndFileOffset,
							BoundingBox = MyExtensions.ToRectangle(stuObject.BoundingBox)
						};
						if (faceRecognitionDetectedObject.bPicEnable && stuObject.stPicInfo.dwFileLenth > 0)
						{
							faceRecognitionEvent.PictureTypes.Add(PictureType.DetectedObject);
						}
						faceRecognitionEvent.DetectedObject = faceRecognitionDetectedObject;
						NET_FACE_DATA faceData = recognitionInfo.stuFaceData;
						FaceRecognitionFaceData faceRecognitionFaceData = new FaceRecognitionFaceData
						{
							emSex = faceData.emSex,
							nAge = faceData.nAge,
							emRace = faceData.emRace,
							emEye = faceData.emEye,
							emMouth = faceData.emMouth,
							emMask = faceData.emMask,
							emBeard = faceData.emBeard,
							nAttractive = faceData.nAttractive
						};
						// Features are copied until the first default value. Later slots, even
						// non-default ones, are ignored.
						EM_DEV_EVENT_FACEDETECT_FEATURE_TYPE[] features = faceData.emFeature;
						foreach (EM_DEV_EVENT_FACEDETECT_FEATURE_TYPE feature in features)
						{
							if (feature == default(EM_DEV_EVENT_FACEDETECT_FEATURE_TYPE))
							{
								break;
							}
							faceRecognitionFaceData.emFeature.Add((Model.IVS.FeatureType)feature);
						}
						faceRecognitionEvent.FaceData = faceRecognitionFaceData;
						// Without a valid object picture range, the branch ends here, and neither
						// the live event nor the recognition event is raised.
						if (pBuffer == IntPtr.Zero || !IsRangeInBuffer(stuObject.stPicInfo.dwOffSet, stuObject.stPicInfo.dwFileLenth, dwBufSize))
						{
							break;
						}
						byte[] faceImage = new byte[dwBufSize];
						Marshal.Copy(IntPtr.Add(pBuffer, (int)stuObject.stPicInfo.dwOffSet), faceImage, 0, (int)stuObject.stPicInfo.dwFileLenth);
						FaceRecognitionCandidate faceRecognitionCandidate = new FaceRecognitionCandidate();
						if (recognitionInfo.nCandidateNum > 0)
						{
							List<NET_CANDIDATE_INFO> candidates = recognitionInfo.stuCandidates.ToList();
							// With several candidates, the list is sorted by similarity, highest
							// first, so candidates[0] is the best match. With one candidate, slot
							// 0 is used as it is.
							if (recognitionInfo.nCandidateNum > 1)
							{
								candidates = candidates.OrderByDescending((NET_CANDIDATE_INFO p) => p.bySimilarity).ToList();
							}
							NET_CANDIDATE_INFO bestCandidate = candidates[0];
							faceRecognitionCandidate.Similarity = bestCandidate.bySimilarity;
							faceRecognitionCandidate.Range = bestCandidate.byRange;
							faceRecognitionCandidate.channelId = bestCandidate.nChannelID;
							faceRecognitionCandidate.isHit = bestCandidate.bIsHit;
							NET_FACERECOGNITION_PERSON_INFO stPersonInfo = bestCandidate.stPersonInfo;
							FaceRecognitionPerson faceRecognitionPerson = new FaceRecognitionPerson
							{
								PersonName = stPersonInfo.szPersonNameEx,
								Sex = stPersonInfo.bySex,
								szID = stPersonInfo.szID,
								GuidFileName = pictureFileName,
								szProvince = stPersonInfo.szProvince,
								szCity = stPersonInfo.szCity,
								szUID = stPersonInfo.szUID,
								szCountry = stPersonInfo.szCountry,
								szGroupName = Marshal.PtrToStringAnsi(stPersonInfo.pszGroupName),
								szGroupId = Marshal.PtrToStringAnsi(stPersonInfo.pszGroupID)
							};
							// Only the first registered face picture slot is checked to decide
							// whether the RegisteredFace type is added.
							if (stPersonInfo.szFacePicInfo[0].dwFileLenth > 0)
							{
								faceRecognitionEvent.PictureTypes.Add(PictureType.RegisteredFace);
							}
							faceRecognitionCandidate.FaceRecognitionPerson = faceRecognitionPerson;
							SendLiveEvent(new LiveEventArgs(new FaceRecognizedModel(recognitionInfo.nChannelID, analyzer.Item1, faceRecognitionPerson.PersonName, faceRecognitionPerson.szGroupName, faceImage, (int)faceRecognitionCandidate.Similarity), recognitionInfo.UTC.ToDateTime(), LiveEventsType.FaceRecognized));
						}
						else
						{
							// No candidate means the face is reported as unrecognized. An empty
							// candidate object is still attached to the recognition event.
							SendLiveEvent(new LiveEventArgs(new FaceUnrecognizedModel(recognitionInfo.nChannelID, analyzer.Item1, faceImage), recognitionInfo.UTC.ToDateTime(), LiveEventsType.FaceUnrecognized));
						}
						faceRecognitionEvent.Candidate = faceRecognitionCandidate;
						FaceRecognitionEventArgs eventArgs = new FaceRecognitionEventArgs
						{
							nEventId = recognitionInfo.nEventID.ToString(),
							Date = recognitionInfo.UTC.ToDateTime(),
							AlarmType = AlarmType.FaceRecognition,
							FaceRecognitionEvent = faceRecognitionEvent
						};
						SendFaceRecognitionAlarmEvent(eventArgs);
					}
					break;
				}
				case AlarmType.HumanTraitDetection:
				{
					// Human-trait payloads are reported as SmartMotionDetect through SMDEvent, not
					// AlarmEvent, and cached under that type.
					NET_DEV_EVENT_HUMANTRAIT_INFO humanTraitInfo = (NET_DEV_EVENT_HUMANTRAIT_INFO)Marshal.PtrToStructure(pAlarmInfo, typeof(NET_DEV_EVENT_HUMANTRAIT_INFO));
					SendSMDAlarmEvent(new AlarmEventArgs(humanTraitInfo.nAction != 2, analyzer.Item1, AlarmType.SmartMotionDetect, humanTraitInfo.nChannelID));
					SendLiveEvent(new LiveEventArgs(new ObjectDetectionModel(humanTraitInfo.nChannelID, analyzer.Item1, DetectionEventType.SmartMotionDetection), humanTraitInfo.UTC.ToDateTime(), LiveEventsType.PeopleDetection), humanTraitInfo.nAction != 2);
					UpdateChannelAlarmCache(analyzer.Item1, AlarmType.SmartMotionDetect, humanTraitInfo.nAction != 2, humanTraitInfo.nChannelID);
					break;
				}
				case AlarmType.IvsCrossLineDetection:
				{
					// Cross-line from the analyzer is raised only on SMDEvent. The cross-region
					// case below raises it on both AlarmEvent and SMDEvent.
					NET_DEV_EVENT_CROSSLINE_INFO crossLineInfo = (NET_DEV_EVENT_CROSSLINE_INFO)Marshal.PtrToStructure(pAlarmInfo, typeof(NET_DEV_EVENT_CROSSLINE_INFO));
					analyzer.Item1.GetChannelByNumber(crossLineInfo.nChannelID);
					SendSMDAlarmEvent(new AlarmEventArgs(crossLineInfo.bEventAction != 2, analyzer.Item1, AlarmType.IvsCrossLineDetection, crossLineInfo.nChannelID));
					UpdateChannelAlarmCache(analyzer.Item1, AlarmType.IvsCrossLineDetection, crossLineInfo.bEventAction != 2, crossLineInfo.nChannelID);
					break;
				}
				case AlarmType.IvsCrossRegionDetection:
				{
					NET_DEV_EVENT_CROSSREGION_INFO crossRegionInfo = (NET_DEV_EVENT_CROSSREGION_INFO)Marshal.PtrToStructure(pAlarmInfo, typeof(NET_DEV_EVENT_CROSSREGION_INFO));
					analyzer.Item1.GetChannelByNumber(crossRegionInfo.nChannelID);
					SendAlarmEvent(new AlarmEventArgs(crossRegionInfo.bEventAction != 2, analyzer.Item1, AlarmType.IvsCrossRegionDetection, crossRegionInfo.nChannelID));
					SendSMDAlarmEvent(new AlarmEventArgs(crossRegionInfo.bEventAction != 2, analyzer.Item1, AlarmType.IvsCrossRegionDetection, crossRegionInfo.nChannelID));
					UpdateChannelAlarmCache(analyzer.Item1, AlarmType.IvsCrossRegionDetection, crossRegionInfo.bEventAction != 2, crossRegionInfo.nChannelID);
					break;
				}
				}
			}
			catch (Exception exception)
			{
				Logger.Error(exception);
			}
			return 0;
		}

		/// <summary>
		/// The sum is done in ulong, so offset 4,000,000,000 plus length 500,000,000 gives 4.5
		/// billion and fails the check instead of wrapping around. The int.MaxValue bound keeps the
		/// later int casts for Marshal.Copy valid.
		/// </summary>
		private static bool IsRangeInBuffer(uint offset, uint length, uint bufferSize)
		{
			return (ulong)offset + length <= bufferSize && bufferSize <= int.MaxValue;
		}

		/// <summary>
		/// Copies instance fields, public and private, by name, using the runtime types of both
		/// objects. A target field is written only when its type matches or both are enums. Fields
		/// with no counterpart are skipped, and reference fields are shared, not cloned.
		/// </summary>
		public void ShallowCopyValues<T1, T2>(T1 firstObject, T2 secondObject)
		{
			FieldInfo[] fields = firstObject.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			IEnumerable<FieldInfo> targetFields = secondObject.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			FieldInfo[] sourceFields = fields;
			foreach (FieldInfo fieldDefinition in sourceFields)
			{
				FieldInfo targetField = targetFields.FirstOrDefault((FieldInfo fd) => fd.Name == fieldDefinition.Name && (fd.FieldType == fieldDefinition.FieldType || (fd.FieldType.IsEnum && fieldDefinition.FieldType.IsEnum)));
				if (!(targetField == null))
				{
					object fieldValue = fieldDefinition.GetValue(firstObject);
					targetField.SetValue(secondObject, fieldValue);
				}
			}
		}
	}
}
