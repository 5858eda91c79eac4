/*
 * Holds what is needed to draw one fisheye view for a port handle: drawing properties, thread-safe
 * lists of warp points keyed by integer, and an optional active region.
 */
using System.Collections.Concurrent;
using ValvoTec.Core.Enums;
using ValvoTec.MelnonexSDK.Structs;

namespace ValvoTec.MelnonexSDK
{
    public class FisheyeDrawingData
    {
        public int PortHandle { get; set; }
        public FisheyeDrawingProperties DrawingProperties { get; set; }
        public ConcurrentDictionary<int, System.Collections.Generic.List<FISHEYE_POINT2D>> WarpPoints { get; set; }
        public int? ActiveRegion { get; set; }
    }
}
