/*
 * Declares the server that listens for devices registering themselves. It exposes listening status
 * and the time the server started, start, stop and restart operations, and the list of
 * unauthorized register attempts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Newtonsoft.Json;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Persistence;
using ValvoTec.Model;
using ValvoTec.Model.Devices;
using Formatting = Newtonsoft.Json.Formatting;

namespace ValvoTec.Core.Service
{
    public interface IAutoRegisterService
    {
        event EventHandler AutoRegisterChanged;
        event EventHandler<AutoRegisterServerStatusArgs> AutoRegisterServerStatusChanged;
        event EventHandler RegisterIdChanged;
        event EventHandler<AutoRegisterDeviceArgs> AutoRegisterDeviceChanged;
        event EventHandler UnauthorizedRegisterAttemptsChanged;
        RegisterServerStatus RegisterServerStatus { get; }
        Int64 StartedServerTimeStamp { get; }
        /// <summary>
        /// Start, stop and restart each report success as a bool.
        /// </summary>
        bool StartListenRegisterServer();
        bool StopListenRegisterServer();
        bool RestartListenRegisterServer();
        void ClearUnauthorizedRegisterAttempts();
        void UpdateAutoRegisterDevices(List<Device> deviceList);
        /// <summary>
        /// A device config is looked up by both the device id and the manufacturer, so the same id
        /// may be handled differently per manufacturer.
        /// </summary>
        AutoRegisterDeviceModel GetAutoRegisterDeviceConfig(Int64 deviceId, ManufacturerType manufacturer);

        /// <summary>
        /// Returns a config status value rather than a bool, so callers can distinguish between
        /// outcomes.
        /// </summary>
        AutoRegisterDeviceConfigStatus SetAutoRegisterDeviceConfig(Int64 deviceId, ManufacturerType manufacturer,
            AutoRegisterDeviceModel deviceInfo);

        /// <summary>
        /// Auto register options are carried inside the SystemSettings model.
        /// </summary>
        bool UpdateAutoRegisterSettings(SystemSettings autoRegisterSettings);
        void SetPendingRegisterDevice(AutoRegisterDeviceModel autoregisterDeviceModel);
        void UpdateAutoRegisterDeviceList(Device device);
        /// <summary>
        /// Removes one unauthorized attempt, while ClearUnauthorizedRegisterAttempts empties the
        /// whole list.
        /// </summary>
        void RemoveUnauthorizedRegisterByItem(UnauthorizedRegisterAttempt unauthorizedRegister);
    }
}
