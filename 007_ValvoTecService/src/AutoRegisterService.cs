/*
 * Fans the register-server operations out over one camera adapter per manufacturer, found through
 * the Autofac index, and turns the adapters' callbacks into this service's events. The constructor
 * walks every ManufacturerType and keeps each distinct adapter once, so an adapter serving several
 * manufacturers is started, stopped and subscribed to only once. Starting and stopping the server
 * update RegisterServerStatus and the start time before the status event is raised. Device lists
 * and per-device configuration go only to the adapter that the device's manufacturer maps to.
 */
using Autofac.Features.Indexed;
using System;
using System.Collections.Generic;
using System.Linq;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Model;
using ValvoTec.Model.Devices;

namespace ValvoTec.Service
{
    /// <summary>
    /// The register server devices connect to, over every adapter's auto-register members.
    /// </summary>
    public class AutoRegisterService : IAutoRegisterService
    {
        private readonly List<ICameraSDK> _adapters = new List<ICameraSDK>();
        private readonly IIndex<ManufacturerType, ICameraSDK> _adapterIndex;

        public event EventHandler AutoRegisterChanged;
        public event EventHandler<AutoRegisterServerStatusArgs> AutoRegisterServerStatusChanged;
        public event EventHandler RegisterIdChanged;
        public event EventHandler<AutoRegisterDeviceArgs> AutoRegisterDeviceChanged;
        public event EventHandler UnauthorizedRegisterAttemptsChanged;

        public RegisterServerStatus RegisterServerStatus { get; private set; } = RegisterServerStatus.Inactive;

        public long StartedServerTimeStamp { get; private set; }

        public AutoRegisterService(IIndex<ManufacturerType, ICameraSDK> adapters)
        {
            _adapterIndex = adapters;
            foreach (ManufacturerType manufacturer in Enum.GetValues(typeof(ManufacturerType)))
            {
                // Contains guards against the same adapter instance being registered under several
                // manufacturers, which would otherwise attach its event handlers twice.
                if (adapters.TryGetValue(manufacturer, out var adapter) && !_adapters.Contains(adapter))
                {
                    _adapters.Add(adapter);
                    adapter.UnauthorizedRegisterAttemptsChanged += (s, e) => UnauthorizedRegisterAttemptsChanged?.Invoke(this, e);
                    adapter.DeviceConnected += OnDeviceConnected;
                }
            }
        }

        private void OnDeviceConnected(object sender, DevicesChangedEventArgs e)
        {
            // Only devices connected through auto-register are reported; a null device also stops
            // here.
            if (e.Device?.CurrentConnectionType != ConnectionType.AutoRegister)
                return;
            var ids = new List<long> { e.Device.Id };
            // An online device's id goes in the first list and an offline device's id in the
            // second, with the other list left empty.
            AutoRegisterDeviceChanged?.Invoke(this, e.Device.IsOnline ? new AutoRegisterDeviceArgs(ids, new List<long>()) : new AutoRegisterDeviceArgs(new List<long>(), ids));
        }

        /// <summary>
        /// Null when no adapter is registered for the manufacturer, which callers turn into null or
        /// NotSupported.
        /// </summary>
        private ICameraSDK Adapter(ManufacturerType manufacturer) => _adapterIndex.TryGetValue(manufacturer, out var adapter) ? adapter : null;

        /// <summary>
        /// Active when any adapter listens.
        /// </summary>
        public bool StartListenRegisterServer()
        {
            // ToList runs every adapter's start before Any looks at the results, so one success
            // does not skip the rest. The server counts as active when at least one adapter
            // listens; for example, results false and true give Active.
            var started = _adapters.Select(a => a.StartListenRegisterServer()).ToList().Any(s => s);
            RegisterServerStatus = started ? RegisterServerStatus.Active : RegisterServerStatus.Inactive;
            if (started)
                StartedServerTimeStamp = DateTimeOffset.Now.ToUnixTimeSeconds();
            AutoRegisterServerStatusChanged?.Invoke(this, new AutoRegisterServerStatusArgs(RegisterServerStatus));
            return started;
        }

        public bool StopListenRegisterServer()
        {
            // Connected register devices are dropped before the listeners stop.
            _adapters.ForEach(a => a.DisconnectRegisterDevices());
            // Every adapter must stop for the result to be true, yet the status becomes Inactive
            // whatever they answer.
            var stopped = _adapters.Select(a => a.StopListenRegisterServer()).ToList().All(s => s);
            RegisterServerStatus = RegisterServerStatus.Inactive;
            AutoRegisterServerStatusChanged?.Invoke(this, new AutoRegisterServerStatusArgs(RegisterServerStatus));
            return stopped;
        }

        public bool RestartListenRegisterServer()
        {
            StopListenRegisterServer();
            return StartListenRegisterServer();
        }

        public void ClearUnauthorizedRegisterAttempts()
        {
            _adapters.ForEach(a => a.ClearUnauthorizedRegisterAttempts());
        }

        public void UpdateAutoRegisterDevices(List<Device> deviceList)
        {
            foreach (var adapter in _adapters)
                adapter.UpdateAutoRegisterDeviceList(deviceList.Where(d => Adapter(d.Manufacturer) == adapter && d.IsRegisterEnabled).ToList());
            AutoRegisterChanged?.Invoke(this, EventArgs.Empty);
        }

        public AutoRegisterDeviceModel GetAutoRegisterDeviceConfig(long deviceId, ManufacturerType manufacturer)
        {
            return Adapter(manufacturer)?.GetAutoRegisterDeviceConfig(deviceId);
        }

        public AutoRegisterDeviceConfigStatus SetAutoRegisterDeviceConfig(long deviceId, ManufacturerType manufacturer, AutoRegisterDeviceModel deviceInfo)
        {
            // A missing adapter gives NotSupported, and RegisterIdChanged fires only when the
            // setting succeeds.
            var status = Adapter(manufacturer)?.SetAutoRegisterDeviceConfig(deviceId, deviceInfo) ?? AutoRegisterDeviceConfigStatus.NotSupported;
            if (status == AutoRegisterDeviceConfigStatus.SuccessSettingConfiguration)
                RegisterIdChanged?.Invoke(this, EventArgs.Empty);
            return status;
        }

        /// <summary>
        /// The adapters take the new register server address and port, and the server restarts
        /// with them (or stays stopped when the settings disable it); true when it listens.
        /// </summary>
        public bool UpdateAutoRegisterSettings(SystemSettings autoRegisterSettings)
        {
            _adapters.ForEach(a => a.SetSystemSettings(autoRegisterSettings));
            if (!autoRegisterSettings.RegisterServerEnabled)
            {
                StopListenRegisterServer();
                return false;
            }
            return RestartListenRegisterServer();
        }

        public void SetPendingRegisterDevice(AutoRegisterDeviceModel autoregisterDeviceModel)
        {
            // Every adapter gets the pending device, whatever its manufacturer.
            _adapters.ForEach(a => a.SetPendingRegisterDevice(autoregisterDeviceModel));
        }

        public void UpdateAutoRegisterDeviceList(Device device)
        {
            Adapter(device.Manufacturer)?.UpdateAutoRegisterDeviceList(device);
            AutoRegisterChanged?.Invoke(this, EventArgs.Empty);
        }

        public void RemoveUnauthorizedRegisterByItem(UnauthorizedRegisterAttempt unauthorizedRegister)
        {
            _adapters.ForEach(a => a.RemoveUnauthorizedRegisterByItem(unauthorizedRegister));
        }
    }
}
