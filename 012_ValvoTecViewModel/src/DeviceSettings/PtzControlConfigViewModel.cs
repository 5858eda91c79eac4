/*
 * Edits a channel's PTZ serial-link settings: protocol, address, transmission rate, address bits,
 * parity and stop bits. It can push the same values to other channels of the same device. Load
 * runs the base load and then InitValues, which reads the current settings through the device
 * settings service and fills the bound properties or marks the view unsupported. InitValues also
 * builds, once, a checkable list of the device's other channels. Apply and Save send the edited
 * values to the selected channel and every checked sibling, then report full or partial success.
 * Apply then reloads the values, while Save closes the modal once the message is dismissed.
 */
using ValvoTec.Core;
using ValvoTec.Core.Service;
using ValvoTec.Core.ViewModel;
using ValvoTec.Core.Wrappers;
using ValvoTec.Model.DeviceSettings;
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Devices;
using ValvoTec.ViewModel.Commands;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using IViewManager = ValvoTec.Core.IViewManager;

namespace ValvoTec.ViewModel.DeviceSettings
{
    public class PtzControlConfigViewModel : BaseDeviceSettings, IPtzControlConfigViewModel
    {
        private Channel _channel;
        private ProtocolType _protocol;
        private int _address;
        private TransmissionRateType _transmissionRate;
        private AddressBitType _addressBit;
        private ParityType _parity;
        private StopbitType _stopBit;
        private IDeviceSettingsService _deviceSettingsService;
        private ObservableCollection<CheckItem<Channel>> _channelList;
        private bool _isPtzModalEnabled;

        public Channel Channel
        {
            get => _channel;
            set
            {
                // Keeping the base Device in step with the channel means the base class always
                // works against the device that owns the selected channel, and clearing the
                // channel clears the device too.
                _channel = value;
                if (_channel != null)
                {
                    Device = _channel.Device;
                }
                else
                {
                    Device = null;
                }

                OnPropertyChanged(nameof(Channel));
            }
        }

        public ProtocolType Protocol
        {
            get => _protocol;
            set
            {
                _protocol = value;
                OnPropertyChanged(nameof(Protocol));
            }
        }

        public int Address
        {
            get => _address;
            set
            {
                _address = value;
                OnPropertyChanged(nameof(Address));
            }
        }

        public System.Collections.Generic.List<TransmissionRateType> TransmissionRates
        {
            // Only enum members with a numeric value of at least 1200 are offered, so a member
            // valued 600 would be left out. The list is rebuilt on every read.
            get => Enum.GetValues(typeof(TransmissionRateType)).Cast<TransmissionRateType>()
                .Where(rate => (int)rate >= 1200).ToList();
        }

        public TransmissionRateType TransmissionRate
        {
            get => _transmissionRate;
            set
            {
                _transmissionRate = value;
                OnPropertyChanged(nameof(TransmissionRate));
            }
        }

        public AddressBitType AddressBit
        {
            get => _addressBit;
            set
            {
                _addressBit = value;
                OnPropertyChanged(nameof(AddressBit));
            }
        }

        public ParityType Parity
        {
            get => _parity;
            set
            {
                _parity = value;
                OnPropertyChanged(nameof(Parity));
            }
        }

        public StopbitType StopBit
        {
            get => _stopBit;
            set
            {
                _stopBit = value;
                OnPropertyChanged(nameof(StopBit));
            }
        }

        public ObservableCollection<CheckItem<Channel>> ChannelList
        {
            get => _channelList;
            set
            {
                _channelList = value;
                OnPropertyChanged(nameof(ChannelList));
            }
        }

        /// <summary>
        /// Requires Channel and its Device to be set. It is true only when the device has another
        /// channel to copy the settings to, for example 2 channels give true and 1 gives false.
        /// </summary>
        public bool IsCopyComboVisible => Channel.Device.Channels.Count > 1;

        public bool IsPtzModalEnabled
        {
            get => _isPtzModalEnabled;
            set
            {
                _isPtzModalEnabled = value;
                OnPropertyChanged(nameof(IsPtzModalEnabled));
            }
        }

        public ICommand ApplyCommand => new DelegateCommand(ApplyHandler);
        public ICommand SaveCommand => new DelegateCommand(SaveHandler);

