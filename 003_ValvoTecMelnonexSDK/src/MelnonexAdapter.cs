/*
 * Manages the connection lifecycle of SDK devices: logging in over auto-register, disconnecting
 * devices one at a time or in a batch, scheduling one sync task per device, running the
 * register-server listener, reading and writing a device's DVRIP auto-register config, and
 * handling the SDK's disconnect and reconnect callbacks. Shared maps tie these together:
 * deviceSDKIdMap maps a device id to its login handle, _connectedDevices maps a login handle back
 * to its device, and deviceTaskMap holds each device's sync task. While a device has an entry in
 * deviceTaskMap, the disconnect methods return null without doing anything. A lost connection
 * drops that entry and arms a one-shot timer that forces a disconnect unless a reconnect callback
 * disposes the timer first.
 */
using NLog;
using NetSDKCS;
using Newtonsoft.Json;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Logging;
using ValvoTec.Core.Utils;
using ValvoTec.MelnonexSDK.Structs;
using ValvoTec.MelnonexSDK.Wrapper;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Device = ValvoTec.Model.Devices.Device;

namespace ValvoTec.MelnonexSDK
{
	public partial class MelnonexAdapter : ICameraSDK
	{
		/// <summary>
		/// Logs in over the auto-register route only when device.RegisterIP is set; otherwise all
		/// ref outputs are left untouched. CompatibilityMode selects plain Login over
		/// LoginWithHighLevelSecurity, and both use server-connection capability. On success the
		/// same handle is written to both loginID and extraLogin.
		/// </summary>
		private void ConnectAutoRegister(Device device, string username,
			string password, ref NET_DEVICEINFO_Ex deviceInfo, ref NET_DEVICEINFO_Ex extraInfo,
			ref int error, ref IntPtr loginID, ref IntPtr extraLogin)
		{
			//Log AutoRegister path
			if (!string.IsNullOrEmpty(device.RegisterIP))
			{
				device.CurrentConnectionType = ConnectionType.AutoRegister;
				LogEventFactory.LogEventInfo(EventType.Connection, "RegisterConnectionTry", device.Name);

				_logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{device.Name}|{device.AddressPortOrSerialNumber}# ConnectAddress called for device");

				// The register ID is copied into unmanaged ANSI memory because the SDK takes it as
				// a pointer in the extra login parameter for server-connection mode.
				IntPtr deviceAddressPtr = Marshal.StringToHGlobalAnsi(device.RegisterID);
				if (device.CompatibilityMode)
				{
					loginID = NetSDKClass.Login(device.RegisterIP, (ushort)device.RegisterPort,
						username, password, EM_LOGIN_SPAC_CAP_TYPE.EM_LOGIN_SPEC_CAP_SERVER_CONN, deviceAddressPtr, ref deviceInfo, ref error);
				}
				else
				{
                    loginID = NetSDKClass.LoginWithHighLevelSecurity(device.RegisterIP, (ushort)device.RegisterPort,
						username, password, EM_LOGIN_SPAC_CAP_TYPE.EM_LOGIN_SPEC_CAP_SERVER_CONN, deviceAddressPtr, ref deviceInfo, ref error);
				}

				// A zero handle means the login failed; error then holds the SDK's code, and
				// extraLogin keeps whatever value the caller passed in.
				if (loginID != IntPtr.Zero)
				{
					extraLogin = loginID;
				}
			}
		}

		/// <summary>
		/// A null list means every device in _connectedDevices. All disconnects start together and
		/// are awaited as a group. Any exception turns the result into an empty list.
		/// </summary>
		public async Task<List<Device>> DisconnectAllAsync(List<Device> deviceList = null)
		{
			try
			{
				// if no device list was provided, disconnect all
				List<Device> disconnectList = deviceList != null ? deviceList : _connectedDevices.Values.ToList();

				_logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"DisconnectAllAsync called for deviceList:");
				disconnectList.ForEach(d => _logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{d.Name}|{d.AddressPortOrSerialNumber}#"));

                // Each device is paired with its task so that the returned list holds the input
                // devices, even when a task yields null because the device had no handle or still
                // had a pending task.
                List<Tuple<Device,Task<Device>>> deviceTaskList = (from device in disconnectList select new Tuple<Device, Task<Device>>(device, DisconnectDeviceAsyncs(device))).ToList();

                await Task.WhenAll(from d in deviceTaskList select d.Item2);

				return (from x in deviceTaskList select x.Item1).ToList();
			}
			catch (Exception ex)
			{
				return new List<Device>();
			}

		}

