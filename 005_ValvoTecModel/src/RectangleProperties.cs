/*
 * Keeps a rectangle's start position, width and height as integers whose setters each announce
 * their change by name through OnPropertyChanged.
 */
namespace ValvoTec.Model
{
    public class RectangleProperties : NotifyPropertyChanged
    {
        #region -------- Fields ----------------
        private int _startPositionX;
        private int _startPositionY;
        private int _width;
        private int _height;
        #endregion

        #region -------- Properties ----------
        /// <summary>
        /// Nothing ties these values together, so negative positions or sizes are stored exactly as
        /// given.
        /// </summary>
        public int StartPositionX { get { return _startPositionX; } set { _startPositionX = value; OnPropertyChanged("StartPositionX"); } }
        public int StartPositionY { get { return _startPositionY; } set { _startPositionY = value; OnPropertyChanged("StartPositionY"); } }
        public int Height { get { return _height; } set { _height = value; OnPropertyChanged("Height"); } }
        public int Width { get { return _width; } set { _width = value; OnPropertyChanged("Width"); } }
        #endregion
    }
}
