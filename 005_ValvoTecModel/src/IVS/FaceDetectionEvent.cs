/*
 * Describes one face-detection event on a channel, stored as a database row and also serializable
 * to XML. The key and the Channel navigation object carry XmlIgnore, so serialized XML keeps
 * ChannelId, the time range, the image path and the download status.
 */
using ValvoTec.Model.Devices;
using ValvoTec.Model.LicensePlate;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace ValvoTec.Model.IVS
{
    public class FaceDetectionEvent : NotifyPropertyChanged, IPersistenceModel
    {
        private Channel _channel;
        private string _imagePath;
        private DownloadStatus _downloadStatus;

        [Key]
        [XmlIgnore]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public long Id { get; set; }

        /// <summary>
        /// Foreign key behind Channel, and the only channel link that XML serialization keeps.
        /// </summary>
        public long ChannelId { get; set; }

        [XmlIgnore]
        [ForeignKey(nameof(ChannelId))]
        public Channel Channel
        {
            get => _channel;
            set
            {
                _channel = value;
                OnPropertyChanged(nameof(Channel));
            }
        }

        /// <summary>
        /// StartDate and EndDate are auto-properties, so setting them does not call
        /// OnPropertyChanged, unlike Channel, ImagePath and DownloadStatus.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        public string ImagePath
        {
            get => _imagePath;
            set
            {
                _imagePath = value;
                OnPropertyChanged(nameof(ImagePath));
            }
        }

        public DownloadStatus DownloadStatus
        {
            get => _downloadStatus;
            set
            {
                _downloadStatus = value;
                OnPropertyChanged(nameof(DownloadStatus));
            }
        }
    }
}
