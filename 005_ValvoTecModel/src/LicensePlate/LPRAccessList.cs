using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace ValvoTec.Model.LicensePlate
{
    /// <summary>
    /// A named list of plates used to allow or block access.
    /// </summary>
    public class LPRAccessList : NotifyPropertyChanged, IPersistenceModel
    {
        public LPRAccessList()
        {
            Plates = new List<string>();
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public string Name { get; set; }

        public int IsDefault { get; set; }

        public AccessListType ListType { get; set; }

        [NotMapped]
        public List<string> Plates { get; set; }

        /// <summary>
        /// Stored form of Plates, one plate per line.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public string PlatesData
        {
            get => Plates == null ? null : string.Join("\n", Plates);
            set => Plates = string.IsNullOrEmpty(value)
                ? new List<string>()
                : value.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// Compares without case and without surrounding spaces.
        /// </summary>
        public bool ContainsPlate(string plate)
        {
            if (string.IsNullOrWhiteSpace(plate) || Plates == null)
            {
                return false;
            }

            return Plates.Any(p => p != null && string.Equals(p.Trim(), plate.Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }
}
