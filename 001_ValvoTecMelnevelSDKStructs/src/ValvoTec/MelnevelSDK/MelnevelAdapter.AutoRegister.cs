/*
 * Keeps the list of devices allowed to connect by auto-registration, runs the SDK listener those
 * devices connect to, and reads or writes a logged-in device's own active-registration settings.
 * Every read and write of the device list happens under a lock on the list itself, including the
 * disconnect sweep. The listener handle is 0 whenever no listener runs. The start and stop methods
 * both rely on that.
 */
using System.Collections.Generic;
using System.Linq;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.MelnevelSDK.Structs;
using ValvoTec.MelnevelSDK.Wrapper;
using ValvoTec.Model.Devices;

namespace ValvoTec.MelnevelSDK
{
    /// <summary>
    /// Auto-registration: the register server devices connect to, the devices allowed to
    /// register, and a device's own active-registration config (E_SDK_CONFIG_NET_ACTIVEREG).
    /// </summary>
    public partial class MelnevelAdapter : ICameraSDK
    {
        /// <summary>
        /// Devices allowed to connect by auto-registration. The replace, upsert and disconnect
        /// paths all lock on this list.
        /// </summary>
        private readonly List<Device> _autoRegisterDevices = new List<Device>();
        /// <summary>
        /// SDK listener handle, 0 while no listener runs. StartListenRegisterServer sets it, and
        /// StopListenRegisterServer clears it only when the stop succeeds.
        /// </summary>
        private long _registerServerHandle;

        public void UpdateAutoRegisterDeviceList(List<Device> deviceList)
        {
            // Clear and AddRange run inside one lock, so the locked reader in
            // DisconnectRegisterDevices never sees the list half replaced.
            lock (_autoRegisterDevices)
            {
                _autoRegisterDevices.Clear();
                _autoRegisterDevices.AddRange(deviceList);
            }
        }

        public void UpdateAutoRegisterDeviceList(Device device)
        {
            lock (_autoRegisterDevices)
            {
                // An entry counts as the same device only when both Id and RegisterID match. The
                // same Id with another RegisterID stays in the list beside the new one.
                _autoRegisterDevices.RemoveAll(d => d.Id == device.Id && d.RegisterID == device.RegisterID);
                _autoRegisterDevices.Add(device);
            }
        }

        /// <summary>
        /// Starts only when the settings enable the register server on a port of 1024..65535.
        /// </summary>
        public bool StartListenRegisterServer()
        {
            // The port is range-checked before the cast to ushort below. A value such as 70000 is
            // refused here instead of wrapping to another port.
            if (_systemSettings == null || !_systemSettings.RegisterServerEnabled
                || _systemSettings.RegisterServerPort < 1024 || _systemSettings.RegisterServerPort > 65535)
            {
                return false;
            }
            _registerServerHandle = NetSDKClass.H264_DVR_StartListenServer(_systemSettings.RegisterServerIP, (ushort)_systemSettings.RegisterServerPort);
            // The SDK gives 0 for a listener it could not start. The handle is stored unchanged,
            // so a failed start leaves it at 0.
            if (_registerServerHandle == 0)
            {
                logger.Error("Register server listener initialization failed, error {0}", NetSDKClass.H264_DVR_GetLastError());
            }
            return _registerServerHandle != 0;
        }

        /// <summary>
        /// With no listener there is nothing to stop, so this reports success.
        /// </summary>
        public bool StopListenRegisterServer()
        {
            if (_registerServerHandle == 0)
            {
                return true;
            }
            bool stopped = NetSDKClass.H264_DVR_StopListenServer(_registerServerHandle);
            if (stopped)
            {
                // The handle is reset only on success, so a failed stop can be retried with the
                // same handle.
                _registerServerHandle = 0;
            }
            else
            {
                logger.Error("Register server stop listener failed, error {0}", NetSDKClass.H264_DVR_GetLastError());
            }
            return stopped;
        }

