/*
 * Groups the encoder settings of one channel: its main-stream audio/video entries, one extra
 * stream, watermark, photo settings, on-screen name, clock, date and time formats, and overlay.
 * Properties are plain, with no change notification or validation. The default constructor only
 * creates the two lists, leaving every other reference member null. The copy constructor copies
 * member by member.
 */
using ValvoTec.Model.DeviceSettings.Enums;
using ValvoTec.Model.Settings;
using System.Collections.Generic;

namespace ValvoTec.Model.DeviceSettings
{
    public class EncoderDeviceSettings : BaseDeviceSettings
    {
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Holds one AudioVideoEncoderProperties per main-stream entry; after the default
        /// constructor it is empty, never null.
        /// </summary>
        public List<AudioVideoEncoderProperties> MainStreamAVProperties { get; set; }
        /// <summary>
        /// A plain count that nothing here ties to ExtraStreamAVProperties, which holds a single
        /// stream.
        /// </summary>
        public int ValidExtraStreams { get; set; }
        public AudioVideoEncoderProperties ExtraStreamAVProperties { get; set; }
        public bool IsWatermarkEnabled { get; set; }
        public string WatermarkValue { get; set; }
        public List<PhotoEncoderProperties> PhotoProperties { get; set; }
        public string ChannelName { get; set; }
        public int VisibleMaskings { get; set; }
        public bool IsLocalVisualizationEnabled { get; set; }
        public bool IsNetworkMonitorEnabled { get; set; }
        public bool IsChannelNameEnabled { get; set; }
        public bool IsClockEnabled { get; set; }
        public bool IsTimeFormatSupported { get; set; }
        public DateFormatOptions DateFormat { get; set; }
        public TimeFormatOptions TimeFormat { get; set; }
        public OverlaySettings OverlaySettings { get; set; }

        public EncoderDeviceSettings()
        {
            MainStreamAVProperties = new List<AudioVideoEncoderProperties>();
            PhotoProperties = new List<PhotoEncoderProperties>();
        }

        /// <summary>
        /// Shallow copy: both lists, ExtraStreamAVProperties and OverlaySettings are the source's
        /// own objects, so edits to their contents reach both instances.
        /// </summary>
        public EncoderDeviceSettings(EncoderDeviceSettings encoderDeviceSettings)
        {
            IsEnabled = encoderDeviceSettings.IsEnabled;
            MainStreamAVProperties = encoderDeviceSettings.MainStreamAVProperties;
            ExtraStreamAVProperties = encoderDeviceSettings.ExtraStreamAVProperties;
            IsWatermarkEnabled = encoderDeviceSettings.IsWatermarkEnabled;
            WatermarkValue = encoderDeviceSettings.WatermarkValue;
            PhotoProperties = encoderDeviceSettings.PhotoProperties;
            ChannelName = encoderDeviceSettings.ChannelName;
            VisibleMaskings = encoderDeviceSettings.VisibleMaskings;
            IsLocalVisualizationEnabled = encoderDeviceSettings.IsLocalVisualizationEnabled;
            IsNetworkMonitorEnabled = encoderDeviceSettings.IsNetworkMonitorEnabled;
            IsChannelNameEnabled = encoderDeviceSettings.IsChannelNameEnabled;
            IsClockEnabled = encoderDeviceSettings.IsClockEnabled;
            IsTimeFormatSupported = encoderDeviceSettings.IsTimeFormatSupported;
            DateFormat = encoderDeviceSettings.DateFormat;
            TimeFormat = encoderDeviceSettings.TimeFormat;
            OverlaySettings = encoderDeviceSettings.OverlaySettings;
        }
    }
}
