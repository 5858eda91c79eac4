/*
 * Answers network questions about this host: its IPv4 addresses by a DNS lookup of its own name,
 * and its public address from the ipify web service. It also tests whether a TCP port can be bound
 * on loopback and finds the first IPv4 address of each active non-loopback adapter. The methods
 * share only the class logger and are independent of each other.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace ValvoTec.Core.Utils
{
    public class NetUtils
    {
        private static readonly Logger _logger = NLog.LogManager.GetCurrentClassLogger();
        
        public static List<string> GetAllNetWorkInterfaceAddresses()
        {
            // Only IPv4 addresses are kept. The result is an empty list when the host name
            // resolves to none, while DNS failures are not caught.
            var ipv4Addresses = Dns.GetHostEntry(Dns.GetHostName()).AddressList.Where(e => e.AddressFamily == AddressFamily.InterNetwork).ToArray();
            if (ipv4Addresses != null && ipv4Addresses.Count() > 0)
            {
                return ipv4Addresses.Select(e => e.ToString()).ToList();
            }
            else
            {
                return new List<string>();
            }
        }

        public static string GetPublicIP()
        {
            var myIP = "";

            try
            {
                // Blocks the calling thread on .Result until the service answers. Any failure is
                // logged and an empty string is returned. Errors from the blocked task arrive
                // wrapped in an AggregateException, so the logged message is the wrapper's.
                using (var http = new HttpClient())
                    myIP = http.GetStringAsync("https://api.ipify.org").Result;
            }
            catch (Exception e)
            {
                _logger.Error($"Error getting public IP. Error message: {e.Message}");
            }
            return myIP;
        }

        public static bool IsPortInUse(int port)
        {
            try
            {
                var listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                listener.Stop();
                return false;
            }
            catch (SocketException ex)
            {
                return true;
            }
        }

        public static Dictionary<string, string> GetAvailableNetworkInterfacesNameAndIP()
        {
            try
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();

                NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

                if (networkInterfaces != null)
                {
                    foreach (NetworkInterface ni in networkInterfaces.Where(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                    {
                        if (ni.OperationalStatus == OperationalStatus.Up)
                        {
                            IPInterfaceProperties adapterProperties = ni.GetIPProperties();

                            if (adapterProperties != null)
                            {
                                foreach (UnicastIPAddressInformation ip in adapterProperties.UnicastAddresses)
                                {
                                    if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                                    {
                                        // Keyed by interface name, so an adapter with several IPv4
                                        // addresses adds only the first one listed. Interfaces
                                        // that are down or have no IPv4 address are left out.
                                        if (!dict.ContainsKey(ni.Name))
                                            dict.Add(ni.Name, ip.Address.ToString());
                                    }
                                }
                            }
                        }
                    }
                }

                return dict;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
