/*
 * Carrier that bundles a RectangleProperties value with a current width and height; the
 * constructor fills all three, and the public setters let callers change them later.
 */
using ValvoTec.Model;

namespace ValvoTec.Core
{
    public class RectanglePtzCommandParameter
    {
        public RectangleProperties RectangleProperties { get; set; } 
        public double CurrentWidth { get; set; } 
        public double CurrentHeight { get; set; }

        public RectanglePtzCommandParameter(RectangleProperties rectangleProperties, double currentWidth, double currentHeight)
        {
            RectangleProperties = rectangleProperties;
            CurrentWidth = currentWidth;
            CurrentHeight = currentHeight;
        }
    }
}
