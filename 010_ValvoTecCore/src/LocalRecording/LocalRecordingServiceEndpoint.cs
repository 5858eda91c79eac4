using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ValvoTec.Core.LocalRecording
{
    /// <summary>
    /// Where the local recording service serves ILocalRecordingServiceContract, for the service and
    /// its clients alike: the appSettings key "LocalRecordingServiceAddress" of the program's
    /// .config (an http address, on 127.0.0.1), or DefaultAddress when the key is missing.
    /// </summary>
    public static class LocalRecordingServiceEndpoint
    {
        public const string AddressSetting = "LocalRecordingServiceAddress";

        public const string DefaultAddress = "http://127.0.0.1:8731/ValvoTec/LocalRecording";

        public static Uri Address => new Uri(ConfigurationManager.AppSettings[AddressSetting] ?? DefaultAddress);

        public static Binding CreateBinding() => new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue };
    }
}
