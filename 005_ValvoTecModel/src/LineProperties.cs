/*
 * Holds the start and end points of a line as integer X and Y coordinates, with plain get and set
 * and no change notification.
 */
namespace ValvoTec.Model
{
    public class LineProperties
    {
        #region Fields

        /// <summary>
        /// Each coordinate is stored on its own, so nothing keeps the start before the end or
        /// inside any bounds.
        /// </summary>
        private int _startPositionX;
        public int StartPositionX
        {
            get { return _startPositionX; }
            set { _startPositionX = value; }
        }

        private int _endPositionX;
        public int EndPositionX
        {
            get { return _endPositionX; }
            set { _endPositionX = value; }
        }

        private int _startPositionY;
        public int StartPositionY
        {
            get { return _startPositionY; }
            set { _startPositionY = value; }
        }

        private int _endPositionY;
        public int EndPositionY
        {
            get { return _endPositionY; }
            set { _endPositionY = value; }
        }

        #endregion
    }
}
