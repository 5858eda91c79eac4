/*
 * Holds every piece of per-instance state the camera adapter works from: injected services and
 * settings, delegates handed to the native network and play libraries, and lookup tables. Native
 * handles (IntPtr or nint) link devices, channels, downloads and playbacks. Integer play ports key
 * everything shown on a surface, such as lines, rectangles, fisheye data and end-of-file actions.
 * The maps chain by key type: a long channel id leads to a real-play handle, that handle to a list
 * of play ports, and each port to its drawing state. Removing an entry at one level without the
 * others leaves stale keys behind.
 */
using Autofac.Features.Indexed;
using NetSDKCS;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Service;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.IVS.FaceDetection;
using ValvoTec.Model.LicensePlate;
using ValvoTec.Model.Settings;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Threading.Tasks;
using Device = ValvoTec.Model.Devices.Device;

namespace ValvoTec.MelnonexSDK
{
    /// <summary>
    /// The adapter's state: the services it was built with, the native callbacks it must keep
    /// alive, and the maps from devices, channels, windows and play ports to SDK handles.
    /// </summary>
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// An Autofac keyed index: indexing it with a ManufacturerType resolves the IMessageAdapter
        /// registered under that key.
        /// </summary>
        private readonly IIndex<ManufacturerType, IMessageAdapter> _messageAdapters;
        private readonly IMessageAdapter _messageAdapter;
        private readonly IP2PSDK _p2pSDK;
        private readonly ILogLevelManager _logLevelManager;
        private readonly ICallazoUniqueAccountService _uniqueAccountService;
        private SystemSettings _systemSettings;
        private UniqueAccountConnectionStatus _uniqueAccountConnectionStatus;

        /// <summary>
        /// Unmanaged code can keep calling a delegate after managed code stops referencing it, at
        /// which point the delegate may already be collected. Each callback is therefore held in a
        /// field for the adapter's whole lifetime.
        /// </summary>
        private readonly NetSDKClass.fUpgradeCallBack _upgradeCallback;
        private readonly fHaveReConnect _reconnectCallback;
        private readonly fDisConnect _disconnectCallback;
        private readonly fServiceCallBack _serviceCallBack;
        private readonly fDownLoadPosCallBack _lprDownloadCallback;
        private readonly fDownLoadPosCallBack _faceDetectionDownloadCallback;
        private readonly fDataCallBack _faceDetectionDataCallback;
        private readonly fTimeDownLoadPosCallBack _timeDownloadCallback;
        private readonly fDownLoadPosCallBack _downloadCallback;
        /// <summary>
        /// The only callback field that is not readonly, so it may be reassigned after
        /// construction. Whatever delegate it holds must stay referenced while native code can call
        /// it.
        /// </summary>
        private fAudioDataCallBack _audioCallback;

