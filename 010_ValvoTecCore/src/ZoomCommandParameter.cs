/*
 * Settable data carrier pairing a ZoomCommandType with X, Y, DeltaX and DeltaY values; it has no
 * behaviour.
 */
using ValvoTec.Core.Enums;

namespace ValvoTec.Core
{
    public class ZoomCommandParameter
    {
        public ZoomCommandType Type { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double DeltaX { get; set; }
        public double DeltaY { get; set; }
    }
}
