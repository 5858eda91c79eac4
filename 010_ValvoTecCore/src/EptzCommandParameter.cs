/*
 * Mutable carrier for a PtzCommand value with initial, current, delta and last-delta X/Y values
 * and a current width and height; it has no behaviour of its own.
 */
using ValvoTec.Model;

namespace ValvoTec.Core
{
    public class EptzCommandParameter
    {
        public PtzCommand Type { get; set; }
        public double InitialX { get; set; }
        public double InitialY { get; set; }
        public double CurrentX { get; set; }
        public double CurrentY { get; set; }
        public double DeltaX { get; set; }
        public double DeltaY { get; set; }
        public double LastDeltaX { get; set; }
        public double LastDeltaY { get; set; }
        public double CurrentWidth { get; set; }
        public double CurrentHeight { get; set; }
    }
}