        private readonly CameraTaskQueue _cameraTaskQueue;
        /// <summary>
        /// Both maps are keyed by the same long device id but hold separate handles, so each must
        /// be looked up and cleared on its own.
        /// </summary>
        private readonly ConcurrentDictionary<long, IntPtr> deviceSDKIdMap;
        private readonly ConcurrentDictionary<long, IntPtr> deviceExtraIdMap;
        /// <summary>
        /// Runs the other way, from handle to Device, so code that holds only a native handle can
        /// reach its device.
        /// </summary>
        private readonly ConcurrentDictionary<IntPtr, Device> _connectedDevices;
        private readonly ConcurrentDictionary<IntPtr, Timer> reconnectionTimerMap;
        /// <summary>
        /// A plain Dictionary, unlike most maps here, and not safe for concurrent writers, so any
        /// use from several threads must be serialized by the caller. Matching a key depends on
        /// Device's equality.
        /// </summary>
        private readonly Dictionary<Device, Task> deviceTaskNameMap;
        private readonly ConcurrentDictionary<Device, DeviceTaskQueue> deviceQueueMap;
        private readonly ConcurrentDictionary<nint, int> windowHandlePlayPortMap;
        private readonly ConcurrentDictionary<long, nint> channelRealHandleMap;
        private readonly ConcurrentDictionary<long, nint> channelRealHandleExtraMap;
        /// <summary>
        /// One real-play handle can feed several play ports. The List values are not synchronized
        /// by the ConcurrentDictionary, so adding or removing ports inside a list needs its own
        /// locking.
        /// </summary>
        private readonly ConcurrentDictionary<nint, List<int>> realHandlePlayPortMap;
        /// <summary>
        /// Overlay state is kept per integer play port. If a port is reused for another stream, it
        /// keeps its old lines, rectangle, text and IVS data until these entries are removed.
        /// </summary>
        private readonly ConcurrentDictionary<int, List<LineProperties>> playPortToDrawLineMap;
        private readonly ConcurrentDictionary<int, RectangleProperties> playPortToDrawRectangleMap;
        private readonly ConcurrentDictionary<int, List<ITextRectangle>> playPortToMessageInfoMap;
        private readonly ConcurrentDictionary<int, IVSRegionDrawingData> playPortToIVSRegionDataMap;
        /// <summary>
        /// A delegate stored per handle or per port stays alive only while its entry remains, so
        /// the entry must not be removed while the native side may still invoke it.
        /// </summary>
        private readonly ConcurrentDictionary<nint, fRealDataCallBackEx2> realDataCallbackMap;
        private readonly ConcurrentDictionary<int, PlaySDKClass.fDrawCBFunEx> portHandleDrawCallBackMap;
        private readonly ConcurrentDictionary<IntPtr, LPREvent> _downloadHandleToLPREvent;
        private readonly ConcurrentDictionary<nint, FaceDetectionEvent> _downloadHandleToFaceDetectionEvent;
        private readonly ConcurrentDictionary<Channel, nint> channelPlaybackHandleMap;
        private readonly ConcurrentDictionary<nint, int> playbackHandlePlayPortMap;
        private readonly ConcurrentDictionary<nint, fDataCallBack> playbackDataCallbackMap;
        private readonly ConcurrentDictionary<nint, bool> playbackHandleIsPlayingMap;
        private readonly ConcurrentDictionary<int, bool> playPortIsPlayingMap;
        private readonly ConcurrentDictionary<int, Action<DateTime>> actionUpdateTimeCallbackMap;
        private readonly ConcurrentDictionary<int, FisheyeDrawingData> playPortToFisheyeDataMap;
        private readonly ConcurrentDictionary<int, FISHEYE_OPTPARAM> portHandleFisheyeParams;
        private readonly ConcurrentDictionary<int, Channel> portHandleFisheyeParamsFirstCall;
        private readonly ConcurrentDictionary<int, Channel> portHandleFisheyeChannels;
        private readonly ConcurrentDictionary<int, PlaySDKClass.CbFishEyeInfoFun> portHandleFisheyeCallback;
        private readonly ConcurrentDictionary<int, PlaySDKClass.CbFishEyeInfoFun> portHandleProbeFisheyeCallback;
        private readonly ConcurrentDictionary<int, Channel> portHandleProbeFisheyeChannel;
        private readonly ConcurrentDictionary<int, Task> portHandleProbeFisheyeContinuationTask;
        private readonly ConcurrentDictionary<Video, int> _alarmRecordingPlayPortMap;
        private readonly ConcurrentDictionary<long, Video> _videoRecordingMap;
        private readonly ConcurrentDictionary<Video, StreamType> _videoRecordingTypeMap;
        private readonly ConcurrentDictionary<int, Video> _playPortToVideoMap;
        private readonly ConcurrentDictionary<Video, IntPtr> _videoToRealMap;
        private readonly ConcurrentDictionary<int, Action> _videoEndCallbackMap;
        private readonly ConcurrentDictionary<int, PlaySDKClass.FileEndCBFun> _fileEndCallbackMap;
        private readonly ConcurrentDictionary<int, PlaySDKClass.DisplayCBFun> _videoPlaybackCallback;
        private readonly ConcurrentDictionary<int, PlaySDKClass.fAVIConvertCallback> _aviConversionCallbackMap;
        private readonly ConcurrentDictionary<IntPtr, bool> startedExternalPlayback;
        private readonly ConcurrentDictionary<int, bool> playPortCompletedPlotMap;
        private readonly ConcurrentDictionary<Device, Task<Device>> deviceTaskMap;
        private readonly ConcurrentDictionary<int, fSnapRevCallBack> _snapCallbackMap;
        private readonly ConcurrentDictionary<int, Action> _playPortVideoStartCallbackMap;
        private readonly ConcurrentDictionary<nint, List<Action>> _realPlayVideoStartCallbacksMap;
        /// <summary>
        /// Another plain Dictionary, so the same single-writer rule applies.
        /// </summary>
        private readonly Dictionary<IntPtr, Video> _downloadingHandleToVideoMap;
        private readonly ConcurrentDictionary<long, PtzTour> ptzPlayingTour;
        private readonly ConcurrentDictionary<long, Timer> ptzPlayingTourTimer;
        /// <summary>
        /// Plain Lists, which are not thread-safe for concurrent adds and removes.
        /// </summary>
        private readonly List<Device> _autoRegisterDevices;
        private readonly List<UnauthorizedRegisterAttempt> _unauthorizedRegisterAttempts;
        private ConcurrentDictionary<IntPtr, fSearchDevicesCBEx> searchHandlersCallbackDict;
        private ConcurrentDictionary<IntPtr, Action<Device>> searchHandlerActionDict;

        /// <summary>
        /// A GDI+ object that holds unmanaged resources and is disposable. Assigned as a pen's
        /// start or end cap, it draws its shape at that end of the line.
        /// </summary>
        private readonly CustomLineCap BigArrowCap;
        private AutoRegisterDeviceModel _pendingRegisterDevice;
        private IntPtr _registerServerHandler;
        private IntPtr _currentTalkHandle;
        private IntPtr _groupHandler;
        private IntPtr _attachHandle;
        private nint _upgradeId;
        private Task _netSearchTask;
        private CancellationTokenSource source;
        private CancellationToken token;
        /// <summary>
        /// System.Threading.Timer callbacks run on thread-pool threads, so state they touch can be
        /// used concurrently with other adapter code.
        /// </summary>
        private Timer _updatePlaybackTimeTimer;
        private bool isSync;
        private bool _isMouseSimulatorActivated;
        private bool _is3DPositionActivated;
        private bool _findCompleted;
        private int _findFaceProgress;
        private int _findTotalCount;
        private double _viewBoxWidth;
        private double _viewBoxHeight;
        private Timer _timer;
    }
}
