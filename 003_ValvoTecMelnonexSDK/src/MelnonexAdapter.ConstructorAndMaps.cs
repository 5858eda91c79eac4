/*
 * Boots the native camera SDK and prepares the shared state used by the rest of this partial
 * class. The constructor first initialises the SDK through one of two entry points, chosen by a
 * system setting. It then wires the reconnect, disconnect and message callbacks and either opens
 * or closes SDK file logging. Last, it allocates the concurrent maps that link device ids, login
 * handles, real-play handles, playback handles and player ports to each other and to their native
 * callbacks. ServiceCallBack handles each device registration notification, either starting a
 * credential sync on a worker task or passing the notification to UpdateDevice. The remaining
 * fields are read-only tables that translate between SDK codes and model enums, plus the lock
 * objects shared across the class.
 */
using NetSDKCS;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Autofac.Features.Indexed;
using MoreLinq;
using ValvoTec.Core;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Service;
using ValvoTec.Core.Utils;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.IVS.FaceDetection;
using ValvoTec.Model.LicensePlate;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Utils;
using ValvoTec.MelnonexSDK.Wrapper;
using FilePacket = System.Collections.Generic.Dictionary<long, ValvoTec.MelnonexSDK.Structs.SDK_PACKET_INFOEX>;
using ValvoTec.Model.IVS;
using ValvoTec.Model.DeviceSettings.Enums;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Builds the adapter and starts the native SDK. Work runs in a fixed order: SDK init,
        /// auto-reconnect, message callback, SDK log setup, network tuning, then the lookup maps.
        /// Throws if no message adapter is registered under ManufacturerType.Melnonex, because the
        /// Autofac IIndex indexer throws on a missing key.
        /// </summary>
        public MelnonexAdapter(IIndex<ManufacturerType, IMessageAdapter> messageAdapters,
            IP2PSDK p2pSDK,
            ISystemSettingsService systemSettingsService,
            ILogLevelManager logLevelManager,
            ICallazoUniqueAccountService uniqueAccountService)
        {
            // The full index is kept alongside the single adapter resolved next, but only the
            // Melnonex entry is read in this constructor.
            _messageAdapters = messageAdapters;
            // The Melnonex message adapter is resolved once here and reused for the callback
            // registration below.
            _messageAdapter = _messageAdapters[ManufacturerType.Melnonex];
            // Settings are read once, as a snapshot; the EnableGDPRE value in this snapshot
            // decides which SDK init entry point runs below.
            _systemSettings = systemSettingsService.GetCurrentSettings();
            _uniqueAccountService = uniqueAccountService;
            // The handler is attached before the current status is read. Any change that happens
            // after the read therefore still reaches OnStatusChanged and is not lost between the
            // two calls.
            _uniqueAccountService.UniqueAccountStatusChanged += OnStatusChanged;
            //Busca o status atual da conta
            _uniqueAccountConnectionStatus = _uniqueAccountService.GetUniqueAccountStatus();

            //Variáveis usadas para inicialização do SDK
            _upgradeCallback = new NetSDKClass.fUpgradeCallBack(UpgradeCallback);
            // Delegates handed to native code are held in fields so they stay reachable. A
            // delegate kept only in a local could be garbage-collected while the SDK still calls
            // its function pointer, which would crash the process.
            _reconnectCallback = ReconnectEventCallback;
            _disconnectCallback = DisconnectEventCallback;
            _serviceCallBack = ServiceCallBack;

            // Both init branches pass the same disconnect callback and a zero user pointer, so the
            // callback gets no user data from this registration.
            if (_systemSettings.EnableGDPRE)
            {
                NETClient.Init(_disconnectCallback, IntPtr.Zero, null);
            }
            else
            {
                NetSDKClass.InitNNOGDPRE(_disconnectCallback, IntPtr.Zero, null);
            }
            //Define busca por dispositivos na rede na inicialização
            NETClient.SetAutoReconnect(_reconnectCallback, IntPtr.Zero);
            //Define o middleware de recebimento de mensagens de dispositivos
            _messageAdapter.SetDVRMessCallback();

            //Menager de log
            _logLevelManager = logLevelManager;
            _p2pSDK = p2pSDK; 

            // The flag is acted on in both directions: when it is set the log is opened and the
            // player log level is raised, and when it is clear the else branch explicitly closes
            // the SDK log.
            if (VersionUtils.IsSdkLogEnabled)
            {
                var logInfo = new LOG_SET_PRINT_INFO
                {
                    bSetFilePath = 0, // Configurar caminho do arquivo
                    szLogFilePath = @"./sdk_log/sdk_log.log",
                    bSetFileSize = 0, // Configurar tamanho do arquivo
                    nFileSize = 10 * 1024, // 10 MB
                    bSetFileNum = 0, // Configurar número de arquivos
                    nFileNum = 10, // 10 arquivos de log
                    bSetPrintStrategy = 0, // Configurar estratégia de impressão
                    nPrintStrategy = 0 // Estratégia padrão
                };
                // dwSize is filled after the initialiser has built the struct. It uses
                // Marshal.SizeOf, which gives the unmanaged size including the marshaled path
                // string, not a managed size. The struct is then passed by ref to CLIENT_LogOpen.
                logInfo.dwSize = (uint)Marshal.SizeOf(logInfo);


                // A failed open only logs a warning. Construction continues, and the player log
                // level below is still set to debug.
                if (!NetSDKClass.CLIENT_LogOpen(ref logInfo))
                {
                    logger.Warn("Failed to enable SDK logger");
                }

                PlaySDKClass.PLAY_SetPrintLogLevel(LOG_LEVEL.LOG_LevelDebug);
            }
            else
            {
                // Both success and failure of the close are logged at Warn level, so either
                // message appears even when only warnings and above are written.
                var success = NetSDKClass.CLIENT_LogClose();
                if(!success)
                    logger.Warn("Failed to close SDK logger");
                else
                    logger.Warn("Closed SDK logger");
            }

            // Runs only after SDK init, auto-reconnect and log setup above, so it acts on an SDK
            // that has already been initialised.
            OptimizeNetworkParameters();

            SetTranslateString();

            // Every collection created below starts empty, so no device, handle or port is known
            // to the adapter until another member adds it.
            _cameraTaskQueue = new CameraTaskQueue();
            // Device ids (long) map to native login handles; the Extra map holds a second handle
            // per device id. _connectedDevices goes the other way, from a login handle back to its
            // Device.
            deviceSDKIdMap = new ConcurrentDictionary<long, IntPtr>();
            deviceExtraIdMap = new ConcurrentDictionary<long, IntPtr>();
            _connectedDevices = new ConcurrentDictionary<IntPtr, Device>();
            // One Timer per login handle, keyed by the native handle rather than by device id.
            reconnectionTimerMap = new ConcurrentDictionary<IntPtr, Timer>();
            // Unlike most maps here, this is a plain Dictionary. So are
            // _downloadingHandleToVideoMap and the two Lists near the end, so any access to them
            // from several threads needs its own locking.
            deviceTaskNameMap = new Dictionary<Device, Task>();
            deviceQueueMap = new ConcurrentDictionary<Device, DeviceTaskQueue>();
            // Window and stream handles are nint, and player ports are int. realHandlePlayPortMap
            // lets one real-play handle own a List of several ports.
            windowHandlePlayPortMap = new ConcurrentDictionary<nint, int>();
            channelRealHandleMap = new ConcurrentDictionary<long, nint>();
            channelRealHandleExtraMap = new ConcurrentDictionary<long, nint>();
            realHandlePlayPortMap = new ConcurrentDictionary<nint, List<int>>();
            // Overlay data is keyed by player port: lines and text items are Lists per port, while
            // the rectangle and IVS region data are single values per port.
            playPortToDrawLineMap = new ConcurrentDictionary<int, List<LineProperties>>();
            playPortToDrawRectangleMap = new ConcurrentDictionary<int, RectangleProperties>();
            playPortToMessageInfoMap = new ConcurrentDictionary<int, List<ITextRectangle>>();
            playPortToIVSRegionDataMap = new ConcurrentDictionary<int, IVSRegionDrawingData>();
            // Delegate maps keyed by handle or port keep each native callback reachable for as
            // long as its entry exists. Removing an entry while the SDK still holds that pointer
            // lets the delegate be collected.
            realDataCallbackMap = new ConcurrentDictionary<nint, fRealDataCallBackEx2>();
            portHandleDrawCallBackMap = new ConcurrentDictionary<int, PlaySDKClass.fDrawCBFunEx>();
            _downloadHandleToLPREvent = new ConcurrentDictionary<IntPtr, LPREvent>();
            // These download and data callbacks are created once and shared, not created per
            // download. The handle-keyed maps beside them are where each download's LPR or face
            // detection event is stored.
            _lprDownloadCallback = new fDownLoadPosCallBack(LPRDownLoadPosCallBack);
            _downloadHandleToFaceDetectionEvent = new ConcurrentDictionary<nint, FaceDetectionEvent>();
            _faceDetectionDownloadCallback = new fDownLoadPosCallBack(FaceDetectionDownloadCallback);
            _faceDetectionDataCallback = new fDataCallBack(FaceDetectionDataCallback);
            // Playback is chained: a Channel maps to its playback handle, and that handle maps to
            // its player port, data callback and playing flag.
            channelPlaybackHandleMap = new ConcurrentDictionary<Channel, nint>();
            playbackHandlePlayPortMap = new ConcurrentDictionary<nint, int>();
            playbackDataCallbackMap = new ConcurrentDictionary<nint, fDataCallBack>();
            playbackHandleIsPlayingMap = new ConcurrentDictionary<nint, bool>();
            playPortIsPlayingMap = new ConcurrentDictionary<int, bool>();
            actionUpdateTimeCallbackMap = new ConcurrentDictionary<int, Action<DateTime>>();
            playPortToFisheyeDataMap = new ConcurrentDictionary<int, FisheyeDrawingData>();
            portHandleFisheyeParams = new ConcurrentDictionary<int, FISHEYE_OPTPARAM>();
            // The fisheye maps are all keyed by player port; separate maps hold the probe
            // callbacks, the probe channels and a pending continuation Task per port.
            portHandleFisheyeParamsFirstCall = new ConcurrentDictionary<int, Channel>();
            portHandleFisheyeChannels = new ConcurrentDictionary<int, Channel>();
            portHandleFisheyeCallback = new ConcurrentDictionary<int, PlaySDKClass.CbFishEyeInfoFun>();
            portHandleProbeFisheyeCallback = new ConcurrentDictionary<int, PlaySDKClass.CbFishEyeInfoFun>();
            portHandleProbeFisheyeChannel = new ConcurrentDictionary<int, Channel>();
            portHandleProbeFisheyeContinuationTask = new ConcurrentDictionary<int, Task>();
            // Video-keyed maps link a recording to its player port, stream type and real-play
            // handle, while _videoRecordingMap resolves a long key to its Video.
            _alarmRecordingPlayPortMap = new ConcurrentDictionary<ValvoTec.Model.Devices.Video, int>();
            _videoRecordingMap = new ConcurrentDictionary<long, ValvoTec.Model.Devices.Video>();
            _videoRecordingTypeMap = new ConcurrentDictionary<ValvoTec.Model.Devices.Video, StreamType>();
            _playPortToVideoMap = new ConcurrentDictionary<int, ValvoTec.Model.Devices.Video>();
            _videoToRealMap = new ConcurrentDictionary<ValvoTec.Model.Devices.Video, IntPtr>();
            _videoEndCallbackMap = new ConcurrentDictionary<int, Action>();
            _fileEndCallbackMap = new ConcurrentDictionary<int, PlaySDKClass.FileEndCBFun>();
            _videoPlaybackCallback = new ConcurrentDictionary<int, PlaySDKClass.DisplayCBFun>();
            _aviConversionCallbackMap = new ConcurrentDictionary<int, PlaySDKClass.fAVIConvertCallback>();
            startedExternalPlayback = new ConcurrentDictionary<IntPtr, bool>();
            playPortCompletedPlotMap = new ConcurrentDictionary<int, bool>();
            // deviceTaskMap holds a Task<Device> per Device and is separate from the
            // non-concurrent deviceTaskNameMap above.
            deviceTaskMap = new ConcurrentDictionary<Device, Task<Device>>();
            _snapCallbackMap = new ConcurrentDictionary<int, fSnapRevCallBack>();
            _playPortVideoStartCallbackMap = new ConcurrentDictionary<int, Action>();
            _realPlayVideoStartCallbacksMap = new ConcurrentDictionary<nint, List<Action>>();
            _downloadingHandleToVideoMap = new Dictionary<IntPtr, ValvoTec.Model.Devices.Video>();
            // A PTZ tour and its Timer are both keyed by the same long key, so the two maps stay
            // paired per key.
            ptzPlayingTour = new ConcurrentDictionary<long, PtzTour>();
            ptzPlayingTourTimer = new ConcurrentDictionary<long, Timer>();
            // ServiceCallBack searches _unauthorizedRegisterAttempts by IP, so the list must exist
            // before any registration callback runs; it starts empty here.
            _autoRegisterDevices = new List<Device>();
            _unauthorizedRegisterAttempts = new List<UnauthorizedRegisterAttempt>();
            _timeDownloadCallback = new fTimeDownLoadPosCallBack(TimeDownLoadPosCallBack);
            _downloadCallback = new fDownLoadPosCallBack(DownloadCallback);

            // The path is a V with its tip at the origin and arms ending at (2, -7) and (-2, -7),
            // that is 2 units to each side and 7 units back along negative y.
            GraphicsPath arrowPath = new GraphicsPath();
            arrowPath.AddLine(new Point(0, 0), new Point(2, -7));
            arrowPath.AddLine(new Point(0, 0), new Point(-2, -7));
            BigArrowCap = new(null, arrowPath);
        }

        /// <summary>
        /// The SDK calls this for device registration events. pIp and pParam are read as ANSI
        /// strings, and the method returns 0 whichever branch runs.
        /// </summary>
        private int ServiceCallBack(IntPtr lHandle, IntPtr pIp, ushort wPort, int lCommand, IntPtr pParam, uint dwParamLen, IntPtr dwUserData)
        {
            var ip = Marshal.PtrToStringAnsi(pIp);
            string id = "";

            // pParam is read as the device id only when dwParamLen is positive. Otherwise id stays
            // an empty string and is passed on as such.
            if (dwParamLen > 0)
            {
                id = Marshal.PtrToStringAnsi(pParam);
            }
            
            // The raw command is cast straight to EM_LISTEN_TYPE and is used only on the
            // UpdateDevice branch.
            EM_LISTEN_TYPE type = (EM_LISTEN_TYPE)lCommand;

            // Only the first attempt with a matching IP is used. A null list or no match leaves
            // credentials null, so the event goes to UpdateDevice.
            var matchAttempt = _unauthorizedRegisterAttempts?.FirstOrDefault(x => x.IP == ip);
            var credentials = matchAttempt?.GetCredentials();
            // isSync lets only one sync run at a time; while it is true, even a registration that
            // has credentials goes to UpdateDevice. For example, if two devices with stored
            // credentials register back to back, the first starts a sync and the second is handled
            // by UpdateDevice.
            if (credentials is not null && !isSync)
            {
                // The flag is set before the task is queued, so a callback arriving while Task.Run
                // is being set up already sees it as true.
                isSync = true;
                // GetCredentials yields a nullable tuple; Item1 is used as the user name and Item2
                // as the password.
                var userName = credentials.Value.Item1;
                var password = credentials.Value.Item2;

                // The sync runs off the SDK callback thread, so the native callback returns at
                // once and does not wait on network login. OnDeviceSynced clears isSync again.
                var registerContext = new RegisterContext { id = id, adapter = this, ip = ip, wPort = wPort };
                // The two context objects carry the id, IP, port, credentials and this adapter
                // into the task, so the task needs nothing from this callback frame.
                var syncContext = new RegisterSyncContext { userName = userName, password = password, registerContext = registerContext };
                Task.Run(syncContext.SyncRegisteredDevice);
            }
            else
            {
                // Unmatched IPs, attempts without credentials and any registration during an
                // active sync all take this path, with the parsed listen type and id.
                UpdateDevice(ip, wPort, type, id);
            }

            return 0;
        }

        /// <summary>
        /// A single named NLog logger shared by every member of this partial class.
        /// </summary>
        private readonly NLog.Logger logger = NLog.LogManager.GetLogger("ValvoTec.Manufacturer1");

        private object _streamLock = new object();
        private object _connectLock = new object();
        private object _configurationLock = new object();
        private object _faceDetectionDownloadLock = new object();
        //Tempo limite padrão de busca em milissegundos
        private int _findingTimeout = 10000;
        private object _lprDownloadLock = new object();
        //Limite de streams ativos ao mesmo tempo
        // https://dahuawiki.com/SDK_Development_FAQ#What_is_the_limit_of_connections_for_each_process
        private int MaxConcurrentStreams = Environment.Is64BitProcess ? 255 : 99; //Acima de 100 pode causar falha de alocação de memória
        /// <summary>
        /// In a 64-bit process this is int.MaxValue (2147483647); in a 32-bit process it is 950.
        /// </summary>
        private long RAMLimit = Environment.Is64BitProcess ? 2147483647 : 950; //limite de memória RAM

        #region Common

        //Lock para controlar concorrência de acesso ao reprodutor da Melnonex(444 - PLAY_NOBUF na pratica)
        private ReaderWriterLockSlim playMultiLock = new ReaderWriterLockSlim();
        // https://dahuawiki.com/SmartPSS/SmartPSS_User_Manuals
        private readonly Dictionary<int, DeviceConnectionStatus> ConnectionStatusMap = new()
        {
            { 1, DeviceConnectionStatus.Timeout }, //Timeout de comunicação
            { 2, DeviceConnectionStatus.IncompatibleLanguage }, //Idioma incompatível
            { 3, DeviceConnectionStatus.Blocked }, //Conta bloqueada
            { 4, DeviceConnectionStatus.MaxUsersExceeded }, //Excede a quantidade máxima de usuários
            { 5, DeviceConnectionStatus.WrongPassword }, //Usuário ou senha inválida
            { 6, DeviceConnectionStatus.NoPermissions }, //Usuário sem autorização
            { 7, DeviceConnectionStatus.AlreadyLoggedIn }, //Usuário já efetuou login
            { 8, DeviceConnectionStatus.AlreadyLoggedIn }, //Usuário com login ativo
            { 9, DeviceConnectionStatus.UserNotExist }, //Usuário e senha inválidos
            { 10,DeviceConnectionStatus.IncompatibleVersion }, //Versão de software incompativel
            { 11, DeviceConnectionStatus.Offline }, // Sem Login
            { 12, DeviceConnectionStatus.Offline }, // Sem Resposta
            { 13, DeviceConnectionStatus.Offline }, // Inválido
            { 18, DeviceConnectionStatus.SDKUnverified }, // Verificação Falha
        };
        //Converter o tipo de protocolo serial
        private readonly Dictionary<string, FunctionType> SerialProtocolMap = new()
        {
            { "Adaptador", FunctionType.Adapter },
            { "Console", FunctionType.Console },
            { "Teclado", FunctionType.Keyboard},
            { "Teclado IP", FunctionType.KeyboardIP},
            { "Matriz PTZ", FunctionType.PTZMatrix},
        };
        /// <summary>
        /// This is the exact inverse of SerialProtocolMap, so the two tables must be edited
        /// together to stay inverse, including the exact spelling of each string.
        /// </summary>
        private readonly Dictionary<FunctionType, string> ReverseSerialProtocolMap = new()
        {
            {FunctionType.Adapter, "Adaptador"},
            {FunctionType.Console, "Console"},
            {FunctionType.Keyboard, "Teclado"},
            {FunctionType.KeyboardIP, "Teclado IP"},
            {FunctionType.PTZMatrix, "Matriz PTZ"},
        };

        //Converter o tipo do dispositivo
        private readonly Dictionary<string, DeviceType> ModelDeviceTypesDictionary = new()
        {
            { "VIP", DeviceType.IPC },
            { "IPC", DeviceType.IPC },
            { "VP", DeviceType.IPC },
            { "MHDX", DeviceType.DVR },
            { "HDCVI", DeviceType.DVR },
            { "HVD", DeviceType.DVR },
            { "HDV", DeviceType.DVR },
            { "VD", DeviceType.DVR },
            { "DVR", DeviceType.DVR },
            { "NVD", DeviceType.NVR },
            { "NVR", DeviceType.NVR },
            { "UNKNOWN", DeviceType.Unknown },
            { "IMHDX", DeviceType.iMHDX },
            { "INVD", DeviceType.iNVD},
            { "INVR", DeviceType.iNVD },
            { "MNVD", DeviceType.MVD },
            { "MVD", DeviceType.MVD },
        };
        #endregion

        #region Fisheye

        //Mapa de convervsão de tipo de montagem
        // https://dahuawiki.com/SmartPSS/SmartPSS_Fisheye_Settings
        private readonly Dictionary<FisheyeType, FISHEYE_MOUNTMODE> FisheyeMountMap = new()
        {
            { FisheyeType.Ceiling, FISHEYE_MOUNTMODE.FISHEYEMOUNT_MODE_CEIL },
            { FisheyeType.Floor, FISHEYE_MOUNTMODE.FISHEYEMOUNT_MODE_FLOOR },
            { FisheyeType.None, FISHEYE_MOUNTMODE.FISHEYEMOUNT_MODE_CEIL },
            { FisheyeType.Wall, FISHEYE_MOUNTMODE.FISHEYEMOUNT_MODE_WALL }
        };

        // https://dahuawiki.com/SmartPSS/SmartPSS_Fisheye_Settings#Fisheye_Visualization_Mode
        private readonly Dictionary<FisheyeVisualization, FISHEYE_CALIBRATMODE> FisheyeVisualizationMap = new()
        {
            { FisheyeVisualization.Circle, FISHEYE_CALIBRATMODE.FISHEYECALIBRATE_MODE_ORIGINAL },
            { FisheyeVisualization.CircleWithEightSecondaries, FISHEYE_CALIBRATMODE.FISHEYECALIBRATE_MODE_ORIGINAL_PLUS_EIGHT_EPTZ_REGION },
            { FisheyeVisualization.CircleWithThreeSecondaries, FISHEYE_CALIBRATMODE.FISHEYECALIBRATE_MODE_ORIGINAL_PLUS_THREE_EPTZ_REGION },
            { FisheyeVisualization.Panoramic, FISHEYE_CALIBRATMODE.FISHEYECALIBRATE_MODE_PANORAMA },
            { FisheyeVisualization.LeftCircleWithFourSecondaries, FISHEYE_CALIBRATMODE.FISHEYECALIBRATE_MODE_ORIGINAL_PLUS_FOUR_EPTZ_REGION },
            { FisheyeVisualization.LeftCircleWithTwoSecondaries, FISHEYE_CALIBRATMODE.FISHEYECALIBRATE_MODE_ORIGINAL_PLUS_TWO_EPTZ_REGION },
            { FisheyeVisualization.LeftMainWithFourSecondaries, FISHEYE_CALIBRATMODE.FISHEYECALIBRATE_MODE_PANORAMA_PLUS_FOUR_EPTZ_REGION },
            { FisheyeVisualization.MainWithEightSecondaries, FISHEYE_CALIBRATMODE.FISHEYECALIBRATE_MODE_PANORAMA_PLUS_EIGHT_EPTZ_REGION },
            { FisheyeVisualization.MainWithPanoramic, FISHEYE_CALIBRATMODE.FISHEYECALIBRATE_MODE_PANORAMA_PLUS_ONE_EPTZ },
            { FisheyeVisualization.MainwithThreeSecondaries, FISHEYE_CALIBRATMODE.FISHEYECALIBRATE_MODE_PANORAMA_PLUS_THREE_EPTZ_REGION },
            { FisheyeVisualization.DoublePanoramic, FISHEYE_CALIBRATMODE.FISHEYECALIBRATE_MODE_DOUBLE_PANORAMA },
            { FisheyeVisualization.PanoramicWithSixSecondaries, FISHEYE_CALIBRATMODE.FISHEYECALIBRATE_MODE_PANORAMA_PLUS_SIX_EPTZ_REGION }
        };


        //https://developer.dahuasecurity.com/en/guide/Fisheye%20Configuration/Fisheye%20away%20from%20%20map.html
        private readonly Dictionary<FisheyeVisualization, CFG_CALIBRATE_MODE> FisheyeCalibrateModeMap = new()
        {
            { FisheyeVisualization.Circle, CFG_CALIBRATE_MODE.CFG_CALIBRATE_MODE_ORIGIAL },
            { FisheyeVisualization.CircleWithEightSecondaries, CFG_CALIBRATE_MODE.CFG_CALIBRATE_MODE_CONFIG },
            { FisheyeVisualization.CircleWithThreeSecondaries, CFG_CALIBRATE_MODE.CFG_CALIBRATE_MODE_ORIGIALPLUSTHREEEPTZREGION },
            { FisheyeVisualization.Panoramic, CFG_CALIBRATE_MODE.CFG_CALIBRATE_MODE_PANORAMA },
            { FisheyeVisualization.LeftCircleWithFourSecondaries, CFG_CALIBRATE_MODE.CFG_CALIBRATE_MODE_FOUREPTZREGION },
            { FisheyeVisualization.LeftCircleWithTwoSecondaries, CFG_CALIBRATE_MODE.CFG_CALIBRATE_MODE_CONFIG },
            { FisheyeVisualization.LeftMainWithFourSecondaries, CFG_CALIBRATE_MODE.CFG_CALIBRATE_MODE_CONFIG },
            { FisheyeVisualization.MainWithEightSecondaries, CFG_CALIBRATE_MODE.CFG_CALIBRATE_MODE_CONFIG },
            { FisheyeVisualization.MainWithPanoramic, CFG_CALIBRATE_MODE.CFG_CALIBRATE_MODE_PANORAMA },
            { FisheyeVisualization.MainwithThreeSecondaries, CFG_CALIBRATE_MODE.CFG_CALIBRATE_MODE_CONFIG },
            { FisheyeVisualization.DoublePanoramic, CFG_CALIBRATE_MODE.CFG_CALIBRATE_MODE_DOUBLEPANORAMA },
            { FisheyeVisualization.PanoramicWithSixSecondaries, CFG_CALIBRATE_MODE.CFG_CALIBRATE_MODE_CONFIG }
        };

        // Tip das visualizações
        // São opções que estão disponíveis para cada tipo de montagem(ceil, wall, floor)
        private readonly Dictionary<FisheyeVisualization, List<FisheyeType>> AllowedVisualizationsByType = new()
        {
            { FisheyeVisualization.Circle, new List<FisheyeType>() { FisheyeType.Ceiling, FisheyeType.Floor, FisheyeType.Wall } },
            { FisheyeVisualization.MainWithPanoramic, new List<FisheyeType>() { FisheyeType.Ceiling, FisheyeType.Floor } },
            { FisheyeVisualization.DoublePanoramic, new List<FisheyeType>() { FisheyeType.Ceiling, FisheyeType.Floor } },
            { FisheyeVisualization.CircleWithThreeSecondaries, new List<FisheyeType>() { FisheyeType.Ceiling, FisheyeType.Floor } },
            { FisheyeVisualization.LeftCircleWithFourSecondaries, new List<FisheyeType>() { FisheyeType.Ceiling, FisheyeType.Floor } },
            { FisheyeVisualization.PanoramicWithSixSecondaries, new List<FisheyeType>() { FisheyeType.Ceiling, FisheyeType.Floor } },
            { FisheyeVisualization.CircleWithEightSecondaries, new List<FisheyeType>() { FisheyeType.Ceiling, FisheyeType.Floor } },
            { FisheyeVisualization.LeftCircleWithTwoSecondaries, new List<FisheyeType>() { FisheyeType.Ceiling, FisheyeType.Floor } },
            { FisheyeVisualization.MainwithThreeSecondaries, new List<FisheyeType>() { FisheyeType.Wall } },
            { FisheyeVisualization.LeftMainWithFourSecondaries, new List<FisheyeType>() { FisheyeType.Wall } },
            { FisheyeVisualization.MainWithEightSecondaries, new List<FisheyeType>() { FisheyeType.Wall } },
            { FisheyeVisualization.Panoramic, new List<FisheyeType>() { FisheyeType.Wall } }
        };

        #endregion

        #region Download

        //Converter o tipo do arquivo baixado para o modelo de interface
        private readonly Dictionary<int, RecordFileType> RecordFileTypeMap = new()
        {
            { 0, RecordFileType.All },
            { 1, RecordFileType.Alarm },
            { 2, RecordFileType.Detect },
            { 5, RecordFileType.Regular },
            { 11, RecordFileType.Regular },
            { 19, RecordFileType.Event },
        };

        #endregion

        /// <summary>
        /// Covers window indices 0 to 11 only. Index 11 maps to Transparent, so the twelfth window
        /// gets no visible colour.
        /// </summary>
        private readonly Dictionary<int, Color> FisheyeWindowToColorMap = new()
        {
            { 0, Color.Red},
            { 1, Color.Green},
            { 2, Color.Blue},
            { 3, Color.Yellow},
            { 4, Color.Purple},
            { 5, Color.Aqua},
            { 6, Color.DarkOrange},
            { 7, Color.DeepPink},
            { 8, Color.DarkRed},
            { 9, Color.LightSeaGreen},
            { 10, Color.Gold},
            { 11, Color.Transparent},
        };

        /// <summary>
        /// Each lock object guards its own concern; holding one of them does not exclude code that
        /// takes a different one.
        /// </summary>
        private object _playLock = new object();
        private object arrowLock = new object();
        private object _stopVisualizationSerializeLock = new object();
    }
}
