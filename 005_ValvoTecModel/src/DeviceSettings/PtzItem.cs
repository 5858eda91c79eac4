/*
 * Represents one PTZ action with a value and a channel number.
 */
using System;

namespace ValvoTec.Model.DeviceSettings
{
    public class PtzItem
    {
        public Enums.PtzType Action { get; set; }
        public int Value { get; set; }
        public int ChannelNumber { get; set; }

        public PtzItem()
        { }

        public PtzItem(string ptzAction, int value)
        {
            // Enum.Parse matches the name case-sensitively and throws ArgumentException for
            // unknown text; ChannelNumber stays 0 here.
            Action = (Enums.PtzType)Enum.Parse(typeof(Enums.PtzType), ptzAction);
            Value = value;
        }
    }
}
