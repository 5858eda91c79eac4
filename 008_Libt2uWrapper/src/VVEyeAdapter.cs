/*
 * Keeps the libt2u tunnels open for each device: an SDK tunnel and a web tunnel per device id,
 * held in two dictionaries, plus one HTTP tunnel shared by all devices. The library is set up
 * lazily on the first AddPort and torn down by Cleanup; after that, the next AddPort sets it up
 * again. Adding a web tunnel first makes sure the SDK tunnel exists, and adding the HTTP tunnel
 * makes sure of both. _lock guards the dictionaries, _httpPort and the native calls that change
 * them.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Libt2uWrapper;
using NLog;
using ValvoTec.Core;

namespace ValvoTec.P2PSDK
{
    /// <summary>
    /// P2P tunnels over libt2u: each Add maps a device port, reached by the device's serial
    /// number, to a local port and returns that local port, or 0 when the tunnel fails. The P2P
    /// server comes from the appSettings P2PServerAddress, P2PServerPort and P2PServerKey.
    /// </summary>
    public class VVEyeAdapter : IP2PSDK
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly object _lock = new object();
        private readonly Dictionary<long, ushort> _sdkPorts = new Dictionary<long, ushort>();
        private readonly Dictionary<long, ushort> _webPorts = new Dictionary<long, ushort>();
        private ushort _httpPort;
        private bool _initialized;
        // Kept in fields while libt2u holds their function pointers.
        private Libt2u.OnConnect _onConnect;
        private Libt2u.OnDisconnect _onDisconnect;
        private IntPtr _callback;

        private void Initialize()
        {
            if (_initialized)
            {
                return;
            }
            // A missing or unparsable port leaves serverPort at 0, and a missing address or key is
            // passed as an empty string.
            ushort.TryParse(ConfigurationManager.AppSettings["P2PServerPort"], out ushort serverPort);
            Libt2u.t2u_init(ConfigurationManager.AppSettings["P2PServerAddress"] ?? "", serverPort, ConfigurationManager.AppSettings["P2PServerKey"] ?? "");
            _onConnect = (port, usetime) => logger.Debug("P2P port {0} connected in {1} ms", port, usetime);
            _onDisconnect = (port, usetime) => logger.Debug("P2P port {0} disconnected", port);
            // Unmanaged memory for the callback struct, which is passed to libt2u by pointer and
            // freed only in Cleanup. StructureToPtr gets false because the fresh block holds no
            // old structure to release.
            _callback = Marshal.AllocHGlobal(Marshal.SizeOf<Libt2u.T2uCallback>());
            Marshal.StructureToPtr(new Libt2u.T2uCallback(_onConnect, _onDisconnect), _callback, false);
            Libt2u.t2u_set_callback(_callback);
            _initialized = true;
        }

        /// <summary>
        /// Opens a tunnel to remotePort on localPort, or on a free local port when localPort is 0.
        /// </summary>
        private ushort AddPort(string uuid, ushort remotePort, ushort localPort)
        {
            lock (_lock)
            {
                Initialize();
                if (localPort == 0)
                {
                    // Port 0 makes the OS pick a free loopback port. The listener is stopped at
                    // once so that libt2u can bind that port itself.
                    TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                    listener.Start();
                    localPort = (ushort)((IPEndPoint)listener.LocalEndpoint).Port;
                    listener.Stop();
                }
                // A negative result means the tunnel failed. Callers record the returned port only
                // when it is nonzero.
                if (Libt2u.t2u_add_port(uuid, remotePort, localPort) < 0)
                {
                    logger.Error("P2P tunnel to {0}:{1} failed", uuid, remotePort);
                    return 0;
                }
                return localPort;
            }
        }

        private void DeletePort(Dictionary<long, ushort> ports, long deviceId)
        {
            lock (_lock)
            {
                if (ports.TryGetValue(deviceId, out ushort port))
                {
                    ports.Remove(deviceId);
                    Libt2u.t2u_del_port(port);
                }
            }
        }

        public int AddSDKPort(long deviceId, string uuid, ushort remotePort, ushort localPort)
        {
            // Any earlier SDK tunnel of the device is closed first, so each device keeps at most
            // one. A failed add leaves the device with none.
            DeleteSDKPort(deviceId);
            ushort port = AddPort(uuid, remotePort, localPort);
            lock (_lock)
            {
                if (port != 0)
                    _sdkPorts[deviceId] = port;
            }
            return port;
        }

        public int AddWebPort(long deviceId, string uuid, ushort remotePort, ushort localPort, ushort sdkPort)
        {
            // When the device has no SDK tunnel yet, one to sdkPort is opened on a free local
            // port.
            if (!_sdkPorts.ContainsKey(deviceId))
                AddSDKPort(deviceId, uuid, sdkPort, 0);
            DeleteWebPort(deviceId);
            ushort port = AddPort(uuid, remotePort, localPort);
            lock (_lock)
            {
                if (port != 0)
                    _webPorts[deviceId] = port;
            }
            return port;
        }

        public int SwapToSSLPort(long deviceId, string uuid, ushort remotePort, ushort localPort)
        {
            // Replaces only the web tunnel; the SDK tunnel stays open.
            DeleteWebPort(deviceId);
            ushort port = AddPort(uuid, remotePort, localPort);
            lock (_lock)
            {
                if (port != 0)
                    _webPorts[deviceId] = port;
            }
            return port;
        }

        /// <summary>
        /// One HTTP tunnel is open at a time; a new one replaces the last.
        /// </summary>
        public int AddHttpPort(long deviceId, string uuid, ushort remotePort, ushort localPort, ushort sdkPort, ushort webPort)
        {
            if (!_sdkPorts.ContainsKey(deviceId))
                AddSDKPort(deviceId, uuid, sdkPort, 0);
            if (!_webPorts.ContainsKey(deviceId))
                AddWebPort(deviceId, uuid, webPort, 0, sdkPort);
            DeleteHttpPort();
            ushort port = AddPort(uuid, remotePort, localPort);
            lock (_lock)
            {
                // Stored even when the add returned 0, so a failure leaves no HTTP tunnel
                // recorded.
                _httpPort = port;
            }
            return port;
        }

        public void DeleteWebPort(long deviceId) => DeletePort(_webPorts, deviceId);

        public void DeleteSDKPort(long deviceId, ushort port = 0)
        {
            // With a port given, the tunnel is closed by port and dropped from every dictionary
            // that holds it, not only the SDK one.
            if (port != 0)
                DeleteOpenPort(port);
            else
                DeletePort(_sdkPorts, deviceId);
        }

        public void DeleteHttpPort()
        {
            lock (_lock)
            {
                if (_httpPort != 0)
                    Libt2u.t2u_del_port(_httpPort);
                _httpPort = 0;
            }
        }

        public void DeleteOpenPort(ushort port)
        {
            lock (_lock)
            {
                // Keys are copied with ToList before removal, because changing a dictionary while
                // enumerating it throws. The native port is deleted even when no dictionary held
                // it.
                foreach (var ports in new[] { _sdkPorts, _webPorts })
                    foreach (long deviceId in ports.Where(p => p.Value == port).Select(p => p.Key).ToList())
                        ports.Remove(deviceId);
                if (_httpPort == port)
                    _httpPort = 0;
                Libt2u.t2u_del_port(port);
            }
        }

        /// <summary>
        /// True when the tunnel on port carries data, directly or through the relay server.
        /// </summary>
        public bool TestPortConnection(ushort port) => PortStatus(port) >= 0;

        /// <summary>
        /// Status 0 is the only value counted here; positive statuses pass TestPortConnection but
        /// not this check.
        /// </summary>
        public bool RelayConnection(ushort port) => PortStatus(port) == 0;

        public bool P2pIsActive(long deviceId)
        {
            lock (_lock)
            {
                return _sdkPorts.TryGetValue(deviceId, out ushort port) && PortStatus(port) >= 0;
            }
        }

        private int PortStatus(ushort port)
        {
            // Returns -1 without calling libt2u when the library is not set up, so a status query
            // never triggers Initialize.
            if (!_initialized || port == 0)
                return -1;
            Libt2u.T2uNetStat stat = new Libt2u.T2uNetStat();
            return Libt2u.t2u_port_status(port, ref stat);
        }

        public void Cleanup()
        {
            lock (_lock)
            {
                if (!_initialized)
                    return;
                _sdkPorts.Clear();
                _webPorts.Clear();
                _httpPort = 0;
                Libt2u.t2u_exit();
                // Freed after t2u_exit has been called. The delegates stay in their fields until
                // the next Initialize replaces them.
                Marshal.FreeHGlobal(_callback);
                _initialized = false;
            }
        }
    }
}
