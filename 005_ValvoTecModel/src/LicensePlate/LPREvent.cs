using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using ValvoTec.Model.Devices;

namespace ValvoTec.Model.LicensePlate
{
    /// <summary>
    /// A plate read by a channel.
    /// </summary>
    public class LPREvent : NotifyPropertyChanged, IPersistenceModel
    {
        private DownloadStatus _downloadStatus;
        private string _plateImage;

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        public long ChannelId { get; set; }

        [XmlIgnore, JsonIgnore]
        public virtual Channel Channel { get; set; }

        /// <summary>
        /// The plate as shown, which the user may correct.
        /// </summary>
        [Column("PlateNumber")]
        public string Plate { get; set; }

        /// <summary>
        /// The plate as the device read it.
        /// </summary>
        public string OriginalPlate { get; set; }

        /// <summary>
        /// When the device read the plate.
        /// </summary>
        [Column("PlateMatchTime")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Download of the plate picture.
        /// </summary>
        [Column("ImportStatus")]
        public DownloadStatus DownloadStatus
        {
            get => _downloadStatus;
            set
            {
                _downloadStatus = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Path of the downloaded plate picture.
        /// </summary>
        public string PlateImage
        {
            get => _plateImage;
            set
            {
                _plateImage = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True for events read from the device's records, as opposed to live alarms.
        /// </summary>
        public bool IsSynchronized { get; set; }

        /// <summary>
        /// True until the synchronization that read the event has completed.
        /// </summary>
        public bool IsSynchronizing { get; set; }

        public EventAccessStatusType AllowedAccess { get; set; }

        public string EventTime { get; set; }

        public string EventType { get; set; }

        public bool IsClosed { get; set; }

        public int ImageFileCount { get; set; }

        public bool IsSentToClients { get; set; }

        public bool IsDropped { get; set; }

        public int AlarmStatus { get; set; }

        public int EventDirection { get; set; }

        public int VehicleType { get; set; }

        public int VehicleColor { get; set; }

        public int PlateConfidence { get; set; }

        public int LaneNumber { get; set; }

        /// <summary>
        /// Size of the live alarm's picture.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public int ImageWidth { get; set; }

        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public int ImageHeight { get; set; }

        /// <summary>
        /// Where the plate is in the live alarm's picture.
        /// </summary>
        [NotMapped]
        [XmlIgnore]
        [JsonIgnore]
        public RectangleProperties PlateBoundingBox { get; set; }

        /// <summary>
        /// Written to the alarm trace log.
        /// </summary>
        public override string ToString()
        {
            return $"{ChannelId};{Plate};{Date:yyyy-MM-dd HH:mm:ss}";
        }
    }
}
