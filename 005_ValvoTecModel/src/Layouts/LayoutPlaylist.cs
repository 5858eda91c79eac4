/*
 * Stores a named list of compositions and the window setups that show the playlist. The
 * constructor starts both lists empty. WindowSetups is kept out of XML and JSON, and WindowSetup
 * keeps its LayoutPlaylists out too, so neither side is written through the other.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ValvoTec.Model.Layouts
{
    /// <summary>
    /// A named sequence of layout compositions.
    /// </summary>
    public class LayoutPlaylist : NotifyPropertyChanged, IPersistenceModel
    {
        public LayoutPlaylist()
        {
            LayoutCompositions = new List<LayoutComposition>();
            WindowSetups = new List<WindowSetup>();
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public string Name { get; set; }

        public bool IsDefault { get; set; }

        public virtual List<LayoutComposition> LayoutCompositions { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<WindowSetup> WindowSetups { get; set; }
    }
}
