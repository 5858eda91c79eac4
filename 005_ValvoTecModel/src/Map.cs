/*
 * Describes a stored map with a name, an image path, the channels placed on it and a position.
 * Maps nest as areas inside a parent map through ParentMapId. The setters for name, image path and
 * position raise change notifications. The copy constructor copies each MapChannel through its own
 * copy constructor, but it keeps only the parent id and leaves ParentMap and Areas unset.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace ValvoTec.Model
{
    public class Map : NotifyPropertyChanged, IPersistenceModel
    {
        #region Fields

        /// <summary>
        /// Identity key that the store assigns on insert.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        private string _mapName;
        public string MapName
        {
            get { return _mapName; }
            set
            {
                _mapName = value;
                OnPropertyChanged("MapName");
            }
        }

        private string _imagePath;
        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                _imagePath = value;
                OnPropertyChanged("ImagePath");
            }
        }
        public virtual List<MapChannel> MapChannels { get; set; }

        /// <summary>
        /// Null marks a top-level map. ParentMap and Areas both use this key, so a map's Areas are
        /// the maps whose ParentMapId equals its Id.
        /// </summary>
        public virtual long? ParentMapId { get; set; }

        [ForeignKey("ParentMapId"), XmlIgnore, JsonIgnore]
        public virtual Map ParentMap { get; set; }

        [ForeignKey("ParentMapId"), XmlIgnore, JsonIgnore]
        public virtual List<Map> Areas { get; set; }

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
        /// Construtor padrãõ.
        /// </summary>
        public Map() { }

        public Map(Map map)
        {
            this.Id = map.Id;
            this.MapName = map.MapName;
            this.ImagePath = map.ImagePath;
            // Each copied MapChannel gets Id 0 from its copy constructor. A null MapChannels list
            // makes Select throw ArgumentNullException.
            this.MapChannels = map.MapChannels.Select(mc => new MapChannel(mc)).ToList();
            this.ParentMapId = map.ParentMapId;
            this.PositionX = map.PositionX;
            this.PositionY = map.PositionY;
        }

        #endregion
    }
}
