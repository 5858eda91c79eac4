using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValvoTec.Model.Layouts
{
    /// <summary>
    /// A channel placed in a cell of a layout composition.
    /// </summary>
    public class LayoutChannelIndex : NotifyPropertyChanged, IPersistenceModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long LayoutCompositionId { get; set; }

        public virtual LayoutComposition LayoutComposition { get; set; }

        public OpenChannelStream OpenChannelStream { get; set; }
    }
}
