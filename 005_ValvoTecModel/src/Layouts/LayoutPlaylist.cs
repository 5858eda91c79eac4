using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValvoTec.Model.Layouts
{
    /// <summary>
    /// A named sequence of layout compositions.
    /// </summary>
    public class LayoutPlaylist : NotifyPropertyChanged, IPersistenceModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public string Name { get; set; }

        public virtual List<LayoutComposition> LayoutCompositions { get; set; }

        public virtual List<WindowSetup> WindowSetups { get; set; }
    }
}
