/*
 * Persists a record that has only an identity key and the LPR channels linked to it. The
 * constructor starts that list empty, and the list is kept out of XML and JSON output.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ValvoTec.Model.LicensePlate
{
    /// <summary>
    /// The set of secondary channels that LPR channels share.
    /// </summary>
    public class SecondaryChannels : IPersistenceModel
    {
        public SecondaryChannels()
        {
            LPRChannels = new List<LPRChannel>();
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual List<LPRChannel> LPRChannels { get; set; }
    }
}
