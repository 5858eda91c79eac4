namespace ValvoTec.Model
{
    /// <summary>
    /// Classe de operação do PTZ.
    /// </summary>
    public class PtzOperation
    {
        #region Properties

        /// <summary>
        /// Comando que será emitido na operação de PTZ.
        /// </summary>
        private PtzCommand _ptzCommand;
        /// <summary>
        /// Plain command data with no change notification and no range checks. A parameterless
        /// instance holds the default PtzCommand and zero or false everywhere else.
        /// </summary>
        public PtzCommand Command
        {
            get { return this._ptzCommand; }
            set { this._ptzCommand = value; }
        }

        /// <summary>
        /// Velocidade que será utilizada para ações como zoom e foco.
        /// </summary>
        private ushort _speed;
        /// <summary>
        /// Backed by _speed; as a ushort it ranges from 0 through 65535.
        /// </summary>
        public ushort Velocity
        {
            get { return this._speed; }
            set { this._speed = value; }
        }

        /// <summary>
        /// Número da posição predefinida.
        /// </summary>
        private ushort _presetNumber;
        /// <summary>
        /// Preset, tour and pattern numbers are ushort, 0 through 65535. Zero is also their unset
        /// value, so an explicit zero cannot be told from none.
        /// </summary>
        public ushort PtzPresetNumber
        {
            get { return this._presetNumber; }
            set { this._presetNumber = value; }
        }

        /// <summary>
        /// Número do tour predefinido.
        /// </summary>
        private ushort _ptzTourNumber;
        public ushort PtzTourNumber
        {
            get { return this._ptzTourNumber; }
            set { this._ptzTourNumber = value; }
        }

        /// <summary>
        /// Número do único pattern do dispositivo.
        /// </summary>
        private ushort _pattern;
        public ushort Pattern
        {
            get { return this._pattern; }
            set { this._pattern = value; }
        }

        /// <summary>
        /// Obtém se é controlado pelo mouse.
        /// </summary>
        private bool _isMouseSimulatorActivated;
        /// <summary>
        /// These flags are independent; setting one never clears another.
        /// </summary>
        public bool IsMouseSimulatorActivated
        {
            get { return this._isMouseSimulatorActivated; }
            set { this._isMouseSimulatorActivated = value; }
        }

        /// <summary>
        /// Obtém se 3D position está ativo.
        /// </summary>
        private bool _is3dPositionActivated;
        public bool Is3dPositionActivated
        {
            get { return this._is3dPositionActivated; }
            set { this._is3dPositionActivated = value; }
        }

        /// <summary>
        /// Obtém se foi ativado pela interface.
        /// </summary>
        private bool _isFromMouseSimulator;
        public bool IsFromMouseSimulator
        {
            get { return this._isFromMouseSimulator; }
            set { this._isFromMouseSimulator = value; }
        }

        /// <summary>
        /// Obtém se esta realizando a ação de start.
        /// </summary>
        private bool _isStart;
        public bool IsStart
        {
            get { return this._isStart; }
            set { this._isStart = value; }
        }

        /// <summary>
        /// Posição a distância focal que será aplicada ao newzoom(valor máximo 128)/7 seria 128*7=896(zoom máximo).
        /// </summary>
        private int _zoom;
        /// <summary>
        /// Stored as given and not clamped to the range described above.
        /// </summary>
        public int Zoom
        {
            get { return this._zoom; }
            set { this._zoom = value; }
        }

        /// <summary>
        /// Posição X, em porcentagem, para onde o Ptz vai se posicionar no vídeo da tela.
        /// </summary>
        private int _xCoordinate;
        /// <summary>
        /// Nothing keeps these percentages between 0 and 100.
        /// </summary>
        public int XCoordinate
        {
            get { return this._xCoordinate; }
            set { this._xCoordinate = value; }
        }

        /// <summary>
        /// Posição Y, em porcentagem, para onde o Ptz vai se posicionar no vídeo da tela.
        /// </summary>
        private int _yCoordinate;
        public int YCoordinate
        {
            get { return this._yCoordinate; }
            set { this._yCoordinate = value; }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Construtor padrão.
        /// </summary>
        public PtzOperation()
        {
        }

        /// <summary>
        /// Construtor.
        /// </summary>
        /// <param name="command"></param>
        public PtzOperation(PtzCommand command)
        {
            // Only the command is set; speed, numbers, zoom, coordinates and flags stay at zero or
            // false.
            this.Command = command;
        }

        #endregion
    }
}
