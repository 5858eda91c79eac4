using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using ValvoTec.Model.Devices;

namespace ValvoTec.Model.LicensePlate
{
    /// <summary>
    /// License plate reading settings of a channel; keyed by the channel's id.
    /// </summary>
    public class LPRChannel : NotifyPropertyChanged, IPersistenceModel
    {
        [Key, ForeignKey("Channel")]
        public long Id { get; set; }

        public virtual Channel Channel { get; set; }

        public virtual LPRAccessList Blacklist { get; set; }

        public virtual List<AlarmChannel> AlarmChannels { get; set; }

        public virtual SecondaryChannels SecondaryChannels { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<WindowSetup> WindowSetups { get; set; }
    }
}
