/*
 * Stores positions and sizes for a time label, a name label and any number of masking areas, plus
 * a reflection-based text dump.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ValvoTec.Model.DeviceSettings
{
    public class OverlaySettings : BaseDeviceSettings
    {
        public double TimePositionX { get; set; }
        public double TimePositionY { get; set; }
        public double TimeWidth { get; set; }
        public double TimeHeight { get; set; }

        public double NamePositionX { get; set; }
        public double NamePositionY { get; set; }
        public double NameWidth { get; set; }
        public double NameHeight { get; set; }

        public List<double> MaskingPositionX { get; set; }
        public List<double> MaskingPositionY { get; set; }
        public List<double> MaskingWidth { get; set; }
        public List<double> MaskingHeight { get; set; }

        /// <summary>
        /// The four masking lists are separate and start empty, so callers can add to them without
        /// a null check.
        /// </summary>
        public OverlaySettings()
        {
            MaskingPositionX = new List<double>();
            MaskingPositionY = new List<double>();
            MaskingWidth = new List<double>();
            MaskingHeight = new List<double>();
        }

        /// <summary>
        /// Lists each instance field that reflection finds on the runtime type as "name:value", one
        /// per line.
        /// </summary>
        public override string ToString()
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return string.Join("\n", GetType().GetFields(flags).Select(field => $"{field.Name}:{field.GetValue(this)}").ToList());
        }
    }
}
