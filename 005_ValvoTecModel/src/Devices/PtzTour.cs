/*
 * A numbered, named PTZ tour made of an ordered list of PtzTourItem entries and tied to one
 * channel through the Channel_Id column. Id and the Channel navigation are not exported, so
 * serialized tours keep only ChannelId to link back. CurrentTourIndex is runtime state for
 * stepping through the list. The copy constructor clones the items so that editing the copy does
 * not change the source.
 */
using Newtonsoft.Json;
using ValvoTec.Model.DeviceSettings;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace ValvoTec.Model.Devices
{
    public class PtzTour : NotifyPropertyChanged, IPersistenceModel
    {
        private long _id;
        private int _number;
        private string _name;
        private Channel _channel;
        private List<PtzTourItem> _presetList;

        [XmlIgnore]
        [JsonIgnore]
        public long Id
        {
            get => _id;
            set { _id = value; OnPropertyChanged(nameof(Id));}
        }

        public int Number
        {
            get => _number;
            set { _number = value; OnPropertyChanged(nameof(Number));}
        }

        public string Name
        {
            get => _name;
            set { _name = value; OnPropertyChanged(nameof(Name));}
        }

        public List<PtzTourItem> PresetList
        {
            get => _presetList;
            set { _presetList = value; OnPropertyChanged(nameof(PresetList));}
        }

        /// <summary>
        /// Foreign-key value mapped to the "Channel_Id" column; it is exported, unlike the Channel
        /// object itself.
        /// </summary>
        [Column("Channel_Id")]
        public long ChannelId
        {
            get; set;
        }

        [XmlIgnore]
        [JsonIgnore]
        public virtual Channel Channel
        {
            get => _channel;
            set { _channel = value; OnPropertyChanged(nameof(Channel));}
        }

        /// <summary>
        /// Runtime-only position in PresetList, with no change notification and no storage.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public int CurrentTourIndex
        {
            get; set;
        }

        public PtzTour()
        {
            PresetList = new List<PtzTourItem>();
        }

        /// <summary>
        /// Copies Number, Name, ChannelId and new copies of each PtzTourItem. Id and Channel stay
        /// at their defaults, and the line throws if the source PresetList is null.
        /// </summary>
        public PtzTour(PtzTour ptzTour)
        {
            Number = ptzTour.Number;
            Name = ptzTour.Name;
            PresetList = ptzTour.PresetList.Select(item => new PtzTourItem(item)).ToList();
            ChannelId = ptzTour.ChannelId;
        }
    }
}
