/*
 * Summarizes one device as name, model and channel count for the installation report's device
 * list.
 */
namespace ValvoTec.Model.Settings
{
    using Devices;
    using Newtonsoft.Json;

    public class InstallationReportDevice
    {
        [JsonProperty(PropertyName = "device_name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "device_model")]
        public string Model { get; set; }

        [JsonProperty(PropertyName = "channel_count")]
        public int ChannelCount { get; set; }

        public InstallationReportDevice()
        {

        }
        /// <summary>
        /// Takes a snapshot: the channel count is read once here, and device and its Channels must
        /// be non-null since both are dereferenced.
        /// </summary>
        public InstallationReportDevice(Device device)
        {
            this.Name = device.Name;
            this.Model = device.Model;
            this.ChannelCount = device.Channels.Count;
        }
    }
}
