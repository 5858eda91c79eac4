/*
 * Image adjustment values (brightness, contrast, hue, saturation) stored as device settings. The
 * static factories return a new instance with fixed values each time, so callers can change the
 * result without affecting the other presets.
 */
using Newtonsoft.Json;
using ValvoTec.Model.DeviceSettings;

namespace ValvoTec.Model.Devices
{
    public class VisualEffect : BaseDeviceSettings
    {    
        public int Brightness { get; set; }

        public int Contrast { get; set; }

        public int Hue { get; set; }

        public int Saturation { get; set; }

        public VisualEffect(int brightness, int contrast, int hue, int saturation)
        {
            Brightness = brightness;
            Contrast = contrast;
            Hue = hue;
            Saturation = saturation;
        }

        public static VisualEffect GetDefaultMode()
        {
            // All four values are 50.
            return new VisualEffect(50, 50, 50, 50);
        }

        public static VisualEffect GetSmoothMode()
        {
            // Brightness 55, contrast 50, hue 40, saturation 40.
            return new VisualEffect(55, 50, 40, 40);
        }

        public static VisualEffect GetBrightMode()
        {
            // Brightness 47, contrast 50, hue 50, saturation 80.
            return new VisualEffect(47, 50, 50, 80);
        }
    }
}
