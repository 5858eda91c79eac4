using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValvoTec.Model.Layouts
{
    /// <summary>
    /// A grid of channels, part of a playlist.
    /// </summary>
    public class LayoutComposition : NotifyPropertyChanged, IPersistenceModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public string Name { get; set; }

        public virtual List<LayoutChannelIndex> LayoutChannelIndexes { get; set; }

        public virtual LayoutPlaylist LayoutPlaylist { get; set; }

        public virtual Layout Layout { get; set; }
    }
}
