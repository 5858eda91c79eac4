/*
 * Carrier that bundles a LineProperties value with a current width and height, all filled by the
 * constructor and still settable afterwards; it has no logic.
 */
using ValvoTec.Model;

namespace ValvoTec.Core
{
    public class MouseSimulatorCommandParameter
    {
        public LineProperties LineProperties { get; set; } 
        public double CurrentWidth { get; set; } 
        public double CurrentHeight { get; set; }

        public MouseSimulatorCommandParameter(LineProperties lineProperties, double currentWidth, double currentHeight)
        {
            LineProperties = lineProperties;
            CurrentWidth = currentWidth;
            CurrentHeight = currentHeight;
        }
    }
}
