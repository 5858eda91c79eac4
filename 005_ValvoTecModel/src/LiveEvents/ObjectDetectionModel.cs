/*
 * Carries one object detection event: the device, the channel number and the detection type. The
 * constructor resolves ChannelName as the first channel in Device.Channels with that number, or
 * null when none matches; a null Device throws.
 */
using ValvoTec.Model.Devices;
using ValvoTec.Model.LiveEvents.Enums;
using System.Linq;

namespace ValvoTec.Model.LiveEvents
{
    public class ObjectDetectionModel
    {
        public int ChannelNumber { get; set; }
        public Device Device { get; set; }
        public DetectionEventType DetectionEventType { get; set; }
        public string ChannelName { get; set; }

        public ObjectDetectionModel(int channelNumber, Device device, DetectionEventType detectionEventType)
        {
            ChannelNumber = channelNumber;
            Device = device;
            DetectionEventType = detectionEventType;
            ChannelName = Device.Channels.Where(c => c.Number == ChannelNumber).Select(c => c.Name).FirstOrDefault();
        }
    }
}
