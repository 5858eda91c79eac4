/*
 * Holds an unmatched face from a device channel and looks up that channel's name once, at
 * construction.
 */
using ValvoTec.Model.Devices;
using System.Linq;

namespace ValvoTec.Model.LiveEvents
{
    public class FaceUnrecognizedModel
    {
        public int ChannelNumber { get; set; }
        public Device Device { get; set; }
        public byte[] FaceSource { get; set; }
        public string ChannelName { get; set; }

        public FaceUnrecognizedModel(int channelNumber, Device device, byte[] faceSource)
        {
            ChannelNumber = channelNumber;
            Device = device;
            FaceSource = faceSource;
            // If no channel has that number, ChannelName is null; later changes to ChannelNumber
            // don't update it.
            ChannelName = Device.Channels.Where(c => c.Number == ChannelNumber).Select(c => c.Name).FirstOrDefault();
        }
    }
}
