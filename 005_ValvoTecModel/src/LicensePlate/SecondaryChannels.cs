using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValvoTec.Model.LicensePlate
{
    /// <summary>
    /// The set of secondary channels that LPR channels share.
    /// </summary>
    public class SecondaryChannels : IPersistenceModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public virtual List<LPRChannel> LPRChannels { get; set; }
    }
}
