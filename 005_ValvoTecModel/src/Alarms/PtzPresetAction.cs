/*
 * Alarm action that moves a PTZ camera channel to a preset position. It adds a preset number to
 * the device and channel inherited from DeviceAction.
 */
using ValvoTec.Model.Devices;

namespace ValvoTec.Model.Alarms
{
    public class PtzPresetAction : DeviceAction
    {
        #region Members

        private Device _device;
        private int _channelNumber;
        private int _preset;
        #endregion

        /// <summary>
        /// The preset defaults to 1 rather than 0.
        /// </summary>
        public PtzPresetAction()
        {
            this.AlarmActionType = AlarmActionType.RunPtzPreset;
            Preset = 1;
        }

        #region Properties
        public int Preset
        {
            set
            {
                _preset = value;
                OnPropertyChanged("Preset");
            }
            get
            {
                return _preset;
            }
        }
        #endregion

        /// <summary>
        /// Devices are matched by Id, not by reference, so two separately loaded Device objects for
        /// the same row count as equal. Channel and preset must also match.
        /// </summary>
        public override bool Compare(BaseAction action)
        {
            if (this.AlarmActionType == action.AlarmActionType)
            {
                PtzPresetAction match = action as PtzPresetAction;
                if (match != null && match.Device.Id == this.Device.Id && this.ChannelNumber == match.ChannelNumber && this.Preset == match.Preset)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
