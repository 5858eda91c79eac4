/*
 * Handles the Melnonex adapter's auto-register callbacks, per-device task queues, SDK-wide setup
 * (translation file and network timeouts), and reading and writing of channel names. UpdateDevice
 * matches an ID reported by the auto-register listener against _autoRegisterDevices and then
 * disconnects or reconnects that device. Channel names come from the device through
 * QueryChannelsName, which fills a byte buffer read in 32-byte slots. SetChannelsLocalName then
 * decodes each slot, creates or renames Channel objects and raises NeedToSave. Every SDK call
 * needs a login handle from deviceSDKIdMap, keyed by device Id, and _configurationLock guards both
 * deviceTaskNameMap and the unmanaged name queries.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NetSDKCS;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Exceptions;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using ValvoTec.Model.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace ValvoTec.MelnonexSDK
{
    /// <summary>
    /// <see cref="ICameraSDK"/> atendido pelo SDK da Melnonex Technology.
    /// </summary>
    public partial class MelnonexAdapter : ICameraSDK
    {
        #region AutoRegister CallBack

        /// <summary>
        /// Função chamada a partir do CallBack AutoRegister para atualizar o cache de informações sobre o dispositivo
        /// </summary>
        /// <param name="ip">IP que envia informações para o AutoRegister</param>
        /// <param name="port">Porta de origem do pacote UDP</param>
        /// <param name="type">Tipo do retorno</param>
        /// <param name="id">ID utilizado como mensagem no UDP, para identificarmos equipamentos</param>
        void UpdateDevice(string ip, ushort port, EM_LISTEN_TYPE type, string id)
        {
            // Looks the device up by its register ID, not by IP, so a device that re-registers
            // from a new address is still found; the first match is used if several share the ID.
            var device = _autoRegisterDevices.Where(x => x.RegisterID == id).FirstOrDefault();

            // nao foram carregadas informações desse device, provavelmente desinstalou ou formatou sem remover da plataforma.
            if (device == null)
            {
                // está aguardando a resposta do comando de pingpong, caso responda será chamado "TryRegisterUnknownDevice".
                // caso contrario irá retornar ao lado do servidor no UDP.
                if (_pendingRegisterDevice != null && _pendingRegisterDevice.RegisterID == id)
                {
                    return;
                }

                // Reached when the ID is neither cached nor the one awaiting the ping-pong reply.
                // The attempt is recorded as unauthorized with the flag set to true, unlike the
                // duplicate-online case below, which passes false.
                logger.Error("MelnonexAdapter | Error | Unknown device reported to autoregister server with ID: " + id);
                AddRegisterAttemptToUnauthorizedList(ip, id, true);
                return;
            }

            try
            {
                switch (type)
                {
                    // An offline report only acts on a device that is currently online over
                    // auto-register. A device connected some other way, or already offline, is
                    // left untouched.
                    case EM_LISTEN_TYPE.LISTEN_OFFLINE_EVENT:
                        {
                            if (device.IsOnline && device.CurrentConnectionType == ConnectionType.AutoRegister)
                            {
                                DisconnectDevice(device);
                                // Clearing the stored address and port means the next online
                                // report supplies fresh values before any reconnect.
                                device.RegisterIP = "";
                                device.RegisterPort = 0;
                                logger.Error("MelnonexAdapter | INFO | Device disconnected from autoregister server with ID : " + id);
                            }


                            break;
                        }
                    case EM_LISTEN_TYPE.LISTEN_ONLINE_EVENT:
                        {
                            // Checks every cached entry with this ID, including the one just
                            // found. So a second online report for a device that is already
                            // connected over auto-register is rejected rather than reconnecting
                            // it.
                            if (_autoRegisterDevices.Where(d => d.RegisterID == id && d.IsOnline && d.CurrentConnectionType == ConnectionType.AutoRegister).ToList().Any())
                            {
                                logger.Error("MelnonexAdapter | INFO | Invalid connection attempt. There is already a device connected with the ID: " + id);
                                AddRegisterAttemptToUnauthorizedList(ip, id, false);
                                return;
                            }
                            // The new IP and port must be stored before ConnectDevice runs, which
                            // receives the device object with isAutoRegisterDevice set.
                            device.RegisterIP = ip;
                            device.RegisterPort = port;

                            // Disconnecting first drops any stale session before the new
                            // connection. The connect call's result is not awaited, so this
                            // callback returns while the connection is still in progress.
                            DisconnectDevice(device);
                            ConnectDevice(device, device.UserName, device.Password, CancellationToken.None, isAutoRegisterDevice: true);

                            logger.Error("MelnonexAdapter | INFO | Device connection triggered from autoregister server. Device ID : " + id);

                            break;
                        }
                    default:
                        logger.Error("MelnonexAdapter | Error | Received an unexpected callback type, Callback Name : " + type.ToString());
                        break;
                }


            }
            catch (Exception ex) { logger.Error("MelnonexAdapter | ERROR | Error while trying to attempt connection with AutoRegister. Device ID : " + id); }
        }


        #endregion 

        #region Device Task Queue
        /// <summary>
        /// Método por tarefa na fila genérica para realizar ação referente ao device informado.
        /// </summary>
        /// <typeparam name="T">Tipo de retorno</typeparam>
        /// <param name="device">Device no qual será executada a ação.</param>
        /// <param name="taskAction">callback com a ação a ser executada</param>
        /// <param name="taskType">tipo da tarefa a ser executada</param>
        /// <param name="timeout">Segundos para cancelar a tarefa por timeout. (opicional)</param>
        /// <returns>tarefa assinada para aguardar o resultado da ação.</returns>
        public Task<T> AppendTaskOnDevice<T>(Device device, Func<T> taskAction, DeviceTaskType taskType, int timeout = 0)
        {
            // Every device that has come online in this session owns a queue in deviceQueueMap,
            // and the work is handed to that queue together with its type and timeout.
            if (deviceQueueMap.TryGetValue(device, out var deviceTask))
            {
                return deviceTask.AppendTask(taskAction, taskType, timeout);
            }

            // With no queue the method does not throw. It returns an already-faulted task, so the
            // DeviceOfflineException only surfaces when the caller awaits or inspects the task.
            return Task.FromException<T>(new DeviceOfflineException("Device queue not found. Device not online for 1st time in this session."));
        }

        /// <summary>
        /// Same lookup as the generic overload, for actions that return no value.
        /// </summary>
        public Task AppendTaskOnDevice(Device device, Action taskAction, DeviceTaskType taskType, int timeout = 0)
        {
            if (deviceQueueMap.TryGetValue(device, out var deviceTask))
            {
                return deviceTask.AppendTask(taskAction, taskType, timeout);
            }

            return Task.FromException(new DeviceOfflineException("Device queue not found. Device not online for 1st time in this session."));
        }

        /// <summary>
        /// Hands a stop action to the device's queue; the queue's AppendStopAction decides when it
        /// runs. When no queue exists, the result is the same faulted-task behaviour as above.
        /// </summary>
        public Task AppendStopAction(Device device, Action stopAction)
        {
            if (deviceQueueMap.TryGetValue(device, out var deviceTask))
            {
                return deviceTask.AppendStopAction(stopAction);
            }
            return Task.FromException(new DeviceOfflineException("Device queue not found. Device not online for 1st time in this session."));
        }
        #endregion

        /// <summary>
        /// Loads the metadata translation file for the configured language and passes its bytes to
        /// the play SDK. This reads _systemSettings, so SetSystemSettings must have been called
        /// first. Returns false when the file is missing, when reading fails, or when the SDK
        /// rejects the data.
        /// </summary>
        private bool SetTranslateString()
        {
            var result = false;
            var filePath = string.Empty;
            switch (_systemSettings.SelectedLanguage)
            {
                case IdiomOptions.English:
                    filePath = @"Translation\MetadataTranslationSource.en-US.txt";
                    break;
                case IdiomOptions.Portuguese:
                    filePath = @"Translation\MetadataTranslationSource.pt-BR.txt";
                    break;
                case IdiomOptions.Spanish:
                    filePath = @"Translation\MetadataTranslationSource.es-UY.txt";
                    break;
                // Any language not listed falls back to the pt-BR file.
                default:
                    filePath = @"Translation\MetadataTranslationSource.pt-BR.txt";
                    break;
            }
            // The path is resolved against the directory of the executing assembly, not the
            // process working directory.
            var fullPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), filePath);
            if (File.Exists(fullPath))
            {
                try
                {
                    using (FileStream fs = new FileStream(fullPath, FileMode.Open, FileAccess.Read))
                    {
                        long length = fs.Length;
                        // The buffer is one byte longer than the file and that last byte is never
                        // written, so the data handed to the SDK always ends in a zero byte.
                        byte[] temp = new byte[length + 1];
                        fs.Read(temp, 0, (int)length);

                        result = PlaySDKClass.PLAY_SetTranslateString(temp);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error("Error to set translation string. Error message: " + ex.Message);
                    return false;
                }
            }

            return result;
        }

        /// <summary>
        /// Sends two parameter sets to the network SDK in order: first a LAN profile with a
        /// 256,000-byte receive buffer and 5-second waits, then a WAN profile with 10-second
        /// connect and info timeouts and a 20-second general wait.
        /// </summary>
        private void OptimizeNetworkParameters()
        {
            NetSDKCS.NETClient.SetNetworkParam(new NetSDKCS.NET_PARAM
            {
                byNetType = 0,                        // 网络类型，0-LAN, 1-WAN
                byPlaybackBufSize = 0,                  // 回放时buf大小,大于等于2M有效，置0则录像回放接收BUF为默认值
                nConnectBufSize = 256 * 1000,          // SDK接收数据的缓冲大小
                nConnectTime = 5000,                    // 尝试连接的等待时间, 取值范围[300, 10000]，为0则为默认值(LAN1500, WAN 3000)
                nConnectTryNum = 1,                     // 尝试连接次数
                nGetConnInfoTime = 5000,                // 获取视频通道连接状态时间
                nGetDevInfoTime = 5000,                 // 获取设备信息的等待时间
                nPicBufSize = 0,                        // 图片接收buf大小，第三方扩展使用，其他用户不要使用

                nSearchRecordTime = 5000,               // 查询录像等通用功能超时时间
                nSubConnectSpaceTime = 500,             // 重连子连接，两个子连接建立的时间间隔
                nsubDisconnetTime = 0,                  // 启用子连接失败时设备断线，SDK通知上层时间，为0则为默认值3秒

                nWaittime = 5000,                       // 等待超时时间
            });

            NetSDKCS.NETClient.SetNetworkParam(new NetSDKCS.NET_PARAM
            {
                byNetType = 1,                        // 网络类型，0-LAN, 1-WAN
                byPlaybackBufSize = 0,                  // 回放时buf大小,大于等于2M有效，置0则录像回放接收BUF为默认值
                nConnectBufSize = 0,                    // SDK接收数据的缓冲大小
                nConnectTime = 10000,                    // 尝试连接的等待时间, 取值范围[300, 10000]，为0则为默认值(LAN1500, WAN 3000)
                nConnectTryNum = 1,                     // 尝试连接次数
                nGetConnInfoTime = 10000,                // 获取视频通道连接状态时间
                nGetDevInfoTime = 10000,                 // 获取设备信息的等待时间
                nPicBufSize = 0,                        // 图片接收buf大小，第三方扩展使用，其他用户不要使用

                nSearchRecordTime = 10000,               // 查询录像等通用功能超时时间
                nSubConnectSpaceTime = 5000,             // 重连子连接，两个子连接建立的时间间隔
                nsubDisconnetTime = 0,                  // 启用子连接失败时设备断线，SDK通知上层时间，为0则为默认值3秒

                nWaittime = 20000,                       // 等待超时时间
            });
        }

        /// <summary>
        /// Builds one NET_PARAM from a capacity preset. Buffer sizes stay at zero and record search
        /// at 10 s for every preset, and only connection timing varies. For example, Fast gives a
        /// 1500 ms connect timeout, a single attempt and a 3000 ms general wait, while Conservative
        /// gives 10000 ms, 5 attempts and 20000 ms.
        /// </summary>
        public void SetNetworkCapacity(NetworkCapacityOptions networkCapacity)
        {
            var config = new NET_PARAM
            {
                byPlaybackBufSize = 0,
                nConnectBufSize = 0,
                nPicBufSize = 0,
                nSearchRecordTime = 10000
            };

            switch (networkCapacity)
            {
                case NetworkCapacityOptions.Conservative:
                    config.byNetType = 1;
                    config.nConnectTime = 10000;
                    config.nConnectTryNum = 5;
                    config.nGetConnInfoTime = 10000;
                    config.nGetDevInfoTime = 10000;
                    config.nSubConnectSpaceTime = 5000;
                    config.nsubDisconnetTime = 0;
                    config.nWaittime = 20000;
                    break;
                case NetworkCapacityOptions.Awake:
                    config.byNetType = 0;
                    config.nConnectTime = 3000;
                    config.nConnectTryNum = 3;
                    config.nGetConnInfoTime = 3000;
                    config.nGetDevInfoTime = 3000;
                    config.nSubConnectSpaceTime = 100;
                    config.nsubDisconnetTime = 0;
                    config.nWaittime = 8000;
                    break;
                case NetworkCapacityOptions._100M:
                    config.byNetType = 0;
                    config.nConnectTime = 2000;
                    config.nConnectTryNum = 2;
                    config.nGetConnInfoTime = 2000;
                    config.nGetDevInfoTime = 2000;
                    config.nSubConnectSpaceTime = 50;
                    config.nsubDisconnetTime = 0;
                    config.nWaittime = 5000;
                    break;
                case NetworkCapacityOptions.Fast:
                    config.byNetType = 0;
                    config.nConnectTime = 1500;
                    config.nConnectTryNum = 1;
                    config.nGetConnInfoTime = 1500;
                    config.nGetDevInfoTime = 1500;
                    config.nSubConnectSpaceTime = 10;
                    config.nsubDisconnetTime = 0;
                    config.nWaittime = 3000;
                    break;
                default:
                    // An unknown preset throws before SetNetworkParam is reached, so the SDK keeps
                    // whatever parameters it had.
                    throw new ArgumentOutOfRangeException(nameof(networkCapacity), networkCapacity, null);
            }

            NetSDKCS.NETClient.SetNetworkParam(config);
        }

        public void SetSystemSettings(SystemSettings settings)
        {
            // Stored for later reads such as the language choice in SetTranslateString; the
            // reference is kept, not copied.
            _systemSettings = settings;
        }

        /// <summary>
        /// Obtem a versão do SDK
        /// </summary>
        /// <returns>int - versão do do melnonex sdk</returns>
        public int GetSDKVersion()
        {
            return NetSDKClass.CLIENT_GetSDKVersion();
        }

        public int GetOpenVisualizationStreams()
        {
            // Each map value holds the play ports open for one real-play handle, and the total
            // counts them all. For example, two handles with 3 and 1 ports give 4. _streamLock
            // keeps the map from changing during the sum.
            lock (this._streamLock)
            {
                return realHandlePlayPortMap.Select(k => k.Value.Count).Sum();
            }
        }


        /// <summary>
        /// Reuses a running refresh task for the same device instead of starting a second one. The
        /// task is created and started inside _configurationLock, so a concurrent caller sees the
        /// map entry before it can add its own.
        /// </summary>
        public Task UpdateDeviceChannelsNameAsync(Device device)
        {
            Task resultTask;
            lock (this._configurationLock)
            {
                if (!deviceTaskNameMap.TryGetValue(device, out resultTask))
                {
                    resultTask = new Task(() => { UpdateDeviceChannelsName(device); });
                    deviceTaskNameMap.Add(device, resultTask);
                    resultTask.Start();
                }
            }

            return resultTask;
        }

        /// <summary>
        /// The finally block always removes the device's entry from deviceTaskNameMap, even when
        /// the query throws. Without that, later calls to UpdateDeviceChannelsNameAsync would keep
        /// returning the finished task and never refresh again.
        /// </summary>
        public void UpdateDeviceChannelsName(Device device)
        {
            try
            {
                // Asks for as many names as the device currently has channels. The count returned
                // is that same number, and the buffer is null only when the device has no login
                // handle.
                var nameGetter = QueryChannelsName(device, device.Channels.Count);
                var channelNamesByteArray = nameGetter.Item1;
                var numChannels = nameGetter.Item2;

                if (numChannels != -1 && channelNamesByteArray != null)
                {
                    SetChannelsLocalName(device, channelNamesByteArray, numChannels);
                }
            }
            finally
            {
                lock (this._configurationLock)
                {
                    deviceTaskNameMap.Remove(device);
                }
            }
        }

        /// <summary>
        ///  Mesmo usando o ChannelTitle no device, na mesma maneira que as ações CLIENT_SetupChannelName e CLIENT_SetNewDevConfig,
        ///  usando esse método para obter os nomes dos canais a partir de JSON, obtemos exceção de equipamento retornando nulo.
        ///  O outro método, usando a ação CLIENT_QueryChannelName, realiza com que a consulta não retorne erros.
        ///  
        ///  o método atual pode retornar nulo, por esse motivo filtramos na tela principal para pular esses registros.
        /// </summary>
        private Tuple<byte[], int> QueryChannelsName(Device device, int byChanNum)
        {
            // Stays null when the device has no entry in deviceSDKIdMap, and the caller treats
            // that as nothing to apply.
            byte[] allChannelsNamesFromDevice = null;

            const string queryName = "ChannelTitle";

            if (deviceSDKIdMap.TryGetValue(device.Id, out IntPtr loginID))
            {
                // The JSON "ChannelTitle" configuration is tried first. The unmanaged
                // CLIENT_QueryChannelName path is used only when the reply is null or has no
                // "table" array under "params".
                var channelTitleConfig = GetDeviceConfigJson(loginID, queryName);

                if (channelTitleConfig != null && channelTitleConfig["params"]["table"] is JArray)
                {
                    var sizeOfRealChannelName = 1024;
                    allChannelsNamesFromDevice = new byte[byChanNum * sizeOfRealChannelName];

                    for (int i = 0; i < byChanNum; ++i)
                    {
                        // Positions beyond the table's length, or entries whose Name is missing or
                        // JSON null, are skipped and stay all zero. SetChannelsLocalName later
                        // turns those into default "CAM n" names.
                        if (i < channelTitleConfig["params"]["table"].Count()
                            && channelTitleConfig["params"]["table"][i]["Name"] != null
                            && channelTitleConfig["params"]["table"][i]["Name"].Type != JTokenType.Null)
                        {
                            byte[] nameByteArray = Encoding.ASCII.GetBytes(channelTitleConfig["params"]["table"][i]["Name"].Value<string>());
                            // Each name is written at a 32-byte stride, matching the 32-byte slots
                            // that SetChannelsLocalName reads; for channel 2 the copy starts at
                            // byte 64.
                            Array.Copy(nameByteArray, 0, allChannelsNamesFromDevice, i * 32, nameByteArray.Length);
                        }
                    }
                }
                else
                {
                    // The unmanaged query runs under _configurationLock, the same lock that guards
                    // deviceTaskNameMap. Being a Monitor lock, it can be re-entered by a thread
                    // that already holds it.
                    lock (this._configurationLock)
                    {
                        IntPtr intPtrChannelName = IntPtr.Zero;
                        var sizeOfRealChannelName = 32;
                        allChannelsNamesFromDevice = new byte[byChanNum * sizeOfRealChannelName];

                        try
                        {
                            intPtrChannelName = Marshal.AllocHGlobal(byChanNum * sizeOfRealChannelName);
                            if (intPtrChannelName != IntPtr.Zero)
                            {
                                int nerror = -1;
                                // The SDK fills the buffer with one 32-byte name per channel and
                                // is given a 6000 ms timeout. On success the whole buffer is
                                // copied into the managed array.
                                if (NetSDKClass.CLIENT_QueryChannelName(loginID, intPtrChannelName, byChanNum * sizeOfRealChannelName, ref nerror, 6000))
                                {
                                    Marshal.Copy(intPtrChannelName, allChannelsNamesFromDevice, 0, byChanNum * sizeOfRealChannelName);
                                }
                                else
                                {
                                    // If the block query fails, the code tries a list of names for
                                    // all channels. Null entries in that list leave their slot
                                    // zeroed.
                                    var names = GetDeviceChannelsName(loginID, device.Channels.Count);
                                    if (names != null)
                                    {
                                        for (int i = 0; i < names.Count; i++)
                                        {
                                            if (names[i] != null)
                                            {
                                                var nameByteArray = Encoding.ASCII.GetBytes(names[i]);
                                                Array.Copy(nameByteArray, 0, allChannelsNamesFromDevice, i * sizeOfRealChannelName, nameByteArray.Length);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Used only when the list call returns null: names are
                                        // then fetched one channel at a time, by channel index.
                                        for (int i = 0; i < device.Channels.Count; i++)
                                        {
                                            var nameByteArray = Encoding.ASCII.GetBytes(GetDeviceChannelName(loginID, i));
                                            Array.Copy(nameByteArray, 0, allChannelsNamesFromDevice, i * sizeOfRealChannelName, nameByteArray.Length);
                                        }
                                    }
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            // Reads the SDK's last error so the log line carries its message and
                            // code next to the exception. The buffer already allocated is still
                            // returned, possibly partly filled.
                            var devException = HandleDeviceError();
                            logger.Error(ex, "CLIENT_QueryChannelName error loading device settings for device {0}. Message: {1}. Error code: {2}. Command: {3}.", deviceSDKIdMap.FirstOrDefault(d => d.Value == loginID), devException.Message, devException.ErrorCode, queryName);
                        }
                        finally
                        {
                            // Runs on every path. FreeHGlobal with IntPtr.Zero does nothing, so
                            // this is harmless when allocation never happened.
                            Marshal.FreeHGlobal(intPtrChannelName);
                            intPtrChannelName = IntPtr.Zero;
                        }
                    }
                }
            }

            return new Tuple<byte[], int>(allChannelsNamesFromDevice, byChanNum);
        }

        /// <summary>
        /// Decodes one name per 32-byte slot and applies it to the matching Channel, creating
        /// channels that are missing. It marks the device for saving whenever a channel is added,
        /// renamed or changes its fisheye flag.
        /// </summary>
        private void SetChannelsLocalName(Device device, byte[] channelNamesByteArray, int numChannels)
        {
            for (int i = 0; i < numChannels; i++)
            {
                int offset = i * 32;
                byte[] tmp1 = new byte[32];

                if (channelNamesByteArray != null)
                {
                    // Copies bytes until the first zero or 32 bytes, whichever comes first. For
                    // example, slot 1 holding "Gate" then zeros gives "Gate" from offsets 32 to
                    // 35.
                    for (int j = 0; j < 32 && channelNamesByteArray[offset] != 0; offset++, j++)
                    {
                        tmp1[j] = channelNamesByteArray[offset];
                    }
                }

                var name = Encoding.ASCII.GetString(tmp1).TrimEnd('\0');

                var channel = device.GetChannelByNumber(i);

                if (channel == null)
                {
                    // A missing channel on a deleted device stops the whole loop, so no channel is
                    // created for a device being removed.
                    if (device.IsDeleted)
                    {
                        return;
                    }

                    channel = new Channel();
                    channel.Number = i;
                    channel.Device = device;

                    // IsSingle is set only when the channel is created here; existing channels
                    // keep their value.
                    channel.IsSingle = numChannels == 1;

                    //update IsFisheye
                    channel.IsFisheye = IsFisheye(channel);

                    device.Channels.Add(channel);
                    device.NeedToSave = true;
                }

                else
                {
                    bool nameIsFisheye = channel.IsFisheye;
                    //update IsFisheye
                    channel.IsFisheye = IsFisheye(channel);
                    // Only sets NeedToSave when the fisheye flag actually changed. A flag set
                    // earlier by another step is never cleared.
                    device.NeedToSave = device.NeedToSave || (nameIsFisheye != channel.IsFisheye);
                }

                // A single-channel device always takes the device's own name, whatever the device
                // reported, and is always marked for saving.
                if (numChannels == 1)
                {
                    channel.Name = device.Name;
                    device.NeedToSave = true;
                }
                else
                {
                    if (string.IsNullOrEmpty(name))
                    {
                        // Empty slots get a 1-based default, so channel number 0 becomes "CAM 1".
                        name = "CAM " + (i + 1).ToString();
                    }

                    // Renames and sets NeedToSave only when the name differs, so an unchanged list
                    // leaves the device unmarked.
                    if (channel.Name != name)
                    {
                        channel.Name = name;
                        device.NeedToSave = true;
                    }
                }
            }
        }

        /// <summary>
        /// Brings the channel set to numChannels. It walks up to the larger of the current and
        /// reported counts so it can visit both new channel numbers and surplus ones. For example,
        /// with 8 existing and 4 reported it creates or refreshes 0 to 3 and handles 4 to 7 as
        /// surplus.
        /// </summary>
        private void CreateOrUpdateDeviceChannels(Device device, int numChannels)
        {
            int numChannelCreated = Math.Max(device.Channels.Count, numChannels);
            for (int i = 0; i < numChannelCreated; i++)
            {
                if (i < numChannels)
                {
                    var channel = device.GetChannelByNumber(i);
                    if (channel == null)
                    {
                        if (device.IsDeleted)
                        {
                            return;
                        }

                        channel = new Channel();
                        // New channels get "CAM n" with a 1-based n, or the device name when there
                        // is only one channel. Unlike SetChannelsLocalName, no name is read from
                        // the device here.
                        channel.Name = numChannels == 1 ? device.Name : "CAM " + (i + 1).ToString();
                        channel.Number = i;
                        channel.Device = device;
                        channel.IsSingle = numChannels == 1;
                        //update IsFisheye
                        channel.IsFisheye = IsFisheye(channel);
                        device.Channels.Add(channel);
                        device.NeedToSave = true;
                    }
                    else
                    {
                        bool nameIsFisheye = channel.IsFisheye;
                        //update IsFisheye
                        channel.IsFisheye = IsFisheye(channel);
                        device.NeedToSave = (nameIsFisheye != channel.IsFisheye) || device.NeedToSave;
                    }
                }
                else
                {
                    // Surplus channels are not removed from device.Channels here. A Delete
                    // ChannelChanged event is raised, and the listeners of that event handle the
                    // removal.
                    var channel = device.GetChannelByNumber(i);
                    if (channel != null)
                    {
                        // A deleted device stops the loop before any event is raised.
                        if (device.IsDeleted)
                        {
                            return;
                        }

                        OnChannelChanged(this, new ChannelChangedEventArgs(channel, DataOperationType.Delete));
                        device.NeedToSave = true;
                    }
                }


            }
        }

        /// <summary>
        /// Tenta setar o nome do canal no DHDevice.
        /// 
        /// nota: A partir da implementação <see cref="SDKImplementationVersion.Fw3001582"/>(API novas),
        /// Passou a ser SetDevConfig(), essa anterior é obsoleta e não deve mais ser utilizada.
        /// permanecendo apenas para manter compatibilidade nos fluxos de chamadas.
        /// </summary>
        /// <returns>sucesso ou Falha</returns>
        public bool SetupChannelName(Channel channel)
        {
            const string queryName = "ChannelTitle";
            // The index sent to the device is the channel's position in the device's Channels
            // list, not its Number property.
            var commandIndex = channel.Device.Channels.IndexOf(channel);
            byte[] allChannelsNamesFromDevice;
            IntPtr intPtrChannelName = IntPtr.Zero;
            uint restart = 0;
            uint error = 0;
            var result = false;

            // nao temos a variavel global loginID nesse caso, portanto esse método pode retornar um device null
            if (!deviceSDKIdMap.ContainsKey(channel.Device.Id))
            {
                // Without a login handle the device is connected synchronously: the calling thread
                // blocks until the connect task finishes.
                var connectDeviceTask = ConnectDevice(channel.Device, channel.Device.UserName, channel.Device.Password, CancellationToken.None, isAutoRegisterDevice: true);
                Task.WaitAll(connectDeviceTask);
            }

            // Returns false if connecting still did not produce a login handle.
            if (!deviceSDKIdMap.TryGetValue(channel.Device.Id, out IntPtr loginID))
            {
                return false;
            }

            try
            {
                // JsonConvert.ToString quotes and escapes the name, so a name such as Gate "A"
                // yields a valid JSON string value.
                var channelJson = @"{ ""Name"" : " + JsonConvert.ToString(channel.Name) + @", ""SerialNo"" : 0 }";

                // The JSON is marshalled as an ANSI string, and the length passed to the SDK is
                // its byte count in the system default encoding.
                intPtrChannelName = Marshal.StringToHGlobalAnsi(channelJson);
                int length = Encoding.Default.GetByteCount(channelJson);
                if (intPtrChannelName != IntPtr.Zero)
                {
                    // A 3000 ms timeout applies; restart and error receive the SDK's output
                    // values.
                    result = NetSDKClass.CLIENT_SetNewDevConfig(loginID, queryName, commandIndex, intPtrChannelName, (uint)length, ref restart, ref error, 3000);
                    if (!result)
                    {
                        var devException = HandleDeviceError();
                        logger.Error("CLIENT_SetNewDevConfig returned false saving device settings for device {0} and channel {1}. Message: {2}. Error code: {3}. Command: {4}.", deviceSDKIdMap.FirstOrDefault(d => d.Value == loginID), commandIndex, devException.Message, devException.ErrorCode, queryName);
                    }
                }
            }
            catch (Exception ex)
            {
                var devException = HandleDeviceError();
                logger.Error(ex, "CLIENT_SetNewDevConfig error for device {0} and channel {1}. Message: {2}. Error code: {3}. Command: {4}.", deviceSDKIdMap.FirstOrDefault(d => d.Value == loginID), commandIndex, devException.Message, devException.ErrorCode, queryName);
            }
            finally
            {
                Marshal.FreeHGlobal(intPtrChannelName);
                intPtrChannelName = IntPtr.Zero;
            }

            if (!result)
            {
                // Fallback path: reads the current names for every channel so that a full
                // 32-byte-per-channel block can be written back with only one slot changed.
                allChannelsNamesFromDevice = QueryChannelsName(channel.Device, channel.Device.Channels.Count).Item1;

                // Here numChannels is the buffer's byte length, not a channel count, and the loop
                // below steps through it 32 bytes at a time.
                int numChannels = allChannelsNamesFromDevice.Length;
                var indexAlteration = new Dictionary<int, string>();
                indexAlteration.Add(commandIndex, channel.Name);
                // atualiza codificação para UTF-8
                replaceChannelsNameInArray(ref allChannelsNamesFromDevice, indexAlteration);

                // The new name is encoded as UTF-8 and copied into the slot at commandIndex * 32;
                // for index 2 the copy starts at byte 64.
                byte[] alteracao = Encoding.UTF8.GetBytes(channel.Name.ToArray());

                for (int i = 0; i < numChannels; i += 32)
                {
                    if ((commandIndex * 32) == i)
                    {
                        Array.Copy(alteracao, 0, allChannelsNamesFromDevice, i, alteracao.Length);
                    }
                }

                try
                {
                    // The edited block is copied to unmanaged memory, because
                    // CLIENT_SetupChannelName takes a pointer to it together with its byte length.
                    intPtrChannelName = Marshal.AllocHGlobal(allChannelsNamesFromDevice.Length);
                    Marshal.Copy(allChannelsNamesFromDevice, 0, intPtrChannelName, allChannelsNamesFromDevice.Length);
                    if (intPtrChannelName != IntPtr.Zero)
                    {
                        result = NetSDKClass.CLIENT_SetupChannelName(loginID, intPtrChannelName, numChannels);
                        if (!result)
                        {
                            var devException = HandleDeviceError();
                            logger.Error("CLIENT_SetupChannelName returned false saving device name for device {0} and channel {1}. Message: {2}. Error code: {3}. Command: {4}.", deviceSDKIdMap.FirstOrDefault(d => d.Value == loginID), commandIndex, devException.Message, devException.ErrorCode, queryName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    var devException = HandleDeviceError();
                    logger.Error(ex, "CLIENT_SetNewDevConfig error for device {0} and channel {1}. Message: {2}. Error code: {3}. Command: {4}.", deviceSDKIdMap.FirstOrDefault(d => d.Value == loginID), commandIndex, devException.Message, devException.ErrorCode, queryName);
                }
                finally
                {
                    // Frees the fallback buffer on every path, as in the first attempt.
                    Marshal.FreeHGlobal(intPtrChannelName);
                    intPtrChannelName = IntPtr.Zero;
                }
            }

            return result;
        }
    }
}
