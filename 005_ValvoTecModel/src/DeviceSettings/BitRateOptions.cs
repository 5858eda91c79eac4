/*
 * Describes a bit-rate range by its minimum and maximum plus a list of discrete options; the
 * constructor makes the list empty rather than null.
 */
using System.Collections.Generic;

namespace ValvoTec.Model.DeviceSettings
{
    public class BitRateOptions
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; }
        public List<int> Options { get; set; }

        public BitRateOptions()
        {
            Options = new List<int>();
        }
    }
}