        /// <summary>
        /// Null when the device is not connected or the config cannot be read.
        /// </summary>
        public AutoRegisterDeviceModel GetAutoRegisterDeviceConfig(long deviceId)
        {
            // The struct is boxed so GetDevConfig can fill it through ref. Because of the
            // short-circuit, GetDevConfig is called only for a device that has a login id.
            object config = default(SDK_NetActiveRegConfig);
            if (!deviceSDKIdMap.TryGetValue(deviceId, out long loginId)
                || !NetSDKClass.GetDevConfig(loginId, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_ACTIVEREG, -1, ref config))
            {
                logger.Error("Couldn't get the auto register information of device {0}", deviceId);
                return null;
            }
            var activeReg = (SDK_NetActiveRegConfig)config;
            // Null strings from the SDK become empty strings in the model.
            return new AutoRegisterDeviceModel
            {
                RegistersNumber = activeReg.nRegistersNum,
                RegisterID = activeReg.szDeviceID ?? "",
                ServerAddress = activeReg.szServerAddress ?? "",
                ConnectionPort = activeReg.nServerPort,
                IsEnabled = activeReg.bEnable,
                ServersNumber = activeReg.nServersNum,
            };
        }

        /// <summary>
        /// The device needs a reboot for the change to take effect. An SDK "not supported" error
        /// is reported as NotSupported, any other failure as ErrorSettingConfiguration.
        /// </summary>
        public AutoRegisterDeviceConfigStatus SetAutoRegisterDeviceConfig(long deviceId, AutoRegisterDeviceModel deviceInfo)
        {
            // A null model and a device that is not logged in both give ErrorSettingConfiguration,
            // the same status as a failed write.
            if (deviceInfo == null || !deviceSDKIdMap.TryGetValue(deviceId, out long loginId))
            {
                return AutoRegisterDeviceConfigStatus.ErrorSettingConfiguration;
            }
            // The struct is built from the model rather than read first, so every field of the
            // device's active-registration config is replaced.
            object config = new SDK_NetActiveRegConfig
            {
                bEnable = deviceInfo.IsEnabled,
                szDeviceID = deviceInfo.RegisterID,
                szServerAddress = deviceInfo.ServerAddress,
                nServerPort = deviceInfo.ConnectionPort,
                nRegistersNum = deviceInfo.RegistersNumber,
                nServersNum = deviceInfo.ServersNumber,
            };
            if (NetSDKClass.SetDevConfig(loginId, SDK_CONFIG_TYPE.E_SDK_CONFIG_NET_ACTIVEREG, -1, config))
            {
                return AutoRegisterDeviceConfigStatus.SuccessSettingConfiguration;
            }
            // The last SDK error is read right after the failed write, before any other SDK call
            // is made.
            long error = NetSDKClass.H264_DVR_GetLastError();
            logger.Error("Couldn't set the auto register information of device {0}, error {1}", deviceId, error);
            // Both SDK codes for an unsupported request map to NotSupported.
            return error == (long)SDK_RET_CODE.H264_DVR_SDK_NOTSUPPORT || error == (long)SDK_RET_CODE.H264_DVR_NOTSUPPORT
                ? AutoRegisterDeviceConfigStatus.NotSupported : AutoRegisterDeviceConfigStatus.ErrorSettingConfiguration;
        }

        /// <summary>
        /// Disconnects, without waiting, every online device connected by auto-registration.
        /// </summary>
        public void DisconnectRegisterDevices()
        {
            List<Device> devices;
            lock (_autoRegisterDevices)
            {
                // The matching devices are copied under the lock, and the disconnects start after
                // the lock is released, so the lock is not held during them.
                devices = _autoRegisterDevices.Where(d => d.CurrentConnectionType == ConnectionType.AutoRegister && d.IsOnline).ToList();
            }
            // The tasks from DisconnectDeviceAsync are discarded, so the method returns once every
            // disconnect has been started.
            devices.ForEach(device => DisconnectDeviceAsync(device));
        }
    }
}
