/*
 * Modal view model contract for PTZ control settings of one channel: protocol, address, and serial
 * settings such as transmission rate, address bits, parity and stop bit. A checkable channel list
 * and a copy-combo visibility flag sit beside separate apply and save commands.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.Devices;
using ValvoTec.Model.DeviceSettings.Enums;

namespace ValvoTec.Core.ViewModel
{
    public interface IPtzControlConfigViewModel : IModalViewModel
    {
        Channel Channel { get; set; }
        ProtocolType Protocol { get; set; }
        int Address { get; set; }
        List<TransmissionRateType> TransmissionRates { get; }
        TransmissionRateType TransmissionRate { get; set; }
        AddressBitType AddressBit { get; set; }
        ParityType Parity { get; set; }
        StopbitType StopBit { get; set; }
        ObservableCollection<CheckItem<Channel>> ChannelList { get; set; }
        bool IsCopyComboVisible { get; }
        ICommand ApplyCommand { get; }
        ICommand SaveCommand { get; }
    }
}
