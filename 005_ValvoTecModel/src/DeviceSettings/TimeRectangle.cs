using System;
using System.Drawing;

namespace ValvoTec.Model.DeviceSettings
{
    /// <summary>
    /// The clock drawn over a channel's video; its text is the current date and time.
    /// </summary>
    public class TimeRectangle : TextRectangle
    {
        public TimeRectangle(int x, int y, int width, int height, int limitX, int limitY, Brush background = null, Font font = null, Brush foreground = null)
            : base(string.Empty, x, y, width, height, limitX, limitY, background, font, foreground)
        {
        }

        public override string Text
        {
            get { return DateTime.Now.ToString("G"); }
        }
    }
}
