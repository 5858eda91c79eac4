/*
 * Holds a text box's content, brushes, font, position and size, and raises a property-change
 * notice on each assignment. Setting X, Width or LimitX re-runs the horizontal clamp, and Y,
 * Height or LimitY the vertical one, so the right and bottom edges end no further than LimitX and
 * LimitY. The left and top edges have no bound, so X or Y turns negative when the box is larger
 * than its limit.
 */
using System.Drawing;


namespace ValvoTec.Model
{
    public class TextRectangle : NotifyPropertyChanged, ITextRectangle
    {
        private string _text;
        private Brush _foreground;
        private Font _font;
        private double _x;
        private double _y;
        private Brush _background;

        private double _width;
        private double _height;

        private double _limitX;
        private double _limitY;

        public virtual string Text
        {
            get { return _text; }
            set
            {
                _text = value;

                OnPropertyChanged("Text");
            }
        }

        public Brush Foreground
        {
            get { return _foreground; }
            set
            {
                _foreground = value;

                OnPropertyChanged("Foreground");
            }
        }

        public Font Font
        {
            get { return _font; }
            set
            {
                _font = value;

                OnPropertyChanged("Font");
            }
        }

        public double X
        {
            get { return _x; }
            set
            {
                _x = value;
                CheckLimitX();

                OnPropertyChanged("X");
            }
        }

        public double Y
        {
            get { return _y; }
            set
            {
                _y = value;
                CheckLimitY();

                OnPropertyChanged("Y");
            }
        }

        public Brush Background
        {
            get { return _background; }
            set
            {
                _background = value;

                OnPropertyChanged("Background");
            }
        }

        public double Width
        {
            get { return _width; }
            set
            {
                _width = value;
                // A wider box is moved left, not narrowed; with LimitX 100 and X 60, setting Width
                // 50 gives X 50.
                CheckLimitX();

                OnPropertyChanged("Width");
            }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                _height = value;
                CheckLimitY();

                OnPropertyChanged("Height");
            }
        }

        
        public double LimitX
        {
            get { return _limitX; }
            set
            {
                _limitX = value;
                CheckLimitX();

                OnPropertyChanged("LimitX");
            }
        }

        public double LimitY
        {
            get { return _limitY; }
            set
            {
                _limitY = value;
                CheckLimitY();

                OnPropertyChanged("LimitY");
            }
        }

        public TextRectangle(string text, int x, int y, int width, int height, int limitX, int limitY, Brush background = null, Font font = null, Brush foreground = null)
        {
            Text = text;
            // The limits are set before X, Y, Width and Height because each of those setters
            // clamps against them; with LimitX still 0, any positive x would be pulled back to 0.
            LimitX = limitX;
            LimitY = limitY;
            X = x;
            Y = y;
            Width = width;
            Height = height;

            // Omitted arguments fall back to 10-point Arial, black text and a yellow background.
            Font = font ?? new Font("Arial", 10);
            Foreground = foreground ?? new SolidBrush(Color.Black);
            Background = background ?? new SolidBrush(Color.Yellow);
        }

        /// <summary>
        /// With LimitX 100, Width 30 and X 80, the sum 110 exceeds 100, so X becomes 70. That
        /// assignment re-enters this check through the X setter, finds 100 not greater than 100 and
        /// stops, so "X" is announced twice.
        /// </summary>
        private void CheckLimitX()
        {
            if ((X + Width) > LimitX)
            {
                X = LimitX - Width;
            }
        }

        private void CheckLimitY()
        {
            if ((Y + Height) > LimitY)
            {
                Y = LimitY - Height;
            }
        }

    }
}
