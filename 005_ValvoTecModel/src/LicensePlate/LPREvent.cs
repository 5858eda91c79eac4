using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using ValvoTec.Model.Devices;

namespace ValvoTec.Model.LicensePlate
{
    /// <summary>
    /// A plate read by a channel.
    /// </summary>
    public class LPREvent : NotifyPropertyChanged, IPersistenceModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long ChannelId { get; set; }

        public virtual Channel Channel { get; set; }
    }
}
