/*
 * Holds the protocol, address and serial line parameters for pan-tilt-zoom control.
 */
using ValvoTec.Model.DeviceSettings.Enums;

namespace ValvoTec.Model.DeviceSettings
{
    public class PTZControlSettings : BaseDeviceSettings
    {   
        public ProtocolType Protocol { get; set; }
        public int Address { get; set; }
        public TransmissionRateType TransmissionRate { get; set; }
        public AddressBitType AddressBit { get; set; }
        public ParityType Parity { get; set; }
        public StopbitType StopBit { get; set; }

        /// <summary>
        /// A new instance starts with protocol CALLAZO_1, address 0, a 300 transmission rate, 5
        /// address bits, no parity and 1 stop bit until a caller sets them.
        /// </summary>
        public PTZControlSettings()
        {
            Protocol = ProtocolType.CALLAZO_1;
            Address = 0;
            TransmissionRate = TransmissionRateType._300;
            AddressBit = AddressBitType._5;
            Parity = ParityType.None;
            StopBit = StopbitType._1;
        }
    }
}