		/// <summary>
		/// Runs the P2P activity query on a task, so the caller doesn't block on the SDK call.
		/// </summary>
		public Task<bool> IsP2pActive(long deviceId)
		{
			return Task.Factory.StartNew(() => { return _p2pSDK.P2pIsActive(deviceId); });
		}

		public async Task<Device> DisconnectionDeviceAsync(Device device)
		{
			_logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{device.Name}|{device.AddressPortOrSerialNumber}# DisconnectionDeviceAsync called for device");

			return await DisconnectDeviceAsyncs(device);
		}

		/// <summary>
		/// Wraps the synchronous DisconnectDevice, so a device disconnected this way ends Offline,
		/// not DisconnectedWaiting.
		/// </summary>
		public Task<Device> DisconnectDeviceAsync(Device device, bool isSync = false)
		{
			return Task.Factory.StartNew(() => { return DisconnectDevice(device, isSync); });
		}

		/// <summary>
		/// Returns null and changes nothing when the device still has a task in deviceTaskMap or
		/// has no login handle. Otherwise it stops the device queue, drops the map entries, deletes
		/// the P2P ports, stops listeners, logs out the extra and main handles inline, clears the
		/// channel alarm flags and raises a Disconnect event.
		/// </summary>
		public async Task<Device> DisconnectDeviceAsyncs(Device device, bool isSync = false, bool isConnectionLost = false)
		{
			Task<Device> task;
			if (!deviceTaskMap.TryGetValue(device, out task))
			{
				IntPtr loginId;
				if (deviceSDKIdMap.TryGetValue(device.Id, out loginId))
				{
					_logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{device.Name}|{device.AddressPortOrSerialNumber}# DisconnectDeviceAsyncs called for device, loginId {loginId}");

					// appends stop action to device task queue immediately
					if (deviceQueueMap.TryGetValue(device, out DeviceTaskQueue deviceQueue))
					{
						// Awaited here, unlike in DisconnectDevice, so the rest of the teardown
						// runs only after the append completes. The appended action itself does
						// nothing.
						await deviceQueue.AppendStopAction(() =>
						{
							return;
						});
					}
					// faster removal of the devices list
					deviceSDKIdMap.Remove(device.Id);
					// Both lookups are removed before logout, so DisconnectEventCallback and
					// DisconnectTimerCallback no longer find the device by its handle while
					// teardown runs.
					_connectedDevices.Remove(loginId);

					_p2pSDK.DeleteSDKPort(device.Id);
					_p2pSDK.DeleteWebPort(device.Id);

					// Only a device that stored an extra handle gets a second logout; otherwise
					// extraId stays zero in the log line below.
					if (deviceExtraIdMap.TryRemove(device.Id, out IntPtr extraId))
					{
						NETClient.Logout(extraId);
					}

					// Listeners are keyed by the login handle, so they are stopped while that
					// handle is still valid, before logout.
					_messageAdapter.StopListenMessages(loginId);
					_messageAdapter.StopListenIVS(loginId, device, IvsTrigger.All);

					NETClient.Logout(loginId);

					// With isSync set, ConnectionStatus is left for the caller to decide.
					if (!isSync)
					{
						device.ConnectionStatus = DeviceConnectionStatus.DisconnectedWaiting;
					}

					if ((device.Channels != null) && (device.Channels.Count > 0))
					{
						device.Channels.ForEach(channel =>
						{
							channel.IsAlarmTriggered = false;
						});
					}

					_logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{device.Name}|{device.AddressPortOrSerialNumber}# DisconnectDeviceAsyncs concluded for device, loginId {loginId}, extraLogin {extraId}");

					logger.Debug("Disconnected from Device {0}, total tracked devices: {1}", device.Name, _connectedDevices.Count);

					// A disconnect is reported through the same DeviceConnected event as
					// connections, told apart by DataOperationType.Disconnect.
					OnDeviceConnected(this, new DevicesChangedEventArgs(device, DataOperationType.Disconnect));

					return device;
				}
				else
				{
					_logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{device.Name}|{device.AddressPortOrSerialNumber}# DisconnectDeviceAsyncs failed, device was not present on deviceSDKIdMap");

					return null;
				}
			}
			else
			{
				_logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{device.Name}|{device.AddressPortOrSerialNumber}# DisconnectDeviceAsyncs branched out, device already present on deviceTaskMap - previous disconnection task pending");
				return null;
			}
		}

