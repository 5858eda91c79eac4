/*
 * Persists the placement and content of one window: position and size, edit and fullscreen flags,
 * live event choices, and the playlists and LPR channels it shows. The owning user and both lists
 * are left out of XML and JSON, and the constructor starts the lists empty.
 */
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
        public WindowSetup()
        {
            LayoutPlaylists = new List<LayoutPlaylist>();
            LPRChannels = new List<LPRChannel>();
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual User User { get; set; }

        /// <summary>
        /// The Column attributes fix the stored names, so Left and Top are held in columns X and Y
        /// whatever the properties are called.
        /// </summary>
        [Column("X")]
        public double Left { get; set; }

        [Column("Y")]
        public double Top { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public bool IsEditMode { get; set; }

        public bool isFullscreen { get; set; }

        public bool LiveEventsEnabled { get; set; }

        public string LiveEventsTypesSelected { get; set; }

        /// <summary>
        /// WindowSetup and LayoutPlaylist each list the other, so XML and JSON ignore both sides to
        /// keep serialization from looping.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public virtual List<LayoutPlaylist> LayoutPlaylists { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<LPRChannel> LPRChannels { get; set; }
    }
}
