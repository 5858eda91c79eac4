using ValvoTec.Model.DeviceSettings.Enums;

namespace ValvoTec.Model.DeviceSettings
{
    /// <summary>
    /// The default protocol is Melnonex2, the device starts enabled, and every text field starts empty
    /// instead of null.
    /// </summary>
    public class RemoteDevice
    {
        /// <summary>
        /// Device name
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// IP in xxx.xxx.xxx.xxx format or DNS
        /// </summary>
        public string Address { get; set; }
        
        /// <summary>
        /// Transmission protocol
        /// </summary>
        public RemoteDeviceProtocolType Protocol { get; set; }

        /// <summary>
        /// Port in number format
        /// </summary>
        public int Port { get; set; }
        
        /// <summary>
        /// Login user
        /// </summary>
        public string Username { get; set; }
        
        /// <summary>
        /// Login password
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Device type
        /// </summary>
        public string Type { get; set; }
        
        /// <summary>
        /// Channel/Stream number in the remote device
        /// </summary>
        public int RemoteChannel { get; set; }

        /// <summary>
        /// Channel number in the local device
        /// </summary>
        public int LocalChannel { get; set; }

        /// <summary>
        /// Defines if the device is active or not
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Device id
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// Defines if the device can change the Remote Stream of the Camera
        /// </summary>
        public bool CanSetRemoteChannel { get; set; }

        /// <summary>
        /// Takes the Port and Address of RemoteDevice
        /// </summary>
        public string AdressAndPort
        {
            // This joins with a colon even when Address is empty, giving ":0" for a new instance.
            get => $"{Address}:{Port}";
        }

        public RemoteDevice()
        {
            Name = "";
            Address = "";
            Protocol = RemoteDeviceProtocolType.Melnonex2;
            Port = 0;
            Username = "";
            Password = "";
            Type = "";
            RemoteChannel = 0;
            LocalChannel = 0;
            Enabled = true;
            DeviceId = "";
            CanSetRemoteChannel = false;
        }

        /// <summary>
        /// All members are value types or strings, so this copy shares no changeable state with its
        /// source.
        /// </summary>
        public RemoteDevice(RemoteDevice remoteDevice)
        {
            Name = remoteDevice.Name;
            Address = remoteDevice.Address;
            Protocol = remoteDevice.Protocol;
            Port = remoteDevice.Port;
            Username = remoteDevice.Username;
            Password = remoteDevice.Password;
            Type = remoteDevice.Type;
            RemoteChannel = remoteDevice.RemoteChannel;
            LocalChannel = remoteDevice.LocalChannel;
            Enabled = remoteDevice.Enabled;
            DeviceId = remoteDevice.DeviceId;
            CanSetRemoteChannel = remoteDevice.CanSetRemoteChannel;
        }
    }
}
