/*
 * Event data pairing a channel with a server address; both are stored as given and stay settable.
 */
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.Events
{
    public class KillProcessEventArgs
    {        
        public Channel Channel { get; set; }
        public string ServerAddress { get; set; }
        

        public KillProcessEventArgs(Channel channel, string serverAddress)
        {
            Channel = channel;
            ServerAddress = serverAddress;
        }
    }
}
