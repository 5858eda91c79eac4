/*
 * A numbered, named PTZ preset that notifies bindings on every change. Its database identity Id is
 * not exported, so XML or JSON holds only Number and PresetName.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ValvoTec.Model.Devices
{
    public class PtzPreset : NotifyPropertyChanged, IPersistenceModel
    {
        private int _number;
        private string _presetName;
        private long _id;

        /// <summary>
        /// Generated by the database and left out of XML and JSON, so imported presets get new keys
        /// when they are saved.
        /// </summary>
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        [XmlIgnore]
        [JsonIgnore]
        public long Id
        {
            get => _id;
            set { _id = value; OnPropertyChanged(nameof(Id)); }
        }

        public int Number
        {
            get => _number;
            set { _number = value;  OnPropertyChanged(nameof(Number)); }
        }

        public string PresetName
        {
            get => _presetName;
            set { _presetName = value;  OnPropertyChanged(nameof(PresetName)); }
        }

    }
}
