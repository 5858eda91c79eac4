/*
 * Holds one motion detection event: its time, an optional record file, the size of the detection
 * grid and its cell data, and smart motion settings. Each setter stores the value and then raises
 * PropertyChanged with the property name, with no checks between values. GridRows and GridColumns
 * are kept separately from GridPosition, so nothing here keeps the size of the jagged array in
 * step with those counts.
 */
using ValvoTec.Model.DeviceSettings.Enums;
using System;
using System.Collections.Generic;

namespace ValvoTec.Model
{
    /// <summary>
    /// Sistema de alarme de mudança na cena.
    /// </summary>
    public class MotionDetectionInformation : NotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// RecordFile, GridPosition and SmartMotionTypes start as null, because the constructor
        /// sets nothing.
        /// </summary>
        private RecordFile _recordFile;
        public RecordFile RecordFile
        {
            get { return this._recordFile; }
            set
            {
                this._recordFile = value;
                OnPropertyChanged("RecordFile");
            }
        }

        /// <summary>
        /// Stays at DateTime.MinValue until it is assigned.
        /// </summary>
        private DateTime _eventTime;
        public DateTime EventTime
        {
            get { return this._eventTime; }
            set
            {
                this._eventTime = value;
                OnPropertyChanged("EventTime");
            }
        }

        /// <summary>
        /// Quantidade de celulas na linha.
        /// </summary>
        private int _gridRows;
        /// <summary>
        /// Accepts any int, including zero and negative values.
        /// </summary>
        public int GridRows
        {
            get { return this._gridRows; }
            set
            {
                this._gridRows = value;
                OnPropertyChanged("GridRows");
            }
        }

        /// <summary>
        /// Quantidade de celulas na coluna.
        /// </summary>
        private int _gridColumns;
        public int GridColumns
        {
            get { return this._gridColumns; }
            set
            {
                this._gridColumns = value;
                OnPropertyChanged("GridColumns");
            }
        }

        /// <summary>
        /// Celular da posição x por y.
        /// </summary>
        private byte[][] _gridPosition;
        /// <summary>
        /// Setting this replaces the whole array reference; writing to cells inside the current
        /// array raises no notification.
        /// </summary>
        public byte[][] GridPosition
        {
            get { return this._gridPosition; }
            set
            {
                this._gridPosition = value;
                OnPropertyChanged("GridPosition");
            }
        }

        private bool _isRecordFileOnly;
        public bool IsRecordFileOnly
        {
            get { return this._isRecordFileOnly; }
            set
            {
                this._isRecordFileOnly = value;
                OnPropertyChanged("IsRecordFileOnly");
            }
        }

        private bool _isSmartMotion;
        public bool IsSmartMotion
        {
            get { return this._isSmartMotion; }
            set
            {
                this._isSmartMotion = value;
                OnPropertyChanged("IsSmartMotion");
            }
        }

        /// <summary>
        /// Only replacing the list raises PropertyChanged; adding or removing items does not,
        /// because List&lt;T&gt; has no change events.
        /// </summary>
        private List<SmartMotionType> _smartMotionTypes;
        public List<SmartMotionType> SmartMotionTypes
        {
            get { return this._smartMotionTypes; }
            set
            {
                this._smartMotionTypes = value;
                OnPropertyChanged("SmartMotionTypes");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Construtor.
        /// </summary>
        public MotionDetectionInformation()
        {
        }
        #endregion
    }
}
