using System;
using System.Net;
using System.Net.Sockets;

namespace ValvoTec.Service
{
    /// <summary>
    /// Base URLs of the cloud servers. The environment variable VALVOTEC_CLOUD_URL, when set,
    /// sends every one of them to that single server instead (a stand-in on this machine).
    /// </summary>
    public static class CloudEndpoints
    {
        private const string OverrideVariable = "VALVOTEC_CLOUD_URL";

        public static string Account => Resolve("https://account.example/");
        public static string Guardian => Resolve("https://guardian-api.example/");
        public static string Cloud => Resolve("https://cloud.example/");
        public static string Report => Resolve("https://report.example/");
        public static string News => Resolve("https://news.example/") + "feed/";

        /// <summary>
        /// OAuth client id of this application at the sign-in server.
        /// </summary>
        public const string ClientId = "valvotec-desktop";

        /// <summary>
        /// Loopback address the sign-in page sends the browser back to with the grant; its port is
        /// picked free once per process, as sign-in servers accept any loopback port.
        /// </summary>
        public static readonly string RedirectUri = "http://127.0.0.1:" + FreeLoopbackPort() + "/callback/";

        private static int FreeLoopbackPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string Resolve(string production)
        {
            var url = Environment.GetEnvironmentVariable(OverrideVariable);
            return string.IsNullOrWhiteSpace(url) ? production : url.TrimEnd('/') + "/";
        }
    }
}
