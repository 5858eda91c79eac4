/*
 * Places one channel on one map at a position and angle, linked to both by MapId and ChannelId.
 * The position and angle setters raise change notifications; the ids and navigation properties do
 * not.
 */
using Newtonsoft.Json;
using ValvoTec.Model.Devices;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ValvoTec.Model
{
    public class MapChannel : NotifyPropertyChanged, IPersistenceModel
    {
        #region Fields

        /// <summary>
        /// Identity key left out of XML and JSON, so serialized placements carry no id.
        /// </summary>
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity), XmlIgnore, JsonIgnore]
        public long Id { get; set; }

        public long MapId { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual Map Map { get; set; }

        public long ChannelId { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual Channel Channel { get; set; }

        private double _angle;
        public double Angle
        {
            get { return _angle; }
            set
            {
                _angle = value;
                OnPropertyChanged("Angle");
            }
        }

        private double _positionX;
        public double PositionX
        {
            get { return _positionX; }
            set { _positionX = value; OnPropertyChanged("PositionX"); }
        }

        private double _positionY;
        public double PositionY
        {
            get { return _positionY; }
            set { _positionY = value; OnPropertyChanged("PositionY"); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Construtor padrão.
        /// </summary>
        public MapChannel() { }

        /// <summary>
        /// The copy keeps the map, channel, position and angle, but it sets Id to 0 and leaves Map
        /// and Channel null. The copy therefore does not carry the source row's key, and its
        /// navigation objects must be loaded or assigned again.
        /// </summary>
        public MapChannel(MapChannel mapChannel)
        {
            this.Id = 0;
            this.MapId = mapChannel.MapId;
            this.ChannelId = mapChannel.ChannelId;
            this.PositionX = mapChannel.PositionX;
            this.PositionY = mapChannel.PositionY;
            this.Angle = mapChannel.Angle;
        }

        #endregion
    }
}
