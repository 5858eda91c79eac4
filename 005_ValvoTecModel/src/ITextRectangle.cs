/*
 * A text box to draw: read-only Text plus System.Drawing brushes and a font, with position, size
 * and LimitX/LimitY given as doubles.
 */
using System.Drawing;
namespace ValvoTec.Model
{
    public interface ITextRectangle
    {
        string Text { get; }
        Brush Foreground { get; set; }
        Font Font { get; set; }
        double X { get; set; }
        double Y { get; set; }
        Brush Background { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        double LimitX { get; set; }
        double LimitY { get; set; }
    }
}
