/*
 * Holds one composition of a playlist as a grid of Rows by Columns, with its channel placements in
 * LayoutChannelIndexes and the seconds it plays. The constructor starts that list empty so callers
 * can add to it at once, and LayoutPlaylist and Layout link the composition to its owner and its
 * layout.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ValvoTec.Model.Layouts
{
    /// <summary>
    /// A grid of channels, part of a playlist.
    /// </summary>
    public class LayoutComposition : NotifyPropertyChanged, IPersistenceModel
    {
        public LayoutComposition()
        {
            LayoutChannelIndexes = new List<LayoutChannelIndex>();
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public string Name { get; set; }

        public int Rows { get; set; }

        public int Columns { get; set; }

        public bool IsDefault { get; set; }

        /// <summary>
        /// Seconds the composition shows when it plays in a playlist.
        /// </summary>
        public int Duration { get; set; }

        public bool LiveEventsEnabled { get; set; }

        public string LiveEventsTypesSelected { get; set; }

        public virtual List<LayoutChannelIndex> LayoutChannelIndexes { get; set; }

        /// <summary>
        /// Left out of XML and JSON because the playlist lists this composition in turn, so writing
        /// both directions would loop.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public virtual LayoutPlaylist LayoutPlaylist { get; set; }

        public virtual Layout Layout { get; set; }
    }
}
