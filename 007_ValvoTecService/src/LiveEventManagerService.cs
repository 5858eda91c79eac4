/*
 * Forwards live events from the message adapters and the access control service through one
 * filter, and keeps the devices' IVS listening in step with the chosen types. The constructor
 * wires three sources. Each registered adapter's LiveEvent and the access control event go to
 * OnLiveEvent, and DevicesChanged goes to OnDeviceConnected. SelectLiveEventsReception and
 * OnDeviceConnected share _types, _listening and _connected under _lock, so a selection and a
 * connection never interleave.
 */
using Autofac.Features.Indexed;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValvoTec.Core;
using ValvoTec.Core.Enums;
using ValvoTec.Core.Events;
using ValvoTec.Core.Service;
using ValvoTec.Model.Devices;
using ValvoTec.Model.LiveEvents.Enums;

namespace ValvoTec.Service
{
    /// <summary>
    /// The client's live events: those of every message adapter and of the access control, raised again
    /// for the types chosen through SelectLiveEventsReception (none before its first call). While some
    /// type is chosen, the devices' IVS analyzers listen for live events, those connecting later too. A device
    /// listens as its adapter connected it: the adapter keeps one analyzer per device object.
    /// </summary>
    public class LiveEventManagerService : ILiveEventManagerService
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly IDeviceService _deviceService;
        private readonly IAccessControlService _accessControlService;
        /// <summary>
        /// Guards the three fields below. OnLiveEvent reads _types without it, which holds because
        /// _types is only ever replaced by a new list, never changed in place.
        /// </summary>
        private readonly object _lock = new object();
        private List<LiveEventsType> _types = new List<LiveEventsType>();
        /// <summary>
        /// The device objects last told to listen, kept so that the next selection stops those same
        /// objects.
        /// </summary>
        private List<Device> _listening = new List<Device>();
        /// <summary>
        /// The object from each device's latest connection, by Id; a selection prefers it over the
        /// one GetAll returns.
        /// </summary>
        private readonly Dictionary<long, Device> _connected = new Dictionary<long, Device>();

        public event EventHandler<LiveEventArgs> LiveEventActivated;

        public LiveEventManagerService(IIndex<ManufacturerType, IMessageAdapter> messageAdapters, IDeviceService deviceService, IAccessControlService accessControlService)
        {
            _deviceService = deviceService;
            _accessControlService = accessControlService;
            foreach (ManufacturerType manufacturer in Enum.GetValues(typeof(ManufacturerType)))
            {
                // Manufacturers with no registered adapter are skipped.
                if (messageAdapters.TryGetValue(manufacturer, out var adapter))
                    adapter.LiveEvent += OnLiveEvent;
            }
            _accessControlService.AccessControlLiveEvent += OnLiveEvent;
            _deviceService.DevicesChanged += OnDeviceConnected;
        }

        public void SelectLiveEventsReception(List<LiveEventsType> liveEventsList)
        {
            lock (_lock)
            {
                // Copied so that later changes to the caller's list do not affect filtering; null
                // becomes empty, which stops all listening.
                _types = liveEventsList?.ToList() ?? new List<LiveEventsType>();
                _listening.ForEach(device => Listen(device, false));
                // For example, with devices 1 and 2 where device 2 connected earlier, the list
                // holds GetAll's object for 1 and the stored connected object for 2.
                _listening = _types.Count > 0 ? (_deviceService.GetAll() ?? new List<Device>()).Select(d => _connected.TryGetValue(d.Id, out var connected) ? connected : d).ToList() : new List<Device>();
                _listening.ForEach(device => Listen(device, true));
            }
        }

        public Task<bool> StartListenAccessControlEvents() => _accessControlService.StartWebSocketEvents();

        public void StopListenAccessControlEvents() => _accessControlService.StopWebSocketEvents();

        /// <summary>
        /// The adapter listens only on a device it is logged in to.
        /// </summary>
        private void Listen(Device device, bool start)
        {
            try
            {
                if (start)
                    _deviceService.StartListenIVS(device, IvsTrigger.LiveEvents);
                else
                    _deviceService.StopListenIVS(device, IvsTrigger.LiveEvents);
            }
            catch (Exception ex)
            {
                // Logged and swallowed so that one failing device does not stop the ForEach over
                // the others.
                _logger.Error(ex, "Live events listening of {0}", device.Name);
            }
        }

        private void OnDeviceConnected(object sender, DevicesChangedEventArgs e)
        {
            if (e.DataOperationType != DataOperationType.Connected || e.Device == null)
                return;
            lock (_lock)
            {
                _connected[e.Device.Id] = e.Device;
                // Recorded even when nothing is selected, so that a later selection listens on
                // this object.
                if (_types.Count == 0)
                    return;
                // Replaces any entry with the same Id, keeping one entry per device.
                _listening.RemoveAll(d => d.Id == e.Device.Id);
                _listening.Add(e.Device);
                Listen(e.Device, true);
            }
        }

        private void OnLiveEvent(object sender, LiveEventArgs e)
        {
            // Read once, so both checks test the same list even if a selection replaces it
            // meanwhile.
            var types = _types;
            if (types.Contains(LiveEventsType.All) || types.Contains(e.EventType))
                LiveEventActivated?.Invoke(this, e);
        }
    }
}
