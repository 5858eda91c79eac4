using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValvoTec.Model.LicensePlate
{
    /// <summary>
    /// A named list of plates used to allow or block access.
    /// </summary>
    public class LPRAccessList : NotifyPropertyChanged, IPersistenceModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public string Name { get; set; }
    }
}
