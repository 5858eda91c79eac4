/*
 * Holds snapshot encoding options: stream type, size, quality, interval and snap flags, plus the
 * list of sizes the device supports.
 */
using ValvoTec.Model.DeviceSettings.Enums;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ValvoTec.Model.DeviceSettings
{
    public class PhotoEncoderProperties
    {
        public EncoderStreamType PhotoType { get; set; }
        public ImageSizeType PhotoSize { get; set; }
        public List<ImageSizeType> SupportedPhotoSizes { get; set; }
        public QualityType PhotoQuality { get; set; }
        public double PhotoInterval { get; set; }
        public bool HasSnapEnable { get; set; }
        public bool SnapEnable { get; set; }

        /// <summary>
        /// Creating the list here means SupportedPhotoSizes is empty rather than null on a new
        /// instance.
        /// </summary>
        public PhotoEncoderProperties()
        {
            SupportedPhotoSizes = new List<ImageSizeType>();
        }

        /// <summary>
        /// Dumps the fields found by reflection as "name:value" lines.
        /// </summary>
        public override string ToString()
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return string.Join("\n", GetType().GetFields(flags).Select(field => $"{field.Name}:{field.GetValue(this)}").ToList());
        }
    }
}
