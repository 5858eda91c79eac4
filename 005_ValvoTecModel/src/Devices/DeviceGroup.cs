/*
 * Named collection of devices. The Name must be present and unique in the database, and Devices is
 * the navigation list, kept out of XML and JSON and starting empty. IsSelected is UI state only.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ValvoTec.Model.Devices
{
    public class DeviceGroup : NotifyPropertyChanged, IPersistenceModel
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        [Index(IsUnique = true)]
        [Required(ErrorMessage = "Empty name.")]
        public string Name { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public virtual List<Device> Devices { get; set; }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public bool IsSelected { get; set; }

        public DeviceGroup()
        {
            // Starts with an empty list so callers can add devices without a null check.
            Devices = new List<Device>();
        }
    }
}
