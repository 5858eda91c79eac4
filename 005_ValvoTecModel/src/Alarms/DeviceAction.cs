/*
 * Alarm action aimed at one channel of one device, carrying a run time and optional multibox
 * command fields. Each setter raises OnPropertyChanged. Compare matches another action on
 * AlarmActionType, device Id and channel number, and ignores Duration and the multibox fields.
 */
using ValvoTec.Model.Devices;

namespace ValvoTec.Model.Alarms
{
    public class DeviceAction : BaseAction
    {
        /// <summary>
        /// Bounds and start value that the Duration setter and the constructor apply.
        /// </summary>
        private const int MAX_DURATION = 3600;
        private const int DEFAULT_DURATION = 20;
        private const int MIN_DURATION = 0;

        public long DeviceId { get; set; }

        private Device _device;
        public virtual Device Device
        {
            get { return _device; }
            set { _device = value; OnPropertyChanged("Device"); }
        }

        private int _channelNumber;
        public int ChannelNumber
        {
            get { return _channelNumber; }
            set { _channelNumber = value; OnPropertyChanged("ChannelNumber"); }
        }

        private int _duration;
        public int Duration
        {
            get { return _duration; }
            // Clamps rather than rejects: setting 5000 stores 3600 and -5 stores 0, and the change
            // is still announced.
            set 
            { 
                if (value < MIN_DURATION)
                {
                    value = MIN_DURATION;
                }

                if (value > MAX_DURATION)
                {
                    value = MAX_DURATION;
                }

                _duration = value; OnPropertyChanged("Duration"); 
            }
        }

        private bool _isMultibox;
        public bool IsMultibox
        {
            get { return _isMultibox; }
            set { _isMultibox = value; OnPropertyChanged("IsMultibox"); }
        }

        private int _multiboxCommandNumber;
        public int MultiboxCommandNumber
        {
            get { return _multiboxCommandNumber; }
            set { _multiboxCommandNumber = value; OnPropertyChanged("MultiboxCommandNumber"); }
        }

        private int _positionInMultibox;
        public int PositionInMultibox
        {
            get { return _positionInMultibox; }
            set { _positionInMultibox = value; OnPropertyChanged("PositionInMultibox"); }
        }

        public DeviceAction()
        {
            // Goes through the setter, so a new action starts at 20 and raises a Duration change
            // notification.
            Duration = DEFAULT_DURATION;
        }

        public override bool Compare(BaseAction action)
        {
            if (AlarmActionType == action.AlarmActionType)
            {
                DeviceAction c = action as DeviceAction;
                // Both this.Device and the other action's Device must be set, since Id is read
                // from each. An action with the same AlarmActionType but of another class returns
                // false.
                return (c != null && c.Device.Id == this.Device.Id && this.ChannelNumber == c.ChannelNumber);
            }

            return false;
        }
    }
}
