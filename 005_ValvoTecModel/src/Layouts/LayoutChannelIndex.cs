using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using ValvoTec.Model.Devices;

namespace ValvoTec.Model.Layouts
{
    /// <summary>
    /// A channel placed in a cell of a layout composition.
    /// </summary>
    public class LayoutChannelIndex : NotifyPropertyChanged, IPersistenceModel
    {
        /// <summary>
        /// Entity Framework cannot save a null complex type, so OpenChannelStream starts filled.
        /// </summary>
        public LayoutChannelIndex()
        {
            OpenChannelStream = new OpenChannelStream();
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long LayoutCompositionId { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual LayoutComposition LayoutComposition { get; set; }

        public long ChannelId { get; set; }

        public int Count { get; set; }

        public bool IsDefault { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public FisheyeType FisheyeType { get; set; }

        public FisheyeVisualization FisheyeVisualization { get; set; }

        public OpenChannelStream OpenChannelStream { get; set; }
    }
}
