/*
 * Moves recorded video between the network SDK and the play SDK, and keeps each channel's current
 * playback time up to date. Data callbacks push stream bytes into play ports, and a display
 * callback and a 250 ms timer read each port's frame timestamp into the channel. The playback
 * group methods all work on the single `_groupHandler`, so `OpenPlaybackGroup` must succeed before
 * adding, pausing, changing speed, stepping or closing. Device search starts one SDK search per
 * local IPv4 address and turns each reply into a `Device`. The file also measures stream traffic,
 * queues visualization requests, counts open streams and reads channel resolutions from device
 * configuration.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using NetSDKCS;
using NLog;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Exceptions;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Utils;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Utils;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model.Devices;

namespace ValvoTec.MelnonexSDK
{
    public partial class MelnonexAdapter : ICameraSDK
    {
        /// <summary>
        /// Network SDK data callback for a playback handle. Only data of type 0 is forwarded; other
        /// types are ignored. The method looks up the handle's play port under `_playLock` and
        /// feeds the buffer into it. If the port rejects the data, it retries every 100 ms until
        /// the input succeeds, so a busy port blocks the SDK callback thread for that time. It
        /// returns 1 in every case.
        /// </summary>
        private int PlaybackDataCallback(IntPtr lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr intPtr)
        {
            if (dwDataType == 0) //0 stands for DataType system
            {
                bool result = false;
                // The lock is taken again on each pass. If the handle is unmapped while data is
                // waiting, the next pass takes the else branch and the loop ends.
                while (!result)
                {
                    lock (_playLock)
                    {
                        if (playbackHandlePlayPortMap.TryGetValue(lRealHandle, out var nPort))
                        {
                            result = PlaySDKClass.PlayControl(PLAY_COMMAND.InputData, nPort, pBuffer, dwBufSize);

                            // Records that data has reached the port at least once; later packets
                            // leave the entry as it is.
                            if (!startedExternalPlayback.ContainsKey(lRealHandle))
                            {
                                startedExternalPlayback[lRealHandle] = true;
                            }
                        }
                        else
                        {
                            // A handle with no mapped play port has its data dropped, and the loop
                            // ends at once.
                            result = true;
                        }
                    }
                    if (!result)
                    {
                        // Sleeps outside the lock so other threads can change the port maps while
                        // this data waits to be retried.
                        Thread.Sleep(100);
                    }
                }
            }

            return 1;
        }

        /// <summary>
        /// Display callback for each frame. It asks the play port for its timestamp (query type 1)
        /// into a 1024-byte unmanaged buffer and reads it as `NET_TIME`. An invalid date is
        /// replaced by `DateTime.Now`. The time is then written to the port's video channel and
        /// passed to that port's update action. The buffer is freed whether or not the query
        /// succeeds.
        /// </summary>
        private void VideoDisplayCallback(int portHandle, string buffer, int size, int width, int height, int timeStamp, int type, int received)
        {
            var nStampLen = 0;
            var ptrStamp = Marshal.AllocHGlobal(1024);
            var len = 1024;
            var isSucceed = PlaySDKClass.PLAY_QueryInfo(portHandle, 1, ptrStamp, len, ref nStampLen);

            if (isSucceed)
            {
                var netTime = Marshal.PtrToStructure<NET_TIME>(ptrStamp);
                var dateTime = netTime.IsValidDate() ? netTime.ToDateTime() : DateTime.Now;

                // Ports with no registered video, or videos with no channel, are skipped silently,
                // and their update action is not called.
                if (_playPortToVideoMap.TryGetValue(portHandle, out var video))
                {
                    if (video.Channel != null)
                    {
                        video.Channel.CurrentTime = dateTime;
                        actionUpdateTimeCallbackMap[portHandle]?.Invoke(dateTime);
                    }
                }
            }
            Marshal.FreeHGlobal(ptrStamp);
        }


        /// <summary>
        /// Download progress callback; the total and downloaded sizes are ignored and the method
        /// returns at once.
        /// </summary>
        private void DownloadCallback(IntPtr lPlayHandle, uint dwTotalSize, uint dwDownLoadSize, IntPtr dwUser)
        {
            return;
        }

        /// <summary>
        /// Called when a play port reaches the end of its video. The entry is removed before the
        /// callback runs, so each registered end action fires at most once per registration. A null
        /// entry stays in the map and nothing is invoked.
        /// </summary>
        private void EndVideoCallback(int nPort, int nUser)
        {
            if (_videoEndCallbackMap.TryGetValue(nPort, out var endCallback))
            {
                if (endCallback != null)
                {
                    DictionaryUtils.Remove(_videoEndCallbackMap, nPort);
                    endCallback();
                }
            }
        }

        /// <summary>
        /// Undoes a partly built playback in reverse order. On the play port it stops, closes the
        /// stream, releases the port and drops the window and start-callback mappings. It then
        /// stops the network playback. A port of 0 or a zero handle means that part was never
        /// acquired and is skipped. For example, if a port was opened but the network start failed,
        /// a call with `IntPtr.Zero` cleans up only the port.
        /// </summary>
        private void RollbackPlayback(IntPtr playbackHandle, int playPort, IntPtr windowHandle)
        {
            if (playPort != 0)
            {
                // Stop, close and release run in this order so the port is idle before its stream
                // is closed and the port is given back.
                PlaySDKClass.PlayControl(PLAY_COMMAND.Stop, playPort);
                PlaySDKClass.PlayControl(PLAY_COMMAND.CloseStream, playPort);
                PlaySDKClass.PlayControl(PLAY_COMMAND.ReleasePort, playPort);
                DictionaryUtils.Remove(windowHandlePlayPortMap, windowHandle);
                if (_playPortVideoStartCallbackMap.ContainsKey(playPort))
                {
                    DictionaryUtils.Remove(_playPortVideoStartCallbackMap, playPort);
                }
            }

            if (playbackHandle != IntPtr.Zero)
            {
                NETClient.PlayBackControl(playbackHandle, PlayBackType.Stop);
            }
        }

        /// <summary>
        /// The first tick comes after 250 ms and later ticks every 250 ms, each calling
        /// `UpdateTime` on a thread-pool thread.
        /// </summary>
        private void SetPlaybackTimer()
        {
            _updatePlaybackTimeTimer = new Timer(UpdateTime, null, 250, 250);
        }

        /// <summary>
        /// Timer tick. For every playback handle and port pair, it reads the port's frame
        /// timestamp, finds the channel by a reverse lookup in `channelPlaybackHandleMap`, sets its
        /// `CurrentTime` and calls the port's update action. When no playback is mapped, the timer
        /// disposes itself and clears the field, so `SetPlaybackTimer` must be called again to
        /// resume updates.
        /// </summary>
        private void UpdateTime(object state)
        {
            if (playbackHandlePlayPortMap.Any())
            {
                foreach (var pair in playbackHandlePlayPortMap)
                {
                    var port = pair.Value;
                    var realHandle = pair.Key;

                    int nStampLen = 0;
                    var ptrStamp = Marshal.AllocHGlobal(1024);
                    var len = 1024;
                    // Query type 1 into a 1024-byte buffer, the same call as in
                    // `VideoDisplayCallback`; `nStampLen` receives the written length but is not
                    // checked.
                    var isSucceed = PlaySDKClass.PLAY_QueryInfo(port, 1, ptrStamp, len, ref nStampLen);

                    if (isSucceed)
                    {
                        var netTime = Marshal.PtrToStructure<NET_TIME>(ptrStamp);
                        var dateTime = netTime.IsValidDate() ? netTime.ToDateTime() : DateTime.Now;

                        // This is a linear scan over all channel-to-handle pairs. When no pair
                        // matches, `FirstOrDefault` returns the default pair, whose `Key` is null,
                        // and the null check below handles that case.
                        var channel = channelPlaybackHandleMap.FirstOrDefault(p => p.Value == realHandle).Key;

                        if (channel != null)
                        {
                            channel.CurrentTime = dateTime;
                            actionUpdateTimeCallbackMap[port]?.Invoke(dateTime);
                        }
                    }

                    // Freed on each pass, so one buffer is allocated and released per mapped port
                    // per tick.
                    Marshal.FreeHGlobal(ptrStamp);
                }
            }
            else
            {
                _updatePlaybackTimeTimer?.Dispose();
                _updatePlaybackTimeTimer = null;
            }
        }

        /// <summary>
        /// Has a timer-callback signature. For every handle marked as playing, it sends pause and
        /// then play to the network SDK. Handles marked as not playing are left untouched.
        /// </summary>
        private void RestartExternalPlayback(object state)
        {
            foreach (var playbackHandle in playbackHandleIsPlayingMap)
            {
                if (playbackHandle.Value)
                {
                    NETClient.PlayBackControl(playbackHandle.Key, PlayBackType.Pause);
                    NETClient.PlayBackControl(playbackHandle.Key, PlayBackType.Play);
                }
            }
        }

        /// <summary>
        /// Stops further `UpdateTime` ticks. The field keeps the disposed instance, which
        /// `UpdateTime` also disposes if it ever runs again; a second dispose has no effect.
        /// </summary>
        public void DisposePlaybackTimer()
        {
            _updatePlaybackTimeTimer?.Dispose();
        }

        /// <summary>
        /// Sends fast-forward to every handle in `playbackHandleIsPlayingMap`, whatever its playing
        /// flag is. Only the result of the last call is returned, and the result is false when the
        /// map is empty. For example, with three handles where the first fails and the last
        /// succeeds, the method returns true.
        /// </summary>
        public bool FastPlayBack()
        {
            bool result = false;

            foreach (var playbackHandle in playbackHandleIsPlayingMap.Keys)
            {
                result = NetSDKClass.CLIENT_FastPlayBack(playbackHandle);
            }

            return result;
        }

        /// <summary>
        /// Mirrors `FastPlayBack`: slow-down goes to every handle, and only the last call's result
        /// is returned, or false when the map is empty.
        /// </summary>
        public bool SlowPlayBack()
        {
            bool result = false;

            foreach (var playbackHandle in playbackHandleIsPlayingMap.Keys)
            {
                result = NetSDKClass.CLIENT_SlowPlayBack(playbackHandle);
            }

            return result;
        }

        /// <summary>
        /// Stores the new group handle in `_groupHandler`, which every group method below reads. A
        /// zero handle means failure and is logged with the play SDK error. A repeated call
        /// replaces the stored handle.
        /// </summary>
        public bool OpenPlaybackGroup()
        {
            _groupHandler = PlaySDKClass.PLAY_OpenPlayGroup();

            var result = _groupHandler != IntPtr.Zero ? true : false;

            if (!result)
            {
                var error = HandlePlayError();
                logger.Error("Unable to create playback synchronization group: {0}", error);
            }

            return result;
        }

        /// <summary>
        /// Finds the play port shown in the given window and adds it to the open group. When
        /// `needPause` is true, it then pauses the whole group, not only this port. It returns
        /// false when the window has no port or the add fails; a pause failure is only logged and
        /// does not change the result.
        /// </summary>
        public bool AddChannelToPlaybackGroup(Channel channel, IntPtr handler, bool needPause = false)
        {
            if (!windowHandlePlayPortMap.TryGetValue(handler, out var playPort))
            {
                logger.Error("Playport for device {0} not available", channel.Device.Name);
                return false;
            }

            if (!AddOpenedChannelsToPlaybackGroup(_groupHandler, playPort))
            {
                var error = HandlePlayError();
                logger.Error("Unable to add the channel {0} of the device {1} to playback synchronization group: {2}", channel.Name, channel.Device.Name, error);
                return false;
            }

            if (needPause)
            {
                PausePlayGroup(needPause);
            }

            return true;
        }

        /// <summary>
        /// Method that adds a playback port to the playback synchronization group
        /// </summary>
        /// <param name="hPlayGroup">Playback synchronization group handler</param>
        /// <param name="nPort">Playport to be added to playback group</param>
        /// <returns>True if the method is executed successfully and false in any other case</returns>
        private bool AddOpenedChannelsToPlaybackGroup(IntPtr hPlayGroup, long nPort)
        {
            // A zero group handle means `OpenPlaybackGroup` has not succeeded or the group was
            // closed.
            if (hPlayGroup != IntPtr.Zero)
            {
                return PlaySDKClass.PLAY_AddToPlayGroup(hPlayGroup, nPort);
            }
            else
            {
                logger.Error("Unable to add channel to playback synchronization group because there is no playback group opened.");
                return false;
            }
        }

        /// <summary>
        /// Method that pauses/resumes the playback synchronization group
        /// </summary>
        /// <param name="pause">Value to set in the playback synchronization group property</param>
        /// <returns>True if the method is executed successfully and false in any other case</returns>
        public bool PausePlayGroup(bool pause)
        {
            // Checks that a group exists, then delegates to the private overload. SDK failures are
            // logged with their play error text.
            if (_groupHandler != IntPtr.Zero)
            {
                var result = PausePlayGroup(_groupHandler, pause);

                if (!result)
                {
                    var error = HandlePlayError();
                    logger.Error("Error when play/pause playback synchronization group. Error: {0}", error);
                    return false;
                }

                return true;
            }
            else
            {
                logger.Error("Unable to pause/play playback synchronization group because there is no playback group opened.");
                return false;
            }
        }

        /// <summary>
        /// Method that pauses/resumes playback synchronization group
        /// </summary>
        /// <param name="hPlayGroup">Playback synchronization group handler</param>
        /// <param name="bPause">Value to set in the playback synchronization group property</param>
        /// <returns>True if the method is executed successfully and false in any other case</returns>
        private bool PausePlayGroup(IntPtr hPlayGroup, bool bPause)
        {
            return PlaySDKClass.PLAY_PausePlayGroup(hPlayGroup, bPause);
        }

        /// <summary>
        /// Method that closes the playback synchronization group
        /// </summary>
        /// <returns>True if the method is executed successfully and false in any other case</returns>
        public bool ClosePlaybackGroup()
        {
            // `_groupHandler` is reset to zero only after a successful close. A failed close
            // leaves the handle stored, so it can be retried.
            if (_groupHandler != IntPtr.Zero)
            {
                var result = ClosePlaybackGroup(_groupHandler);

                if (result)
                {
                    _groupHandler = IntPtr.Zero;
                    return true;
                }
                else
                {
                    var error = HandlePlayError();
                    logger.Error("Unable to close playback synchronization group: {0}", error);
                    return false;
                }
            }
            else
            {
                logger.Error("Unable to close playback synchronization group because there is no playback group opened.");
                return false;
            }
        }

        /// <summary>
        /// Method that closes the playback synchronization group
        /// </summary>
        /// <param name="hPlayGroup">Playback synchronization group handler</param>
        /// <returns>True if the method is executed successfully and false in any other case</returns>
        private bool ClosePlaybackGroup(IntPtr hPlayGroup)
        {
            return PlaySDKClass.PLAY_ClosePlayGroup(hPlayGroup);
        }

        /// <summary>
        /// Method that removes the playback port of a window handle from the playback synchronization group
        /// </summary>
        /// <param name="handler">Window handle whose playport is to be removed from the group</param>
        /// <param name="channel">Channel shown in the window</param>
        /// <returns>True if the method is executed successfully and false in any other case</returns>
        public bool RemoveChannelFromPlaybackGroup(IntPtr handler, Channel channel)
        {
            // Counterpart of `AddChannelToPlaybackGroup`: it resolves the window's play port and
            // removes it from the current group. Here the group handle is not checked before the
            // SDK call.
            if (!windowHandlePlayPortMap.TryGetValue(handler, out var playPort))
            {
                logger.Error("Playport for device {0} not available", channel.Device.Name);
                return false;
            }

            if (!RemoveChannelFromPlaybackGroup(_groupHandler, playPort))
            {
                var error = HandlePlayError();
                logger.Error("Unable to remove the channel {0} of the device {1} from playback synchronization group: {2}", channel.Name, channel.Device.Name, error);
                return false;
            }

            return true;

        }

        ///<summary>
        /// Removes port from playback synchronization group.
        ///</summary>
        /// <param name="hPlayGroup">Group handle from which the port is to be removed</param>
        /// <param name="nPort">Port to be removed from group.</param>
        /// <returns>True if the method is executed successfully and false in any other case</returns>
        private bool RemoveChannelFromPlaybackGroup(IntPtr hPlayGroup, long nPort)
        {
            return PlaySDKClass.PLAY_DelFromPlayGroup(hPlayGroup, nPort);
        }

        /// <summary>
        /// Sets one speed for the whole group, so all member ports change speed together. It fails
        /// and logs when no group is open.
        /// </summary>
        public bool SetPlaybackGroupSpeed(float fSpeed)
        {
            if(_groupHandler != IntPtr.Zero)
            {
                var result = SetPlayGroupSpeed(fSpeed);

                if (!result)
                {
                    var error = HandlePlayError();
                    logger.Error("Unable to set the speed of playback group synchronization: {0}", error);
                    return false;
                }

                return true;
            }
            else
            {
                logger.Error("Unable to set the speed of playback group synchronization because there is no playback group.");
                return false;
            }
        }

        /// <summary>
        /// Method that sets the speed of the playback group
        /// </summary>
        /// <param name="fSpeed">Playback speed to set in the group</param>
        /// <returns>True if the method is executed successfully and false in any other case</returns>
        private bool SetPlayGroupSpeed(float fSpeed)
        {
            return PlaySDKClass.PLAY_SetPlayGroupSpeed(_groupHandler, fSpeed);
        }

        /// <summary>
        /// Pauses the group first, then advances it by one step. If pausing fails, including when
        /// no group is open, it returns false without stepping. After a successful step the group
        /// stays paused.
        /// </summary>
        public bool StepPlaybackGroup()
        {
            if(PausePlayGroup(true))
            {
                var result = StepPlaybackGroup(_groupHandler);

                if(!result)
                {
                    var error = HandlePlayError();
                    logger.Error("Unable to step playback group synchronization: {0}", error);
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Single steps a playback group
        /// </summary>
        /// <param name="hPlayGroup">Playback group handle</param>
        /// <returns>True if the method is executed successfully and false in any other case</returns>
        private bool StepPlaybackGroup(IntPtr hPlayGroup)
        {
            return PlaySDKClass.PLAY_StepPlayGroup(hPlayGroup);
        }
        /// <summary>
        /// Replaces the stored token source and token on every call; the previous source is neither
        /// cancelled nor disposed here. The first call starts a search task. Later calls chain the
        /// new search after the previous task, so searches run one after another. A continuation
        /// whose token is cancelled before it starts does not run.
        /// </summary>
        public void StartDeviceSearch(Action<Device> deviceFoundCB, Action<Exception> errorCB)
        {
            source = new CancellationTokenSource();
            token = source.Token;

            if (_netSearchTask == null)
            {
                _netSearchTask = Task.Factory.StartNew(() =>
                                                    {
                                                        SearchNetDevicesNew(deviceFoundCB, token);
                                                    }, token);
            }
            else
            {
                _netSearchTask = _netSearchTask.ContinueWith(task =>
                                                    {
                                                        SearchNetDevicesNew(deviceFoundCB, token);
                                                    }, token);
            }
        }

        /// <summary>
        /// Restarts discovery from scratch. It stops every search handle still recorded, then
        /// starts one SDK search for each IPv4 unicast address on network interfaces that are up,
        /// not loopback and not receive-only. Each search callback delegate is kept in
        /// `searchHandlersCallbackDict` under its search handle. This keeps the delegate reachable
        /// from managed code while native code can still call it.
        /// </summary>
        private void SearchNetDevicesNew(Action<Device> deviceFoundCB, CancellationToken ct)
        {
            if (searchHandlersCallbackDict == null)
            {
                searchHandlersCallbackDict = new ConcurrentDictionary<IntPtr, NetSDKCS.fSearchDevicesCBEx>();
            }
            if (searchHandlerActionDict == null)
            {
                searchHandlerActionDict = new ConcurrentDictionary<IntPtr, Action<Device>>();
            }

            foreach (var item in searchHandlersCallbackDict)
            {
                NETClient.StopSearchDevice(item.Key);
            }

            // Only the callback dictionary is cleared here; the action dictionary keeps its
            // entries, and `TryAdd` below will not replace an action whose handle is already
            // present.
            searchHandlersCallbackDict.Clear();

            NetworkInterface[] validInterfaces;
            try
            {
                validInterfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(nic => !nic.IsReceiveOnly
                               && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback
                               && nic.OperationalStatus == OperationalStatus.Up)
                    .ToArray();
            }
            catch (Exception)
            {
                // If interfaces cannot be listed, the array is empty, and the method returns
                // without starting any search.
                validInterfaces = new NetworkInterface[0];
            }

            foreach (var adapter in validInterfaces)
            {
                IPInterfaceProperties properties = null;
                try
                {
                    properties = adapter.GetIPProperties();
                }
                catch (Exception)
                {
                    // An adapter whose IP properties cannot be read is skipped; the others are
                    // still searched.
                    continue;
                }
                if (properties != null)
                {
                    foreach (var ip in properties.UnicastAddresses)
                    {
                        if (ip.Address != null && ip.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            // Checked before each address. The exception ends the task, so later
                            // addresses are not searched, while searches already started stay
                            // recorded until `StopDeviceSearch` runs.
                            if (ct.IsCancellationRequested)
                            {
                                logger.Debug("SearchNetDevices was cancelled before its execution.");
                                ct.ThrowIfCancellationRequested();
                            }

                            // The lambda captures the caller's `deviceFoundCB`, so every reply
                            // from this search goes to that caller's action.
                            NetSDKCS.fSearchDevicesCBEx _callback = (lSearchHandle, pDevNetInfo, pUserData) =>
                            {
                                NewSearchDeviceCallback(lSearchHandle, pDevNetInfo, pUserData, deviceFoundCB);
                            };
                            NET_IN_STARTSERACH_DEVICE stuSeachParam = new NET_IN_STARTSERACH_DEVICE();
                            // `dwSize` carries the marshalled size of the struct, as the SDK's in
                            // and out parameter structs expect.
                            stuSeachParam.dwSize = (uint)Marshal.SizeOf(stuSeachParam);
                            stuSeachParam.cbSearchDevices = _callback;
                            stuSeachParam.pUserData = IntPtr.Zero;
                            // Binds this search to one local IPv4 address; a machine with two
                            // addresses starts two searches.
                            stuSeachParam.szLocalIp = ip.Address.ToString();

                            NET_OUT_STARTSERACH_DEVICE stuSearchOutParam = new NET_OUT_STARTSERACH_DEVICE();
                            stuSearchOutParam.dwSize = (uint)Marshal.SizeOf(stuSearchOutParam);

                            IntPtr lSearchHandle = NETClient.StartSearchDevicesEx(ref stuSeachParam, ref stuSearchOutParam);
                            if (lSearchHandle == IntPtr.Zero)
                            {
                                HandleDeviceError();
                            }
                            searchHandlersCallbackDict.TryAdd(lSearchHandle, _callback);
                            searchHandlerActionDict.TryAdd(lSearchHandle, deviceFoundCB);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Cancels the token first, so callbacks that arrive while the searches are stopping see
        /// the cancellation and drop their results. It then stops each recorded search and clears
        /// both dictionaries. The dictionaries are null until the first search runs, and then
        /// nothing is stopped.
        /// </summary>
        public void StopDeviceSearch()
        {
            source?.Cancel();

            if (searchHandlersCallbackDict != null)
            {
                foreach (var item in searchHandlersCallbackDict)
                {
                    NETClient.StopSearchDevice(item.Key);
                }

                searchHandlersCallbackDict.Clear();
                searchHandlerActionDict.Clear();
            }
        }

        /// <summary>
        /// Native search callback. It reads the shared `token` field, so once the current source is
        /// cancelled every reply is ignored. Otherwise it reads a `NET_DEVICE_NET_INFO_EX2` from
        /// the pointer and builds a `Device`, then sets its manufacturer and passes it to the
        /// caller's action.
        /// </summary>
        private void NewSearchDeviceCallback(IntPtr lSearchHandle, IntPtr pDevNetInfo, IntPtr pUserData, Action<Device> deviceAction)
        {
            if (!token.IsCancellationRequested)
            {
                var devInfoEx = Marshal.PtrToStructure<NET_DEVICE_NET_INFO_EX2>(pDevNetInfo);
                var devInfo = devInfoEx.stuDevInfo;

                Device deviceParsed = new Device();
                deviceParsed.ProductName = devInfo.szDetailType;
                // The product name falls back from the detail type to the device type. An empty
                // value or the lower-case "unknown" becomes "Unknown".
                if (string.IsNullOrWhiteSpace(deviceParsed.ProductName))
                {
                    deviceParsed.ProductName = devInfo.szDeviceType;
                    if (string.IsNullOrWhiteSpace(deviceParsed.ProductName) || deviceParsed.ProductName == "unknown")
                        deviceParsed.ProductName = "Unknown";
                }
                // Converting through a string gives back the same number as `nHttpPort`.
                deviceParsed.HttpPort = Convert.ToInt32(devInfo.nHttpPort.ToString());
                // For IPv6, only the part before the first '/' is kept. For example, "fe80::1/64"
                // becomes "fe80::1".
                if (devInfo.iIPVersion == 6)
                {
                    // IPv6: es posible que la cadena venga como "<link-local>/<prefix>"
                    if (devInfo.szIP.Contains("/"))
                    {
                        // Extraer la parte de la dirección antes de la barra
                        deviceParsed.Address = devInfo.szIP.Split('/')[0];
                    }
                    else
                    {
                        deviceParsed.Address = devInfo.szIP;
                    }
                }
                else
                {
                    deviceParsed.Address = devInfo.szIP;
                }
                deviceParsed.MacAddress = devInfo.szMac.ToUpper();
                deviceParsed.Port = devInfo.nPort;
                deviceParsed.Model = devInfo.szDeviceType;
                // The upper-cased model is matched against dictionary keys by prefix; with
                // overlapping keys, the first one in enumeration order wins. For example, a model
                // "ipc-x" and a key "IPC" match. Without a match, the type is derived from the
                // product name instead.
                if (ModelDeviceTypesDictionary.Any(q => deviceParsed.Model.ToUpper().StartsWith(q.Key)))
                {
                    var entry = ModelDeviceTypesDictionary.FirstOrDefault(q => deviceParsed.Model.ToUpper().StartsWith(q.Key));

                    deviceParsed.Type = entry.Value;
                }
                else
                {
                    deviceParsed.Type = GetDeviceTypeByModel(deviceParsed.ProductName);
                }
                ManufacturerUtils.UpdateManufacturer(deviceParsed);

                deviceAction.Invoke(deviceParsed);
            }
        }

        /// <summary>
        /// Returns the SDK traffic statistic for one of the channel's streams. The main stream uses
        /// the login id from `deviceSDKIdMap`; any other stream type uses `deviceExtraIdMap`. The
        /// handle comes from the live maps, or from `channelPlaybackHandleMap` when `isPlayback` is
        /// set. That map is keyed by the channel object rather than its id and is used for both
        /// stream types. Any missing channel, device, id or handle gives 0.
        /// </summary>
        public long GetNetworkFlow(Channel channel, StreamType streamType, bool isPlayback = false)
        {
            if (channel != null && channel.Device != null)
            {
                if (streamType == StreamType.Main)
                {
                    if (deviceSDKIdMap.TryGetValue(channel.Device.Id, out var sdkDeviceId))
                    {
                        var isSucceed = isPlayback ? channelPlaybackHandleMap.TryGetValue(channel, out var playbackHandle) : channelRealHandleMap.TryGetValue(channel.Id, out playbackHandle);

                        if (isSucceed)
                        {
                            return NetSDKClass.CLIENT_GetStatiscFlux(sdkDeviceId, playbackHandle);
                        }
                    }
                }
                else
                {
                    if (deviceExtraIdMap.TryGetValue(channel.Device.Id, out var sdkDeviceId))
                    {
                        var isSucceed = isPlayback ? channelPlaybackHandleMap.TryGetValue(channel, out var playbackHandle) : channelRealHandleExtraMap.TryGetValue(channel.Id, out playbackHandle);

                        if (isSucceed)
                        {
                            return NetSDKClass.CLIENT_GetStatiscFlux(sdkDeviceId, playbackHandle);
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Logs the request, then queues `StartVisualizationSync` on `_cameraTaskQueue`, tagged
        /// with the display handle; no work starts on the caller's thread.
        /// </summary>
        public Task<StreamType?> StartVisualization(Channel channel, IntPtr handle, StreamType streamType, FisheyeParameters fisheyeParameters = null, Action videoStartedCallback = null, bool enforceStreamLimit = true)
        {
            _logLevelManager.Log(LogArea.CameraSDK, LogLevel.Debug, string.Format("#{0}|{1}|{2}# StartVisualizationAsync for channel, Display Handle {3}, stream type {4}", channel.Number, channel.Device.Name, channel.Device.AddressPortOrSerialNumber, handle, streamType.ToString()));

            return _cameraTaskQueue.AppendTask(() => StartVisualizationSync(channel, handle, streamType, fisheyeParameters, videoStartedCallback, enforceStreamLimit), CameraTaskType.StartVisualization, handle);
        }

        /// <summary>
        /// Stop requests go through `AppendStop` rather than `AppendTask`, keyed by the same
        /// display handle as the start.
        /// </summary>
        public Task StopVisualization(Channel channel, IntPtr handle)
        {
            _logLevelManager.Log(LogArea.CameraSDK, LogLevel.Debug,
                              string.Format("#{0}|{1}|{2}# StopVisualizationAsync for channel, Display Handle {3}",
                               channel.Number, channel.Device.Name, channel.Device.AddressPortOrSerialNumber, handle));
            return _cameraTaskQueue.AppendStop(() => StopVisualizationSync(channel, handle), handle);
        }

        /// <summary>
        /// Counts the play ports registered on the channel's live handle for the requested stream;
        /// the main stream uses `channelRealHandleMap`, other types the extra map. For example, two
        /// ports listed under the handle give 2. A channel with no handle, or a handle with no port
        /// list, gives 0.
        /// </summary>
        public int CountStreamsOpen(Channel channel, StreamType streamType)
        {
            if (streamType == StreamType.Main && channelRealHandleMap.TryGetValue(channel.Id, out var hPlayback))
            {
                if (realHandlePlayPortMap.TryGetValue(hPlayback, out var ports))
                {
                    return ports.Count;
                }
            }
            else if (streamType != StreamType.Main && channelRealHandleExtraMap.TryGetValue(channel.Id, out var hPlaybackExtra))
            {
                if (realHandlePlayPortMap.TryGetValue(hPlaybackExtra, out var ports))
                {
                    return ports.Count;
                }
            }

            return 0;

        }

        /// <summary>
        /// Method that gets the picture resolution set in the MelnonexAdapter
        /// </summary>
        /// <param name="handle">Handle for which to search the playport</param>
        /// <returns>Width and height of the picture, or zeros when they are not available</returns>
        public Tuple<int, int> GetResolution(IntPtr handle)
        {
            // Both values start at zero and stay zero when the window has no port or the size
            // query fails.
            int width = 0;
            int height = 0;
            if (windowHandlePlayPortMap.TryGetValue(handle, out var port))
            {
                if (PlaySDKClass.PLAY_GetPictureSize(port, ref width, ref height))
                {
                    // Sizes outside 0 to 15360 wide or 0 to 8640 high are reported as 0 by 0; for
                    // example, 1920 by 1080 passes through unchanged.
                    if (width < 0 || width > 15360 || height < 0 || height > 8640)
                    {
                        width = 0;
                        height = 0;
                    }
                }
            }

            return new Tuple<int, int>(width, height);
        }

        /// <summary>
        /// Fills each channel's main and extra resolution. First it reads each channel's "Encode"
        /// configuration (5000 ms timeout), taking the first main and extra entries through
        /// `FixDownSampling`, and repairs missing dimensions. If at least one channel ends with a
        /// full in-range set, the older configuration path below is skipped. Channels that failed
        /// then keep zeros. A device with no SDK login id is left unchanged.
        /// </summary>
        private void SetChannelsResolution(Device device)
        {
            if (!deviceSDKIdMap.TryGetValue(device.Id, out var sdkDeviceId))
                return;

            int width;
            int height;
            bool getInfoFromChannelConfig = false;
            Tuple<int, int> resolutions;

            foreach (var channel in device.Channels)
            {
                object enc = new NET_CFG_ENCODE_INFO();
                if (NETClient.GetNewDevConfig(sdkDeviceId, channel.Number, "Encode", ref enc, typeof(NET_CFG_ENCODE_INFO), 5000))
                {
                    NET_CFG_ENCODE_INFO encodeInfo = (NET_CFG_ENCODE_INFO)enc;

                    //MAIN STREAM
                    width = encodeInfo.stuMainStream[0].stuVideoFormat.nWidth;
                    height = encodeInfo.stuMainStream[0].stuVideoFormat.nHeight;
                    resolutions = FixDownSampling(width, height);
                    channel.MainWidth = resolutions.Item1;
                    channel.MainHeight = resolutions.Item2;

                    //EXTRA STREAM
                    width = encodeInfo.stuExtraStream[0].stuVideoFormat.nWidth;
                    height = encodeInfo.stuExtraStream[0].stuVideoFormat.nHeight;
                    resolutions = FixDownSampling(width, height);
                    channel.ExtraWidth = resolutions.Item1;
                    channel.ExtraHeight = resolutions.Item2;

                    //Fix wrong configurations
                    if (channel.MainWidth > 0 && channel.MainHeight <= 0)
                    {
                        if (channel.ExtraWidth > 0 && channel.ExtraHeight > 0)
                            channel.MainHeight = channel.ExtraHeight * channel.MainWidth / channel.ExtraWidth;
                        else
                            channel.MainHeight = channel.MainWidth;
                    }
                    else if (channel.MainHeight > 0 && channel.MainWidth <= 0)
                    {
                        if (channel.ExtraWidth > 0 && channel.ExtraHeight > 0)
                            channel.MainWidth = channel.ExtraWidth * channel.MainHeight / channel.ExtraHeight;
                        else
                            channel.MainWidth = channel.MainHeight;
                    }
                    else if (channel.MainWidth <= 0 && channel.MainHeight <= 0)
                    {
                        // When both main dimensions are missing, the extra size is copied, or both
                        // stay zero.
                        if (channel.ExtraWidth > 0 && channel.ExtraHeight > 0)
                        {
                            channel.MainWidth = channel.ExtraWidth;
                            channel.MainHeight = channel.ExtraHeight;
                        }
                        else
                        {
                            channel.MainWidth = 0;
                            channel.MainHeight = 0;
                        }
                    }
                    // Once main is complete, missing extra dimensions are copied or scaled from
                    // main. For example, main 1920 by 1080 with extra 640 by 0 gives an extra
                    // height of 1080*640/1920, which is 360.
                    if (channel.MainHeight != 0 && channel.MainWidth != 0)
                    {
                        if (channel.ExtraWidth <= 0 && channel.ExtraHeight <= 0)
                        {
                            channel.ExtraWidth = channel.MainWidth;
                            channel.ExtraHeight = channel.MainHeight;
                        }
                        else if (channel.ExtraWidth > 0 && channel.ExtraHeight <= 0)
                        {
                            channel.ExtraHeight = channel.MainHeight * channel.ExtraWidth / channel.MainWidth;
                        }
                        else if (channel.ExtraWidth <= 0 && channel.ExtraHeight > 0)
                        {
                            channel.ExtraWidth = channel.MainWidth * channel.ExtraHeight / channel.MainHeight;
                        }
                    }
                    // If any of the four values is out of range, all four are zeroed, so a channel
                    // never keeps a partial resolution.
                    if (channel.MainWidth <= 0 || channel.MainWidth > 15360 || channel.MainHeight <= 0 || channel.MainHeight > 8640
                        || channel.ExtraWidth <= 0 || channel.ExtraWidth > 15360 || channel.ExtraHeight <= 0 || channel.ExtraHeight > 8640)
                    {
                        channel.MainWidth = 0;
                        channel.MainHeight = 0;
                        channel.ExtraWidth = 0;
                        channel.ExtraHeight = 0;
                    }
                    else
                    {
                        // Any one valid channel is enough to set the flag; it is never reset
                        // inside the loop.
                        getInfoFromChannelConfig = true;
                    }
                }
                else
                {
                    logger.Error(NETClient.GetLastError());
                }

            }

            // Fallback path. It reads the device-wide configuration (command 1) and then each
            // channel's configuration (command 3). Each image-size code, together with the
            // device's video standard, is turned into a size by `GetImageSize` and
            // `FixDownSampling`. This path applies no range checks or dimension repairs.
            if (!getInfoFromChannelConfig)
            {
                int audioConfigLenght = Marshal.SizeOf(typeof(DHDEV_SYSTEM_ATTR_CFG));
                IntPtr bufferAudio = Marshal.AllocHGlobal(audioConfigLenght);
                uint error = 0;

                // `error` receives the byte count the SDK returned. The data is used only when
                // that count equals the struct size, so a short or mismatched reply is rejected.
                if (NetSDKClass.CLIENT_GetDevConfig(sdkDeviceId, 1u, -1, bufferAudio, (uint)audioConfigLenght, ref error, 5000)
                    && (int)error == audioConfigLenght)
                {
                    int channelConfigLenght = Marshal.SizeOf(typeof(NETDEV_CHANNEL_CFG));
                    DHDEV_SYSTEM_ATTR_CFG systemConfig = (DHDEV_SYSTEM_ATTR_CFG)Marshal.PtrToStructure(bufferAudio, typeof(DHDEV_SYSTEM_ATTR_CFG));
                    foreach (var channel in device.Channels)
                    {
                        // A buffer the size of NETDEV_CHANNEL_CFG is allocated for each channel
                        // and freed after each iteration, whether the read succeeds or not.
                        IntPtr bufferChannel = Marshal.AllocHGlobal(channelConfigLenght);
                        if (NetSDKClass.CLIENT_GetDevConfig(sdkDeviceId, 3u, channel.Number, bufferChannel, (uint)channelConfigLenght, ref error, 5000))
                        {
                            NETDEV_CHANNEL_CFG channelCfg = (NETDEV_CHANNEL_CFG)Marshal.PtrToStructure(bufferChannel, typeof(NETDEV_CHANNEL_CFG));
                            //MAIN STREAM
                            resolutions = GetImageSize(systemConfig.byVideoStandard, channelCfg.stMainVideoEncOpt[0].byImageSize);
                            resolutions = FixDownSampling(resolutions.Item1, resolutions.Item2);
                            channel.MainWidth = resolutions.Item1;
                            channel.MainHeight = resolutions.Item2;

                            //EXTRA STREAM
                            resolutions = GetImageSize(systemConfig.byVideoStandard, channelCfg.stAssiVideoEncOpt[0].byImageSize);
                            resolutions = FixDownSampling(resolutions.Item1, resolutions.Item2);
                            channel.ExtraWidth = resolutions.Item1;
                            channel.ExtraHeight = resolutions.Item2;
                        }
                        else
                        {
                            logger.Error(HandleDeviceError());
                        }
                        // Freed after every channel, whether its read succeeded or not.
                        Marshal.FreeHGlobal(bufferChannel);
                    }
                }
                else
                {
                    logger.Error(HandleDeviceError());
                }
                // The device-wide buffer is freed after both the success and the failure branches.
                Marshal.FreeHGlobal(bufferAudio);
            }
        }
    }
}
