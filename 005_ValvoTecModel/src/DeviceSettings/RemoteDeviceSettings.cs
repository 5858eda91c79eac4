using System.Collections.Generic;

namespace ValvoTec.Model.DeviceSettings
{
    /// <summary>
    /// A device found by a scan sits in FoundDeviceList until it is added to DeviceList.
    /// </summary>
    public class RemoteDeviceSettings : BaseDeviceSettings
    {
        /// <summary>
        /// List of devices found, but not yet added into DeviceList
        /// </summary>
        public List<RemoteDevice> FoundDeviceList { get; set; }
        
        /// <summary>
        /// List of devices added and managed by the device
        /// </summary>
        public List<RemoteDevice> DeviceList { get; set; }

        /// <summary>
        /// Defines if a list of remote device is being managed by the device
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Both lists start empty so they can be filled straight away.
        /// </summary>
        public RemoteDeviceSettings()
        {
            FoundDeviceList = new List<RemoteDevice>();
            DeviceList = new List<RemoteDevice>();
        }
    }
}
