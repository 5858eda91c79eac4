using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValvoTec.Model.Layouts
{
    /// <summary>
    /// Where a layout composition is shown on the screen.
    /// </summary>
    public class Layout : NotifyPropertyChanged, IPersistenceModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }
    }
}