        public PtzControlConfigViewModel(IDeviceSettingsService deviceSettingsService, IViewManager viewManager) : base(viewManager, deviceSettingsService)
        {
            // The view is marked busy as soon as the view model is built, before any settings are
            // loaded.
            _viewManager.SetBusy();
            _deviceSettingsService = deviceSettingsService;
        }

        public override void Load()
        {
            // The base load runs before InitValues, so base state such as Device is prepared
            // before the PTZ values are read.
            base.Load();
            InitValues();
        }

        private bool ApplyPtzControlSettings()
        {
            // The selected channel is written first, then each checked sibling. A failure does not
            // stop the loop; it only turns the result false. For example, if the selected channel
            // succeeds and one of two checked siblings fails, the result is false and the caller
            // shows the partial warning.
            _viewManager.SetBusy();
            bool result = ApplyPtzControlHandler(Channel);
            foreach (var item in _channelList)
            {
                if (item.IsChecked && !ApplyPtzControlHandler(item.Content))
                {
                    result = false;
                }
            }
            return result;
        }

        private void InitValues()
        {
            // Editing starts disabled and is only enabled once a valid configuration has been
            // read, so a failed or unsupported read leaves the form locked.
            IsPtzModalEnabled = false;
            if (_deviceSettingsService != null)
            {
                var ptzConfig = _deviceSettingsService.GetPtzControlSettings(Channel);
                if (ptzConfig != null)
                {
                    // An invalid configuration flags the view unsupported and leaves the previous
                    // property values untouched.
                    IsUnsupported = !ptzConfig.IsValid;
                    if (ptzConfig.IsValid)
                    {
                        Protocol = ptzConfig.Protocol;
                        Address = ptzConfig.Address;
                        TransmissionRate = ptzConfig.TransmissionRate;
                        AddressBit = ptzConfig.AddressBit;
                        Parity = ptzConfig.Parity;
                        StopBit = ptzConfig.StopBit;

                        IsPtzModalEnabled = true;
                    }
                }
                else
                {
                    // A null configuration is treated as a failed fetch. The channel list below is
                    // still built afterwards.
                    _viewManager.ShowErrorModal("Error", "Error while fetching Ptz configuration", null, true);
                }

                // The list is built only on the first call, so the reload after Apply keeps the
                // user's checked channels. The selected channel is excluded by Id, and every other
                // channel starts unchecked.
                if (Channel != null && ChannelList == null)
                {
                    ChannelList = new ObservableCollection<CheckItem<Channel>>();
                    Channel.Device.Channels.ForEach(item => 
                    {
                        if (item.Id != Channel.Id)
                        {
                            var model = new CheckItem<Channel>(item, false, true);
                            ChannelList.Add(model);
                        }
                    });
                    OnPropertyChanged(nameof(ChannelList));
                }
            }
        }

        private bool ApplyPtzControlHandler(Channel channel)
        {
            // The settings object is filled from the current property values, so every target
            // channel receives identical settings.
            var ptzControlConfig = new PTZControlSettings
            {
                Protocol = Protocol,
                Address = Address,
                TransmissionRate = TransmissionRate,
                AddressBit = AddressBit,
                Parity = Parity,
                StopBit = StopBit
            };

            return _deviceSettingsService.SetPtzControlSettings(channel, ptzControlConfig);
        }

        private void ApplyHandler(object p)
        {
            if (ApplyPtzControlSettings())
            {
                _viewManager.ShowMessageModal("Message", "Ptz configurations applied successfully");
            }
            else
            {
                _viewManager.ShowWarningMessageModal("Warning", "Ptz configurations applied partially");
            }

            // Reloading after the write makes the form show what the device now reports rather
            // than what was typed.
            InitValues();
        }

        private void SaveHandler(object p)
        {
            if (ApplyPtzControlSettings())
            {
                // Both outcomes close the modal only from the message callback, that is after the
                // user dismisses the message. Unlike Apply, Save does not reload the values.
                _viewManager.ShowMessageModal("Message", "Ptz configurations applied successfully", null, successCallback =>
                {
                    _viewManager.CloseModal(this, true, false);
                });
            }
            else
            {
                _viewManager.ShowWarningMessageModal("Warning", "Ptz configurations applied partially", successCallback =>
                {
                    _viewManager.CloseModal(this, true, false);
                });
            }
        }
    }
}