		/// <summary>
		/// ToList takes a snapshot before iterating. The disconnect tasks are not awaited, so this
		/// returns before any device has finished disconnecting.
		/// </summary>
		public void DisconnectRegisterDevices()
		{
			foreach (var device in _autoRegisterDevices.Where(d => d.CurrentConnectionType.Equals(ConnectionType.AutoRegister) && d.IsOnline).ToList())
			{
				DisconnectDeviceAsync(device);
			}
		}

		/// <summary>
		/// Follows the same teardown and early-null rules as DisconnectDeviceAsyncs, with three
		/// differences: the queue append is not awaited, both logouts run on background tasks, and
		/// the status becomes Offline. Exceptions are rethrown unchanged.
		/// </summary>
		public Device DisconnectDevice(Device device, bool isSync = false, bool isConnectionLost = false)
		{
			try
			{
				Task<Device> task;
				if (!deviceTaskMap.TryGetValue(device, out task))
				{
					IntPtr loginId;
					if (deviceSDKIdMap.TryGetValue(device.Id, out loginId))
					{
						IntPtr extraId;
						_logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{device.Name}|{device.AddressPortOrSerialNumber}# DisconnectDevice called for device, loginId {loginId}");

						// appends stop action to device task queue immediately
						if (deviceQueueMap.TryGetValue(device, out DeviceTaskQueue deviceQueue))
						{
							deviceQueue.AppendStopAction(() =>
							{
								return;
							});
						}

					   // faster removal of the devices list
					   deviceSDKIdMap.Remove(device.Id);
					   _connectedDevices.Remove(loginId);

					   _p2pSDK.DeleteSDKPort(device.Id);
					   _p2pSDK.DeleteWebPort(device.Id);

					   if (deviceExtraIdMap.TryRemove(device.Id, out extraId))
					   {
						   // The logout is started but not awaited, so the Disconnect event can be
						   // raised before the SDK has released the handle.
						   Task.Run(() => { return NETClient.Logout(extraId); });
					   }

					   _messageAdapter.StopListenMessages(loginId);
					   _messageAdapter.StopListenIVS(loginId, device, IvsTrigger.All);

					   Task.Run(() => { return NETClient.Logout(loginId); });

					   if (!isSync)
					   {
						   device.ConnectionStatus = DeviceConnectionStatus.Offline;
					   }

					   if ((device.Channels != null) && (device.Channels.Count > 0))
					   {
						   device.Channels.ForEach(channel =>
						   {
							   channel.IsAlarmTriggered = false;
						   });
					   }

					   _logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{device.Name}|{device.AddressPortOrSerialNumber}# DisconnectDevice concluded for device, loginId {loginId}, extraLogin {extraId}");

					   logger.Debug("Disconnected from device {0}, total tracked devices: {1}", device.Name, _connectedDevices.Count);

					   OnDeviceConnected(this, new DevicesChangedEventArgs(device, DataOperationType.Disconnect));

					   return device;
				   }
				   else
				   {
					   _logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{device.Name}|{device.AddressPortOrSerialNumber}# DisconnectDevice failed, device was not present on deviceSDKIdMap");

					   return null;
				   }	
			    }
			   else
			   {
			   	    _logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{device.Name}|{device.AddressPortOrSerialNumber}# DisconnectDevice branched out, device already present on deviceTaskMap - previous disconnection task pending");
			   	    return null;
			    }
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		/// <summary>
		/// The lock makes the lookup and insert atomic, so concurrent calls for the same device
		/// share one task. The task is created cold and started only after it is registered, so no
		/// second caller can find the map empty while the first task runs. Of the methods here,
		/// only DisconnectEventCallback removes the entry.
		/// </summary>
		public Task<Device> SyncDevice(Device device, string username, string password, CancellationToken cancellationToken = default)
		{
			Task<Device> task;
			// a unique async task is always created for a single device, from start to finish, including unique cancellation token
			lock (_connectLock)
			{
				if (!deviceTaskMap.TryGetValue(device, out task))
				{
					task = new Task<Device>(() => { return SyncDeviceComplete(device, username, password, cancellationToken); }, cancellationToken);
					deviceTaskMap.TryAdd(device, task);
					task.Start();
				}
			}

			return task;
		}

		/// <summary>
		/// Runs on the task built by SyncDevice; the device returned by ConnectDeviceSync becomes
		/// that task's result.
		/// </summary>
		private Device SyncDeviceComplete(Device device, string username, string password, CancellationToken cancellationToken)
		{
			device = ConnectDeviceSync(device, username, password, cancellationToken, false, true);

			return device;
		}

		/// <summary>
		/// Returns false when the register server is disabled, when the port lies outside
		/// 1024–65535 (80 is rejected, 8080 accepted), or when the SDK returns a zero handle. A
		/// non-zero handle is kept in _registerServerHandler for StopListenRegisterServer.
		/// </summary>
		public bool StartListenRegisterServer()
        {
			bool startedListening = false;

			if (_systemSettings.RegisterServerEnabled)
			{
				if (_systemSettings.RegisterServerPort >= 1024 && _systemSettings.RegisterServerPort <= 65535)
				{
					_registerServerHandler = NETClient.ListenServer(_systemSettings.RegisterServerIP, (ushort)_systemSettings.RegisterServerPort, 1000, this._serviceCallBack, IntPtr.Zero);

					if (_registerServerHandler != IntPtr.Zero)
					{
						startedListening = true;
					}
					else
					{
						logger.Error("Register Server listener initialization failed. Error ID : " +
							 NETClient.GetLastError());
					}
				}
            }

			return startedListening;
        }

		/// <summary>
		/// Returns null when the device has no login handle or the read fails. Only the first
		/// register entry, and the first server within it, are mapped into the model, even when
		/// nRegistersNum or nServersNum is larger.
		/// </summary>
		public AutoRegisterDeviceModel GetAutoRegisterDeviceConfig(long deviceId)
        {
			if (deviceSDKIdMap.TryGetValue(deviceId, out IntPtr loginId))
			{
				//When position is set to -1, it gets all the connected devices config. 
				CFG_DVRIP_INFO config = new CFG_DVRIP_INFO();
				// The struct is boxed because GetNewDevConfig takes a ref object. The filled copy
				// comes back in obj, not in config, which is why it is cast back below.
				object obj = config;
				
				if (!NETClient.GetNewDevConfig(loginId, -1, "DVRIP", ref obj, typeof(CFG_DVRIP_INFO), 3000))
                {
					logger.Error("Couldn't get the device auto register information.");
					return null;
	            }
				else
                {
					config = (CFG_DVRIP_INFO)obj;

					return new AutoRegisterDeviceModel()
					{
						RegistersNumber = config.nRegistersNum,
						RegisterID = config.stuRegisters[0].szDeviceID,
						ServerAddress = config.stuRegisters[0].stuServers[0].szAddress,
						ConnectionPort = config.stuRegisters[0].stuServers[0].nPort,
						IsEnabled = config.stuRegisters[0].bEnable,
						ServersNumber = config.stuRegisters[0].nServersNum
					};
				}
			}

			return null;
		}

		/// <summary>
		/// A read-modify-write: the current config is fetched first so that fields the model
		/// doesn't carry keep their device values. Only entry 0 and its server 0 are overwritten,
		/// and the count fields are taken from the model as given.
		/// </summary>
		public AutoRegisterDeviceConfigStatus SetAutoRegisterDeviceConfig(long deviceId, AutoRegisterDeviceModel deviceInfo)
		{
			AutoRegisterDeviceConfigStatus statusResult = AutoRegisterDeviceConfigStatus.ErrorSettingConfiguration;

			if ((deviceSDKIdMap.TryGetValue(deviceId, out IntPtr loginId)) && (deviceInfo != null))
			{
				//When position is set to -1, it gets all the connected devices config. 
				CFG_DVRIP_INFO config = new CFG_DVRIP_INFO();
				object obj = config;

				if (!NETClient.GetNewDevConfig(loginId, -1, "DVRIP", ref obj, typeof(CFG_DVRIP_INFO), 3000))
				{
					logger.Error("Couldn't get the device auto register information to execute the set operation.");
					return statusResult;
				}
				else
				{
					config = (CFG_DVRIP_INFO)obj;

					config.nRegistersNum = deviceInfo.RegistersNumber;
					config.stuRegisters[0].szDeviceID = deviceInfo.RegisterID;
					config.stuRegisters[0].stuServers[0].szAddress = deviceInfo.ServerAddress;
					config.stuRegisters[0].stuServers[0].nPort = deviceInfo.ConnectionPort;
					config.stuRegisters[0].bEnable = deviceInfo.IsEnabled;
					config.stuRegisters[0].nServersNum = deviceInfo.ServersNumber;


					obj = config;

					if (NETClient.SetNewDevConfig(loginId, -1, "DVRIP", obj, typeof(CFG_DVRIP_INFO), 3000))
					{ //Need REBOOT device to make changes take effect.
						logger.Debug("Setting of device auto register information completed successfully.");
						statusResult = AutoRegisterDeviceConfigStatus.SuccessSettingConfiguration;
					}
					else
					{
						int errorCode = NetSDKClass.CLIENT_GetLastError();
						string lastError = NetSDKErrorClass.GetLastError(errorCode);
						// Only this one SDK error code maps to NotSupported; every other failure
						// keeps ErrorSettingConfiguration.
						if (errorCode.Equals(-2147483623))
                        {
							statusResult = AutoRegisterDeviceConfigStatus.NotSupported;
                        }
						logger.Error("Couldn't set the device auto register information. GetLastError message:" + lastError);
					}
				}
			}

			return statusResult;
		}

		/// <summary>
		/// Returns true when no listener handle is held, so calling it without a prior successful
		/// start counts as success.
		/// </summary>
		public bool StopListenRegisterServer()
        {
			bool stopedListening = true;

			if (_registerServerHandler != IntPtr.Zero)
			{
				stopedListening = NETClient.StopListenServer(_registerServerHandler);

				if (!stopedListening)
				{
					logger.Error("Register Server stop listener failed. Error ID : " +
						 NETClient.GetLastError());
				}
			}

			return stopedListening;
		}

		/// <summary>
		/// Handlers run on the thread pool, so SDK callbacks that raise this are not blocked by
		/// subscribers, and a handler's exception never reaches the caller.
		/// </summary>
		protected virtual void OnDeviceConnected(object sender, DevicesChangedEventArgs e)
		{
			if (DeviceConnected != null)
			{
				_logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{e.Device.Name}|{e.Device.AddressPortOrSerialNumber}# OnDeviceConnected called for device");

				// Do not raise event if there are any answeres waiting validadion. If the code got until here, the device is considered an existing/validated Register ID
				if (!_unauthorizedRegisterAttempts.Exists(d => e.Device.Id.Equals(0) && d.RegisterId == e.Device.RegisterID && d.IsValidating))
				{
					Task.Run(() =>
					{
						DeviceConnected(sender, e);
					});
				}
			}
		}

		/// <summary>
		/// Unlike OnDeviceConnected, this applies no register-attempt filter and only offloads the
		/// handlers to the thread pool.
		/// </summary>
		protected virtual void OnDeviceStatusChanged(object sender, DevicesChangedEventArgs e)
		{
            if (DeviceStatusChanged != null)
			{
				Task.Run(() =>
				{
					DeviceStatusChanged(sender, e);
				});
			}
		}

		/// <summary>
		/// SDK callback for a dropped connection. For a tracked handle it marks the device Offline,
		/// raises ConnectionLost through both events and arms a forced-disconnect timer. An unknown
		/// handle is only logged, with device id 0. The text behind pchDVRIP is used as the log
		/// message, and blank text becomes empty.
		/// </summary>
		private void DisconnectEventCallback(IntPtr lLoginID, IntPtr pchDVRIP, int nDVRPort, IntPtr dwUser)
		{
			var lastError = Marshal.PtrToStringAuto(pchDVRIP);
			if (string.IsNullOrWhiteSpace(lastError))
			{
				lastError = string.Empty;
			}

			long deviceId = 0;
			if (_connectedDevices.TryGetValue(lLoginID, out Device device))
			{
				_logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{device.Name}|{device.AddressPortOrSerialNumber}# DisconnectEventCallback invoked for device, SDKId {lLoginID}");
				deviceId = device.Id;
				device.ConnectionStatus = DeviceConnectionStatus.Offline;
				OnDeviceConnected(this, new DevicesChangedEventArgs(device, DataOperationType.ConnectionLost));
				OnDeviceStatusChanged(this, new DevicesChangedEventArgs(device, DataOperationType.ConnectionLost));

				// Dropping the entry lets a later SyncDevice create a fresh task for this
				// device. It also stops disconnect calls from returning early as "pending".
				deviceTaskMap.Remove(device);
				// Keyed by login handle, so repeated disconnect callbacks for the same handle
				// don't stack extra timers.
				if (!reconnectionTimerMap.ContainsKey(lLoginID))
				{
					//check if device is WANIP or SERVER to define reconnection threshhold
					int timerReconnectionMs;
					// WanIP, ServerIP and P2P devices get 60000 ms to recover; every other
					// connection type gets 5000 ms.
					if (device.CurrentConnectionType.Equals(ConnectionType.WanIP) || device.CurrentConnectionType.Equals(ConnectionType.ServerIP) || device.CurrentConnectionType.Equals(ConnectionType.P2P))
					{
						timerReconnectionMs = 60000;
					}
					else
					{
						timerReconnectionMs = 5000;
					}
					// The handle is passed as timer state so the callback can look the device up.
					// An Infinite period makes the timer fire only once.
					Timer reconnectionTimer = new Timer(DisconnectTimerCallback, lLoginID, timerReconnectionMs, System.Threading.Timeout.Infinite);
					reconnectionTimerMap.TryAdd(lLoginID, reconnectionTimer);
				}
			}

			logger.Error("Lost connection to device id {0}, Log {1}.", deviceId, lastError);
		}

		/// <summary>
		/// Fires when no reconnect disposed the timer in time. If the handle is still tracked, the
		/// device is disconnected and marked Offline; this normally passes DisconnectDevice's
		/// pending check, because the disconnect callback already removed the deviceTaskMap entry.
		/// A SyncDevice started in between would make DisconnectDevice return null.
		/// </summary>
		private void DisconnectTimerCallback(object loginIdObj)
		{
			if (loginIdObj != null)
			{
				var loginId = (IntPtr)loginIdObj;
				if (_connectedDevices.TryGetValue(loginId, out Device device))
				{
					_logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{device.Name}|{device.AddressPortOrSerialNumber}# DisconnectTimerCallback invoked for device, SDKId {loginId}");
					logger.Debug("Device id " + device.Id + " name " + device.Name + " disconnnected. Reconnection time out.");
					DisconnectDevice(device, false, true);
					// Removed after the disconnect, so a disconnect callback arriving meanwhile
					// still sees the timer and doesn't arm another.
					if (reconnectionTimerMap.TryRemove(loginId, out Timer timer))
                    {
						timer.Dispose();
                    }
				}
			}
			else
			{
				_logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"DisconnectTimerCallback error, null loginIdObj");
				logger.Error($"DisconnectionTimer coultn't be reffered. Null loginId.");
			}
		}

		/// <summary>
		/// Disposing the pending timer first is what cancels the forced disconnect when the device
		/// comes back within the threshold.
		/// </summary>
		private void ReconnectEventCallback(IntPtr lLoginId, IntPtr pchDVRIP, int nDvrPort, IntPtr dwUser)
		{
			Console.WriteLine("ReconnectEventCallback called for loginId {0}", lLoginId);

			string deviceName = string.Empty;
			if (reconnectionTimerMap.TryRemove(lLoginId, out Timer timer))
            {
				timer.Dispose();
            }

			if (_connectedDevices.TryGetValue(lLoginId, out Device device))
			{
				_logLevelManager.Log(LogArea.MelnonexAdapter, LogLevel.Debug, $"#{device.Name}|{device.AddressPortOrSerialNumber}# ReconnectEventCallback invoked for device, SDKId {lLoginId}");
				logger.Debug("Device {0} with loginId {1} found on the connected devices list", device.Name, lLoginId);
				deviceName = device.Name;
				// Only DeviceConnected is raised with ConnectionRestored; DeviceStatusChanged is
				// not, unlike on connection loss.
				device.ConnectionStatus = DeviceConnectionStatus.Connected;
				OnDeviceConnected(this, new DevicesChangedEventArgs(device, DataOperationType.ConnectionRestored));

                // stops and restarts listen of messages
                _messageAdapter.StopListenMessages(lLoginId);
				_messageAdapter.StartListenMessages(lLoginId, device);
			}

			// An untracked handle is still logged, by its handle value instead of a device name.
			var log = (device == null) ? "Reconnected device with loginId " + lLoginId : "Reconnected device " + deviceName;

			logger.Debug(log);
		}
	}
}
