using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using ValvoTec.Model.Layouts;
using ValvoTec.Model.LicensePlate;

namespace ValvoTec.Model
{
    /// <summary>
    /// A window of the client opened by a user: its place on the screen and what it shows.
    /// </summary>
    public class WindowSetup : NotifyPropertyChanged, IPersistenceModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public virtual User User { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<LayoutPlaylist> LayoutPlaylists { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<LPRChannel> LPRChannels { get; set; }
    }
}
