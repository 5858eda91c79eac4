/*
 * Holds a fisheye type, its visualization and the screen width and height as plain settable
 * values.
 */
using ValvoTec.Model.Devices;

namespace ValvoTec.Core.Enums
{
    public class FisheyeParameters
    {
        public FisheyeType Type { get; set; }
        public FisheyeVisualization Visualization { get; set; }
        public int ScreenHeight { get; set; }
        public int ScreenWidth { get; set; }
    }
}
