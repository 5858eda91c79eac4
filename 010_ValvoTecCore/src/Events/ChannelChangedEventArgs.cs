/*
 * Event data pairing a changed channel with the kind of data operation applied to it; unlike the
 * status event data here, it does not derive from EventArgs.
 */
using ValvoTec.Model.Alarms;
using ValvoTec.Core.Enums;
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.Events
{
    public class ChannelChangedEventArgs
    {
        public Channel Channel { get; set; }
        public DataOperationType DataOperationType { get; set; }

        public ChannelChangedEventArgs(Channel channel, DataOperationType type)
        {
            this.Channel = channel;
            this.DataOperationType = type;
        }
    }
}
