/*
 * Holds one alarm channel of a device, either an input or an output, as an entity that is stored
 * in the database, written to XML and JSON, and reported to bound views through OnPropertyChanged
 * in every setter. The parameterized constructor turns a zero-based multibox command number into a
 * one-based box number and slot, using the per-box counts for outputs or inputs.
 * ExhibitionChannelPosition then picks the number to show: the slot for multibox channels, or
 * Number plus one otherwise. Device, LPRChannels, State and IsFavoriteItem are left out of XML and
 * JSON.
 */
using Newtonsoft.Json;
using ValvoTec.Model.LicensePlate;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ValvoTec.Model.Devices
{
    public class AlarmChannel : NotifyPropertyChanged, IChannel, IPersistenceModel
    {
        /// <summary>
        /// Channel slots per multibox, used only by the parameterized constructor: 6 when the
        /// channel is an output and 16 when it is an input.
        /// </summary>
        private const int outPutsPerMultibox = 6;
        private const int inputsPerMultibox = 16;

        /// <summary>
        /// Database-generated key, left out of XML and JSON, so serialized copies carry no key.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [XmlIgnore]
        [JsonIgnore]
        public long Id { get; set; }

        public long? DeviceId { get; set; }

        private Device _device;
        [XmlIgnore]
        [JsonIgnore]
        public virtual Device Device
        {
            get => _device;
            set { _device = value; OnPropertyChanged(); }
        }

        private int _number;
        public int Number
        {
            get => _number;
            set { _number = value; OnPropertyChanged(); }
        }
        private int _multiboxCommandNumber;
        public int MultiboxCommandNumber
        {
            get => _multiboxCommandNumber;
            set { _multiboxCommandNumber = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Runtime state only: not mapped and not serialized, so a loaded channel starts false.
        /// </summary>
        private bool _state;
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool State
        {
            get => _state;
            set { _state = value; OnPropertyChanged(); }
        }

        private List<LPRChannel> _lprChannels;

        [XmlIgnore]
        [JsonIgnore]
        public virtual List<LPRChannel> LPRChannels
        {
            get => _lprChannels;
            set { _lprChannels = value; OnPropertyChanged(); }
        }

        private bool _isMultibox;
        public bool IsMultibox
        {
            get => _isMultibox;
            set { _isMultibox = value; OnPropertyChanged(); }
        }

        private int _multibox;
        public int Multibox
        {
            get => _multibox;
            set { _multibox = value; OnPropertyChanged(); }
        }

        private int _positionInMultibox;
        public int PositionInMultibox
        {
            get => _positionInMultibox;
            set { _positionInMultibox = value; OnPropertyChanged(); }
        }

        private int _selectedAlarmOutputType;
        public int OutputType
        {
            get => _selectedAlarmOutputType;
            set { _selectedAlarmOutputType = value; OnPropertyChanged(); }
        }


        /// <summary>
        /// The field initializer runs before either constructor and neither one assigns ButtonTime,
        /// so every new channel starts at 20.
        /// </summary>
        private int _buttonTime = 20;

        public int ButtonTime
        {
            get => _buttonTime;
            set { _buttonTime = value; OnPropertyChanged(); }
        }

        [XmlIgnore]
        [NotMapped]
        [JsonIgnore]
        public int ExhibitionChannelPosition
        {
            // Multibox channels show their one-based slot. Others show Number + 1, which treats
            // Number as zero-based, so Number 0 shows 1. A multibox channel whose command number
            // was -1 shows -1.
            get
            {
                if (IsMultibox)
                    return PositionInMultibox;
                else
                    return Number + 1;
            }
        }

        private string _name;
        public string Name
        {
            get => _name;
            set { _name = value; OnPropertyChanged(); }
        }

        private bool _isOutput;

        public bool IsOutput
        {
            get => _isOutput;
            set { _isOutput = value; OnPropertyChanged(); }
        }

        private bool _isFavoriteItem;
        [XmlIgnore]
        [JsonIgnore]
        public bool IsFavoriteItem
        {
            get => _isFavoriteItem;
            set { _isFavoriteItem = value; OnPropertyChanged(); }
        }


        /// <summary>
        /// Parameterless constructor. It uses -1 in MultiboxCommandNumber, PositionInMultibox and
        /// Multibox to mean "no multibox" and leaves IsOutput false, so the channel counts as an
        /// input until IsOutput is set.
        /// </summary>
        public AlarmChannel()
        {
            Name = "";
            Device = null;
            Number = 0;
            MultiboxCommandNumber = -1;
            PositionInMultibox = -1;
            Multibox = -1;
            State = false;
            LPRChannels = new List<LPRChannel>();
            IsMultibox = false;
            IsFavoriteItem = false;
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one does not set Name, so Name stays null.
        /// IsOutput is always the inverse of isInput.
        /// </summary>
        public AlarmChannel(
            Device device,
            int number,
            bool state = false,
            bool isMultibox = false,
            int multiboxCommandNumber = -1,
            bool isInput = false)
        {
            Device = device;
            Number = number;
            MultiboxCommandNumber = multiboxCommandNumber;
            // Outputs use 6 slots per box and inputs use 16. For command number 13, an output gets
            // 13 % 6 + 1 = slot 2 and 13 / 6 + 1 = box 3. An input gets slot 14 in box 1. A value
            // of -1 keeps both fields at -1.
            if (!isInput)
            {
                if (multiboxCommandNumber != -1)
                {
                    PositionInMultibox = multiboxCommandNumber % outPutsPerMultibox + 1;
                    Multibox = multiboxCommandNumber / outPutsPerMultibox + 1;
                }
                else
                {
                    PositionInMultibox = -1;
                    Multibox = -1;
                }
            }
            else
            {
                if (multiboxCommandNumber != -1)
                {
                    PositionInMultibox = multiboxCommandNumber % inputsPerMultibox + 1;
                    Multibox = multiboxCommandNumber / inputsPerMultibox + 1;
                }
                else
                {
                    PositionInMultibox = -1;
                    Multibox = -1;
                }
            }
            State = state;
            LPRChannels = new List<LPRChannel>();
            IsMultibox = isMultibox;
            IsOutput = !isInput;
        }
    }
}
