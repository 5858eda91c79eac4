using System.Drawing;

namespace ValvoTec.Model
{
    /// <summary>
    /// Classe que representa um retângulo de máscara no video.
    /// </summary>
    public class MaskingRectangle : TextRectangle, ITextRectangle
    {
        #region Properties

        /// <summary>
        /// Estado de visibilidade anterior do retângulo.
        /// </summary>
        private bool _previousIsVisible;
        /// <summary>
        /// Only stored here. This class never copies IsVisible into it, so callers must save the
        /// old visibility themselves. Every setter in this class raises a change even when the
        /// value is unchanged.
        /// </summary>
        public bool PreviousIsVisible
        {
            get { return this._previousIsVisible; }
            set
            {
                this._previousIsVisible = value;
                this.OnPropertyChanged("PreviousIsVisible");
            }
        }

        /// <summary>
        /// Estado de visibilidade do retângulo.
        /// </summary>
        private bool _isVisible;
        public bool IsVisible
        {
            get { return this._isVisible; }
            set
            {
                this._isVisible = value;
                this.OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Cor da borda.
        /// </summary>
        private Pen _border;
        /// <summary>
        /// Pen and Brush hold GDI+ resources. Replacing one through these setters does not dispose
        /// the old one.
        /// </summary>
        public Pen Border
        {
            get { return this._border; }
            set
            {
                this._border = value;
                this.OnPropertyChanged("Border");
            }
        }

        /// <summary>
        /// Cor de enfoque.
        /// </summary>
        private Brush _adorner;
        public Brush Adorner
        {
            get { return this._adorner; }
            set
            {
                this._adorner = value;
                this.OnPropertyChanged("Adorner");
            }
        }

        /// <summary>
        /// Estado de selecionado.
        /// </summary>
        private bool _isSelected;
        public bool IsSelected
        {
            get { return this._isSelected; }
            set
            {
                this._isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Índice do retângulo na lista.
        /// </summary>
        private int _index;
        /// <summary>
        /// Set by the caller; this class does not keep it in step with any list position.
        /// </summary>
        public int Index
        {
            get { return this._index; }
            set
            {
                this._index = value;
                this.OnPropertyChanged("Index");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Construtor padrão.
        /// </summary>
        /// <param name="limitX"></param>
        /// <param name="limitY"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public MaskingRectangle(int limitX, int limitY, int width = 25, int height = 25)
            : base("", 0, 0, width, height, limitX, limitY, null, null, null)
        {
            // Initial values
            this.Background = new SolidBrush(Color.Gray);
            // The new rectangle starts gray, hidden and unselected at 0,0. Its size defaults to 25
            // by 25.
            this.IsVisible = false;
            this.Border = new Pen(Brushes.Yellow);
            this.Adorner = new SolidBrush(Color.Red);
            this.IsSelected = false;
            this.Index = 0;
        }

        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="limitX"></param>
        /// <param name="limitY"></param>
        public MaskingRectangle(int x, int y, int width, int height, int limitX, int limitY, Brush background = null, Font font = null, Brush foreground = null, Pen border = null, Brush adorner = null,
            bool isSelected = false, int index = 0) : base("", x, y, width, height, limitX, limitY, background, font, foreground)
        {
            // Initial values
            this.Background = new SolidBrush(Color.Gray);
            // Background is replaced with gray here, so a background argument affects only the
            // base constructor. A null border or adorner falls back to a yellow border and a red
            // adorner.
            this.IsVisible = false;
            this.Border = border == null ? new Pen(Brushes.Yellow) : border;
            this.Adorner = adorner == null ? new SolidBrush(Color.Red) : adorner;
            this.IsSelected = isSelected;
            this.Index = index;
        }

        #endregion
    }
}
