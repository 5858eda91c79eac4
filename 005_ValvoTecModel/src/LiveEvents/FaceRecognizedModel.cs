/*
 * Carries one face recognition event: the device, the channel number, the matched person and
 * group, the face picture bytes and the similarity score. The constructor looks up ChannelName
 * among Device.Channels by number, so a null Device throws there.
 */
using ValvoTec.Model.Devices;
using System.Linq;

namespace ValvoTec.Model.LiveEvents
{
    public class FaceRecognizedModel
    {
        public int ChannelNumber { get; set; }
        public Device Device { get; set; }
        public string PersonName { get; set; }
        public string GroupName { get; set; }
        public byte[] FaceSource { get; set; }
        public int Similarity { get; set; }
        public string ChannelName { get; set; }

        public FaceRecognizedModel(int channelNumber, Device device, string personName, string groupName, byte[] faceSource, int similarity)
        {
            ChannelNumber = channelNumber;
            Device = device;
            PersonName = personName;
            GroupName = groupName;
            FaceSource = faceSource;
            Similarity = similarity;
            // Reads the Device property set just above and takes the first channel with a matching
            // Number; with no match the name stays null instead of throwing.
            ChannelName = Device.Channels.Where(c => c.Number == ChannelNumber).Select(c => c.Name).FirstOrDefault();
        }
    }
}
