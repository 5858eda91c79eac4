// Stand-in for the cloud servers: starts CloudServer on 127.0.0.1 for one configured account.
using System;
using System.Threading;

namespace ValvoTec.Stubs.CloudServer
{
    public static class Program
    {
        /// <summary>
        /// Usage: CloudServer.exe PORT ACCOUNT PASSWORD (or CLOUDSERVER_PORT, CLOUDSERVER_ACCOUNT,
        /// CLOUDSERVER_PASSWORD). The services reach it with VALVOTEC_CLOUD_URL=http://127.0.0.1:PORT/.
        /// </summary>
        public static int Main(string[] args)
        {
            string Setting(int index, string variable) => args.Length > index ? args[index] : Environment.GetEnvironmentVariable(variable);
            var port = Setting(0, "CLOUDSERVER_PORT");
            var account = Setting(1, "CLOUDSERVER_ACCOUNT");
            var password = Setting(2, "CLOUDSERVER_PASSWORD");
            if (!int.TryParse(port, out var portNumber) || string.IsNullOrEmpty(account) || string.IsNullOrEmpty(password))
            {
                Console.Error.WriteLine("Usage: CloudServer.exe PORT ACCOUNT PASSWORD");
                return 2;
            }
            using (var server = new CloudServer(portNumber, account, password))
            {
                server.Start();
                Console.WriteLine("Cloud stand-in for {0} on {1}", account, server.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
